using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The Battle scene's controller: builds the grid and the level's entities, runs the player's turn
/// (dice, moves, skills) and the AI's, and ends the battle with its rewards.
/// </summary>
public class BattleManager : MonoBehaviour {
	public static BattleManager I;

	/// <summary>
	/// Entity prefabs live under this folder, named after the entity.
	/// </summary>
	const string ENTITIES_PATH = "Entities/";
	/// <summary>
	/// Enemy sets (BattleEntitySetSpec) live under this folder, one per board named after it, plus any
	/// set a map card names through battleParams.enemySetId.
	/// </summary>
	const string ENEMY_SETS_PATH = "EnemySets/";

	const float GEM_INTERVAL = 0.1f;
	const float AFTER_SKILL_DELAY = 0.5f;
	const float ENEMY_BANNER_TIME = 1f;
	const float REWARD_WAIT = 2.5f;
	const float LOSE_WAIT = 2f;

	public class BattleParams {
		public bool isExplore;
		public int boardId;
		public string levelId = string.Empty;
		public Level.Type levelType;
		public string enemySetId = string.Empty;
	}
	public static BattleParams battleParams = new BattleParams();

	public enum MoveType { Walk, Knockback, Instant }

	public delegate bool EntityFilter(BattleEntity entity);

	enum State { Setup, Rolling, PlayerInput, Busy, EnemyTurn, Over }

	public BattleUI battleUI;
	public DiceManager diceManager;
	public LevelDatabase levelDatabase;
	public BattleTile tilePrefab;
	public BattleEntityStatusUI statusUIPrefab;
	public tk2dSprite characterOutlinePrefab;
	public tk2dSprite enemyOutlinePrefab;
	public BattleMoveUI moveUIPrefab;
	public BattleGem gemPrefab;
	public BattleGold goldPrefab;
	public GameObject dieEffectPrefab;
	public GameObject barrelBreakPrefab;
	public BattleEffectsCollection defaultBattleEffects;

	public Level Lvl { get; private set; }

	/// <summary>
	/// AP that map cards add to each turn's dice in the battles of the current board.
	/// </summary>
	public static int mapCardAPBonus;

	public static void ClearMapCardBonuses() {
		mapCardAPBonus = 0;
	}

	BattleTile[,] _tiles;
	// The live rosters the AI reads; keys are unique per entity.
	readonly Dictionary<string, BattleCharacter> _characters = new Dictionary<string, BattleCharacter>();
	readonly Dictionary<string, BattleEnemy> _enemies = new Dictionary<string, BattleEnemy>();
	// Characters spawned during the battle that are not heroes (a decoy): on the board, not in the roster.
	readonly List<BattleCharacter> _summoned = new List<BattleCharacter>();
	// Entities taken off the board while paused, to come back through SetEntity.
	readonly List<BattleEntity> _away = new List<BattleEntity>();
	readonly List<BattleTile> _objectives = new List<BattleTile>();
	readonly List<BattleTile> _movableTiles = new List<BattleTile>();
	readonly List<BattleTile> _targetTiles = new List<BattleTile>();
	readonly List<BattleTile> _hitTiles = new List<BattleTile>();
	readonly List<BattleTile> _hoverHitTiles = new List<BattleTile>();

	IBattleAI _ai;
	BattleMoveUI _moveUI;
	State _state = State.Setup;
	bool _skippedTurn;
	int _ap;
	int _slainEnemies;
	int _nextEntityId;
	BattleCharacter _selected;
	BattleSkill _selectedSkill;
	BattleTile _hoverTile;

	public void Awake() {
		I = this;
	}

	public void OnDestroy() {
		if( I == this ) {
			I = null;
		}
	}

	IEnumerator Start() {
		BuildGrid();
		_moveUI = Instantiate(moveUIPrefab);
		Lvl = LoadLevel();

		// Leaving the battle before it ends counts as a loss (the pause menu warns of it).
		GM.SG.battleState = LostState;
		GM.SG.SaveToDisk();

		SpawnLevelEntities();
		foreach( Coord pos in Lvl.objectives ) {
			BattleTile tile = GetTile(pos);
			tile.SetObjective();
			if( Lvl.type == Level.Type.PuzzleCrabs ) {
				// The crabs' objectives are traps that stick a crab for good
				tile.status.Apply(BattleTileStatus.Effect.CrabTrap, new StatusEffectParams(Level.Entity.Type.None));
			} else {
				_objectives.Add(tile);
			}
		}

		switch( Lvl.type ) {
		case Level.Type.PuzzleAvoid:
			// The puzzle checks each hero's first AoE skill, unlocked or not
			foreach( BattleCharacter character in _characters.Values ) {
				BattleSkillSpec aoe = Array.Find(character.charSpec.skills, spec => spec.IsAoE);
				if( aoe != null && !character.skills.Exists(skill => skill.spec.IsAoE) ) {
					BattleSkill skill = character.gameObject.AddComponent<BattleSkill>();
					skill.owner = character;
					skill.spec = aoe;
					character.skills.Add(skill);
				}
			}
			_ai = gameObject.AddComponent<PuzzleAvoidAI>();
			break;
		case Level.Type.PuzzleBarrels:
			_ai = gameObject.AddComponent<PuzzleBarrelsAI>();
			break;
		default:
			_ai = gameObject.AddComponent<BattleAI>();
			break;
		}
		_ai.Init(this, _characters, _enemies, new List<BattleTile>(_objectives));

		// Lets the AI's Start run before its first turn
		yield return 0;

		if( _ai.SkipFirst ) {
			_skippedTurn = true;
			_state = State.EnemyTurn;
			StartCoroutine(_ai.StartTurn(true));
		} else {
			PlayerTurn();
		}
	}

