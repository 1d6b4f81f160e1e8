/*
 * Runs the enemy side's turn in a grid battle, moving each enemy and having it use at most one
 * ready skill. StartTurn snapshots the enemies and characters, then makes repeated passes over the
 * enemies. Each pass hands every enemy that still has attempts left to ProcessEnemy, or to
 * ProcessEnemySpecial for the Special AI type. ProcessEnemy scores every legal destination with
 * GetEvaluatedMove, sorts the scores, walks to the best one and then picks a target with one of
 * the FindTarget helpers. A tile marked by the BillyBonesVanish skill is kept between turns so
 * that a delayed hit can land there before EndTurn passes control back to the BattleManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine;

public class BattleAI : MonoBehaviour, IBattleAI {
    /// <summary>
    /// Waits are cached once and shared by every coroutine, so no new WaitForSeconds objects are
    /// created on each yield.
    /// </summary>
    private readonly static WaitForSeconds _wait02F = new WaitForSeconds(0.2f);
    private readonly static WaitForSeconds _wait04F = new WaitForSeconds(0.4f);
    private readonly static WaitForSeconds _wait05F = new WaitForSeconds(0.5f);
    private readonly static WaitForSeconds _wait1F = new WaitForSeconds(1f);

    /// <summary>
    /// These are the caller's dictionaries, stored as references in Init; CheckWin and CheckLose
    /// count them directly.
    /// </summary>
    private Dictionary<string, BattleCharacter> _characters;
    private Dictionary<string, BattleEnemy> _enemies;
    /// <summary>
    /// Per-turn snapshots taken in StartTurn. Iteration and scoring use these lists, so changes to
    /// the dictionaries during a turn do not disturb the loops.
    /// </summary>
    private List<BattleEnemy> _enemyList;
    private List<BattleCharacter> _charList;
    /// <summary>
    /// Set when BillyBonesVanish is used, and kept across turns until the tile's reappear effect
    /// has ticked away.
    /// </summary>
    private BattleTile _billyBonesReappearTile;
    /// <summary>
    /// Rebuilt for each enemy that is allowed to move; only its first entry after sorting is used.
    /// </summary>
    private List<BattleAIMove> _potentialMoves;
    private BattleManager _bm;

    //--Properties--
    public bool SkipFirst { get { return false; } }
    public bool NotifyEnemyTurn { get { return true; } }

    //--Methods--

    /// <summary>
    /// Responsible for grabbing the singleton reference.
    /// </summary>
    public void Start() {
        // All other methods reach the manager through _bm, so this must run before the first
        // StartTurn.
        _bm = BattleManager.I;
    }

    /// <summary>
    /// Initializes this AI.
    /// </summary>
    /// <param name="bm">A reference to the BattleManager.</param>
    /// <param name="characters">The active characters.</param>
    /// <param name="enemies">The active enemies.</param>
    /// <param name="objectives">The active objectives.</param>
    public void Init(BattleManager bm, Dictionary<string, BattleCharacter> characters, Dictionary<string, BattleEnemy> enemies, List<BattleTile> objectives) {
        // References, not copies: later additions or removals by the caller show up here.
        _characters = characters;
        _enemies = enemies;
    }

    /// <summary>
    /// Signals this AI to start taking actions.
    /// </summary>
    /// <param name="skipped">Whether this skipped the first player turn.</param>
    public IEnumerator StartTurn(bool skipped) {
        _enemyList = new List<BattleEnemy>(_enemies.Values);
        _charList = new List<BattleCharacter>(_characters.Values);
        // Each enemy gets up to this many attempts per turn. An enemy that neither moves nor uses
        // a skill only increments timesProcessed, so it is retried on later passes after the
        // others may have cleared the way. For example, with 3 enemies, a blocked one is tried at
        // most 3 times.
        int maxTimesProcessed = _enemyList.Count;
        // When skipped is true, no enemy acts, but the reappear check and EndTurn still run.
        bool allProcessed = skipped;
        while (!allProcessed) {
            allProcessed = true;
            for (int i = 0; i < _enemyList.Count; i++) {
                BattleEnemy e = _enemyList[i];
                // Null entries and enemies that are done or out of attempts are passed over; the
                // loop ends after a full pass in which no enemy was processed.
                if (e == null || e.timesProcessed >= maxTimesProcessed) {
                    continue;
                }
                if (e.enemySpec.aiType == BattleEnemy.AIType.Special) {
                    yield return StartCoroutine(ProcessEnemySpecial(e, maxTimesProcessed));
                }
                else {
                    yield return StartCoroutine(ProcessEnemy(e, maxTimesProcessed));

                }
                // Any processing means another pass is needed, because an enemy that did nothing
                // may now be able to act.
                allProcessed = false;
            }
        }
        if (_billyBonesReappearTile != null) {
            StatusEffectParams reappearEffectParams = _billyBonesReappearTile.status.Get(BattleTileStatus.Effect.BillyBonesReappear);
            // The delayed hit lands only on the turn when one turn of the effect is left; on other
            // turns the effect only ticks down.
            if (reappearEffectParams.duration == 1) {
                BattleEnemy billyBones = (BattleEnemy)reappearEffectParams.entityParam;
                // The hit uses the caster's last skill in its list, aimed at the marked tile from
                // that same tile.
                BattleSkill vanishHitSkill = billyBones.skills.Last();
                _bm.ShowTargets(_billyBonesReappearTile.gridPos, vanishHitSkill);
                yield return _wait04F;
                yield return StartCoroutine(vanishHitSkill.Use(_billyBonesReappearTile, _billyBonesReappearTile, billyBones.enemySpec.ScaledPower, null));
                yield return _wait02F;
                _bm.HideTargets(_billyBonesReappearTile.gridPos, vanishHitSkill);
            }
            // The tick runs every turn the tile is tracked; once the effect is gone, the tile is
            // forgotten and a longer pause follows.
            _billyBonesReappearTile.status.TickDownEffect(BattleTileStatus.Effect.BillyBonesReappear);
            if (!_billyBonesReappearTile.status.Has(BattleTileStatus.Effect.BillyBonesReappear)) {
                _billyBonesReappearTile = null;
                yield return _wait1F;
            }
        }
        EndTurn();
    }

    private IEnumerator ProcessEnemy(BattleEnemy enemy, int maxTimesProcessed) {
        BattleTile sourceTile = _bm.GetTile(enemy.gridPos);
        // A stunned enemy uses up all of its attempts at once, so it is not retried later in the
        // same turn.
        if (enemy.status.Has(BattleEntityStatus.Effect.Stun)) {
            // Stunned this turn.
            enemy.timesProcessed = maxTimesProcessed;
            yield break;
        }
        enemy.SetHighlight();

        // Check Frenzied: Lower all cooldowns and vanish.
        bool moveOverride = false;
        StatusEffectParams frenzyEffectParams = enemy.status.Get(BattleEntityStatus.Effect.RedbeardFrenzy);
        // On the frenzy's final turn, the RedbeardVanish skill becomes ready at once, every other
        // skill's cooldown grows by one, and movement is skipped for this turn.
        if (frenzyEffectParams != null && frenzyEffectParams.duration == 1) {
            foreach (BattleSkill sk in enemy.skills) {
                if (sk.spec.special == BattleSkillSpecial.RedbeardVanish) {
                    sk.cooldownLeft = 0;
                }
                else {
                    sk.cooldownLeft++;
                }
            }
            enemy.status.Clear(BattleEntityStatus.Effect.RedbeardFrenzy);
            moveOverride = true;
        }

        // Movement, check for valid moves.
        if (enemy.status.CanMoveWithStatus() && !moveOverride) {
            _potentialMoves = new List<BattleAIMove>();
            List<Coord> realValidMoves = _bm.Lvl.GetValidMoves(enemy.enemySpec, enemy.gridPos, enemy.enemySpec.IsLarge());
            foreach (Coord move in realValidMoves) {
                bool valid = true;
                // A destination is dropped if any tile the enemy would cover is off the grid or
                // holds an obstacle; other entity types do not block it here.
                foreach (Coord moveFootprint in enemy.FootprintAtPos(move)) {
                    if (!BattleTileUtils.IsValidPos(moveFootprint)) {
                        valid = false;
                        break;
                    }
                    BattleTile footprintTile = _bm.GetTile(moveFootprint);
                    BattleEntity footprintTileEntity = footprintTile.currentEntity;
                    if (footprintTileEntity != null && footprintTileEntity.entityType == Level.Entity.Type.Obstacle) {
                        valid = false;
                        break;
                    }
                }
                if (valid) {
                    _potentialMoves.Add(GetEvaluatedMove(move, enemy));
                }
            }
            if (_potentialMoves.Count > 0) {
                // Sort order, judged by the first argument: smaller distFromPriority first, then
                // more validTargetsNow, then more validTargetsLater. Ties are then broken by AI
                // type. Healers prefer a smaller distance to allies. The default prefers a smaller
                // distance to characters. Ranged prefers a larger distance to characters when the
                // second move has any targets, and a smaller one otherwise. For example, at equal
                // priority distance, a move with 2 ready targets sorts before one with 1.
                _potentialMoves.Sort(delegate (BattleAIMove b, BattleAIMove a) {
                    int comp = b.distFromPriority.CompareTo(a.distFromPriority);
                    if (comp != 0) {
                        return comp;
                    }
                    comp = a.validTargetsNow.CompareTo(b.validTargetsNow);
                    if (comp != 0) {
                        return comp;
                    }
                    comp = a.validTargetsLater.CompareTo(b.validTargetsLater);
                    if (comp != 0) {
                        return comp;
                    }
                    switch (enemy.enemySpec.aiType) {
                        case BattleEnemy.AIType.Healer:
                            comp = -a.averageDistFromFriendlies.CompareTo(b.averageDistFromFriendlies);
                            break;
                        case BattleEnemy.AIType.Ranged:
                            if (a.ValidTargets > 0) {
                                comp = a.averageDistFromHostiles.CompareTo(b.averageDistFromHostiles);
                            }
                            else {
                                comp = -a.averageDistFromHostiles.CompareTo(b.averageDistFromHostiles);
                            }
                            break;
                        default:
                            comp = -a.averageDistFromHostiles.CompareTo(b.averageDistFromHostiles);
                            break;
                    }
                    return comp;
                });
                // Staying in place can be the best-scored move, because the current position is
                // scored like any other destination.
                Coord targetPos = _potentialMoves[0].pos;
                if (targetPos != enemy.gridPos) {
                    // The callback sets moved, and WaitForMove spins until it does; sourceTile is
                    // then refreshed so skills fire from the new position.
                    _bm.MoveEntity(enemy, targetPos, BattleManager.MoveType.Walk, delegate() { enemy.moved = true; });
                    yield return StartCoroutine(WaitForMove(enemy));
                    sourceTile = _bm.GetTile(enemy.gridPos);
                }
                else {
                    // Choosing to stay still counts as having moved, so this enemy will finish its
                    // turn on this pass.
                    enemy.moved = true;
                }
            }
        }

        // Skill Use, check for valid targets.
        if (enemy.status.CanUseSkillsWithStatus()) {
            // Skills are tried in list order, and the first one that finds a target ends the loop,
            // so earlier skills take priority.
            for (int s = 0; s < enemy.skills.Count && !enemy.skillUsed; s++) {
                BattleSkill skill = enemy.skills[s];
                BattleTile targetTile = null;
                // A charmed enemy never uses skills that target empty tiles.
                if (enemy.status.Has(BattleEntityStatus.Effect.Charm) && skill.spec.target == BattleTarget.Empty) {
                    continue;
                }
                if (skill.cooldownLeft == 0) {
                    if (skill.spec.IsAoE) {
                        int numHits;
                        // AoE skills pick the target that catches the most valid hits; if no
                        // target catches any, targetTile stays null and the next skill is tried.
                        targetTile = FindTarget_MostCheckedHits(enemy.gridPos, ValidTargets(enemy.gridPos, skill), skill, out numHits);
                    }
                    else {
                        switch (skill.spec.target) {
                            case BattleTarget.Character:
                            case BattleTarget.Entity:
                                // Single-target attacks go for the healthiest valid target, unless
                                // a Sumo_Decoy is among them.
                                targetTile = FindTarget_EntityHighestHP(ValidTargets(enemy.gridPos, skill));
                                break;
                            case BattleTarget.Enemy:
                                // Global skills ignore range: a charmed caster picks the most
                                // damaged character, and otherwise the most damaged enemy.
                                // Undamaged units are never chosen.
                                if (skill.spec.hitPattern == BattleTilePattern.Global) {
                                    if (skill.charmed) {
                                        targetTile = FindTarget_CharacterLowestHP();
                                    }
                                    else {
                                        targetTile = FindTarget_EnemyLowestHP();
                                    }
                                }
                                else {
                                    targetTile = FindTarget_EntityLowestHP(ValidTargets(enemy.gridPos, skill));
                                }
                                break;
                            case BattleTarget.Empty:
                                List<BattleTile> emptyTiles = ValidTargets(enemy.gridPos, skill);
                                if (emptyTiles.Count > 0) {
                                    // Empty-tile skills pick uniformly at random among the valid
                                    // tiles.
                                    targetTile = emptyTiles[Random.Range(0, emptyTiles.Count)];
                                }
                                break;
                        }
                    }
                    if (targetTile != null) {
                        enemy.skillUsed = true;
                        // The position is captured before Use, so the same origin is passed to
                        // ShowTargets and HideTargets even if the skill moves the caster.
                        Coord origPos = enemy.gridPos;
                        _bm.ShowTargets(origPos, skill);
                        yield return _wait04F;
                        yield return StartCoroutine(skill.Use(sourceTile, targetTile, enemy.enemySpec.ScaledPower, null));
                        yield return _wait02F;
                        _bm.HideTargets(origPos, skill);

                        // The targeted tile is remembered so that StartTurn can deliver the
                        // reappear hit on a later turn.
                        if (skill.spec.special == BattleSkillSpecial.BillyBonesVanish) {
                            _billyBonesReappearTile = targetTile;
                        }
                    }
                }
            }
        }

        // Variables cleanup, finish this enemy's turn after a short wait
        if (enemy.moved || enemy.skillUsed) {
            // An enemy that acted is marked done; one that did nothing only spends one attempt and
            // may be retried on the next pass.
            yield return _wait05F;
            enemy.timesProcessed = maxTimesProcessed;
        }
        else {
            enemy.timesProcessed++;
        }
        enemy.ClearHighlight();
    }

    /// <summary>
    /// Only Boss_Crabzilla has scripted behaviour here. Any other Special enemy spends one attempt
    /// per pass and does nothing until its attempts run out.
    /// </summary>
    private IEnumerator ProcessEnemySpecial(BattleEnemy enemy, int maxTimesProcessed) {
        enemy.SetHighlight();
        if (enemy.enemySpec.name == "Boss_Crabzilla") {
            yield return StartCoroutine(ProcessEnemyCrabzilla(enemy));
            yield return _wait05F;
            enemy.timesProcessed = maxTimesProcessed;
        }
        else {
            enemy.timesProcessed++;
        }
        enemy.ClearHighlight();
    }

    /// <summary>
    /// Uses the first ready skill in list order and then stops. A Knockback skill sweeps the boss
    /// sideways across the board, slamming and shoving entities. Any other ready skill is fired
    /// from the boss's own tile, after a one-row shift if it would hit nothing.
    /// </summary>
    private IEnumerator ProcessEnemyCrabzilla(BattleEnemy crabzilla) {
        // Check for a valid Slam target, set direction and move column wise, using the slam when valid
        for (int s = 0; s < crabzilla.skills.Count && !crabzilla.skillUsed; s++) {
            BattleSkill skill = crabzilla.skills[s];
            if (skill.cooldownLeft == 0) {
                if (skill.spec.special == BattleSkillSpecial.Knockback) { // Slam
                    crabzilla.ClearOutline(true);
                    _bm.ShowTargets(crabzilla.gridPos, skill);
                    crabzilla.moved = false;
                    crabzilla.PlayAnimation("slam", true, null);
                    yield return _wait05F;
                    // The boss sweeps right when it starts in columns 0 to 2, and left otherwise.
                    Coord dir = new Coord(crabzilla.gridPos.x < 3 ? 1 : -1, 0);
                    Coord currentPos = crabzilla.gridPos;
                    // The sweep advances at most four columns, and only while both rows of the
                    // next column end up empty.
                    for (int i = 0; i < 4; i++) {
                        // When moving left, the next column is just left of currentPos; when
                        // moving right, it is four columns right of it. For example, from x=1 the
                        // first column checked is x=5, and from x=5 it is x=4.
                        Coord tempCoord = currentPos + (dir.x == -1 ? dir : dir * 4);
                        // Stop at either board edge.
                        if (tempCoord.x == -1 || tempCoord.x == Level.WIDTH) {
                            break;
                        }
                        BattleTile topRow = _bm.GetTile(tempCoord);
                        // The sweep covers two rows: the row of currentPos and the one below it.
                        tempCoord = new Coord(tempCoord.x, tempCoord.y + 1);
                        BattleTile bottomRow = _bm.GetTile(tempCoord);
                        // Each row is hit with the other row's tile as the source.
                        if (skill.CheckTarget(topRow)) {
                            yield return StartCoroutine(skill.Use(bottomRow, topRow, crabzilla.enemySpec.ScaledPower, null));
                        }

                        // An entity in the top row is first pushed diagonally, one column along
                        // the sweep and one row up. If it is still there, it is pushed straight
                        // along the sweep. Each push happens only if the destination is on the
                        // grid and walkable.
                        tempCoord = topRow.gridPos + dir;
                        tempCoord.y--;
                        if (topRow.currentEntity != null && BattleTileUtils.IsValidPos(tempCoord) && _bm.IsTileWalkable(tempCoord)) {
                            // Knock them down and to the side
                            yield return StartCoroutine(_bm.MoveEntityRoutine(topRow.currentEntity, tempCoord, BattleManager.MoveType.Knockback, null));
                        }
                        // Back to the top row's own row, for the straight push.
                        tempCoord.y++;
                        if (topRow.currentEntity != null && BattleTileUtils.IsValidPos(tempCoord) && _bm.IsTileWalkable(tempCoord)) {
                            // GTFO
                            yield return StartCoroutine(_bm.MoveEntityRoutine(topRow.currentEntity, tempCoord, BattleManager.MoveType.Knockback, null));
                        }


                        // The bottom row is hit in the same way, with the top tile as the source.
                        if (skill.CheckTarget(bottomRow)) {
                            yield return StartCoroutine(skill.Use(topRow, bottomRow, crabzilla.enemySpec.ScaledPower, null));
                        }

                        // The bottom row's entity goes one column along and one row down first,
                        // then straight along if it did not move.
                        tempCoord = bottomRow.gridPos + dir;
                        tempCoord.y++;
                        if (bottomRow.currentEntity != null && BattleTileUtils.IsValidPos(tempCoord) && _bm.IsTileWalkable(tempCoord)) {
                            // Knock them up and to the side
                            yield return StartCoroutine(_bm.MoveEntityRoutine(bottomRow.currentEntity, tempCoord, BattleManager.MoveType.Knockback, null));
                        }
                        tempCoord.y--;
                        if (bottomRow.currentEntity != null && BattleTileUtils.IsValidPos(tempCoord) && _bm.IsTileWalkable(tempCoord)) {
                            // GTFO
                            yield return StartCoroutine(_bm.MoveEntityRoutine(bottomRow.currentEntity, tempCoord, BattleManager.MoveType.Knockback, null));
                        }

                        // The boss advances only if both rows are now empty; any entity left in
                        // the way ends the sweep there.
                        if (topRow.currentEntity == null && bottomRow.currentEntity == null) {
                            currentPos += dir;
                        }
                        else {
                            break;
                        }
                    }
                    yield return _wait02F;
                    _bm.HideTargets(crabzilla.gridPos, skill);
                    // moved is cleared so that WaitForMove blocks until this walk's callback
                    // fires.
                    crabzilla.moved = false;
                    _bm.MoveEntity(crabzilla, currentPos, BattleManager.MoveType.Walk, delegate () { crabzilla.moved = true; });
                    yield return StartCoroutine(WaitForMove(crabzilla));
                    crabzilla.PlayAnimation("idle", true, null);
                    // The sprite faces left after a leftward sweep.
                    crabzilla.flipX = dir.x == -1;
                    crabzilla.SetOutline(true);
                    // The slam's cooldown is set here directly.
                    skill.cooldownLeft = skill.spec.cooldown;
                }
                else { // All Eyes
                    // Counts the cells of the skill's pattern, from the boss's own position, that
                    // would register a valid hit.
                    int hitCount = skill.spec.GetHits(crabzilla.gridPos, crabzilla.gridPos).Count(coord => skill.CheckHit(_bm.GetTile(coord)));
                    if (hitCount == 0) {
                        // The x coordinate is kept, and y moves one row toward the middle: rows 0
                        // and 1 step down, other rows step up. For example, y=2 becomes 1.
                        Coord newPos = new Coord(crabzilla.gridPos.x, 0);
                        if (crabzilla.gridPos.y < 2) {
                            newPos.y = crabzilla.gridPos.y + 1;
                        }
                        else {
                            newPos.y = crabzilla.gridPos.y - 1;
                        }
                        bool valid = true;
                        // The shift is allowed only if every footprint tile is empty or already
                        // occupied by the boss itself.
                        foreach (Coord c in crabzilla.FootprintAtPos(newPos)) {
                            BattleTile checkTile = _bm.GetTile(c);
                            if (checkTile.currentEntity != null && checkTile.currentEntity != crabzilla) {
                                valid = false;
                                break;
                            }
                        }

                        if (valid) {
                            _bm.MoveEntity(crabzilla, newPos, BattleManager.MoveType.Walk, delegate () { crabzilla.moved = true; });
                            yield return StartCoroutine(WaitForMove(crabzilla));
                        }
                    }

                    // The skill is fired from the boss's current tile, after any shift, with that
                    // same tile as the target.
                    BattleTile targetTile = _bm.GetTile(crabzilla.gridPos);
                    _bm.ShowTargets(crabzilla.gridPos, skill);
                    yield return StartCoroutine(skill.Use(targetTile, targetTile, crabzilla.enemySpec.ScaledPower, null));
                    _bm.HideTargets(crabzilla.gridPos, skill);
                }
                // Set for whichever branch ran, so exactly one ready skill is used per turn.
                crabzilla.skillUsed = true;
            }
        }
    }

    /// <summary>
    /// Yields one frame at a time until the move callback sets moved.
    /// </summary>
    private IEnumerator WaitForMove(BattleEnemy enemy) {
        while (!enemy.moved) {
            yield return 0;
        }
    }

    /// <summary>
    /// Ends the turn for this AI.
    /// </summary>
    private void EndTurn() {
        // Only living enemies from this turn's snapshot get their end-of-turn step before control
        // returns to the manager.
        foreach (BattleEnemy e in _enemyList) {
            if (!e.isDead) {
                e.EndTurn();
            }
        }
        _bm.EndEnemyTurn();
    }

    /// <summary>
    /// Checks if this AI won the battle.
    /// </summary>
    /// <returns>True if this AI won the battle.</returns>
    public bool CheckWin() {
        // The enemy side wins when the shared character dictionary has no entries left.
        return _enemies.Values.Count == 0;
    }

    /// <summary>
    /// Checks if this AI lost the battle.
    /// </summary>
    /// <returns>True if this AI lost the battle.</returns>
    public bool CheckLose() {
        return _characters.Values.Count == 0;
    }

    /// <summary>
    /// Evaluates a possible move for this enemy.
    /// </summary>
    /// <param name="move">The destination grid position of the move.</param>
    /// <param name="enemy">The enemy doing the moving.</param>
    /// <returns>The evaluated move.</returns>
    private BattleAIMove GetEvaluatedMove(Coord move, BattleEnemy enemy) {
        // Scores one destination; every score not assigned below stays at 0, including
        // distFromPriority when there is no priority target.
        BattleAIMove evaluatedMove = new BattleAIMove(move);

        if (enemy.priorityMoveTarget != null) {
            evaluatedMove.distFromPriority = Coord.ManhattanDistance(move, enemy.priorityMoveTarget.gridPos);
        }

        float totalDist = 0;
        foreach (BattleEnemy e in _enemyList) {
            if (e != enemy) {
                totalDist += Coord.ManhattanDistance(move, e.gridPos);
            }
        }
        // Mean Manhattan distance to all other enemies, rounded with Mathf.RoundToInt. For
        // example, distances 2, 3 and 5 give 10/3 = 3.33, which rounds to 3. A lone enemy scores
        // 0.
        evaluatedMove.averageDistFromFriendlies = _enemyList.Count == 1 ? 0 : Mathf.RoundToInt(totalDist / (_enemyList.Count - 1));

        totalDist = 0;
        foreach (BattleCharacter c in _charList) {
            totalDist += Coord.ManhattanDistance(move, c.gridPos);
        }
        // Same mean, taken over every character in the snapshot.
        evaluatedMove.averageDistFromHostiles = Mathf.RoundToInt(totalDist /_charList.Count);

        evaluatedMove.validTargetsNow = 0;
        evaluatedMove.validTargetsLater = 0;
        foreach (BattleSkill sk in enemy.skills) {
            // If BillyBonesVanish is ready, staying put scores 100 ready targets and skips all
            // other counting, which strongly favours not moving.
            if (sk.spec.special == BattleSkillSpecial.BillyBonesVanish && sk.cooldownLeft == 0 && evaluatedMove.pos == enemy.gridPos) {
                evaluatedMove.validTargetsNow = 100;
                break;
            }
            // Summon, Teleport and BillyBonesVanish add nothing to a move's target counts.
            if (sk.spec.special == BattleSkillSpecial.Summon || sk.spec.special == BattleSkillSpecial.Teleport || sk.spec.special == BattleSkillSpecial.BillyBonesVanish) {
                continue;
            }
            List<BattleTile> target = ValidTargets(move, sk);
            int numHits;
            // For AoE skills, only the best single target's hit count is added, not the sum over
            // all targets.
            if (sk.spec.IsAoE) {
                // Hits are counted from the candidate move, where the targets are found.
                FindTarget_MostCheckedHits(move, target, sk, out numHits);
            }
            else {
                numHits = target.Count;
            }
            // Ready skills feed the primary sort key, while skills still on cooldown only break
            // ties.
            if (sk.cooldownLeft == 0) {
                evaluatedMove.validTargetsNow += numHits;
            }
            else {
                evaluatedMove.validTargetsLater += numHits;
            }
        }

        return evaluatedMove;
    }

    /// <summary>
    /// Grabs a list of valid targets for the specified skill.
    /// </summary>
    /// <param name="startPos">The grid position where we start the attack.</param>
    /// <param name="skill">The skill we are using for the attack.</param>
    /// <returns>List of valid targets for the skill.</returns>
    private List<BattleTile> ValidTargets(Coord startPos, BattleSkill skill) {
        List<BattleTile> validTargets = new List<BattleTile>();
        // Self-targeted skills always get the caster's own tile, without a CheckTarget test.
        if (skill.spec.targetType == BattleTargetType.Self) {
            validTargets.Add(_bm.GetTile(startPos));
            return validTargets;
        }
        // For other skills, the tiles the skill can reach from startPos are kept if CheckTarget
        // accepts them.
        foreach (Coord c in skill.spec.GetTargets(startPos)) {
            BattleTile t = _bm.GetTile(c);
            if (skill.CheckTarget(t)) {
                validTargets.Add(t);
            }
        }
        return validTargets;
    }

    /// <summary>
    /// Finds the target with the highest health from the supplied list of targets.
    /// </summary>
    /// <param name="targets">The list of potential targets.</param>
    /// <returns>The target tile with the highest health.</returns>
    private BattleTile FindTarget_EntityHighestHP(List<BattleTile> targets) {
        BattleTile target = null;
        foreach (BattleTile t in targets) {
            // A Sumo_Decoy is returned as soon as it is met, regardless of health.
            if (t.currentEntity.name == "Sumo_Decoy") {
                return t;
            }
            // Strictly greater health is needed to replace the current pick, so the first of
            // several equally healthy targets wins; an empty list gives null.
            if (target == null || t.currentEntity.health > target.currentEntity.health) {
                target = t;
            }
        }
        return target;
    }

    /// <summary>
    /// Finds the most damaged entity from the supplied list of targets.
    /// </summary>
    /// <param name="targets">The list of potential targets.</param>
    /// <returns>The most damaged entity's tile, or null if no characters are damaged.</returns>
    private BattleTile FindTarget_EntityLowestHP(List<BattleTile> targets) {
        BattleTile target = null;
        foreach (BattleTile t in targets) {
            BattleEntity e = t.currentEntity;
            // Entities at or above full scaled health are skipped, so only damaged targets
            // qualify.
            if (e.health >= e.entitySpec.ScaledHealth) {
                continue;
            }
            if (target == null || e.health < target.currentEntity.health) {
                target = t;
            }
        }
        return target;
    }

    /// <summary>
    /// Returns the target that will result in the most checked hits of the skill.
    /// </summary>
    /// <param name="sourcePos">The source grid position of the skill.</param>
    /// <param name="targets">The list of valid targets for this skill.</param>
    /// <param name="skill">The skill to use for the hit pattern.</param>
    /// <param name="numHits">OUT - The number of total checked hits.</param>
    /// <returns>The target tile resulting in the most hits.</returns>
    private BattleTile FindTarget_MostCheckedHits(Coord sourcePos, List<BattleTile> targets, BattleSkill skill, out int numHits) {
        BattleTile bestTarget = null;
        numHits = 0;
        foreach (BattleTile t in targets) {
            // Counts the pattern cells, aimed from sourcePos at t, that pass CheckHit.
            int totalChecked = skill.spec.GetHits(sourcePos, t.gridPos).Count(coord => skill.CheckHit(_bm.GetTile(coord)));
            // Only a strictly higher count replaces the best, so ties keep the earlier tile, and a
            // list where every target scores 0 returns null. For example, counts 2, 3 and 3 pick
            // the second tile, with numHits set to 3.
            if (totalChecked > numHits) {
                numHits = totalChecked;
                bestTarget = t;
            }
        }
        return bestTarget;
    }

    /// <summary>
    /// Finds the enemy with the currently lowest health.
    /// </summary>
    /// <returns>The lowest health enemy's tile.</returns>
    private BattleTile FindTarget_EnemyLowestHP() {
        BattleEnemy target = null;
        foreach (BattleEnemy e in _enemyList) {
            // Only damaged enemies in the turn snapshot are considered; null is returned if none
            // are damaged.
            if (e.health >= e.enemySpec.ScaledHealth) {
                continue;
            }
            if (target == null || e.health < target.health) {
                target = e;
            }
        }
        if (target == null) {
            return null;
        }
        else {
            return _bm.GetTile(target.gridPos);
        }
    }

    /// <summary>
    /// Finds the character with the currently lowest health.
    /// </summary>
    /// <returns>The lowest health character's tile.</returns>
    private BattleTile FindTarget_CharacterLowestHP() {
        BattleCharacter target = null;
        foreach (BattleCharacter c in _charList) {
            // Likewise, only damaged characters in the snapshot are considered.
            if (c.health >= c.charSpec.ScaledHealth) {
                continue;
            }
            if (target == null || c.health < target.health) {
                target = c;
            }
        }
        if (target == null) {
            return null;
        }
        else {
            return _bm.GetTile(target.gridPos);
        }
    }
}

/// <summary>
/// An evaluated move for the calculation to determine the highest priority move.
/// </summary>
public class BattleAIMove {
    /// <summary>
    /// Scores filled in by GetEvaluatedMove and compared by the sort in ProcessEnemy.
    /// </summary>
    public Coord pos;
    public int distFromPriority;
    public int averageDistFromFriendlies;
    public int averageDistFromHostiles;
    public int validTargetsNow;
    public int validTargetsLater;

    /// <summary>
    /// Constructor for BattleAIMove.
    /// </summary>
    /// <param name="pos">The grid position of this move.</param>
    public BattleAIMove(Coord pos) {
        this.pos = pos;
        distFromPriority = 0;
        averageDistFromFriendlies = 0;
        averageDistFromHostiles = 0;
        validTargetsNow = 0;
        validTargetsLater = 0;
    }

    /// <summary>
    /// How many targets can we find at this move (current turn + next turn).
    /// </summary>
    public int ValidTargets { get { return validTargetsNow + validTargetsLater; } }
}
