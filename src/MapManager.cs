using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// The Map scene's controller; MapGen hands it the route and activates it. Lays the spaces along the
/// route, sails the ship by the map dice or by movement cards, and plays out the space it stops on.
/// </summary>
public class MapManager : MonoBehaviour {
	public static MapManager I;

	// Route points from one space to the next.
	const int NODE_INTERVAL = 8;
	// Seconds the ship takes per route point.
	const float SAIL_STEP_TIME = 0.03f;
	const int TREASURE_GOLD = 25;

	// Event card effects other than the status items (stringParam).
	const string EVENT_GOLD = "Gold";
	const string EVENT_HULL = "Hull";
	const string EVENT_BATTLEBONUS = "BattleBonus";

	public MapPath path;
	public MapBoardSpec mapBoard;
	public bool newBoard;

	[Header("Scene")]
	public MapUI mapUI;
	public DiceManager diceManager;
	public MapCameraFollow cameraFollow;
	public MapCurrentNodeIndicator nodeIndicator;
	public CardCanvas cardCanvas;
	public MusicPlayer musicPlayer;

	[Header("Prefabs")]
	public MapNode nodePrefab;
	public MapShip shipPrefab;
	public MapShip3D ship3DPrefab;

	[Header("Sounds")]
	public AudioClip treasureSnd;
	public AudioClip repairSnd;

	// The spaces in route order: the first is where the board starts, the last is the Boss.
	List<MapNode> _nodes;
	List<MapCard> _hand;
	MapShip _ship;
	// The drawn Battle, Explore or Event card waiting for a response card or a skip.
	MapCard _pendingCard;
	List<int> _nodePathIndex;
	MapShip3D _ship3D;
	Vector2 _facing = Vector2.right;
	// True while the player can roll or play a movement card.
	bool _turnReady;
	bool _handLoaded;

	int BossIndex { get { return _nodes.Count - 1; } }

	public void Awake() {
		I = this;
		_hand = new List<MapCard>();

		musicPlayer.music = mapBoard.mapMusic;
		musicPlayer.ambient = mapBoard.mapAmbience;

		// One space every NODE_INTERVAL route points; the last one moves to the route's end for the boss.
		int count = (path.nodes.Length - 1) / NODE_INTERVAL + 1;
		_nodePathIndex = new List<int>(count);
		for (int i = 0; i < count; i++) {
			_nodePathIndex.Add(i * NODE_INTERVAL);
		}
		_nodePathIndex[count - 1] = path.nodes.Length - 1;

		Transform container = new GameObject("NodeContainer").transform;
		_nodes = new List<MapNode>(count);
		foreach (int pathIndex in _nodePathIndex) {
			Vector3 p = path.nodes[pathIndex];
			MapNode node = Instantiate(nodePrefab, new Vector3(p.x, p.y, 0f), Quaternion.identity);
			node.transform.SetParent(container, true);
			node.name = "MapNode" + _nodes.Count;
			// Route points inside an island's bounds have z = 1.
			node.onLand = p.z > 0.5f;
			_nodes.Add(node);
		}

		// Set before the spaces' Start, so these keep their type; the others draw theirs from MapGen.rnd.
		_nodes[BossIndex].AssignType(MapNode.Type.Boss);
		_nodes[MapGen.rnd.Next(count / 3, count * 2 / 3)].AssignType(MapNode.Type.Shop);

		_ship = Instantiate(shipPrefab);
		_ship3D = Instantiate(ship3DPrefab);
		cameraFollow.followTarget = _ship.transform;
		// Placed before the ship's Start, which snaps it there.
		int shipIndex = _nodePathIndex[Mathf.Clamp(GM.SG.mapPos, 0, BossIndex)];
		PlaceShip(shipIndex, ShipFacing(shipIndex, 1));
	}

	public void OnDestroy() {
		if (I == this) {
			I = null;
		}
	}

