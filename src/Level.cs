/*
 * Holds an 8x5 tile grid with at most one entity per tile, plus a list of objective coordinates,
 * and helpers to place, move and remove entities. Pathfinding reuses one PathFinderHelper grid and
 * one CoordComparer. Each query resets that grid and marks walkability from the current entities,
 * so queries must not overlap. FindMovePath chains per-turn moves from GetValidMovesWithPath in a
 * depth-first search, trying moves nearest the goal first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Level {
	public const int WIDTH = 8;
	public const int HEIGHT = 5;
	public const int CENTER_ROW = 2;

	/// <summary>
	/// Indexed [x, y], with x below WIDTH and y below HEIGHT.
	/// </summary>
	public Tile[,] grid;
	public Type type;
	public List<Coord> objectives;

	public Level(Type type){
		this.type = type;
		this.grid = new Tile[WIDTH, HEIGHT];
		for (int y = 0; y < HEIGHT; y++){
			for (int x = 0; x < WIDTH; x++){
				this.grid[x,y] = new Tile(new Coord(x, y));
			}
		}
		objectives = new List<Coord>();

		pf = new PathFinderHelper(WIDTH, HEIGHT);
	}

	/// <summary>
	/// True for every type other than Battle and BossBattle, including Any.
	/// </summary>
	public bool puzzle {
		get {return type != Type.Battle && type != Type.BossBattle;}
	}

	#region Entity Actions

	/// <summary>
	/// An occupied target keeps its entity, and an error is only logged.
	/// </summary>
	public void SetEntity(Coord pos, Entity entity){
		if (grid[pos.x, pos.y].entity == null) {
			grid[pos.x, pos.y].entity = entity;
		} else {
			Debug.LogError ("Level - SetEntity - target position wasn't empty");
		}
	}

	public void SpawnEntity(Coord pos, Entity.Type entityType, string name) {
		if (grid[pos.x, pos.y].entity == null) {
			grid[pos.x, pos.y].entity = new Entity(entityType, name);
		} else {
			Debug.LogError ("Level - SpawnEntity - target position wasn't empty");
		}
	}

	public void MoveEntity(Coord from, Coord to) {
		// Returning early keeps a same-tile move from logging an error, since the target would
		// look occupied.
		if(from == to) {
			return;
		}

		if (grid[from.x, from.y].entity != null && grid[to.x, to.y].entity == null) {
			grid[to.x, to.y].entity = grid[from.x, from.y].entity;
			grid[from.x, from.y].entity = null;
		} else {
			Debug.LogError ("Level - MoveEntity - source position was empty or target position wasn't empty");
		}
	}

	public void RemoveEntity(Coord pos){
		if (grid[pos.x, pos.y].entity != null){
			grid[pos.x, pos.y].entity = null;
		}
		else Debug.LogError ("Level - RemoveEntity - target position was empty");
	}

	#endregion

	#region PathFinding
	PathFinderHelper pf;
	CoordComparer cc = new CoordComparer(new Coord(0, 0), false);

	/// <summary>
	/// With onlyObstacles only Obstacle entities block, otherwise any entity blocks. The ignored
	/// entity's tile stays open, and the start tile is forced open so its occupant does not block
	/// its own path.
	/// </summary>
	public List<Coord> FindPath (Coord startPos, Coord endPos, bool onlyObstacles = true, Entity ignoreEntity = null) {
		this.pf.grid.Reset(true);

		for (int x = 0; x < Level.WIDTH; x++) {
			for (int y = 0; y < Level.HEIGHT; y++) {
				if (ignoreEntity != null && ignoreEntity == grid[x, y].entity) {
					continue;
				}
				if (!IsWalkable(x, y, onlyObstacles)){ 
					this.pf.grid.SetWalkableAt(x, y, false);
				}
			}
		}
		this.pf.grid.SetWalkableAt(startPos.x, startPos.y, true);
		return this.pf.findPath(startPos, endPos);
	}

	public List<Coord> FindMovePath (BattleEntitySpec charSpec, Coord startPos, Coord endPos, int numTurns, bool onlyObstacles = true) {
		List<Coord> finalPath = new List<Coord>();
		// The shared comparer is aimed at the goal so each turn's moves are tried nearest-first.
		this.cc.orig = endPos;
		this.cc.manhattan = charSpec.PrefersManhatten;
		FindMovePathRec(ref finalPath, charSpec, startPos, endPos, numTurns, onlyObstacles);
		// The recursion appends the goal first and each intermediate move while unwinding. For
		// example, S to A to B to E builds [E, B, A] and reverses it to [A, B, E], one destination
		// per turn, without startPos.
		finalPath.Reverse();
		return finalPath;
	}

	/// <summary>
	/// numTurns is the number of turns left; with 1 left it only checks whether the goal is
	/// directly reachable. Tiles are appended only on success, so failed branches leave path
	/// unchanged.
	/// </summary>
	private bool FindMovePathRec (ref List<Coord> path, BattleEntitySpec charSpec, Coord startPos, Coord endPos, int numTurns, bool onlyObstacles = true) {
		List<Coord> validMoves = GetValidMoves(charSpec, startPos, onlyObstacles);
		validMoves.Sort(this.cc);
		if(validMoves.Contains(endPos)) {
			path.Add(endPos);
			return true;
		}
		if(numTurns > 1) {
			foreach(Coord move in validMoves) {
				if(FindMovePathRec(ref path, charSpec, move, endPos, numTurns - 1, onlyObstacles)) {
					path.Add(move);
					return true;
				}
			}
		}
		return false;
	}

	public List<Coord> GetValidMoves(BattleEntitySpec charSpec, Coord startPos, bool onlyObstacles = true) {
		return GetValidMovesWithPath(charSpec, startPos, onlyObstacles).ConvertAll<Coord>((CoordWithPath coordWithPath) => {
			return coordWithPath.coord;
		});
	}

	/// <summary>
	/// The grid starts fully blocked and only walkable candidate moves plus the start are opened,
	/// so routes may pass only through tiles the entity could move to.
	/// </summary>
	public List<CoordWithPath> GetValidMovesWithPath(BattleEntitySpec charSpec, Coord startPos, bool onlyObstacles = true) {
		HashSet<Coord> pathEnds = new HashSet<Coord>();
		List<CoordWithPath> pathsByEnd = new List<CoordWithPath>();

		//get all coords within raw distance and w/ proper direction
		List<Coord> moves = charSpec.GetMoves (startPos);

		//update the pathfinding helper to represent all valid obstacles
		this.pf.grid.Reset(false);
		foreach(Coord coord in moves) {
			if(IsWalkable(coord, onlyObstacles)){ 
				this.pf.grid.SetWalkableAt(coord, true);
			}
		}
		this.pf.grid.SetWalkableAt(startPos, true);

		//use path finder w/ updated obstacles to acquire valid moves
		foreach(Coord coord in moves) {
			// Tiles already recorded as part of an earlier route are not searched again.
			if(!this.pf.grid.IsWalkableAt(coord) || pathEnds.Contains(coord)) {
				continue;
			}
			List<Coord> path = this.pf.findPath(startPos, coord);
			// Every tile on the route is recorded with the prefix leading to it, so one search
			// yields routes for all intermediate tiles.
			for(int i = 0; i < path.Count; i++) {
				Coord endCoord = path[i];
				if(pathEnds.Add(endCoord)) {
					pathsByEnd.Add(new CoordWithPath(endCoord, path.GetRange(0, i + 1)));
				}
			}
		}

		return pathsByEnd;
	}

	#endregion PathFinding

	#region Utility

	public bool IsWalkable(Coord c, bool onlyObstacles = true) {
		return IsWalkable(c.x, c.y, onlyObstacles);
	}

	public bool IsWalkable(int x, int y, bool onlyObstacles = true) {
		Entity entity = grid[x, y].entity;
		if(onlyObstacles) {
			return entity == null || entity.type != Entity.Type.Obstacle;
		} else {
			return entity == null;
		}
	}

	#endregion Utility
	
	#region Sub Classes

	public class Tile {
		public Coord pos;
		public Entity entity;

		public Tile (Coord pos) {
			this.pos = pos;
		}

		public Tile (Coord pos, Entity entity) {
			this.pos = pos;
			this.entity = entity;
		}
	}

	public class Entity {
	
		public enum Type { Character, Enemy, Obstacle, None }
		
		public Type type;
		public string name;
		
		public Entity (Type type, string name = "") {
			this.type = type;
			this.name = name;
		}
		
		/// <summary>
		/// Returns the first letter of the name, or of the type name when the name is empty, so an
		/// Enemy with no name gives "E". The name must not be null.
		/// </summary>
		public string shortName {
			get {
				if (name == string.Empty)
					return type.ToString().Substring(0, 1);
				else return name.Substring(0, 1);
			}
		}
		
		public override string ToString ()
		{
			return string.Format ("[Entity: {0}]", shortName);
		}
		
	}

	#endregion Sub Classes
	
	public enum Type {Battle, BossBattle, PuzzlePlatforms, PuzzleAvoid, PuzzleBarrels, PuzzleTotems, PuzzleIslands, PuzzleCrabs, Any}
}
