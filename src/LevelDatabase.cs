/*
 * Keeps level entries (type and id) in a serialized list, mirrored into an id-keyed dictionary
 * that OnEnable rebuilds because it is not serialized. Levels are read from Resources text files
 * into Level objects. A duplicate id makes Dictionary.Add throw.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class LevelDatabase : ScriptableObject {
	public const string RESOURCES_PATH = "Levels";
	const string ASSETS_PATH = "Assets/Data/Resources/Levels";

	public List<Entry> dbList;
	private Dictionary<string, Entry> _db;

	public string currentId = string.Empty;
	
	public LevelDatabase() {}

	public void Clear(){
		// Ensures both collections exist before they are cleared.
		OnEnable();
		dbList.Clear();
		_db.Clear();
	}
	
	public void AddEntry(Entry entry){
		dbList.Add(entry);
		_db.Add(entry.id, entry);
	}
	
	public Entry GetEntry(string id){
		return _db[id];
	}
	
	public bool HasEntry(string id){
		return _db.ContainsKey(id);
	}

	private void OnEnable() {
		if(dbList == null) {
			dbList = new List<Entry>();
		}
		if(_db == null){
			_db = new Dictionary<string, Entry>();
			foreach(Entry entry in dbList){
				_db.Add(entry.id, entry);
			}
		}
	}

	public Level LoadRandomOfType (Level.Type t) {
		if(dbList != null) {
			List<Entry> matchingEntries = new List<Entry>();
			foreach(Entry entry in dbList){
				if(entry.type == t) {
					// The tutorial battle is never chosen at random.
					if(t == Level.Type.Battle && entry.id == "battle_tutorial"){
						continue;
					}
					matchingEntries.Add(entry);
				}
			}

			if(matchingEntries.Count > 0) {
				// Range's integer upper bound is exclusive, so any matching index can be picked. A
				// null list or no match returns null.
				return LoadLevel(matchingEntries[UnityEngine.Random.Range(0, matchingEntries.Count)]);
			}
		}
		return null;
	}

	public Level LoadLevel (string id) {
		return LoadLevel(GetEntry(id));
	}

	/// <summary>
	/// The first HEIGHT lines are comma-separated cells, one per column. For example,
	/// "Obstacle|rock,,Enemy|crab" fills columns 0 and 2 and leaves column 1 empty. Later lines
	/// hold space-separated "x,y" objectives. More than WIDTH cells in a row index past the grid.
	/// </summary>
	private static Level LoadLevel (Entry levelEntry) {
		string fileContents = (Resources.Load(levelEntry.ResourcePath) as TextAsset).text;
		int x = 0, y = 0;
		
		Level level = new Level(levelEntry.type);
		foreach (string line in fileContents.Split('\n')){
			if(y >= Level.HEIGHT){
				foreach(string coordString in line.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries)){
					level.objectives.Add(StringToCoord(coordString));
				}
			} else {
				foreach (string item in line.Split (',')){
					level.grid[x, y].entity = StringToEntity(item);
					x++;
				}
			}
			y++;
			x = 0;
		}
		return level;
	}
	
	private static Level.Entity StringToEntity (string entityData) {
		if(entityData == string.Empty) {
			return null;
		}
		string[] entityParts = entityData.Split('|');
		// A cell must contain a '|'; otherwise entityParts[1] is out of range.
		return new Level.Entity(ClassUtils.ParseEnum<Level.Entity.Type>(entityParts[0]), entityParts[1]);
	}

	private static Coord StringToCoord (string coordData) {
		string[] coordParts = coordData.Split(',');
		return new Coord(
			int.Parse(coordParts[0]),
			int.Parse(coordParts[1])
			);
	}
	
	[Serializable]
	public class Entry {
		public Level.Type type;
		public string id;

		public Entry (Level.Type type, string id){
			this.type = type;
			this.id = id;
		}
		
		public string ResourcePath {
			// Has no extension, as Resources.Load expects, so a Battle level "b1" maps to
			// "Levels/Battle/b1".
			get {return string.Format ("{0}/{1}/{2}", RESOURCES_PATH, type, id);}
		}

		public string AssetPath {
			get {return string.Format ("{0}/{1}/{2}.txt", ASSETS_PATH, type, id);}
		}

		public override string ToString () {
			return string.Format ("{0} - {1}", type, id);
		}
	}
}