	public IEnumerator Start() {
		// Lets the spaces take their types in their own Start.
		yield return null;

		if (newBoard) {
			// ResetBoard clears the seed that MapGen has just drawn for this board.
			int seed = GM.SG.mapSeed;
			GM.SG.ResetBoard();
			GM.SG.mapSeed = seed;
		}

		string introId = GM.BOARDS[GM.SG.mapBoard] + "_Intro";
		if (!DialogUI.DidShow(introId)) {
			// The scene change stops the music's and the ambience's fade-ins; the intro ducks them from the board's full levels.
			GM.S.musicVolume = SoundManager.MusicVolume;
			SoundManager.EffectVolume = SoundManager.EffectVolume;
			DialogUI.ShowDialog(introId, "Map");
			yield break;
		}

		if (ApplyBattleResult()) {
			yield break;
		}
		// A ship without hull (the debug panel's Hurt Hull) sinks at once.
		if (!ChangeHull(0)) {
			yield break;
		}

		// the hand
		foreach (string cardPath in GM.SG.mapCards) {
			AddToHand(new MapCard(Resources.Load<MapCardSpec>(cardPath)));
		}
		_handLoaded = true;
		mapUI.RepositionCards();

		GM.SG.mapPos = Mathf.Clamp(GM.SG.mapPos, 0, BossIndex);
		PlaceShip(_nodePathIndex[GM.SG.mapPos], ShipFacing(_nodePathIndex[GM.SG.mapPos], 1));
		mapUI.SetBossDistance(BossIndex - GM.SG.mapPos);
		nodeIndicator.Show(_nodes[GM.SG.mapPos], _facing);
		UpdateStatusItems();

		if (!string.IsNullOrEmpty(GM.SG.mapUnresolvedCard)) {
			mapUI.DrawCardAnim(new MapCard(Resources.Load<MapCardSpec>(GM.SG.mapUnresolvedCard)), CardDrawn);
			yield break;
		}

		if (GM.SG.mapTargetPos >= 0 && GM.SG.mapTargetPos != GM.SG.mapPos) {
			StartCoroutine(Sail());
		} else {
			GM.SG.mapTargetPos = -1;
			BeginTurn();
		}
	}

	/// <summary>
	/// Applies the result the last battle left in the save, once. True when the scene changes.
	/// </summary>
	bool ApplyBattleResult() {
		SaveGame.BattleState state = GM.SG.battleState;
		GM.SG.battleState = SaveGame.BattleState.None;

		if (state == SaveGame.BattleState.BossBattleWon) {
			GM.SG.CompleteBoard(GM.SG.mapBoard);
			bool lastBoard = GM.SG.mapBoard >= GM.NUM_BOARDS - 1;
			if (!lastBoard) {
				GM.SG.mapBoard++;
			}
			// A zero seed makes MapGen build a new board.
			GM.SG.ResetBoard();
			GM.SG.SaveToDisk();
			if (lastBoard) {
				GM.AM.LoadLevel("Credits");
			} else {
				GM.AM.ReloadLevel();
			}
			return true;
		}

		if (state == SaveGame.BattleState.BossBattleLost) {
			GM.SG.mapPos = Mathf.Max(0, GM.SG.mapPos + GM.BOSS_LOSE_DISTANCE_PENALTY);
			GM.SG.mapTargetPos = -1;
		}
		GM.SG.SaveToDisk();
		return false;
	}

	// ---------------------------------------------------------------- turns

	void BeginTurn() {
		_turnReady = true;
		mapUI.diceUI.ShowDiceAnimated();
		SetMoveCardsSelectable();
		UpdateBuy();

		if (!TutorialUI.I.Show("Map.RollDice") && CanPlayMoveCards() && _hand.Exists(c => c.spec.type == MapCard.Type.Movement)) {
			TutorialUI.I.Show("Map.PlayCard");
		}
	}

	void EndTurnInput() {
		_turnReady = false;
		mapUI.CardsSelectable = false;
		mapUI.HideBuy();
	}

	void EndTurn() {
		SaveCards();
		GM.SG.SaveToDisk();
		BeginTurn();
	}

	bool CanPlayMoveCards() {
		return GM.SG.GetSkillItem(GM.MAP_STATUSITEM_CARDSDISABLED) <= 0;
	}

	void SetMoveCardsSelectable() {
		mapUI.CardsSelectable = false;
		mapUI.SetCardsSelectableByType(MapCard.Type.Movement, CanPlayMoveCards());
	}

	void UpdateBuy() {
		if (_turnReady && GM.SG.gold >= GM.CARD_COST) {
			mapUI.ShowBuy();
		} else {
			mapUI.HideBuy();
		}
	}

