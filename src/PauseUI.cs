/*
 * Pause menu: PauseClick freezes time and opens the panel, PlayClick undoes both, and GM.paused
 * follows the open state. The music and sound buttons switch volumes between 0 and 1 and swap
 * their icons. Leaving for the title asks for confirmation only in the Battle scene, and Escape
 * while paused takes that path.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseUI : MonoBehaviour {
	public static PauseUI I;

	public Image musicButtonIcon;
	public Image soundButtonIcon;
	public Sprite musicOnSprite;
	public Sprite musicOffSprite;
	public Sprite soundOnSprite;
	public Sprite soundOffSprite;
	public ConfirmUI confirmUIPrefab;
	ConfirmUI _confirmUI;
	private bool _battle;

	public void Awake() {
		I = this;
		// The scene name decides whether leaving needs confirmation; the dialog is created in
		// Start only in that case.
		_battle = Application.loadedLevelName == "Battle";
	}

	public void Start() {
		if (_battle) {
			_confirmUI = Instantiate(confirmUIPrefab);
			_confirmUI.transform.SetParent(this.transform, false);
		}

		musicButtonIcon.sprite = (SoundManager.MusicVolume > 0) ? musicOnSprite : musicOffSprite;
		soundButtonIcon.sprite = (SoundManager.EffectVolume > 0) ? soundOnSprite : soundOffSprite;
		// Starts hidden once icons match the saved volumes; PauseClick shows it.
		gameObject.SetActive(false);
	}

	public void Update() {
		if (Input.GetKeyDown(KeyCode.Escape) && GM.paused) {
			HomeClick();
		}
	}

	public void PauseClick() {
		if (!GM.paused && !gameObject.activeSelf) {
			GM.S.PlayClick();
			StatusUI.I.ShowCharacterStatusInstant();
			Time.timeScale = 0;
			gameObject.SetActive(true);
			GM.paused = true;
		}
	}

	public void PlayClick() {
		if (GM.paused) {
			GM.S.PlayClick();
			StatusUI.I.HideCharacterStatusInstant();
			Time.timeScale = 1;
			gameObject.SetActive(false);
			GM.paused = false;
		}
	}

	public void MusicClick() {
		GM.S.PlayClick();
		if (SoundManager.MusicVolume > 0) {
			SoundManager.MusicVolume = 0;
			musicButtonIcon.sprite = musicOffSprite;
		} else {
			SoundManager.MusicVolume = 1;
			musicButtonIcon.sprite = musicOnSprite;
		}
	}

	public void SoundClick() {
		// The click plays before muting and after unmuting, so it is heard either way.
		if (SoundManager.EffectVolume > 0) {
			GM.S.PlayClick();
			SoundManager.EffectVolume = 0;
			soundButtonIcon.sprite = soundOffSprite;
		} else {
			SoundManager.EffectVolume = 1;
			soundButtonIcon.sprite = soundOnSprite;
			GM.S.PlayClick();
		}
	}

	public void HomeClick() {
		GM.S.PlayClick();
		if (_battle) {
			// GoHome receives the dialog's answer and leaves only on true.
			_confirmUI.Show(GM.L._("Shared.LeaveBattleConfirmU"), GM.L._("Shared.LeaveBattleConfirmDesc"), GoHome, false);
		} else {
			GoHome(true);
		}
	}

	private void GoHome(bool confirm) {
		if (confirm) {

			// Time scale carries across scene loads, so it is restored before the title loads.
			Time.timeScale = 1;
			GM.paused = false;
			GM.AM.LoadLevel("Title");
		}
	}

	public void OnDestroy() {
		I = null;
	}

}