	#region Setup

	void BuildGrid() {
		_tiles = new BattleTile[Level.WIDTH, Level.HEIGHT];
		for( int y = 0; y < Level.HEIGHT; y++ ) {
			for( int x = 0; x < Level.WIDTH; x++ ) {
				BattleTile tile = Instantiate(tilePrefab);
				tile.name = "Tile_" + x + "_" + y;
				tile.transform.SetParent(transform, false);
				// Centred on the manager; y = 0 is the top row
				tile.transform.localPosition = new Vector3((x - (Level.WIDTH - 1) / 2f) * BattleTile.TILE_WIDTH, ((Level.HEIGHT - 1) / 2f - y) * BattleTile.TILE_HEIGHT, 0f);
				tile.gridPos = new Coord(x, y);
				tile.tileSprite.SortingOrder = BattleTileUtils.CalcSortingOrder(tile.gridPos, BattleTileUtils.SortingOrderLayer.Tile);
				_tiles[x, y] = tile;
			}
		}
	}

	Level LoadLevel() {
		if( levelDatabase.HasEntry(battleParams.levelId) ) {
			return levelDatabase.LoadLevel(battleParams.levelId);
		}
		Level.Type type = battleParams.isExplore ? battleParams.levelType : Level.Type.Battle;
		if( type == Level.Type.Any ) {
			type = (Level.Type)UnityEngine.Random.Range((int)Level.Type.PuzzlePlatforms, (int)Level.Type.Any);
		}
		return levelDatabase.LoadRandomOfType(type);
	}

	// The battle's own set if it names one, else its board's.
	BattleEntitySetSpec LoadEnemySet() {
		string setId = string.IsNullOrEmpty(battleParams.enemySetId) ? GM.BOARDS[battleParams.boardId] : battleParams.enemySetId;
		return Resources.Load<BattleEntitySetSpec>(ENEMY_SETS_PATH + setId);
	}

	/// <summary>
	/// Replaces the level's cells by live entities: unnamed character cells take the heroes in order,
	/// unnamed enemy cells an enemy of the battle's set.
	/// </summary>
	void SpawnLevelEntities() {
		List<KeyValuePair<Coord, Level.Entity>> cells = new List<KeyValuePair<Coord, Level.Entity>>();
		for( int y = 0; y < Level.HEIGHT; y++ ) {
			for( int x = 0; x < Level.WIDTH; x++ ) {
				if( Lvl.grid[x, y].entity != null ) {
					cells.Add(new KeyValuePair<Coord, Level.Entity>(new Coord(x, y), Lvl.grid[x, y].entity));
					Lvl.grid[x, y].entity = null;
				}
			}
		}

		BattleEntitySetSpec enemySet = null;
		int heroIndex = 0;
		foreach( KeyValuePair<Coord, Level.Entity> cell in cells ) {
			string entityName = cell.Value.name;
			if( entityName == string.Empty ) {
				if( cell.Value.type == Level.Entity.Type.Character ) {
					entityName = GM.CHARACTERS[heroIndex++];
				} else if( cell.Value.type == Level.Entity.Type.Enemy ) {
					if( enemySet == null ) {
						enemySet = LoadEnemySet();
					}
					entityName = enemySet.PickRandom();
				}
			}
			CreateEntity(entityName, cell.Key);
		}
	}

	void CreateEntity(string entityName, Coord pos) {
		GameObject prefab = Resources.Load<GameObject>(ENTITIES_PATH + entityName);
		GameObject go = Instantiate(prefab);
		go.name = entityName;
		BattleEntity entity = go.GetComponent<BattleEntity>();
		if( entity.entityType != Level.Entity.Type.Obstacle ) {
			entity.AssignStatusUI(Instantiate(statusUIPrefab));
		}
		BattleTile tile = GetTile(pos);
		PlaceOnGrid(entity, pos);
		entity.PerformMove(tile);
		AssignOutline(entity, tile);
		AddToRoster(entity);
	}

