/*
 * Plays dialogs end to end through the Dialog, Transition and Credits scenes under a player loop
 * run by the test host, then checks Dialog's XML reading on its own. Three static helpers share
 * the scene handling. LoadAndWait loads a scene and waits for its name. RunUntilLoaded waits for
 * Transition and then for the target. Play starts a dialog bound for Credits and clicks through it
 * with the simulated mouse. Parse puts a hand-built XmlDocument into Dialog's private static field
 * and clears it again in its finally, so a later Dialog construction does not read it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Dialogs, the dialog browser and the credits, through the example's scenes; then the dialog XML's
/// parsing rules.
/// </summary>
public class DialogTests : IClassFixture<TestHost>
{
    /// <summary>
    /// xUnit builds a new instance for every fact, so this runs before each test: no test starts
    /// with the mouse button still held.
    /// </summary>
    public DialogTests()
    {
        Assert.NotNull(GM.AM);
        Scenes.Register();
        Input.SetMouseButton(0, false);
    }

    static void LoadAndWait(string scene)
    {
        Application.LoadLevel(scene);
        TestHost.RunUntil(() => Application.loadedLevelName == scene, 1f);
    }

    static void RunUntilLoaded(string scene, float seconds)
    {
        TestHost.RunUntil(() => Application.loadedLevelName == "Transition", seconds);
        TestHost.RunUntil(() => Application.loadedLevelName == scene, 1f);
    }

    // Plays the dialog through the Dialog scene, clicking each time a line has typed to its end,
    // until it hands over to the next scene.
    static void Play(string id, Action<DialogUI> eachFrame)
    {
        DialogUI.ShowDialog(id, "Credits");
        RunUntilLoaded("Dialog", 1f);
        DialogUI ui = Object.FindObjectOfType<DialogUI>();
        TestHost.RunUntil(() => {
            eachFrame(ui);
            Input.SetMouseButton(0, ui.dialogText.text.EndsWith("<color=#fce26c></color>"));
            return Application.loadedLevelName == "Transition";
        }, 30f);
        // Released so that no held button carries into Credits or into the next test.
        Input.SetMouseButton(0, false);
        RunUntilLoaded("Credits", 1f);
    }

    [Fact]
    public void ADialogPlayedToItsEndSetsItsEventAndLoadsTheNextScene()
    {
        // The event is cleared first, so the DidShow assertion afterwards can only pass if this
        // playthrough set it.
        GM.SG.SetEvent("Dialog.GlitteringShores_Intro", false);
        var seen = new List<string>();

        Play("GlitteringShores_Intro", ui => seen.Add(ui.dialogText.text));

        Assert.True(DialogUI.DidShow("GlitteringShores_Intro"));
        // Typed char by char, the colour code jumped over whole: the reveal point never falls inside it.
        Assert.Contains("Crew! The map says the [ff8a3d]l<color=#fce26c>ost treasure[-] lies past that reef!</color>", seen);
        Assert.Contains("Then let's go and say hello!<color=#fce26c></color>", seen);
        // The pattern matches an opening bracket, then up to six hex digits or dashes, then
        // "<color". That is what a reveal tag landing inside a bracketed colour code would
        // produce.
        Assert.DoesNotContain(seen, s => Regex.IsMatch(s, @"\[[0-9a-f-]{0,6}<color"));
    }

    [Fact]
    public void TheRealWorldBackgroundPlaysItsOwnMusicUntilTheSwapBack()
    {
        var states = new List<string>();
        AudioSource reality = null;
        // It plays faded in to a quarter of the music volume, and is faded out to nothing before it stops.
        float quarter = SoundManager.MusicVolume * 0.25f;

        Play("ForbiddenIsles_Intro", ui => {
            // The source is found by clip name on the first frame and kept in the captured
            // variable for every later frame.
            reality = reality ?? Array.Find(ui.GetComponents<AudioSource>(), a => a.clip.name == "Music_Reality");
            string state = (ui.background.sprite != null ? ui.background.sprite.name : "-") + (reality.volume > 0f && reality.volume <= quarter ? "+music" : "");
            // A state is added only when it differs from the last one, so the list records changes
            // rather than frames.
            if (states.Count == 0 || states[states.Count - 1] != state) states.Add(state);
        });

        // The music state is counted only while the volume is above zero and at most a quarter. It
        // must therefore start after Isles appears, last through the swap to RealWorld, and be
        // gone before the background clears.
        Assert.Equal(new[] { "-", "Isles", "Isles+music", "RealWorld+music", "Isles", "-" }, states);
    }

    [Fact]
    public void TheDebugPanelsSkipEndsTheDialogAtOnce()
    {
        PlayerPrefs.SetInt("DebugUI", 1);
        DialogUI.ShowDialog("CursedCoast_Intro", "Credits");
        RunUntilLoaded("Dialog", 1f);
        // The pref is on only while the Dialog scene loads, then switched off, so later loads
        // start without the debug panel.
        PlayerPrefs.SetInt("DebugUI", 0);
        PlayerLoop.RunSeconds(1f);

        Program.Command("click Skip");
        // The 0.2 second limit for reaching Transition checks that the skip ends the dialog almost
        // at once.
        RunUntilLoaded("Credits", 0.2f);

        // In the dialog browser no scene follows: its skip button ends the dialog once, so a later
        // pause holds.
        LoadAndWait("DialogTest");
        PlayerLoop.RunSeconds(1f);
        Program.Command("click SkipButton");
        PlayerLoop.RunFrame();
        Assert.False(GM.paused);
        GM.paused = true;
        PlayerLoop.RunFrame();
        // Because the pause set after the skip survives a frame, nothing left over from the skip
        // keeps unpausing the game.
        Assert.True(GM.paused);
    }

    [Fact]
    public void DialogTestsNextWrapsFromTheLastDialogToTheFirst()
    {
        List<string> ids = Dialog.GetDialogLibraryIDs();
        // The browser's private static index is set to the last dialog before its scene loads.
        // With ten dialogs it would be 9, and Next should then wrap to 0.
        typeof(DialogTest).GetField("dialog", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, ids.Count - 1);
        LoadAndWait("DialogTest");
        DialogTest browser = Object.FindObjectOfType<DialogTest>();
        Assert.EndsWith(ids[ids.Count - 1], browser.currentText.text);

        Program.Command("click Next");
        RunUntilLoaded("DialogTest", 0.5f);
        PlayerLoop.RunSeconds(0.6f);

        Assert.EndsWith(ids[0], Object.FindObjectOfType<DialogTest>().currentText.text);
        // The first dialog's background is expected to be Beach, and the browser is expected to
        // leave the game paused.
        Assert.Equal("Beach", Object.FindObjectOfType<DialogUI>().background.sprite.name);
        Assert.True(GM.paused);
    }

    [Fact]
    public void TheCreditsScrollPauseUnderAHeldMouseAndReturnToTheTitle()
    {
        LoadAndWait("Credits");
        CreditsUI credits = Object.FindObjectOfType<CreditsUI>();
        Assert.Equal("-- Credits --", credits.creditsContainer.GetChild(0).GetComponent<Text>().text);
        PlayerLoop.RunSeconds(1f);

        Input.SetMouseButton(0, true);
        PlayerLoop.RunSeconds(0.1f);
        // The position is sampled 0.1 s into the hold. It must be unchanged after a further second
        // held and 0.9 s after release.
        float y = credits.creditsContainer.anchoredPosition.y;
        PlayerLoop.RunSeconds(1f);
        Input.SetMouseButton(0, false);
        PlayerLoop.RunSeconds(0.9f);
        Assert.Equal(y, credits.creditsContainer.anchoredPosition.y);

        // With the mouse released, the credits must reach the Title scene within 40 seconds.
        TestHost.RunUntil(() => Application.loadedLevelName == "Title", 40f);
    }

    // Parses one dialog from the given entries, in place of the dialogs file.
    static Dialog Parse(string entries)
    {
        FieldInfo xml = typeof(Dialog).GetField("_dialogsXml", BindingFlags.NonPublic | BindingFlags.Static);
        var doc = new XmlDocument();
        // The fixed id in the wrapper matches the id passed to the constructor below, so that
        // constructor finds these entries.
        doc.LoadXml("<Dialogs><Dialog id='WhaletoothBay_Intro' background='Bay'>" + entries + "</Dialog></Dialogs>");
        xml.SetValue(null, doc);
        try
        {
            return new Dialog("WhaletoothBay_Intro");
        }
        finally
        {
            xml.SetValue(null, null);
        }
    }

    [Fact]
    public void EntriesTakeTheirSideFromTheElementNameAndAnyInstantAttributeMakesTheLineInstantAndASoundEntryPreloadsItsClipFromTheMusicOrEffectsFolderAndUnknownElementsAreSkippedAndNotCounted()
    {
        // The expected sides follow the element names: Line gives 0, Left gives -1 and Right gives
        // 1. Index 4 is HideRight.
        Dialog d = Parse("<Line name=''>a</Line><LineLeft name='n'>b</LineLeft><LineRight name='n'>c</LineRight><HideLeft/><HideRight/><AnimationRight type='shake'/>");

        Assert.Equal(new[] { 0, -1, 1, -1, 1, 1 }, d.lines.ConvertAll(l => l.side));
        Assert.Equal(Dialog.Line.Type.Hide, d.lines[4].type);

        // Even instant='false' makes the line instant, because the attribute's presence counts and
        // not its value.
        d = Parse("<Line name='n' instant='false'>a</Line><Line name='n'>b</Line>");

        Assert.True(d.lines[0].instant);
        Assert.False(d.lines[1].instant);

        // Each clip must be the very object Resources loads, Music_Storm from Music/ and Splash
        // from Effects/. The second line's content is its id.
        d = Parse("<Sound id='Music_Storm'/><Sound id='Splash'/>");

        Assert.Same(Resources.Load<AudioClip>("Music/Music_Storm"), d.audioClips["Music_Storm"]);
        Assert.Same(Resources.Load<AudioClip>("Effects/Splash"), d.audioClips["Splash"]);
        Assert.Equal("Splash", d.lines[1].content);

        d = Parse("<Pause/><!-- note --><AnimationLeft type='shake'/><SwapBackground background='RealWorld'/>");

        // Only the animation and the swap count here: the Pause element and the comment add
        // nothing. NextLine returns null once both have been read.
        Assert.Equal(2, d.numLines);
        Assert.Equal(Dialog.Line.Type.Animation, d.NextLine().type);
        Assert.Equal("RealWorld", d.NextLine().content);
        Assert.Null(d.NextLine());
        Assert.Equal("RealWorld", d.spriteLookup["RealWorld"].name);
    }
}
