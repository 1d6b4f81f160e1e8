/*
 * Toggles a debug mode saved in PlayerPrefs and, while it is on, fills two button columns with
 * debug shortcuts for the loaded scene. Awake reads the saved flag into the static DEBUG. Update
 * flips it from the back-quote key or a three-finger touch, then reloads the level so Start runs
 * again and either builds the buttons or returns early. Start picks a scene-specific setup method
 * by scene name and then adds the buttons shared by all scenes. Every button is made by NewButton,
 * and "Reset Data" needs a second click within one second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DebugUI : MonoBehaviour {

	// Debug enabled?
	public static bool DEBUG = false;

	// Prefab
	public Button buttonPrefab;

	// Left and right buttons
	public VerticalLayoutGroup leftButtons;
	public VerticalLayoutGroup rightButtons;

	// Reset
	private Button _resetAllButton;
	private bool _resetAllConfirm = false;

	public void Awake()
	{
		// DEBUG is static and reread on every scene load, so other scripts see the saved value
		// from the first frame.
		DEBUG = (PlayerPrefs.GetInt("DebugUI", 0) == 1);
	}

	public void Update()
	{
		// Don't toggle the debug on load
		if (Time.timeSinceLevelLoad > 1f) {

			// TILDE: Toggle debug
			if (Input.GetKeyDown(KeyCode.BackQuote) || Input.touchCount == 3) {
				// A three-finger touch counts on every frame it lasts. Because a toggle reloads
				// the level and the one-second gate restarts, a held touch flips the flag at most
				// once per load.
				DEBUG = !DEBUG;
				PlayerPrefs.SetInt("DebugUI", DEBUG ? 1 : 0);
	            // Reload so that Start either builds the buttons or skips them for the new flag
	            // value.
	            GM.AM.ReloadLevel();
			}
		}
	}

	public void ResetAll()
	{
		// The first click only arms the reset. A second click while armed wipes the save data and
		// reloads.
		if (!_resetAllConfirm) {
			_resetAllConfirm = true;

			// Example: a click at 0s arms and turns the button red, a click at 0.6s resets, but a
			// click at 1.2s only arms it again.
			StartCoroutine(ResetAllClear());
		}
		else {
			GM.SG.Reset();
			GM.AM.ReloadLevel();
		}
	}

	/// <summary>
	/// Relies on _resetAllButton, which Start assigns, because ResetAll is wired only to that
	/// button.
	/// </summary>
	private IEnumerator ResetAllClear()
	{
		Color resetColor = _resetAllButton.image.color;
		_resetAllButton.image.color = Color.red;

		yield return new WaitForSeconds(1f);

		_resetAllConfirm = false;
		// Puts back the color that was saved before the red, so the button's own tint survives.
		_resetAllButton.image.color = resetColor;
	}

	/////////////// General

	public void Start()
	{
		// Create the buttons
		if (!DEBUG) return;

		////// Change buttons depending on level

		// Map buttons
		if (Application.loadedLevelName == "Map") {
			// A scene whose name matches none of these branches gets only the shared buttons
			// below.
			SetupMapButtons();
		}

		// Battle buttons
		else if (Application.loadedLevelName == "Battle") {
			SetupBattleButtons();
		}

		// Shop buttons
		else if (Application.loadedLevelName == "Shop") {
			SetupShopButtons();
		}

		// Title buttons
		else if (Application.loadedLevelName == "Title") {
			SetupTitleButtons();
		}

		// Dialog buttons
		else if (Application.loadedLevelName == "Dialog") {
			SetupDialogButtons();
		}

		/////// Universal
		// Reload
		NewButton("Reload", true, delegate() {

            GM.AM.ReloadLevel();
			
		});

		// Tutorials
		Button tutsToggle = NewButton("Tutorials", true, delegate() {

			// Flips the static tutorial-skip flag and saves it, then reloads so the new setting
			// takes effect.
			TutorialUI.DEBUG_SKIPTUTORIALS = !TutorialUI.DEBUG_SKIPTUTORIALS;
			PlayerPrefs.SetInt("DebugSkipTutorials", TutorialUI.DEBUG_SKIPTUTORIALS ? 1 : 0);

			GM.AM.ReloadLevel();
		});
		if (TutorialUI.DEBUG_SKIPTUTORIALS) {
			// Red marks the toggle while tutorials are being skipped.
			tutsToggle.image.color = Color.red;
		}

		// Reset
		_resetAllButton = NewButton("Reset Data", true, ResetAll );
	}

	//////////////// Level-specific
	private void SetupDialogButtons()
	{
		NewButton("Skip", true, delegate() {
			
			FindObjectOfType<DialogUI>().SkipPressed();
			
		});
	}

	private void SetupMapButtons()
	{
		NewButton("Battle", true, delegate() {
			
			MapManager.I.DebugBattle();
			
		});
		NewButton("Explore", true, delegate() {
			
			MapManager.I.DebugExplore();
			
		});
		NewButton("Shop", true, delegate() {
			
			MapManager.I.DebugShop();
			
		});
		NewButton("Hurt Hull", true, delegate() {
			
			// Takes one point off the Hull skill item in the save, then reloads to show the
			// change.
			GM.SG.IncSkillItem("Hull", -1);
			GM.AM.ReloadLevel();
		});
		NewButton("Skip to Boss", true, delegate() {
			
			MapManager.I.DebugSkipToBoss();
			
		});

		for (int i = 0; i < GM.NUM_BOARDS; i++) {

			// A fresh local on each pass, because the for loop's i is a single variable shared by
			// all delegates and would read NUM_BOARDS by click time.
			int boardId = i;

			// Board buttons go in the right column. Each one sets the saved map board and reloads.
			NewButton(GM.BOARDS[boardId], false, delegate() {
				
				GM.SG.mapBoard = boardId;
				GM.AM.ReloadLevel();
				
			});

		}
	}

	private void SetupBattleButtons()
	{
		// Bigger left
		RectTransform rt = (RectTransform) leftButtons.transform;
		// The battle scene adds the most buttons, so the left column gets 20% more height, for
		// example 500 to 600.
		rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y * 1.2f);
		NewButton("Map", true, delegate() {
			
			GM.AM.LoadLevel("Map");
			
		});

		// Explore button
		if (!BattleManager.battleParams.isExplore) {
			NewButton("Explore", true, delegate() {
				
				string[] exploreBoards = new string[] { "AncientRuins", "PirateTomb", "ShipWreck" };
				BattleManager.battleParams.isExplore = true;
				// Picks one of three explore board names at random and stores its index in
				// GM.BOARDS.
				BattleManager.battleParams.boardId = System.Array.IndexOf(GM.BOARDS, exploreBoards.PickRandom());
				BattleManager.battleParams.levelId = string.Empty;
				BattleManager.battleParams.levelType = Level.Type.PuzzlePlatforms;
				GM.AM.ReloadLevel();
				
			});
		}

		// Boss battle button
		if (!BattleManager.battleParams.levelId.StartsWith("boss")) {
			// Offered only outside a boss level. It loads the boss level listed for the saved map
			// board.
			NewButton("Boss Battle", true, delegate() {
				
				BattleManager.battleParams.isExplore = false;
				BattleManager.battleParams.boardId = GM.SG.mapBoard;
				BattleManager.battleParams.levelId = GM.BOSS_LEVELS[GM.SG.mapBoard];
				BattleManager.battleParams.enemySetId = string.Empty;
				GM.AM.ReloadLevel();
				
			});
		}

		// Battle button
		if (BattleManager.battleParams.isExplore || BattleManager.battleParams.levelId.StartsWith("boss")) {
			// Offered in explore or boss battles. It returns to a normal battle on the saved map
			// board with the level and enemy set cleared.
			NewButton("Rand Battle", true, delegate() {
				
				// Pick another random battle
				BattleManager.battleParams.isExplore = false;
				BattleManager.battleParams.boardId = GM.SG.mapBoard;
				BattleManager.battleParams.levelId = string.Empty;
				BattleManager.battleParams.enemySetId = string.Empty;
				GM.AM.ReloadLevel();
				
			});
		}

		// Auto
		NewButton("Kill Enemy", true, delegate() {
			
			BattleManager.I.DebugKillRandEnemy();
			
		});
		NewButton("Kill Char", true, delegate() {
			
			BattleManager.I.DebugKillChar();
			
		});
		NewButton("All Skills", true, delegate() {
			
			BattleManager.I.DebugUnlockAllSkills();
			
		});

		// Levels?
		if (BattleManager.battleParams.isExplore) {
			// One button per level type except Any and BossBattle. Each reloads an explore battle
			// of that type on a random explore board.
			foreach (Level.Type t in System.Enum.GetValues(typeof(Level.Type))) {
				if (t == Level.Type.Any || t == Level.Type.BossBattle) {
					continue;
				}

				Level.Type localPuzzleType = t;     // Need local copy because of closure
				NewButton(t.ToString(), false, delegate() {
					
					string[] exploreBoards = new string[] { "AncientRuins", "PirateTomb", "ShipWreck" };
					BattleManager.battleParams.isExplore = true;
					BattleManager.battleParams.boardId = System.Array.IndexOf(GM.BOARDS, exploreBoards.PickRandom());
					BattleManager.battleParams.levelId = string.Empty;
					BattleManager.battleParams.levelType = localPuzzleType;
					GM.AM.ReloadLevel();
					
				});
			}
		}

		// Boss boards
		else if (BattleManager.battleParams.levelId.StartsWith("boss"))
		{
			for (int i = 0; i < GM.NUM_BOARDS; i++)
			{
				int boardId = i;
				// The label is the boss level id without its first five characters.
				NewButton(GM.BOSS_LEVELS[boardId].Substring(5), false, delegate() {
					
					// SPECIAL CASE: One of the bosses doesn't have a corresponding board
					// Change the load to something else
					if (boardId == 5) {
						// Boss index 5 loads the board named ShipWreck_Kraken, while the level id
						// still comes from BOSS_LEVELS[5].
						BattleManager.battleParams.boardId = System.Array.IndexOf(GM.BOARDS, "ShipWreck_Kraken");
					}
					else {
						BattleManager.battleParams.boardId = boardId;
					}
					BattleManager.battleParams.enemySetId = string.Empty;
					BattleManager.battleParams.levelId = GM.BOSS_LEVELS[boardId];
					GM.AM.ReloadLevel();
					
				});
			}
		}

		// Normal boards
		else {
			for (int i = 0; i < GM.NUM_BOARDS; i++) 
			{
				int boardId = i;
				NewButton(GM.BOARDS[boardId], false, delegate() {
					
					// Keeps the current explore and level-type settings and clears only the level
					// and enemy-set ids.
					BattleManager.battleParams.boardId = boardId;
					BattleManager.battleParams.enemySetId = string.Empty;
					BattleManager.battleParams.levelId = string.Empty;
					GM.AM.ReloadLevel();
					
				});
			}
		}
	}

	private void SetupShopButtons()
	{
		NewButton("Map", true, delegate() {
			
			GM.AM.LoadLevel("Map");
			
		});
		NewButton("+500 Gold", true, delegate() {
			
			GM.SG.gold += 500;
			// Refreshes the gold display after the save value changes.
			StatusUI.I.UpdateGold(true);
		});
	}

	private void SetupTitleButtons()
	{
		NewButton("Dialogs Test", true, delegate() {

			GM.AM.LoadLevel("DialogTest");
			
		});
		NewButton("Unlock Boards", true, delegate() {
			
			// Unlock all boards
			for (int i = 0; i < GM.BOARDS.Length; i++) {
				GM.SG.UnlockBoard(i);
			}

			GM.AM.ReloadLevel();
		});

		// Complete all boards
		NewButton("Complete Boards", true, delegate() {
			
			// Complete all boards
			for (int i = 0; i < GM.BOARDS.Length; i++) {
				// Each board is unlocked before it is marked complete.
				GM.SG.UnlockBoard(i);
                GM.SG.CompleteBoard(i);
			}
			
			GM.AM.ReloadLevel();
		});

		// Languages
		foreach (string s in GM.L.Languages) 
		{
			// Skip the keys
			if (s == "KEY") continue;

			// Copied so that each delegate keeps its own language. Setting the language and
			// reloading redraws every text in it.
			string newLang = s;
			NewButton(s, false, delegate() {

				GM.L.Language = newLang;
				GM.AM.ReloadLevel();
			});
		}
	}

	private Button NewButton(string text, bool left, UnityEngine.Events.UnityAction clickAction)
	{
		// Builds a button from the prefab and labels its first child Text.
		Button newButton = Instantiate( buttonPrefab );
		Text buttonText = newButton.GetComponentInChildren<Text>();
		buttonText.text = text;
		
		// Parent it
		newButton.transform.SetParent(left ? leftButtons.transform : rightButtons.transform, false);
		
		// Add the click
		newButton.onClick.AddListener(clickAction);

		// Returned so callers can restyle it, as the tutorials toggle and reset button are.
		return newButton;
	}
}