	/// <summary>
	/// One outline sprite under each tile of the entity's footprint, moving with the entity.
	/// </summary>
	void AssignOutline(BattleEntity entity, BattleTile tile) {
		tk2dSprite prefab = entity.entityType == Level.Entity.Type.Enemy ? enemyOutlinePrefab : characterOutlinePrefab;
		List<Coord> footprint = entity.FootprintAtPos(tile.gridPos);
		tk2dSprite[] outline = new tk2dSprite[footprint.Count];
		for( int i = 0; i < footprint.Count; i++ ) {
			outline[i] = Instantiate(prefab);
			BattleTile footprintTile = GetTile(footprint[i]);
			outline[i].transform.position = (footprintTile != null ? footprintTile : tile).transform.position;
			outline[i].transform.SetParent(entity.transform, true);
			outline[i].SortingOrder = BattleTileUtils.CalcSortingOrder(tile.gridPos, BattleTileUtils.SortingOrderLayer.Tile) + 1;
		}
		entity.AssignOutline(outline);
	}

	#endregion

	#region Board

	public BattleTile GetTile(Coord pos) {
		return BattleTileUtils.IsValidPos(pos) ? _tiles[pos.x, pos.y] : null;
	}

	/// <summary>
	/// A tile an entity may be moved to: on the board and holding nothing.
	/// </summary>
	public bool IsTileWalkable(Coord pos) {
		return BattleTileUtils.IsValidPos(pos) && Lvl.IsWalkable(pos, false);
	}

	void PlaceOnGrid(BattleEntity entity, Coord pos) {
		foreach( Coord c in entity.FootprintAtPos(pos) ) {
			if( !BattleTileUtils.IsValidPos(c) ) {
				continue;
			}
			if( Lvl.grid[c.x, c.y].entity == null ) {
				Lvl.SetEntity(c, new Level.Entity(entity.entityType, entity.entityName));
			}
			GetTile(c).SetEntity(entity);
		}
	}

	void TakeOffGrid(BattleEntity entity) {
		foreach( BattleTile tile in _tiles ) {
			if( tile.currentEntity == entity ) {
				tile.ClearEntity();
				if( Lvl.grid[tile.gridPos.x, tile.gridPos.y].entity != null ) {
					Lvl.RemoveEntity(tile.gridPos);
				}
			}
		}
	}

	void AddToRoster(BattleEntity entity) {
		BattleCharacter character = entity as BattleCharacter;
		if( character != null ) {
			string key = character.gameObject.name;
			if( Array.IndexOf(GM.CHARACTERS, key) >= 0 && !_characters.ContainsKey(key) ) {
				_characters[key] = character;
			} else if( !_summoned.Contains(character) ) {
				_summoned.Add(character);
			}
		}
		BattleEnemy enemy = entity as BattleEnemy;
		if( enemy != null && !_enemies.ContainsValue(enemy) ) {
			_enemies[enemy.entityName + "_" + _nextEntityId++] = enemy;
		}
	}

	void RemoveFromRoster(BattleEntity entity) {
		foreach( string key in _characters.Where(pair => pair.Value == entity).Select(pair => pair.Key).ToList() ) {
			_characters.Remove(key);
		}
		foreach( string key in _enemies.Where(pair => pair.Value == entity).Select(pair => pair.Key).ToList() ) {
			_enemies.Remove(key);
		}
		_summoned.Remove(entity as BattleCharacter);
	}

	List<BattleEntity> LiveEntities() {
		List<BattleEntity> entities = new List<BattleEntity>();
		entities.AddRange(_characters.Values.Cast<BattleEntity>());
		entities.AddRange(_summoned.Cast<BattleEntity>());
		entities.AddRange(_enemies.Values.Cast<BattleEntity>());
		return entities;
	}

	public void MoveEntity(BattleEntity entity, Coord pos, MoveType moveType, Action callback = null) {
		StartCoroutine(MoveEntityRoutine(entity, pos, moveType, callback));
	}

	public void MoveEntity(BattleEntity entity, BattleTile tile, MoveType moveType) {
		MoveEntity(entity, tile.gridPos, moveType);
	}

	public IEnumerator MoveEntityRoutine(BattleEntity entity, Coord pos, MoveType moveType, Action callback) {
		return MoveRoutine(entity, pos, moveType, moveType == MoveType.Walk ? WalkPath(entity, pos) : null, callback);
	}

	List<Coord> WalkPath(BattleEntity entity, Coord pos) {
		bool onlyObstacles = entity is BattleCharacter || entity.isLarge;
		foreach( CoordWithPath move in Lvl.GetValidMovesWithPath(entity.entitySpec, entity.gridPos, onlyObstacles) ) {
			if( move.coord == pos ) {
				return move.path;
			}
		}
		List<Coord> path = Lvl.FindPath(entity.gridPos, pos);
		return path.Count > 0 ? path : new List<Coord> { entity.gridPos, pos };
	}

