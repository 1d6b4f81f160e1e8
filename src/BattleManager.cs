using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The Battle scene's controller.
/// </summary>
public class BattleManager : MonoBehaviour {
	public static BattleManager I;

	public class BattleParams {
		public bool isExplore;
		public int boardId;
		public string levelId = string.Empty;
		public Level.Type levelType;
		public string enemySetId = string.Empty;
	}
	public static BattleParams battleParams = new BattleParams();

	public enum MoveType { Walk, Knockback, Instant }

	public delegate bool EntityFilter(BattleEntity entity);

	public BattleUI battleUI;
	public GameObject dieEffectPrefab;
	public GameObject barrelBreakPrefab;
	public BattleEffectsCollection defaultBattleEffects;

	public Level Lvl { get; private set; }

	/// <summary>
	/// AP that map cards add to each turn's dice in the battles of the current board.
	/// </summary>
	public static int mapCardAPBonus;

	public static void ClearMapCardBonuses() {
		mapCardAPBonus = 0;
	}

	public BattleTile GetTile(Coord pos) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void MoveEntity(BattleEntity entity, Coord pos, MoveType moveType, Action callback = null) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void MoveEntity(BattleEntity entity, BattleTile tile, MoveType moveType) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public IEnumerator MoveEntityRoutine(BattleEntity entity, Coord pos, MoveType moveType, Action callback) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void RemoveEntity(BattleEntity entity, bool railDestroy = true) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void SpawnEntity(string entityName, Coord pos) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void SpawnEntity(string entityName, BattleTile tile) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void SetEntity(BattleEntity entity, BattleTile tile, bool show) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public bool IsTileWalkable(Coord pos) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void ShowTargets(Coord sourcePos, BattleSkill skill) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void HideTargets(Coord sourcePos, BattleSkill skill) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void SelectSkill(BattleSkill skill) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void EndTurn() {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void EndEnemyTurn() {
		throw new NotImplementedException("issue 4: Battle");
	}

	public bool IsEnemyAlone() {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void HealEntity(string entityName, int amount) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void HealAllCharacters(int amount) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public BattleEnemy FindNearestEnemy(Coord pos, EntityFilter filter) {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void ClearAllFrenzyUnwalkable() {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void IslandsRestart() {
		throw new NotImplementedException("issue 5: Bosses and explore puzzles");
	}

	public void DebugKillRandEnemy() {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void DebugKillChar() {
		throw new NotImplementedException("issue 4: Battle");
	}

	public void DebugUnlockAllSkills() {
		throw new NotImplementedException("issue 4: Battle");
	}
}
