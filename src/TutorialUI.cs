using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Shows each tutorial once (remembered as a save event named by its id) and pauses the game
/// while it is up. Most close with their button; one that waits for an action has no button and
/// closes when the handler of that action unpauses the game.
/// </summary>
public class TutorialUI : MonoBehaviour {
	public static TutorialUI I;
	public static bool DEBUG_SKIPTUTORIALS = PlayerPrefs.GetInt("DebugSkipTutorials", 0) == 1;

	static readonly Dictionary<string, string> WAIT_FOR_ACTION = new Dictionary<string, string>() {
		{ "Map.RollDice", "clickdice" },
		{ "Map.PlayCard", "mapcard" }
	};

	public CanvasGroup canvasGroup;
	public Text tutorialText;
	public GameObject closeButton;

	string _waitFor;

	public void Awake() {
		I = this;
		gameObject.SetActive(false);
	}

	public void Update() {
		if (_waitFor != null && !GM.paused) {
			CloseClick();
		}
	}

	public void OnDestroy() {
		I = null;
	}

	public static bool DidShow(string id) {
		return GM.SG.GetEvent(id);
	}

	/// <summary>
	/// True while the tutorial on screen waits for the player to do this action.
	/// </summary>
	public static bool CheckWaitFor(string action) {
		return I != null && I.gameObject.activeSelf && I._waitFor == action;
	}

	public bool Show(string id) {
		if (DEBUG_SKIPTUTORIALS || DidShow(id)) {
			return false;
		}
		GM.SG.SetEvent(id, true);
		WAIT_FOR_ACTION.TryGetValue(id, out _waitFor);
		tutorialText.text = GM.L._("Tutorial." + id);
		closeButton.SetActive(_waitFor == null);
		canvasGroup.alpha = 1f;
		gameObject.SetActive(true);
		GM.paused = true;
		return true;
	}

	public void CloseClick() {
		_waitFor = null;
		gameObject.SetActive(false);
		GM.paused = false;
	}

	public void TempHide() {
		canvasGroup.alpha = 0f;
	}

	public void TempShow() {
		canvasGroup.alpha = 1f;
	}
}