	/// <summary>
	/// The entity holds its destination on the board from the start of the move, so other moves and
	/// hits see it there; a walk visits each tile of its path and stops early on its entity's death or
	/// when a tile leaves it unable to move.
	/// </summary>
	IEnumerator MoveRoutine(BattleEntity entity, Coord pos, MoveType moveType, List<Coord> path, Action callback) {
		if( entity.gridPos != pos ) {
			TakeOffGrid(entity);
			PlaceOnGrid(entity, pos);
			BattleTile tile = GetTile(pos);
			switch( moveType ) {
			case MoveType.Instant:
				entity.PerformMove(tile);
				tile.EntityVisited(entity);
				break;
			case MoveType.Knockback:
				yield return StartCoroutine(entity.KnockbackAnim(tile));
				if( !entity.isDead ) {
					tile.EntityVisited(entity);
				}
				break;
			default:
				yield return StartCoroutine(entity.StartWalk());
				for( int i = 1; i < path.Count; i++ ) {
					BattleTile step = GetTile(path[i]);
					yield return StartCoroutine(entity.WalkAnim(step));
					bool last = i == path.Count - 1;
					if( !last && step.currentEntity != null ) {
						continue;
					}
					step.EntityVisited(entity);
					if( entity.isDead ) {
						break;
					}
					if( !last && !entity.status.CanMoveWithStatus() ) {
						TakeOffGrid(entity);
						PlaceOnGrid(entity, step.gridPos);
						break;
					}
				}
				yield return StartCoroutine(entity.EndWalk(entity.isDead));
				break;
			}
			if( !entity.isDead && entity.entityType == Level.Entity.Type.Character ) {
				BattleTile objective = GetTile(entity.gridPos);
				if( _objectives.Remove(objective) ) {
					objective.CompleteObjective();
					if( Lvl.type == Level.Type.PuzzleIslands ) {
						objective.status.Apply(BattleTileStatus.Effect.IslandsVisited, new StatusEffectParams(Level.Entity.Type.None));
					}
				}
			}
		}
		if( callback != null ) {
			callback();
		}
	}

	/// <summary>
	/// Takes the entity off the board. With leaveRoster it also leaves the battle's roster: a death
	/// (an enemy's counts for the rewards) or a paused entity that vanishes until SetEntity brings it
	/// back; without it only the board forgets it (an obstacle, which the caller destroys).
	/// </summary>
	public void RemoveEntity(BattleEntity entity, bool leaveRoster = true) {
		TakeOffGrid(entity);
		if( !leaveRoster ) {
			return;
		}
		if( entity == _selected ) {
			Deselect();
		}
		RemoveFromRoster(entity);
		if( entity.status.Has(BattleEntityStatus.Effect.Paused) ) {
			_away.Add(entity);
			return;
		}
		BattleEnemy enemy = entity as BattleEnemy;
		if( enemy != null ) {
			int count = enemy.enemySpec.boss ? GM.ENEMY_NUM_FOR_BOSS : 1;
			_slainEnemies += count;
			if( !Lvl.puzzle ) {
				DropGold(GetTile(enemy.gridPos), count * GM.BASE_GOLD_PER_ENEMY);
			}
		}
	}

	public void SpawnEntity(string entityName, Coord pos) {
		CreateEntity(entityName, pos);
	}

	public void SpawnEntity(string entityName, BattleTile tile) {
		SpawnEntity(entityName, tile.gridPos);
	}

	/// <summary>
	/// Puts an entity that was taken off the board back on the tile and in the roster.
	/// </summary>
	public void SetEntity(BattleEntity entity, BattleTile tile, bool show) {
		_away.Remove(entity);
		TakeOffGrid(entity);
		PlaceOnGrid(entity, tile.gridPos);
		entity.PerformMove(tile);
		AddToRoster(entity);
		entity.gameObject.SetActive(show);
		if( show ) {
			entity.ShowStatus(true);
		}
	}

	public bool IsEnemyAlone() {
		return _enemies.Count == 1;
	}

	public void HealEntity(string entityName, int amount) {
		foreach( BattleEntity entity in LiveEntities() ) {
			if( entity.entityName == entityName ) {
				entity.Heal(amount);
				return;
			}
		}
	}

	public void HealAllCharacters(int amount) {
		foreach( BattleCharacter character in _characters.Values.ToList() ) {
			character.Heal(amount);
		}
	}

