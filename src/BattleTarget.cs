/// <summary>
/// What a skill may be aimed at.
/// </summary>
public enum BattleTarget {
	Empty,
	Character,
	Enemy,
	Entity,
	Any
}