	public void ClickDice() {
		// The tutorial waiting for this click closes when the game unpauses.
		if (TutorialUI.CheckWaitFor("clickdice")) {
			GM.paused = false;
		}
		if (!_turnReady) {
			return;
		}
		EndTurnInput();
		diceManager.StartRoll(DiceRolled, true);
	}

	void DiceRolled(int d1, int d2) {
		int v1 = DiceManager.MAP_DICE_VALUE_MAP[d1];
		int v2 = DiceManager.MAP_DICE_VALUE_MAP[d2];
		diceManager.HideDice();
		mapUI.ShowDiceValues(v1, v2);
		mapUI.diceResultText.text = (v1 + v2).ToString();

		// Each turn since the last battle makes the roll CURSED_DICE_CHANCE_INC likelier to be cursed.
		if (UnityEngine.Random.value < GM.SG.mapTurnsSinceBattle * GM.CURSED_DICE_CHANCE_INC) {
			mapUI.bannerUI.Show(GM.L._("Map.CursedDice"));
			StartCoroutine(DelayedBattle(Level.Type.Battle, string.Empty));
			return;
		}

		GM.SG.mapTurnsSinceBattle++;
		StartMove(v1 + v2);
	}

	/// <summary>
	/// Sets the destination, spends a turn of each status item and sails.
	/// </summary>
	void StartMove(int spaces) {
		GM.SG.mapTargetPos = Mathf.Clamp(GM.SG.mapPos + spaces, 0, BossIndex);
		TickStatusItems();
		SaveCards();
		GM.SG.SaveToDisk();

		if (GM.SG.mapTargetPos == GM.SG.mapPos && GM.SG.mapPos != BossIndex) {
			GM.SG.mapTargetPos = -1;
			EndTurn();
			return;
		}
		StartCoroutine(Sail());
	}

	IEnumerator Sail() {
		EndTurnInput();
		nodeIndicator.Hide();

		while (GM.SG.mapPos != GM.SG.mapTargetPos) {
			int dir = GM.SG.mapTargetPos > GM.SG.mapPos ? 1 : -1;
			int from = _nodePathIndex[GM.SG.mapPos];
			int to = _nodePathIndex[GM.SG.mapPos + dir];
			for (int p = from; p != to; p += dir) {
				while (GM.paused) {
					yield return null;
				}
				PlaceShip(p + dir, ShipFacing(p, dir));
				yield return new WaitForSeconds(SAIL_STEP_TIME);
			}
			GM.SG.mapPos += dir;
			_nodes[GM.SG.mapPos].ShipPassedThrough();
			mapUI.SetBossDistance(BossIndex - GM.SG.mapPos);
		}

		GM.SG.mapTargetPos = -1;
		yield return new WaitForSeconds(0.2f);
		Arrive(_nodes[GM.SG.mapPos]);
	}

	Vector2 ShipFacing(int pathIndex, int dir) {
		int next = Mathf.Clamp(pathIndex + dir, 0, path.nodes.Length - 1);
		Vector2 d = path.nodes[next] - path.nodes[pathIndex];
		if (d == Vector2.zero) {
			d = path.nodes[pathIndex] - path.nodes[Mathf.Clamp(pathIndex - dir, 0, path.nodes.Length - 1)];
		}
		return d == Vector2.zero ? _facing : d.normalized;
	}

	void PlaceShip(int pathIndex, Vector2 facing) {
		Vector3 p = path.nodes[pathIndex];
		Vector3 pos = new Vector3(p.x, p.y, 0f) + MapShip3D.shipNodeOffset;
		_facing = facing;
		_ship.Position = pos;
		_ship.FacingDirection = facing;
		_ship3D.MainCamPosition = pos;
		_ship3D.FacingDirection = facing;
	}

	// ---------------------------------------------------------------- spaces

