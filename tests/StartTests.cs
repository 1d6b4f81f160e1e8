/*
 * Checks scene flow, pausing, sound toggles, the debug panel, board choice and tutorials by
 * running Program commands in loaded scenes. Each instance adds Loaded to Application.LevelLoaded
 * and removes it in Dispose, so _loads records the scenes loaded during one test only. Load clears
 * that list after its own frame, so assertions see only the loads the commands caused. Tutorials
 * are switched on here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start: scenes as the example builds them, the scene flow and the scene-wide UI, driven by the
/// example's own commands.
/// </summary>
public class StartTests : IClassFixture<TestHost>, IDisposable
{
    readonly List<string> _loads = new List<string>();

    public StartTests()
    {
        Application.LevelLoaded += Loaded;
        TutorialUI.DEBUG_SKIPTUTORIALS = false;
    }

    public void Dispose()
    {
        // Without this, handlers from finished tests would keep adding to their old lists on every
        // later load.
        Application.LevelLoaded -= Loaded;
    }

    void Loaded(string name, int index)
    {
        _loads.Add(name);
    }

    // AppManager is up before the scene loads, as after the game's first scene. The Shop's
    // tutorial was seen.
    void Load(string scene, bool shopIntroSeen = true)
    {
        Assert.NotNull(GM.AM);
        GM.SG.SetEvent("Shop.Intro", shopIntroSeen);
        Scenes.Register();
        Application.LoadLevel(scene);
        PlayerLoop.RunFrame();
        // Cleared after the frame so that the test's own load is not counted.
        _loads.Clear();
    }

    void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Command(command);
        }
    }

    static SaveGame SavedGame()
    {
        return (SaveGame)Activator.CreateInstance(typeof(SaveGame), nonPublic: true);
    }

    [Fact]
    public void ASceneChangeGoesThroughTransitionAndLandsWithLoadingUI()
    {
        Load("Shop");
        Assert.NotNull(LoadingUI.I);

        // Going home must pass through Transition into Title, hide LoadingUI, restore a time scale
        // of 1 and unpause.
        Run("click PauseButton", "click Home", "wait 0.1");

        Assert.Equal(new[] { "Transition", "Title" }, _loads);
        Assert.False(LoadingUI.I.gameObject.activeSelf);
        Assert.Equal((1f, false), (Time.timeScale, GM.paused));
    }

    [Fact]
    public void PausingFreezesTimeAndShowsTheCharacterStatus()
    {
        Load("Shop");
        Run("pause");
        // The time taken while paused must be unchanged after half a second of waiting, which
        // shows time stood still.
        float time = Time.time;
        Run("wait 0.5");

        Assert.Equal((0f, true, time), (Time.timeScale, GM.paused, Time.time));
        Assert.True(StatusUI.I.characterStatusGroup.gameObject.activeSelf);
        Assert.Equal(1f, StatusUI.I.characterStatusGroup.alpha);

        Run("resume", "click Play");

        Assert.Equal((1f, false), (Time.timeScale, GM.paused));
        Assert.False(StatusUI.I.characterStatusGroup.gameObject.activeSelf);
    }

    [Fact]
    public void HomeInBattleAsksFirst()
    {
        Load("Battle");
        Run("wait 0.5", "click PauseButton", "click Home");

        // In Battle, Home loads nothing until it is answered. No closes the question and leaves
        // the game paused.
        Assert.Empty(_loads);
        Assert.Equal(GM.L._("Shared.LeaveBattleConfirmU"), GameObject.Find("Question").GetComponent<Text>().text);
        Run("click No");
        Assert.Null(GameObject.Find("Question"));
        Assert.True(GM.paused);

        Run("click Home", "click Yes", "wait 0.1");
        // Yes then goes home through Transition.
        Assert.Equal(new[] { "Transition", "Title" }, _loads);
    }

    [Fact]
    public void MusicAndSoundTogglesAreKeptAcrossLoads()
    {
        Load("Shop");
        Run("click PauseButton", "click Music", "click Sound", "click Play", "load Shop");

        // Both toggles are off across the Shop reload, stored as 0 and shown by the Off icons.
        Assert.Equal((0f, 0f), (PlayerPrefs.GetFloat("MusicVolume"), PlayerPrefs.GetFloat("EffectVolume")));
        Run("click PauseButton");
        Assert.Equal("MusicOff", PauseUI.I.musicButtonIcon.sprite.name);
        Assert.Equal("SoundOff", PauseUI.I.soundButtonIcon.sprite.name);

        Run("click Music", "click Sound", "click Play");
        // Clicking both again brings both volumes back to 1.
        Assert.Equal((1f, 1f), (SoundManager.MusicVolume, SoundManager.EffectVolume));
    }

    [Fact]
    public void TheDebugPanelTogglesAfterTheFirstSecondAndKeepsItsStateAcrossTheReload()
    {
        PlayerPrefs.SetInt("DebugUI", 0);
        Load("Title");

        Run("key BackQuote");
        // A press within the first second after the load does nothing.
        Assert.False(DebugUI.DEBUG);

        Run("wait 1", "key BackQuote", "wait 0.1");
        Assert.Equal(new[] { "Transition", "Title" }, _loads);
        // After a second the key turns the panel on and reloads Title, which then shows the Unlock
        // Boards control.
        Assert.True(DebugUI.DEBUG);
        Assert.NotNull(Program.Find("Unlock Boards"));

        Run("wait 1", "key BackQuote", "wait 0.1");
        Assert.False(DebugUI.DEBUG);
        // A further press turns it off, and the control is gone after the reload.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Text>(), text => text.text == "Unlock Boards");
    }

    [Fact]
    public void ALockedBoardDoesNothingAndAnotherBoardStartsFromItsBeginning()
    {
        GM.SG.Reset();
        GM.SG.mapPos = 12;
        GM.SG.UnlockBoard(2);
        Load("Title");

        Run("click CursedCoast", "click ForbiddenIsles");

        // CursedCoast is locked and loads nothing, and ForbiddenIsles starts the Transition toward
        // Map.
        Assert.Equal(new[] { "Transition" }, _loads);
        Assert.Equal("Map", TransitionScene.SceneToLoad);
        // The transition object is removed and a frame runs, then the save is read from disk:
        // board 2 at position 0 shows the old position 12 was dropped.
        UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<TransitionScene>().gameObject);
        PlayerLoop.RunFrame();
        SaveGame saved = SavedGame();
        Assert.Equal((2, 0), (saved.mapBoard, saved.mapPos));
    }

    [Fact]
    public void UnlockBoardsIsSaved()
    {
        PlayerPrefs.SetInt("DebugUI", 1);
        Load("Title");

        Run("click Unlock Boards", "wait 0.1");

        Assert.Equal(new[] { "Transition", "Title" }, _loads);
        SaveGame saved = SavedGame();
        Assert.All(GM.BOARDS, board => Assert.True(saved.BoardUnlocked(board)));
    }

    [Fact]
    public void ResetDataNeedsTwoPressesWithinASecondThenClearsTheSave()
    {
        PlayerPrefs.SetInt("DebugUI", 1);
        Load("Title");
        GM.SG.gold = 100;
        GM.SG.UnlockBoard(3);

        Run("click Reset Data");
        Assert.Equal(Color.red, Program.Find("Reset Data").GetComponent<Button>().image.color);
        // The first press turns the button red. A second press after 1.1 s comes too late and
        // clears nothing.
        Run("wait 1.1", "click Reset Data");
        Assert.Equal(100, GM.SG.gold);
        Assert.Empty(_loads);

        Run("click Reset Data", "wait 0.1");

        Assert.Equal(new[] { "Transition", "Title" }, _loads);
        SaveGame saved = SavedGame();
        // A third press, within a second of the last, clears the save and reloads Title: the gold
        // is 0 and board 3 is locked, yet board 0 stays unlocked.
        Assert.Equal((0, false, true), (saved.gold, saved.BoardUnlocked(3), saved.BoardUnlocked(0)));
    }

    [Fact]
    public void ATutorialShowsOnceAndPausesUntilClosed()
    {
        Load("Shop", shopIntroSeen: false);

        Assert.True(TutorialUI.I.gameObject.activeSelf);
        Assert.True(GM.paused);
        Assert.Equal(GM.L._("Tutorial.Shop.Intro"), TutorialUI.I.tutorialText.text);

        Run("click Close");
        Assert.False(GM.paused);
        Assert.False(TutorialUI.I.gameObject.activeSelf);
        // Show returns false once the tutorial has been seen.
        Assert.False(TutorialUI.I.Show("Shop.Intro"));
    }

    [Fact]
    public void ATutorialWaitingForAnActionClosesWhenTheActionUnpauses()
    {
        Load("Shop");
        GM.SG.SetEvent("Map.RollDice", false);

        Assert.True(TutorialUI.I.Show("Map.RollDice"));
        Assert.False(TutorialUI.I.closeButton.activeSelf);
        // This tutorial has no close button and waits for "clickdice". When the game is unpaused
        // it closes, and the wait ends.
        Assert.True(TutorialUI.CheckWaitFor("clickdice"));

        GM.paused = false;
        PlayerLoop.RunFrame();

        Assert.False(TutorialUI.CheckWaitFor("clickdice"));
        Assert.False(TutorialUI.I.gameObject.activeSelf);
    }
}