	public BattleEnemy FindNearestEnemy(Coord pos, EntityFilter filter) {
		BattleEnemy nearest = null;
		int nearestDist = int.MaxValue;
		foreach( BattleEnemy enemy in _enemies.Values ) {
			if( enemy.isDead || (filter != null && !filter(enemy)) ) {
				continue;
			}
			int dist = Coord.ManhattanDistance(pos, enemy.gridPos);
			if( dist < nearestDist ) {
				nearestDist = dist;
				nearest = enemy;
			}
		}
		return nearest;
	}

	public void ClearAllFrenzyUnwalkable() {
		foreach( BattleTile tile in _tiles ) {
			tile.status.Clear(BattleTileStatus.Effect.RedbeardFrenzyUnwalkable);
		}
	}

	/// <summary>
	/// Stepping twice on an island starts the walk again: the level is played anew.
	/// </summary>
	public void IslandsRestart() {
		if( _state == State.Over ) {
			return;
		}
		_state = State.Over;
		GM.AM.ReloadLevel();
	}

	#endregion

	#region Targets

	/// <summary>
	/// Marks the skill's valid targets from sourcePos and, when the hit area doesn't depend on the
	/// target, the hit area; HideTargets undoes exactly what was marked.
	/// </summary>
	public void ShowTargets(Coord sourcePos, BattleSkill skill) {
		HideTargets(sourcePos, skill);
		if( skill.spec.targetType == BattleTargetType.Self ) {
			_targetTiles.Add(GetTile(sourcePos));
		} else {
			foreach( Coord pos in skill.spec.GetTargets(sourcePos) ) {
				BattleTile tile = GetTile(pos);
				if( skill.CheckTarget(tile) ) {
					_targetTiles.Add(tile);
				}
			}
		}
		foreach( BattleTile tile in _targetTiles ) {
			tile.SetTargetable();
		}
		if( skill.spec.IsAoE && (skill.spec.targetType == BattleTargetType.Local || skill.spec.targetType == BattleTargetType.Self) ) {
			Highlight(_hitTiles, skill.spec.GetHits(sourcePos, sourcePos));
		}
	}

	public void HideTargets(Coord sourcePos, BattleSkill skill) {
		ClearHighlight(_hoverHitTiles);
		ClearHighlight(_hitTiles);
		foreach( BattleTile tile in _targetTiles ) {
			tile.ClearTargetable();
		}
		_targetTiles.Clear();
	}

	void Highlight(List<BattleTile> highlighted, List<Coord> hits) {
		foreach( Coord pos in hits.Distinct() ) {
			BattleTile tile = GetTile(pos);
			if( tile != null ) {
				tile.SetAttackMoveHighlight(true);
				highlighted.Add(tile);
			}
		}
	}

	void ClearHighlight(List<BattleTile> highlighted) {
		foreach( BattleTile tile in highlighted ) {
			tile.ClearAttackMoveHighlight(true);
		}
		highlighted.Clear();
	}

	#endregion

	#region Player turn

	void PlayerTurn() {
		_state = State.Rolling;
		_ap = 0;
		battleUI.UpdateAP(_ap, false);
		battleUI.EndTurnInteractable = false;
		battleUI.ShowBanner(GM.L._("Battle.YourTurnU"));
		battleUI.diceUI.clickAction = RollDice;
		battleUI.diceUI.ShowDiceAnimated();
	}

	void RollDice() {
		if( _state != State.Rolling ) {
			return;
		}
		_state = State.Busy;
		battleUI.diceUI.HideDice();
		diceManager.StartRoll(DiceRolled, true);
	}

	void DiceRolled(int d1, int d2) {
		battleUI.ShowDiceValues(d1, d2);
		StartCoroutine(DeliverAP(d1, d2));
	}

	/// <summary>
	/// Each AP of the dice (and of the map cards' bonus) flies as a gem from the dice to the AP icon
	/// and counts when it lands.
	/// </summary>
	IEnumerator DeliverAP(int d1, int d2) {
		List<Vector3> gems = new List<Vector3>();
		for( int i = 0; i < DiceManager.BATTLE_DICE_VALUE_MAP[d1]; i++ ) {
			gems.Add(diceManager.d1WorldPos);
		}
		for( int i = 0; i < DiceManager.BATTLE_DICE_VALUE_MAP[d2]; i++ ) {
			gems.Add(diceManager.d2WorldPos);
		}
		if( mapCardAPBonus > 0 ) {
			battleUI.ShowBannerWithDiceBonus(GM.L._("Battle.DiceBonusU"), "+" + mapCardAPBonus);
			for( int i = 0; i < mapCardAPBonus; i++ ) {
				gems.Add(i % 2 == 0 ? diceManager.d1WorldPos : diceManager.d2WorldPos);
			}
		}

		int flying = 0;
		foreach( Vector3 pos in gems ) {
			BattleGem gem = Instantiate(gemPrefab, pos, Quaternion.identity);
			flying++;
			gem.Spawn(delegate() {
				_ap++;
				battleUI.UpdateAP(_ap, true);
				flying--;
				Destroy(gem.gameObject);
			});
			yield return new WaitForSeconds(GEM_INTERVAL);
		}
		while( flying > 0 ) {
			yield return 0;
		}
		diceManager.HideDice();
		battleUI.EndTurnInteractable = true;
		_state = State.PlayerInput;
	}

