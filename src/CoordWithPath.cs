/*
 * Pairs a Coord with a list of Coords, and bases equality, hashing and the == and != operators on
 * the coord alone, so two values with different paths count as the same key.
 */
using UnityEngine;
using System.Collections.Generic;

public struct CoordWithPath {
	public readonly Coord coord;
	public readonly List<Coord> path;

	public CoordWithPath(Coord coord, List<Coord> path){
		this.coord = coord;
		this.path = path;
	}

	//Overrides
	public override int GetHashCode(){
		return coord.GetHashCode();
	}

	public override bool Equals(System.Object obj){
		if (!(obj is CoordWithPath)) return false;
		CoordWithPath pp = (CoordWithPath) obj;

		return coord.Equals(pp.coord);
	}

	public bool Equals(CoordWithPath p){
		return coord.Equals(p.coord);
	}

	public override string ToString(){
		// Shows the path only by its count, so a three-entry path ends the string with :3.
		return string.Format("{0}:{1}", coord.ToString(), path.Count);
	}

	public static bool operator ==(CoordWithPath a, CoordWithPath b){
		if(System.Object.ReferenceEquals(a, b)) return true;
		return a.coord == b.coord;
	}

	public static bool operator !=(CoordWithPath a, CoordWithPath b){
		return !(a.coord == b.coord);
	}
}
