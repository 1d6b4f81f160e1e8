/*
 * Orders coordinates by distance from a reference point, using either Manhattan distance or a
 * distance where a diagonal step counts as one move.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoordComparer : Comparer<Coord> {
	public Coord orig;
	public bool manhattan;

	public CoordComparer(Coord orig, bool manhattan) {
		this.orig = orig;
		this.manhattan = manhattan;
	}

	public override int Compare(Coord c1, Coord c2) { 
		if(manhattan) {
			return manhattanDistFromOrig(c1).CompareTo(manhattanDistFromOrig (c2));
		} else {
			return distFromOrig(c1).CompareTo(distFromOrig (c2));
		}
	}

	private int manhattanDistFromOrig(Coord c) {
      return Coord.ManhattanDistance(orig, c);
	}

	/// <summary>
	/// Takes diagonal steps while both deltas remain, then straight steps, which yields the larger
	/// delta; for example dX=3 and dY=1 gives 1 diagonal plus 2 straight = 3.
	/// </summary>
	private int distFromOrig(Coord c) {
		int dist = 0;
		int dX = Mathf.Abs(c.x - orig.x);
		int dY = Mathf.Abs(c.y - orig.y);
		while(dX + dY > 0) {
			if(dX > 0 && dY > 0) {
				dX--;
				dY--;
				dist++;
			} else if(dX > 0) {
				dX--;
				dist++;
			} else if(dY > 0) {
				dY--;
				dist++;
			}
		}
		return dist;
	}
}