	public void Update() {
		if( _state != State.PlayerInput || GM.paused ) {
			return;
		}
		BattleTile tile = TileAt(Input.mousePosition);
		UpdateHover(tile);
		if( tile != null && Input.GetMouseButtonUp(0) ) {
			ClickTile(tile);
		}
	}

	/// <summary>
	/// The tile under a screen position; none off the board, where the battle UI sits.
	/// </summary>
	BattleTile TileAt(Vector3 screenPos) {
		Camera cam = Camera.main;
		if( cam == null ) {
			return null;
		}
		Vector3 worldPos = cam.ScreenToWorldPoint(screenPos);
		foreach( BattleTile tile in _tiles ) {
			Vector3 d = worldPos - tile.transform.position;
			if( Mathf.Abs(d.x) <= BattleTile.TILE_WIDTH / 2f && Mathf.Abs(d.y) <= BattleTile.TILE_HEIGHT / 2f ) {
				return tile;
			}
		}
		return null;
	}

	void UpdateHover(BattleTile tile) {
		if( tile == _hoverTile ) {
			return;
		}
		_hoverTile = tile;
		ClearHighlight(_hoverHitTiles);
		_moveUI.hideMoveCost();
		if( tile == null ) {
			return;
		}
		if( _selectedSkill != null ) {
			if( tile.targetable && _selectedSkill.spec.IsAoE && _selectedSkill.spec.targetType != BattleTargetType.Local && _selectedSkill.spec.targetType != BattleTargetType.Self ) {
				Highlight(_hoverHitTiles, _selectedSkill.spec.GetHits(_selected.gridPos, tile.gridPos));
			}
		} else if( _selected != null && tile.movablePath != null ) {
			BattleMoveUI.Status status = tile.moveCost < 0 ? BattleMoveUI.Status.NoPath : (tile.moveCost > _ap ? BattleMoveUI.Status.NoAP : BattleMoveUI.Status.Valid);
			_moveUI.showMoveCost(tile, status);
		}
	}

	void ClickTile(BattleTile tile) {
		if( _selectedSkill != null ) {
			if( tile.targetable ) {
				UseSelectedSkill(tile);
			} else {
				// A click elsewhere cancels
				DeselectSkill();
				ShowMoves();
			}
			return;
		}
		BattleCharacter character = tile.currentEntity as BattleCharacter;
		if( character != null && _characters.ContainsValue(character) ) {
			SelectCharacter(character);
		} else if( _selected != null && tile.movablePath != null ) {
			MoveSelected(tile);
		} else {
			Deselect();
		}
	}

	void SelectCharacter(BattleCharacter character) {
		Deselect();
		_selected = character;
		character.SetOutline();
		character.ShowStatus(false);
		battleUI.ShowSkills(character, _ap);
		ShowMoves();
	}

	void Deselect() {
		if( _selectedSkill != null ) {
			DeselectSkill();
		}
		ClearMoves();
		battleUI.ClearSkills();
		if( _selected != null ) {
			_selected.ClearOutline();
			_selected.HideStatus();
			_selected = null;
		}
	}

	/// <summary>
	/// Marks the selected hero's moves: tiles it can reach cost their moveCost, tiles of its pattern
	/// it can't reach show NoPath.
	/// </summary>
	void ShowMoves() {
		ClearMoves();
		if( _selected == null || !_selected.status.CanMoveWithStatus() ) {
			return;
		}
		foreach( CoordWithPath move in Lvl.GetValidMovesWithPath(_selected.charSpec, _selected.gridPos) ) {
			BattleTile tile = GetTile(move.coord);
			if( tile.currentEntity == null ) {
				tile.SetMovable(move.path);
				_movableTiles.Add(tile);
			}
		}
		foreach( Coord pos in _selected.charSpec.GetMoves(_selected.gridPos) ) {
			BattleTile tile = GetTile(pos);
			if( tile.currentEntity == null && !_movableTiles.Contains(tile) ) {
				tile.SetMovable(new List<Coord>());
				_movableTiles.Add(tile);
			}
		}
	}

	void ClearMoves() {
		foreach( BattleTile tile in _movableTiles ) {
			tile.ClearMovable();
		}
		_movableTiles.Clear();
		_moveUI.hideMoveCost();
		_hoverTile = null;
	}