	void Arrive(MapNode node) {
		nodeIndicator.Show(node, _facing);

		switch (node.type) {
			case MapNode.Type.Battle:
				DrawCard();
				break;
			case MapNode.Type.Explore:
				StartExplore();
				break;
			case MapNode.Type.Treasure:
				GM.S.PlayEffectOnce(treasureSnd);
				AddGold(TREASURE_GOLD);
				mapUI.bannerUI.Show(GM.L._("Map.Treasure") + " +" + TREASURE_GOLD);
				EndTurn();
				break;
			case MapNode.Type.Shark:
				_ship.Damage();
				mapUI.bannerUI.Show(GM.L._("Map.Shark"));
				if (ChangeHull(-1)) {
					EndTurn();
				}
				break;
			case MapNode.Type.Repair:
				GM.S.PlayEffectOnce(repairSnd);
				ChangeHull(1);
				mapUI.bannerUI.Show(GM.L._("Map.Repair"));
				EndTurn();
				break;
			case MapNode.Type.Shop:
				SaveCards();
				GM.SG.SaveToDisk();
				mapUI.ShopConfirm(yes => {
					if (yes) {
						GM.AM.LoadLevel("Shop");
					} else {
						EndTurn();
					}
				});
				break;
			case MapNode.Type.Boss:
				StartBoss();
				break;
			default:
				EndTurn();
				break;
		}
	}

	void AddGold(int gold) {
		GM.SG.gold += gold;
		StatusUI.I.UpdateGold(false);
		StatusUI.I.ShowGoldUI(1.5f);
	}

	/// <summary>
	/// Changes the hull within 0 and its maximum; at no hull the board starts over. False when it does.
	/// </summary>
	bool ChangeHull(int change) {
		int hull = Mathf.Clamp(GM.SG.GetSkillItem(GM.ITEM_HULL) + change, 0, GM.ITEM_MAX[GM.ITEM_HULL]);
		GM.SG.SetSkillItem(GM.ITEM_HULL, hull);
		if (hull > 0) {
			return true;
		}

		EndTurnInput();
		mapUI.bannerUI.Show(GM.L._("Map.ShipSunk"));
		GM.SG.ResetBoard();
		// The old hand is not saved over the reset.
		_handLoaded = false;
		StartCoroutine(DelayedReload());
		return false;
	}

	IEnumerator DelayedReload() {
		yield return new WaitForSeconds(2f);
		GM.AM.ReloadLevel();
	}

	// ---------------------------------------------------------------- cards

	void DrawCard() {
		mapUI.DrawCardAnim(new MapCard(mapBoard.battleCardsDeck.PickRandom()), CardDrawn);
	}

	void CardDrawn(MapCard card) {
		if (card.spec.IsActionCard) {
			// Movement and response cards join the hand.
			_hand.Add(card);
			mapUI.AddCardUI(card.ui, true);
			mapUI.RepositionCards();
			EndTurn();
			return;
		}

		_pendingCard = card;
		GM.SG.mapUnresolvedCard = card.spec.path;
		SaveCards();
		GM.SG.SaveToDisk();
		StartCoroutine(OfferResponse());
	}

	IEnumerator OfferResponse() {
		if (TutorialUI.I.Show("Map.EventCard")) {
			while (GM.paused) {
				yield return null;
			}
		}

		if (!CanPlayMoveCards() || !_hand.Exists(c => CanRespond(c, _pendingCard))) {
			Resolve(TakePending());
			yield break;
		}

		// Only the response cards that answer this card can be played; or the player skips.
		mapUI.CardsSelectable = false;
		mapUI.SetCardsSelectableByType(MapCard.Type.ResponseAny, true);
		mapUI.SetCardsSelectableByType(MapCard.Type.ResponseBattle, _pendingCard.spec.type == MapCard.Type.Battle);
		foreach (MapCard c in _hand) {
			if (c.spec.type == MapCard.Type.ResponseSingle && c.ui != null) {
				c.ui.Selectable = CanRespond(c, _pendingCard);
			}
		}
		mapUI.StartCardSelect();
		mapUI.ShowSkip();
	}

	static bool CanRespond(MapCard response, MapCard card) {
		switch (response.spec.type) {
			case MapCard.Type.ResponseAny:
				return true;
			case MapCard.Type.ResponseBattle:
				return card.spec.type == MapCard.Type.Battle;
			case MapCard.Type.ResponseSingle:
				return response.spec.stringParam == card.spec.name;
		}
		return false;
	}

	MapCard TakePending() {
		MapCard card = _pendingCard;
		_pendingCard = null;
		GM.SG.mapUnresolvedCard = string.Empty;
		mapUI.HideSkip();
		mapUI.EndCardSelect();
		mapUI.CardsSelectable = false;
		if (card.ui != null) {
			card.ui.Fade();
		}
		return card;
	}

