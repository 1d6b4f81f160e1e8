/*
 * Static helpers for the battle grid: per-row sorting order, board bounds checks and target-area
 * patterns. GetTilePatternDelegate maps a BattleTilePattern to a function that takes a start cell
 * and returns the board cells it covers, dropping anything IsValidPos rejects. Most builders
 * exclude the start cell; globalPattern includes it and stationaryPattern returns nothing. The
 * named patterns wrap a few parameterised shapes (star, square, plus, diagonal, horizontal cone).
 * For plus, diagonal and cone a size of 0 means reaching across the whole board.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public static class BattleTileUtils
{
	public static Vector3 characterTileOffset = (Vector3.back * 0.01f) + (Vector3.down * 0.5325f);

	/// <summary>
	/// CalcSortingOrder special-cases Tile before doing any arithmetic; TileEffect draws just below
	/// the entities of its row.
	/// </summary>
	public enum SortingOrderLayer
	{
		Tile = -2,
		TileEffect = -1,
		Entity = 0,
		HitEffect = 2
	}
	/// <summary>
	/// Other layers give (y + 1) * 100 + layer, so higher y rows draw in front. Example: y = 2
	/// gives Entity 300, TileEffect 299 and HitEffect 302.
	/// </summary>
	public static int CalcSortingOrder(Coord gridPos, SortingOrderLayer layer)
	{
		if (layer == SortingOrderLayer.Tile)
			return 0;

		return ((gridPos.y + 1) * 100) + (int)layer;
	}

	public static bool IsValidPos(Coord pos)
	{
		if (pos.x < 0 || pos.y < 0) return false;
		if (pos.x >= Level.WIDTH || pos.y >= Level.HEIGHT) return false;
		return true;
	}

	/// <summary>
	/// True only for the straight-line patterns HorizontalInf, VerticalInf, PlusTwo and PlusInf.
	/// </summary>
	public static bool PrefersManhattan(this BattleTilePattern pattern)
	{
		switch (pattern)
		{
			case BattleTilePattern.HorizontalInf:
			case BattleTilePattern.VerticalInf:
			case BattleTilePattern.PlusTwo:
			case BattleTilePattern.PlusInf:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Unlisted patterns return null, so callers that invoke the result directly need a mapped
	/// pattern.
	/// </summary>
	public static BattleTilePatternDelegate GetTilePatternDelegate(BattleTilePattern pattern)
	{
		switch (pattern)
		{
			case BattleTilePattern.Stationary:				return stationaryPattern;
			case BattleTilePattern.Global:					return globalPattern;
			case BattleTilePattern.StarOne:					return starOnePattern;
			case BattleTilePattern.StarTwo:					return starTwoPattern;
			case BattleTilePattern.StarThree:				return starThreePattern;
			case BattleTilePattern.SquareOne:				return squareOnePattern;
			case BattleTilePattern.SquareTwo:				return squareTwoPattern;
			case BattleTilePattern.SquareThree:				return squareThreePattern;
			case BattleTilePattern.HorizontalInf:			return horizontalInfPattern;
			case BattleTilePattern.VerticalInf:				return verticalInfPattern;
			case BattleTilePattern.PlusTwo:					return plusTwoPattern;
			case BattleTilePattern.PlusInf:					return plusInfPattern;
			case BattleTilePattern.DiagonalTwo:				return diagonalTwoPattern;
			case BattleTilePattern.DiagonalInf:				return diagonalInfPattern;
			case BattleTilePattern.HorizontalThreeInf:		return horizontalThreeInfPattern;
			case BattleTilePattern.HorizontalConeThree:		return horizontalConeThreePattern;
			case BattleTilePattern.HorizontalTwo:			return horizontalTwoPattern;
			case BattleTilePattern.CrabZillaSlam:			return crabzillaSlamPattern;
			case BattleTilePattern.HorizontalConeFour:		return horizontalConeFourPattern;
			case BattleTilePattern.HorizontalConeInf:		return horizontalConeInfPattern;
			case BattleTilePattern.CrabzillaCharge:			return crabzillaChargePattern;
			default:
				return null;
		}
	}
	public delegate List<Coord> BattleTilePatternDelegate(Coord startPos);

	private static List<Coord> stationaryPattern(Coord startPos)
	{
		return new List<Coord>();
	}

	private static List<Coord> starOnePattern(Coord startPos)
	{
		return starPattern(startPos, 1);
	}
	private static List<Coord> starTwoPattern(Coord startPos)
	{
		return starPattern(startPos, 2);
	}
	private static List<Coord> starThreePattern(Coord startPos)
	{
		return starPattern(startPos, 3);
	}

	private static List<Coord> squareOnePattern(Coord startPos)
	{
		return squarePattern(startPos, 1);
	}
	private static List<Coord> squareTwoPattern(Coord startPos)
	{
		return squarePattern(startPos, 2);
	}
	private static List<Coord> squareThreePattern(Coord startPos)
	{
		return squarePattern(startPos, 3);
	}

	/// <summary>
	/// plusPattern takes horizontal and vertical as band widths: 0 gives no band, 1 a single row or
	/// column through the start, and 3 three of them.
	/// </summary>
	private static List<Coord> horizontalInfPattern(Coord startPos)
	{
		return plusPattern(startPos, 0, 1, 0);
	}
	private static List<Coord> verticalInfPattern(Coord startPos)
	{
		return plusPattern(startPos, 0, 0, 1);
	}
	private static List<Coord> plusTwoPattern(Coord startPos)
	{
		return plusPattern(startPos, 2, 1, 1);
	}
	private static List<Coord> plusInfPattern(Coord startPos)
	{
		return plusPattern(startPos, 0, 1, 1);
	}

	private static List<Coord> diagonalTwoPattern(Coord startPos)
	{
		return diagonalPattern(startPos, 2);
	}
	private static List<Coord> diagonalInfPattern(Coord startPos)
	{
		return diagonalPattern(startPos, 0);
	}
	private static List<Coord> horizontalThreeInfPattern(Coord startPos)
	{
		return plusPattern(startPos, 0, 3, 0);
	}
	private static List<Coord> horizontalConeThreePattern(Coord startPos)
	{
		return horizontalConePattern(startPos, 3);
	}
	private static List<Coord> horizontalConeFourPattern(Coord startPos)
	{
		return horizontalConePattern(startPos, 4);
	}
	private static List<Coord> horizontalConeInfPattern(Coord startPos)
	{
		return horizontalConePattern(startPos, 0);
	}
	private static List<Coord> horizontalTwoPattern(Coord startPos)
	{
		return plusPattern(startPos, 2, 1, 0);
	}

	/// <summary>
	/// startPos is the top-left of a 4 by 2 footprint. The offsets x -1..4 and y -1..2 minus that
	/// footprint leave a ring of up to 16 cells.
	/// </summary>
	private static List<Coord> crabzillaSlamPattern(Coord startPos)
	{
		List<Coord> returnList = new List<Coord>();
		for (int x = -1; x <= 4; x++)
		{
			for (int y = -1; y <= 2; y++)
			{
				// Ignore tiles that are under the boss
				if (x > -1 && x < 4 && y > -1 && y < 2)
					continue;

				Coord newPos = new Coord(startPos.x + x, startPos.y + y);
				if (IsValidPos(newPos))
					returnList.Add(newPos);
			}
		}
		return returnList;
	}

	/// <summary>
	/// Covers the footprint's two rows at x offsets from -WIDTH to WIDTH, excluding the footprint
	/// columns 0..3, so the cells to the left and right of the boss.
	/// </summary>
	private static List<Coord> crabzillaChargePattern(Coord startPos)
	{
		List<Coord> returnList = new List<Coord>();
		for (int x = -Level.WIDTH; x <= Level.WIDTH; x++)
		{
			for (int y = 0; y <= 1; y++)
			{
				// Ignore tiles that are under the boss
				if (x > -1 && x < 4 && y > -1 && y < 2)
					continue;

				Coord newPos = new Coord(startPos.x + x, startPos.y + y);
				if (IsValidPos(newPos))
					returnList.Add(newPos);
			}
		}
		return returnList;
	}

	/// <summary>
	/// Ignores startPos and lists every board cell, the start included.
	/// </summary>
	private static List<Coord> globalPattern(Coord startPos)
	{
		List<Coord> returnList = new List<Coord>();
		for (int x = 0; x < Level.WIDTH; ++x)
		{
			for (int y = 0; y < Level.HEIGHT; ++y)
			{
				Coord newPos = new Coord(x, y);
				returnList.Add(newPos);
			}
		}
		return returnList;
	}

	/// <summary>
	/// Four axis cells at exactly size, plus a full square of radius size - 1. Example: size 1
	/// gives the four orthogonal neighbours, and size 2 gives those four at distance 2 plus 8
	/// neighbours, 12 cells.
	/// </summary>
	private static List<Coord> starPattern(Coord startPos, int size)
	{
		List<Coord> returnList = new List<Coord>();

		Coord pos;

		pos = new Coord(startPos.x - size, startPos.y);
		if (IsValidPos(pos))
			returnList.Add(pos);

		pos = new Coord(startPos.x + size, startPos.y);
		if (IsValidPos(pos))
			returnList.Add(pos);

		pos = new Coord(startPos.x, startPos.y - size);
		if (IsValidPos(pos))
			returnList.Add(pos);

		pos = new Coord(startPos.x, startPos.y + size);
		if (IsValidPos(pos))
			returnList.Add(pos);

		size -= 1;
		for (int x = -size; x <= size; x++)
		{
			for (int y = -size; y <= size; y++)
			{
				if (x == 0 && y == 0)
					continue;
				pos = new Coord(startPos.x + x, startPos.y + y);
				if (IsValidPos(pos))
					returnList.Add(pos);
			}
		}

		return returnList;
	}

	/// <summary>
	/// Gives (2 * size + 1)^2 - 1 cells before clipping; size 1 gives the 8 neighbours.
	/// </summary>
	private static List<Coord> squarePattern(Coord startPos, int size)
	{
		List<Coord> returnList = new List<Coord>();
		for (int x = -size; x <= size; x++)
		{
			for (int y = -size; y <= size; y++)
			{
				if (x == 0 && y == 0)
					continue;
				Coord pos = new Coord(startPos.x + x, startPos.y + y);
				if (IsValidPos(pos))
					returnList.Add(pos);
			}
		}
		return returnList;
	}

	/// <summary>
	/// Extends left and right, with the column at distance x spanning y offsets within x - 1.
	/// Example: size 3 gives 1 + 3 + 5 cells per side, 18 in all before clipping.
	/// </summary>
	private static List<Coord> horizontalConePattern(Coord startPos, int size)
	{
		List<Coord> returnList = new List<Coord>();

		if (size == 0)
			size = Level.WIDTH;

		for (int x = 1; x <= size; x++)
		{
			int yMod = x - 1;
			for (int y = -yMod; y <= yMod; y++)
			{
				Coord pos = new Coord(startPos.x + x, startPos.y + y);
				if (IsValidPos(pos))
					returnList.Add(pos);

				pos = new Coord(startPos.x - x, startPos.y + y);
				if (IsValidPos(pos))
					returnList.Add(pos);
			}
		}

		return returnList;
	}

	private static List<Coord> plusPattern(Coord startPos, int size, int horizontal, int vertical)
	{
		List<Coord> returnList = new List<Coord>();

		if (size == 0)
			size = Mathf.Max(Level.WIDTH, Level.HEIGHT); // Max of largest arena width/height

		// Row offsets run from -(h/2) to ceil(h/2) - 1, so h = 1 gives 0 only and h = 3 gives
		// -1..1. Here x is the row offset and y the step along the row. Example: PlusTwo at (3,2)
		// gives (1..5, 2) and (3, 0..4) without the centre, 8 cells.
		for (int x = -(horizontal / 2); x < (Mathf.CeilToInt(horizontal / 2f)); x++)
		{
			for (int y = -size; y <= size; y++)
			{
				if (y == 0 && x == 0)
					continue;

				Coord pos = new Coord(startPos.x + y, startPos.y + x);
				if (IsValidPos(pos))
					returnList.Add(pos);
			}
		}
		for (int x = -(vertical / 2); x < (Mathf.CeilToInt(vertical / 2f)); x++)
		{
			for (int y = -size; y <= size; y++)
			{
				if (y == 0 && x == 0)
					continue;

				Coord pos = new Coord(startPos.x + x, startPos.y + y);
				if (IsValidPos(pos))
					returnList.Add(pos);
			}
		}

		return returnList;
	}

	// Corners only
	private static List<Coord> diagonalPattern(Coord startPos, int size)
	{
		List<Coord> returnList = new List<Coord>();
		if (size == 0)
			size = Mathf.Max(Level.WIDTH, Level.HEIGHT); // Max of largest arena width/height

		// With size 2 this gives up to 8 cells, two per diagonal ray.
		for (int w = 1; w <= size; w++)
		{
			Coord pos = new Coord(startPos.x + w, startPos.y + w);
			if (IsValidPos(pos))
				returnList.Add(pos);
			pos = new Coord(startPos.x - w, startPos.y + w);
			if (IsValidPos(pos))
				returnList.Add(pos);
			pos = new Coord(startPos.x + w, startPos.y - w);
			if (IsValidPos(pos))
				returnList.Add(pos);
			pos = new Coord(startPos.x - w, startPos.y - w);
			if (IsValidPos(pos))
				returnList.Add(pos);
		}
		return returnList;
	}

}
