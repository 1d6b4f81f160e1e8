using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PuzzleBarrelsAI : MonoBehaviour, IBattleAI {
    //--Constants--
    public const string BARREL_ENEMY_NAME = "Enemy_Barrel";
    /// <summary>
    /// Ties within a column are broken by distance to this left-middle tile, so barrels nearer the
    /// centre row act first.
    /// </summary>
    private readonly static Coord _leftCenterCoord = new Coord(0, Level.CENTER_ROW);

    //--Private Variables--
    private Dictionary<string, BattleCharacter> _characters;
    private Dictionary<string, BattleEnemy> _barrels;
    private BattleManager _bm;
    private List<BattleEnemy> _barrelList;
    private bool _lose;

    //--Properties--
    public bool SkipFirst { get { return false; } }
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
    public void Init(BattleManager bm, Dictionary<string, BattleCharacter> characters, Dictionary<string, BattleEnemy> enemies, List<BattleTile> objectives) {
        _bm = bm;
        _characters = characters;
        _barrels = enemies;
        // Fill right wall up with barrels if there isn't a barrel already there
        Coord spawnCoord = new Coord(7, 0);
        for (int i = 0; i < Level.HEIGHT; i++) {
            spawnCoord.y = i;
            if (_bm.GetTile(spawnCoord).currentEntity == null) {
                _bm.SpawnEntity(BARREL_ENEMY_NAME, spawnCoord);
            }
        }
    }

    /// <summary>
    /// Comparer method for ordering Barrels by their grid positions.
    /// </summary>
    /// <param name="c1">The first barrel's grid position.</param>
    /// <param name="c2">The last barrel's grid position.</param>
    private static int BarrelPosComparer(Coord c1, Coord c2) {
		if (c1.x != c2.x) {
			return c1.x.CompareTo(c2.x);
		}
        return Coord.ManhattanDistance(c1, _leftCenterCoord).CompareTo(Coord.ManhattanDistance(c2, _leftCenterCoord));
	}

    /// <summary>
    /// Signals this AI to start taking actions.
    /// </summary>
    /// <param name="skipped">Whether this skipped the first player turn.</param>
    public IEnumerator StartTurn(bool skipped) {
        _lose = false;
        _barrelList = new List<BattleEnemy>(_barrels.Values);
		// Sorted left to right so leading barrels move before those behind them and free up space.
		_barrelList.Sort(delegate (BattleEnemy b1, BattleEnemy b2) {
			return BarrelPosComparer(b1.gridPos, b2.gridPos);
		});
        bool allProcessed = skipped;
        int maxTimesProcessed = _barrelList.Count;
        while (!allProcessed) {
            allProcessed = true;
            for (int i = 0; i < _barrelList.Count; i++) {
                BattleEnemy barrel = _barrelList[i];
                if (barrel == null || barrel.timesProcessed >= maxTimesProcessed) {
                    continue;
                }
                yield return StartCoroutine(ProcessBarrel(barrel, maxTimesProcessed));
                allProcessed = false;
            }
        }
        EndTurn();
    }

    private IEnumerator ProcessBarrel(BattleEnemy barrel, int maxTimesProcessed) {
        if (barrel.status.Has(BattleEntityStatus.Effect.Stun)) {
            // Stunned this turn.
            barrel.timesProcessed = maxTimesProcessed;
            yield break;
        }
        // A barrel already in column 0 at its turn means the puzzle is lost; it is removed so the
        // win check can still count down.
        if (barrel.gridPos.x == 0) {
            // Barrel made it to the left side, game over.
            _lose = true;
            barrel.timesProcessed = maxTimesProcessed;
            barrel.Die();
            yield break;
        }
        barrel.SetHighlight();

        // Movement, check for valid moves.
        if (!barrel.moved) {
            List<Coord> potentialMoves = _bm.Lvl.GetValidMoves(barrel.enemySpec, barrel.gridPos, true);
            // Moves are tried best first; the first one blocked by another barrel ends the search.
            potentialMoves.Sort(BarrelPosComparer);
            foreach (Coord move in potentialMoves) {
                BattleTile targetTile = _bm.GetTile(move);
                if (targetTile.currentEntity is BattleEnemy) {
                    break;
                }
                else if (targetTile.currentEntity is BattleCharacter) {
                    BattleTile sourceTile = _bm.GetTile(barrel.gridPos);
                    yield return StartCoroutine(barrel.skills[0].Use(sourceTile, targetTile, GM.SG.EnemyBonusPower, null));
                    barrel.skillUsed = true;
                }
                if (targetTile.currentEntity == null) {
                    // The barrel always moves to the best-ranked option, not necessarily the tile
                    // just checked.
                    if (barrel.gridPos != potentialMoves[0]) {
                        _bm.MoveEntity(barrel, potentialMoves[0], BattleManager.MoveType.Knockback);
                    }
                    barrel.moved = true;
                }
                if (barrel.moved || barrel.skillUsed) {
                    break;
                }
            }
        }

        // Variables cleanup, finish this enemy's turn after a short wait
        if (barrel.moved || barrel.skillUsed) {
            yield return new WaitForSeconds(0.5f);
            barrel.timesProcessed = maxTimesProcessed;
        }
        else {
            barrel.timesProcessed++;
        }
        barrel.ClearHighlight();
    }

	/// <summary>
    /// Checks if this AI won the battle.
    /// </summary>
    /// <returns>True if this AI won the battle.</returns>
    public bool CheckWin() {
		return _barrels.Values.Count == 0;
	}

    /// <summary>
    /// Checks if this AI lost the battle.
    /// </summary>
    /// <returns>True if this AI lost the battle.</returns>
    public bool CheckLose() {
        // Losing is either a barrel reaching the left edge this turn or no characters left.
        return _lose || _characters.Values.Count == 0;
    }

	/// <summary>
	/// Ends the turn for this AI.
	/// </summary>
	private void EndTurn() {
		foreach (BattleEnemy e in _barrelList) {
			e.EndTurn();
		}
		_bm.EndEnemyTurn();
	}
}