	/// <summary>
	/// A drawn Battle, Explore or Event card takes effect.
	/// </summary>
	void Resolve(MapCard card) {
		MapCardSpec spec = card.spec;
		switch (spec.type) {
			case MapCard.Type.Battle:
				StartBattle(false, GM.SG.mapBoard, string.Empty, Level.Type.Battle, spec.stringParam);
				return;
			case MapCard.Type.Explore:
				StartBattle(true, Array.IndexOf(GM.BOARDS, spec.boardIdParam), string.Empty,
					string.IsNullOrEmpty(spec.stringParam) ? Level.Type.PuzzlePlatforms : ClassUtils.ParseEnum<Level.Type>(spec.stringParam), string.Empty);
				return;
		}

		mapUI.bannerUI.Show(GM.L._(spec.cardName));
		bool goOn = true;
		switch (spec.stringParam) {
			case GM.MAP_STATUSITEM_CARDSDISABLED:
			case GM.MAP_STATUSITEM_MOVECARDSREVERSED:
				GM.SG.SetSkillItem(spec.stringParam, spec.intParam);
				UpdateStatusItems();
				break;
			case EVENT_GOLD:
				AddGold(spec.intParam);
				break;
			case EVENT_HULL:
				goOn = ChangeHull(spec.intParam);
				break;
			case EVENT_BATTLEBONUS:
				BattleManager.mapCardAPBonus += spec.intParam;
				break;
		}
		if (goOn) {
			EndTurn();
		}
	}

	public void UseCard(MapCard card) {
		// The tutorial waiting for a card to be played closes when the game unpauses.
		if (TutorialUI.CheckWaitFor("mapcard")) {
			GM.paused = false;
		}

		// Answering a drawn card: a response card cancels it, no card (skip) lets it act.
		if (_pendingCard != null) {
			if (card != null && !CanRespond(card, _pendingCard)) {
				ReturnToHand(card);
				return;
			}
			MapCard drawn = TakePending();
			if (card == null) {
				Resolve(drawn);
				return;
			}
			SpendCard(card);
			mapUI.bannerUI.Show(GM.L._("Map.CardCancelled"));
			EndTurn();
			return;
		}

		if (card == null) {
			return;
		}
		if (!_turnReady || card.spec.type != MapCard.Type.Movement) {
			ReturnToHand(card);
			return;
		}
		if (!CanPlayMoveCards()) {
			mapUI.bannerUI.Show(GM.L._("Map.Status.CardsDisabled"));
			ReturnToHand(card);
			return;
		}

		EndTurnInput();
		SpendCard(card);
		int spaces = card.spec.intParam;
		if (GM.SG.GetSkillItem(GM.MAP_STATUSITEM_MOVECARDSREVERSED) > 0) {
			spaces = -spaces;
		}
		StartMove(spaces);
	}

	void SpendCard(MapCard card) {
		_hand.Remove(card);
		if (card.ui != null) {
			mapUI.RemoveCardUI(card.ui);
		}
		SaveCards();
	}

	void ReturnToHand(MapCard card) {
		if (card.ui != null) {
			card.ui.cardCanvasGroup.alpha = 1f;
		}
		mapUI.RepositionCards();
	}

	void AddToHand(MapCard card) {
		_hand.Add(card);
		mapUI.AddCardUI(card);
	}

	public void BuyCard() {
		if (!_turnReady || GM.SG.gold < GM.CARD_COST) {
			return;
		}
		GM.SG.gold -= GM.CARD_COST;
		StatusUI.I.UpdateGold(false);

		// Only cards that go into the hand are for sale.
		MapCard card = new MapCard(mapBoard.battleCardsDeck.PickRandom(spec => spec.IsActionCard));
		AddToHand(card);
		mapUI.RepositionCards();
		SetMoveCardsSelectable();
		UpdateBuy();
		SaveCards();
		GM.SG.SaveToDisk();

		// The canvas shows the bought card, turning it face up as it rises; the card keeps its hand UI.
		MapCardUI handUI = card.ui;
		cardCanvas.cardTransform.rotation = Quaternion.identity;
		cardCanvas.cardTransform.DORotate(new Vector3(0f, 180f, 0f), 0.4f);
		cardCanvas.DrawAnim(card, cardCanvas.Fade);
		card.ui = handUI;
	}