	void MoveSelected(BattleTile tile) {
		if( tile.moveCost < 0 || tile.moveCost > _ap ) {
			return;
		}
		_ap -= tile.moveCost;
		battleUI.UpdateAP(_ap, false);
		BattleCharacter character = _selected;
		List<Coord> path = tile.movablePath;
		Deselect();
		_state = State.Busy;
		StartCoroutine(MoveSelectedRoutine(character, tile.gridPos, path));
	}

	IEnumerator MoveSelectedRoutine(BattleCharacter character, Coord pos, List<Coord> path) {
		yield return StartCoroutine(MoveRoutine(character, pos, MoveType.Walk, path, null));
		if( CheckEnd() ) {
			yield break;
		}
		_state = State.PlayerInput;
		if( !character.isDead ) {
			SelectCharacter(character);
		}
	}

	public void SelectSkill(BattleSkill skill) {
		if( _state != State.PlayerInput || GM.paused || skill == null || skill.owner != _selected ) {
			return;
		}
		if( skill == _selectedSkill ) {
			DeselectSkill();
			ShowMoves();
			return;
		}
		if( skill.cooldownLeft > 0 || skill.spec.Cost > _ap || !_selected.status.CanUseSkillsWithStatus() ) {
			return;
		}
		if( _selectedSkill != null ) {
			DeselectSkill();
		}
		ClearMoves();
		_selectedSkill = skill;
		if( skill.ui != null ) {
			skill.ui.Select();
		}
		ShowTargets(_selected.gridPos, skill);
	}

	void DeselectSkill() {
		if( _selectedSkill.ui != null ) {
			_selectedSkill.ui.Deselect();
		}
		HideTargets(_selected.gridPos, _selectedSkill);
		_selectedSkill = null;
		_hoverTile = null;
	}

	void UseSelectedSkill(BattleTile targetTile) {
		BattleCharacter character = _selected;
		BattleSkill skill = _selectedSkill;
		DeselectSkill();
		_ap -= skill.spec.Cost;
		battleUI.UpdateAP(_ap, false);
		foreach( BattleSkill other in character.skills ) {
			if( other.ui != null ) {
				other.ui.SetEnoughAP(other.spec.Cost <= _ap);
			}
		}
		_state = State.Busy;
		StartCoroutine(UseSkillRoutine(character, skill, targetTile));
	}

	IEnumerator UseSkillRoutine(BattleCharacter character, BattleSkill skill, BattleTile targetTile) {
		yield return StartCoroutine(skill.Use(GetTile(character.gridPos), targetTile, character.charSpec.ScaledPower));
		yield return new WaitForSeconds(AFTER_SKILL_DELAY);
		if( CheckEnd() ) {
			yield break;
		}
		_state = State.PlayerInput;
		if( character.isDead ) {
			Deselect();
		} else if( character == _selected ) {
			ShowMoves();
		}
	}

	#endregion

	#region Turns and outcome

	public void EndTurn() {
		if( _state != State.PlayerInput ) {
			return;
		}
		_state = State.EnemyTurn;
		Deselect();
		battleUI.EndTurnInteractable = false;
		battleUI.HideDice();

		List<BattleCharacter> characters = new List<BattleCharacter>(_characters.Values);
		characters.AddRange(_summoned);
		foreach( BattleCharacter character in characters ) {
			if( !character.isDead ) {
				character.EndTurn();
			}
		}
		foreach( BattleTile tile in _tiles ) {
			tile.EndTurn();
		}
		if( CheckEnd() ) {
			return;
		}
		StartCoroutine(EnemyTurn());
	}

	IEnumerator EnemyTurn() {
		if( _ai.NotifyEnemyTurn ) {
			battleUI.ShowBanner(GM.L._("Battle.EnemyTurnU"));
			yield return new WaitForSeconds(ENEMY_BANNER_TIME);
		}
		yield return StartCoroutine(_ai.StartTurn(false));
	}

	public void EndEnemyTurn() {
		StartCoroutine(AfterEnemyTurn());
	}

	IEnumerator AfterEnemyTurn() {
		// The enemy's last banner, which may have been shown this frame and not faded in yet, is read out first
		do {
			yield return 0;
		} while( battleUI.bannerUI.bannerCanvas.alpha > 0.01f );
		// The skipped first turn only sets the puzzle up
		bool skipped = _skippedTurn;
		_skippedTurn = false;
		if( !skipped && CheckEnd() ) {
			yield break;
		}
		PlayerTurn();
	}

	bool CheckEnd() {
		if( _state == State.Over ) {
			return true;
		}
		if( IsWon() && _away.Count == 0 ) {
			StartCoroutine(Win());
			return true;
		}
		if( _ai.CheckLose() ) {
			StartCoroutine(Lose());
			return true;
		}
		return false;
	}

