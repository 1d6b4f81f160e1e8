/*
 * Finds cheapest 8-way paths on a grid of walkable flags by a Dijkstra search. Grid stores the
 * flags; cells outside it read as blocked, and writes to them are ignored. Each findPath call
 * builds its own cost, predecessor and settled arrays, settles the cheapest open cell until end is
 * settled, then follows predecessors back from end.
 */
using System.Collections.Generic;

/// <summary>
/// Finds walkable paths on a small grid with 8-way steps (a diagonal step costs more than a straight
/// one, so straight paths are preferred).
/// </summary>
public class PathFinderHelper {
	/// <summary>
	/// Two straight steps (20) cost more than one diagonal (14), so from (0,0) the cell (1,1) is
	/// reached diagonally.
	/// </summary>
	const int STRAIGHT_COST = 10;
	const int DIAGONAL_COST = 14;

	public class Grid {
		public readonly int width;
		public readonly int height;
		bool[,] _walkable;

		public Grid(int width, int height) {
			this.width = width;
			this.height = height;
			_walkable = new bool[width, height];
		}

		public void Reset(bool walkable) {
			for (int x = 0; x < width; x++) {
				for (int y = 0; y < height; y++) {
					_walkable[x, y] = walkable;
				}
			}
		}

		public void SetWalkableAt(int x, int y, bool walkable) {
			if (IsInside(x, y)) {
				_walkable[x, y] = walkable;
			}
		}

		public void SetWalkableAt(Coord c, bool walkable) {
			SetWalkableAt(c.x, c.y, walkable);
		}

		public bool IsWalkableAt(Coord c) {
			return IsInside(c.x, c.y) && _walkable[c.x, c.y];
		}

		bool IsInside(int x, int y) {
			return x >= 0 && x < width && y >= 0 && y < height;
		}
	}

	public Grid grid;

	public PathFinderHelper(int width, int height) {
		grid = new Grid(width, height);
	}

	/// <summary>
	/// The path from start (first) to end (last), or an empty list when end can't be reached.
	/// </summary>
	public List<Coord> findPath(Coord start, Coord end) {
		List<Coord> path = new List<Coord>();
		// An endpoint outside the grid counts as blocked here, which keeps the later array
		// indexing in range.
		if (!grid.IsWalkableAt(start) || !grid.IsWalkableAt(end)) {
			return path;
		}
		int[,] cost = new int[grid.width, grid.height];
		Coord[,] from = new Coord[grid.width, grid.height];
		bool[,] done = new bool[grid.width, grid.height];
		for (int x = 0; x < grid.width; x++) {
			for (int y = 0; y < grid.height; y++) {
				// int.MaxValue marks an unreached cell, so the first cost found for it always
				// wins.
				cost[x, y] = int.MaxValue;
			}
		}
		cost[start.x, start.y] = 0;
		List<Coord> open = new List<Coord> { start };
		while (open.Count > 0) {
			int best = 0;
			for (int i = 1; i < open.Count; i++) {
				if (cost[open[i].x, open[i].y] < cost[open[best].x, open[best].y]) {
					best = i;
				}
			}
			Coord current = open[best];
			open.RemoveAt(best);
			// A cell is re-added whenever its cost drops, so older copies of it are skipped here.
			if (done[current.x, current.y]) {
				continue;
			}
			done[current.x, current.y] = true;
			if (current == end) {
				break;
			}
			for (int dX = -1; dX <= 1; dX++) {
				for (int dY = -1; dY <= 1; dY++) {
					Coord next = new Coord(current.x + dX, current.y + dY);
					// The done lookup runs only after IsWalkableAt has confirmed next is inside
					// the grid.
					if ((dX == 0 && dY == 0) || !grid.IsWalkableAt(next) || done[next.x, next.y]) {
						continue;
					}
					int nextCost = cost[current.x, current.y] + (dX != 0 && dY != 0 ? DIAGONAL_COST : STRAIGHT_COST);
					if (nextCost < cost[next.x, next.y]) {
						cost[next.x, next.y] = nextCost;
						from[next.x, next.y] = current;
						open.Add(next);
					}
				}
			}
		}
		if (!done[end.x, end.y]) {
			return path;
		}
		// When start equals end, this loop adds nothing and the path is just start.
		for (Coord c = end; c != start; c = from[c.x, c.y]) {
			path.Add(c);
		}
		path.Add(start);
		path.Reverse();
		return path;
	}
}
