using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PuzzleAvoidAI : MonoBehaviour, IBattleAI {
    //--Constants--
    const int NUM_TURNS = 3;

    //--Private Variables--
    private Dictionary<string, BattleCharacter> _characters;
    private BattleManager _bm;
    private bool _win;
    private int _turnsLeft;

    //--Properties--
    public bool SkipFirst { get { return true; } }
    public bool NotifyEnemyTurn { get { return true; } }

    //--Methods--

    /// <summary>
    /// Responsible for grabbing the singleton reference.
    /// </summary>
    public void Start() {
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
        _bm = bm;
        _characters = characters;
        // One extra turn because the first enemy turn is skipped and EndTurn decrements before
        // showing the banner; with 3 the banner counts 3, 2, 1, 0.
        _turnsLeft = NUM_TURNS + 1;
        foreach (BattleCharacter chr in _characters.Values) {
            BattleSkill att = null;
            foreach (BattleSkill sk in chr.skills) {
                if (sk.spec.IsAoE) {
                    att = sk;
                    break;
                }
            }
            // Each character keeps only a hidden copy of its first AoE skill, reworked into a
            // harmless local check that reports whether any character stands inside it.
            chr.skills.Clear();
            if (att == null) {
                Debug.LogError("Could not find an AoE Skill for " + chr.charSpec.name);
                // Returns on the first character lacking an AoE skill, leaving later characters
                // untouched.
                return;
            }
            // The spec is cloned so edits do not alter the shared asset.
            att.spec = Instantiate(att.spec);
            att.spec.target = BattleTarget.Character;
            att.spec.targetType = BattleTargetType.Local;
            att.spec.damage = 0;
            att.spec.damagePowerMultiplier = 0;
            att.spec.cooldown = 1;
            att.spec.cost = 0;
            att.spec.special = BattleSkillSpecial.None;
            att.hidden = true;
            chr.skills.Add(att);
        }
    }

    /// <summary>
    /// Signals this AI to start taking actions.
    /// </summary>
    /// <param name="skipped">Whether this skipped the first player turn.</param>
    public IEnumerator StartTurn(bool skipped) {
        // Assumed won until any check reports a hit; CheckWin then reads the result.
        _win = true;
        // Slows the replay slightly and restores normal speed before ending the turn.
        Time.timeScale = 0.8f;
        foreach (BattleCharacter c in _characters.Values) {
            BattleTile tile = _bm.GetTile(c.gridPos);
            _bm.ShowTargets(tile.gridPos, c.skills[0]);
            yield return new WaitForSeconds(0.4f);
            yield return StartCoroutine(c.skills[0].Use(tile, tile, c.charSpec.ScaledPower, delegate (BattleSkill skill, int hits) {
                if (hits > 0) {
                    _win = false;
                }
            }));
            yield return new WaitForSeconds(0.2f);
            _bm.HideTargets(tile.gridPos, c.skills[0]);
        }
        Time.timeScale = 1f;
        EndTurn();
    }

    /// <summary>
    /// Checks if this AI won the battle.
    /// </summary>
    /// <returns>True if this AI won the battle.</returns>
    public bool CheckWin() {
        return _win;
    }

    /// <summary>
    /// Checks if this AI lost the battle.
    /// </summary>
    /// <returns>True if this AI lost the battle.</returns>
    public bool CheckLose() {
        return _turnsLeft <= 0;
    }

	/// <summary>
	/// Ends the turn for this AI.
	/// </summary>
	private void EndTurn() {
		_turnsLeft--;
        _bm.battleUI.ShowBanner(GM.L._("Battle.TurnsLeftU") + _turnsLeft);
		_bm.EndEnemyTurn();
	}
}
