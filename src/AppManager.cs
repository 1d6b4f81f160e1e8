/*
 * Lazily creates a single persistent manager object that survives scene loads, sets up DOTween on
 * Awake and reports app open, launch and resume events through Upsight. Scene changes go through
 * LoadLevel or ReloadLevel. These stop tweens, save game data and reset time scale and the pause
 * flag, then load the "Transition" scene with the real target stored in
 * TransitionScene.SceneToLoad. Quitting or backgrounding the app saves cards when a map is
 * present, and always saves game data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;


public class AppManager : MonoBehaviour {
	private static AppManager _instance;
	private bool _justLaunched = true;

	public string androidAppToken = "ANDROID_APP_TOKEN";
	public string androidAppSecret = "ANDROID_APP_SECRET";

	public string iosAppToken = "IOS_APP_TOKEN";
	public string iosAppSecret = "IOS_APP_SECRET";
	
	public static AppManager Instance{
		get{
			// An instance is only created while playing, so outside play mode this returns
			// whatever is already stored, possibly null.
			if((_instance == null) && Application.isPlaying)
			{
				GameObject container = new GameObject("AppManagerContainer");
				DontDestroyOnLoad(container);
				container.AddComponent<AppManager>();
				_instance = container.GetComponent<AppManager>();
			}
			return _instance;
		}
	}
	
	public void Awake () {
		DOTween.Init(true);
	}

	void Start () {
		Upsight.init(androidAppToken, androidAppSecret);
		Upsight.requestAppOpen();
		if(_justLaunched) {
			Upsight.sendContentRequest("game_launch");
			_justLaunched = false;
		}
	}

	public void OnLevelWasLoaded (int level) {
		Instantiate(Resources.Load<GameObject>("LoadingUI"));
		// The gold achievement is checked after every scene load except build index 2.
		if(level != 2) {
			GM.SG.CheckGoldCollectedAchievement();
		}
	}

	IEnumerator DebugAddXP () {
		GM.paused = true;
		if(LevelUpUI.I != null) {
			// Grants exactly the XP the first listed character needs for its next level, through
			// whichever XP UI exists, keeping the game paused until the coroutine ends.
			yield return StartCoroutine(LevelUpUI.I.AddXP(GM.SG.characters[GM.CHARACTERS[0]].NextLevelXP));
		} else if(MapManager.I != null) {
			yield return StartCoroutine(MapManager.I.MapAddXP(GM.SG.characters[GM.CHARACTERS[0]].NextLevelXP));
		}
		GM.paused = false;
	}

	public void ReloadLevel () {
	    PreLevelLoaded();
		TransitionScene.SceneToLoad = Application.loadedLevelName;
		LoadingUI.Show();
		Application.LoadLevel("Transition");
	}

	public void LoadLevel (string level) {
		PreLevelLoaded();
		TransitionScene.SceneToLoad = level;
		LoadingUI.Show();
		Application.LoadLevel("Transition");
	}

	void PreLevelLoaded () {
		DOTween.KillAll();
		GM.SG.SaveToDisk();
		// Restores normal speed so the next scene does not inherit a slowed or frozen time scale.
		Time.timeScale = 1f;
		GM.paused = false;
	}

    public void OnApplicationQuit()
    {
		if(MapManager.I != null) {
			MapManager.I.SaveCards();
		}
        GM.SG.SaveToDisk();
    }

    public void OnApplicationPause(bool pauseState)
    {
        if (pauseState)
        {
			// On backgrounding, opens the pause menu if one exists, then saves.
			if(PauseUI.I != null) {
				PauseUI.I.PauseClick();
			}
			if(MapManager.I != null) {
				MapManager.I.SaveCards();
			}
            GM.SG.SaveToDisk();
        }
		if(!pauseState) {
			Upsight.requestAppOpen();
			Upsight.sendContentRequest("game_resume");
		}
    }
}
