using UnityEngine;
using System;

/// <summary>
/// A cell of a grid (the battle grid, the map's route points). Equal coordinates are one key in sets
/// and dictionaries.
/// </summary>
[Serializable]
public struct Coord {
	public int x;
	public int y;

	public Coord(int x, int y) {
		this.x = x;
		this.y = y;
	}

	public static int ManhattanDistance(Coord a, Coord b) {
		return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
	}

	public static float EuclidDistance(Coord a, Coord b) {
		int dX = a.x - b.x;
		int dY = a.y - b.y;
		return Mathf.Sqrt(dX * dX + dY * dY);
	}

	public static Coord operator +(Coord a, Coord b) {
		return new Coord(a.x + b.x, a.y + b.y);
	}

	public static Coord operator -(Coord a, Coord b) {
		return new Coord(a.x - b.x, a.y - b.y);
	}

	public static Coord operator *(Coord a, int n) {
		return new Coord(a.x * n, a.y * n);
	}

	public static bool operator ==(Coord a, Coord b) {
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(Coord a, Coord b) {
		return !(a == b);
	}

	public override bool Equals(object obj) {
		return obj is Coord && this == (Coord)obj;
	}

	public override int GetHashCode() {
		return x * 397 ^ y;
	}

	public override string ToString() {
		return string.Format("({0}, {1})", x, y);
	}
}
