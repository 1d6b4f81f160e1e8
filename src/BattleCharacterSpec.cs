using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hero's battle spec, named after the hero (GM.CHARACTERS). Its stats grow with the bonuses
/// saved in the hero's SGCharacter.
/// </summary>
public class BattleCharacterSpec : ScriptableObject, BattleEntitySpec {
	public string charAltName;
	public int power;
	public int luck;
	public BattleTilePattern movePattern;
	public BattleSkillSpec[] skills;

	SGCharacter SaveCharacter { get { return GM.SG.characters[name]; } }

	public int ScaledHealth { get { return SaveCharacter.BaseHealth + SaveCharacter.bonusStats[GM.STAT_COURAGE]; } }
	public int ScaledPower { get { return power + SaveCharacter.bonusStats[GM.STAT_POWER]; } }
	public int ScaledLuck { get { return luck + SaveCharacter.bonusStats[GM.STAT_LUCK]; } }

	public List<Coord> GetMoves(Coord startPos) {
		return BattleTileUtils.GetTilePatternDelegate(movePattern)(startPos);
	}

	public bool PrefersManhatten { get { return BattleTileUtils.PrefersManhattan(movePattern); } }

	public bool IgnoreFlip { get { return false; } }
}