	public void SaveCards() {
		if (!_handLoaded) {
			return;
		}
		GM.SG.mapCards.Clear();
		foreach (MapCard card in _hand) {
			GM.SG.mapCards.Add(card.spec.path);
		}
	}

	// ---------------------------------------------------------------- status items

	/// <summary>
	/// A turn of each status item passes.
	/// </summary>
	void TickStatusItems() {
		foreach (string item in new[] { GM.MAP_STATUSITEM_CARDSDISABLED, GM.MAP_STATUSITEM_MOVECARDSREVERSED }) {
			int turns = GM.SG.GetSkillItem(item);
			if (turns > 0) {
				GM.SG.SetSkillItem(item, turns - 1);
			}
		}
		UpdateStatusItems();
	}

	void UpdateStatusItems() {
		int disabled = GM.SG.GetSkillItem(GM.MAP_STATUSITEM_CARDSDISABLED);
		int reversed = GM.SG.GetSkillItem(GM.MAP_STATUSITEM_MOVECARDSREVERSED);
		mapUI.statusManOverboardImage.gameObject.SetActive(disabled > 0);
		mapUI.statusSirensImage.gameObject.SetActive(reversed > 0);

		string status = string.Empty;
		if (disabled > 0) {
			status = GM.L._("Map.Status.CardsDisabled") + " (" + disabled + ")";
		}
		if (reversed > 0) {
			status += (status.Length > 0 ? "\n" : string.Empty) + GM.L._("Map.Status.MoveCardsReversed") + " (" + reversed + ")";
		}
		if (status.Length > 0) {
			mapUI.SetStatus(status);
		} else {
			mapUI.HideStatus();
		}
	}

	// ---------------------------------------------------------------- battles

	void StartBattle(bool isExplore, int boardId, string levelId, Level.Type levelType, string enemySetId) {
		EndTurnInput();
		BattleManager.BattleParams p = BattleManager.battleParams;
		p.isExplore = isExplore;
		p.boardId = boardId;
		p.levelId = levelId;
		p.levelType = levelType;
		p.enemySetId = enemySetId ?? string.Empty;

		GM.SG.mapTurnsSinceBattle = 0;
		SaveCards();
		GM.SG.SaveToDisk();
		GM.AM.LoadLevel("Battle");
	}

	IEnumerator DelayedBattle(Level.Type levelType, string enemySetId) {
		yield return new WaitForSeconds(1.5f);
		StartBattle(false, GM.SG.mapBoard, string.Empty, levelType, enemySetId);
	}

	void StartBoss() {
		int board = GM.SG.mapBoard;
		// The last boss fights on a board of its own.
		int bossBoard = board == 5 ? Array.IndexOf(GM.BOARDS, GM.SHIPWRECK_KRAKEN_BOARD) : board;
		StartBattle(false, bossBoard, GM.BOSS_LEVELS[board], Level.Type.BossBattle, string.Empty);
	}

	void StartExplore() {
		string[] exploreBoards = { GM.ANCIENTRUINS_BOARD, GM.PIRATETOMB_BOARD, GM.SHIPWRECK_BOARD };
		StartBattle(true, Array.IndexOf(GM.BOARDS, exploreBoards.PickRandom()), string.Empty, Level.Type.Any, string.Empty);
	}

	// ---------------------------------------------------------------- XP and debug

	public IEnumerator MapAddXP(int xp) {
		mapUI.HideCards();
		yield return StartCoroutine(LevelUpUI.I.AddXP(xp));
		mapUI.ShowCards();
	}

	public void DebugBattle() {
		StartBattle(false, GM.SG.mapBoard, string.Empty, Level.Type.Battle, string.Empty);
	}

	public void DebugExplore() {
		StartExplore();
	}

	public void DebugShop() {
		SaveCards();
		GM.AM.LoadLevel("Shop");
	}

	public void DebugSkipToBoss() {
		GM.SG.mapPos = BossIndex - 1;
		GM.SG.mapTargetPos = -1;
		SaveCards();
		GM.AM.ReloadLevel();
	}
}
