/*
 * Holds one enemy type's data: AI kind, boss and critter flags, base health, move pattern, active
 * and passive skills, voice and optional effect set, and footprint size. Health is scaled by a
 * global bonus in proportion to base health. Power and luck come from global bonuses alone. The
 * move pattern is resolved to a tile generator on demand.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BattleEnemySpec : ScriptableObject, BattleEntitySpec {
	/// <summary>
	/// The divisor for ScaledHealth, so an enemy with base health 7 gets exactly the global bonus.
	/// </summary>
	private const float AVG_HEALTH = 7f;

	public BattleEnemy.AIType aiType;
	public bool boss;
	public bool critter;
	public int health;
	public BattleTilePattern movePattern;
	public BattleSkillSpec[] skills;
	public BattlePassiveSkillSpec[] passiveSkills;
	public BattleEffectsCollection.VoiceType voiceType;
	public BattleEffectsCollection overrideEffectCollection;

	[System.NonSerialized]
	bool _ignoreFlip;

	public Coord size = defaultSize;
	public static Coord defaultSize = new Coord(1, 1);
	/// <summary>
	/// The division is done in float because AVG_HEALTH is a float; with base health 14 and a bonus
	/// of 3 this gives 14 + RoundToInt(3 * 2) = 20.
	/// </summary>
	public int ScaledHealth { get { return health + Mathf.RoundToInt(GM.SG.EnemyBonusHealth * (health / AVG_HEALTH)); } }
	public int ScaledPower { get { return GM.SG.EnemyBonusPower; } }
	public int ScaledLuck { get { return GM.SG.EnemyBonusLuck; } }

	public bool IsLarge() { return size != defaultSize; }

	public List<Coord> GetMoves(Coord startPos) {
		// Gets the generator delegate for the pattern and applies it to startPos.
		return BattleTileUtils.GetTilePatternDelegate(movePattern)(startPos);
	}

	public bool PrefersManhatten { get { return BattleTileUtils.PrefersManhattan(movePattern); } }

	public bool IgnoreFlip { get { return _ignoreFlip; } }
	public void OnEnable() {
		// Set on enable because it reads the asset's name.
		_ignoreFlip = name == "Boss_DougKraken_Tentacle" || name == "Boss_Crabzilla";
	}
}
