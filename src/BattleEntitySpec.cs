using System.Collections.Generic;

/// <summary>
/// What a battle entity's spec gives the battle: its scaled stats and how it moves.
/// </summary>
public interface BattleEntitySpec {
	int ScaledHealth { get; }
	int ScaledPower { get; }
	int ScaledLuck { get; }
	List<Coord> GetMoves(Coord startPos);
	bool PrefersManhatten { get; }
	bool IgnoreFlip { get; }
}