	/// <summary>
	/// The AI's win, except for the kinds it doesn't decide: every objective reached or island
	/// marked, every crab left stuck in a trap.
	/// </summary>
	bool IsWon() {
		switch( Lvl.type ) {
		case Level.Type.PuzzlePlatforms:
		case Level.Type.PuzzleIslands:
			return _objectives.Count == 0;
		case Level.Type.PuzzleCrabs:
			return _enemies.Values.All(enemy => enemy.status.Has(BattleEntityStatus.Effect.Stuck) && GetTile(enemy.gridPos).status.Has(BattleTileStatus.Effect.CrabTrap));
		default:
			return _ai.CheckWin();
		}
	}

	SaveGame.BattleState LostState {
		get { return Lvl.type == Level.Type.BossBattle ? SaveGame.BattleState.BossBattleLost : (Lvl.puzzle ? SaveGame.BattleState.PuzzleLost : SaveGame.BattleState.BattleLost); }
	}

	void StopPlay() {
		_state = State.Over;
		Deselect();
		battleUI.EndTurnInteractable = false;
		battleUI.diceUI.HideDice();
	}

	/// <summary>
	/// Saves the win, lets the gold land, grants the XP (with the level-up choices) and goes back to
	/// the Map. A puzzle pays as GM.ENEMY_NUM_FOR_PUZZLE enemies, a boss as GM.ENEMY_NUM_FOR_BOSS.
	/// </summary>
	IEnumerator Win() {
		StopPlay();
		GM.SG.battleState = Lvl.type == Level.Type.BossBattle ? SaveGame.BattleState.BossBattleWon : (Lvl.puzzle ? SaveGame.BattleState.PuzzleWon : SaveGame.BattleState.BattleWon);
		GM.SG.SaveToDisk();
		battleUI.ShowBanner(GM.L._("Battle.VictoryU"));

		int enemyCount = _slainEnemies;
		if( Lvl.puzzle ) {
			enemyCount = GM.ENEMY_NUM_FOR_PUZZLE;
			DropGold(GetTile(new Coord(Level.WIDTH / 2, Level.CENTER_ROW)), enemyCount * GM.BASE_GOLD_PER_ENEMY);
		}
		int xp = enemyCount * GM.SG.EnemyXP;
		yield return new WaitForSeconds(REWARD_WAIT);

		yield return StartCoroutine(LevelUpUI.I.AddXP(xp));
		GM.SG.SaveToDisk();
		GM.AM.LoadLevel("Map");
	}

	IEnumerator Lose() {
		StopPlay();
		GM.SG.battleState = LostState;
		GM.SG.SaveToDisk();
		battleUI.ShowBanner(GM.L._("Battle.DefeatU"));
		yield return new WaitForSeconds(LOSE_WAIT);
		GM.AM.LoadLevel("Map");
	}

	void DropGold(BattleTile tile, int value) {
		BattleGold gold = Instantiate(goldPrefab, tile.transform.position + BattleGold.goldTileOffset, Quaternion.identity);
		gold.GoldValue = value;
		gold.SortingOrder = BattleTileUtils.CalcSortingOrder(tile.gridPos, BattleTileUtils.SortingOrderLayer.HitEffect);
	}

	#endregion

	#region Debug

	public void DebugKillRandEnemy() {
		if( _state != State.PlayerInput || _enemies.Count == 0 ) {
			return;
		}
		BattleEnemy enemy = _enemies.Values.ToList().PickRandom();
		enemy.health = 0;
		enemy.Die();
		CheckEnd();
	}

	public void DebugKillChar() {
		if( _state != State.PlayerInput || _characters.Count == 0 ) {
			return;
		}
		BattleCharacter character = _characters.Values.ToList().PickRandom();
		character.health = 0;
		character.Die();
		CheckEnd();
	}

	/// <summary>
	/// Unlocks every hero skill and gives the heroes on the board the new ones at once.
	/// </summary>
	public void DebugUnlockAllSkills() {
		foreach( string characterName in GM.CHARACTERS ) {
			BattleCharacterSpec spec = Resources.Load<BattleCharacterSpec>("Characters/" + characterName);
			foreach( BattleSkillSpec skillSpec in spec.skills ) {
				skillSpec.Unlock();
			}
		}
		foreach( BattleCharacter character in _characters.Values ) {
			List<BattleSkill> skills = new List<BattleSkill>();
			foreach( BattleSkillSpec skillSpec in character.charSpec.skills ) {
				BattleSkill skill = character.skills.Find(s => s.spec == skillSpec);
				if( skill == null ) {
					skill = character.gameObject.AddComponent<BattleSkill>();
					skill.owner = character;
					skill.spec = skillSpec;
				}
				skills.Add(skill);
			}
			character.skills.Clear();
			character.skills.AddRange(skills);
		}
		if( _selected != null && _state == State.PlayerInput ) {
			SelectCharacter(_selected);
		}
	}

	#endregion
}
