using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host: starts the player on a scene, then runs the commands of a script (or standard input),
/// one a line, as the README describes.
/// Usage: Example [SCENE] [SCRIPT] [--prefs FILE]   (PlayerPrefs file also from GAME_PREFS)
/// </summary>
public static class Program
{
    // A pointer event for the next frame's Update, where Unity's EventSystem sends them.
    static Action _uiEvent;

    static Program()
    {
        PlayerLoop.UpdateHooks += () => {
            Action send = _uiEvent;
            _uiEvent = null;
            try { send?.Invoke(); }
            catch (Exception e) when (!PlayerLoop.RethrowExceptions) { Debug.LogException(e); }
        };
    }

    public static int Main(string[] args)
    {
        string scene = null, script = null;
        string prefs = Environment.GetEnvironmentVariable("GAME_PREFS");
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
            else if (scene == null) scene = args[i];
            else script = args[i];
        }
        Application.isPlaying = true;
        Screen.width = (int)Scenes.UI_WIDTH;
        Screen.height = (int)Scenes.UI_HEIGHT;
        PlayerPrefs.FilePath = prefs ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-example", "PlayerPrefs.json");
        Application.LevelLoaded += (name, index) => Console.WriteLine("[scene " + name + "]");
        Scenes.Register();
        Application.LoadLevel(scene ?? "Title");
        PlayerLoop.RunFrame();
        using (TextReader input = script == null ? Console.In : new StreamReader(script))
        {
            string line;
            while ((line = input.ReadLine()) != null && Command(line)) { }
        }
        PlayerLoop.ApplicationQuit();
        return 0;
    }

    /// <summary>
    /// Runs one command and at least one frame; false for quit.
    /// </summary>
    public static bool Command(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        string rest = line.Trim().Substring(w[0].Length).Trim();
        try
        {
            switch (w[0])
            {
                case "wait": PlayerLoop.RunSeconds(float.Parse(rest, CultureInfo.InvariantCulture)); return true;
                case "click": Click(Find(rest)); break;
                case "send":
                    GameObject target = Find(w[1]);
                    if (target == null) break;
                    _uiEvent = () => {
                        if (!EventSystem.Send(target, w[2])) Console.WriteLine("send: no " + w[2] + " on " + w[1]);
                    };
                    break;
                case "mouse":
                    Vector3 pos = new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture));
                    Input.SetMouse(pos);
                    _uiEvent = () => EventSystem.Move(null, pos);
                    break;
                case "down":
                case "up":
                    Input.SetMouseButton(0, w[0] == "down");
                    _uiEvent = () => {
                        if (w[0] == "down") EventSystem.Press(EventSystem.Pointer.pointerEnter, Input.mousePosition);
                        else EventSystem.Release(EventSystem.Pointer.pointerEnter, Input.mousePosition);
                    };
                    break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    PlayerLoop.RunFrame();
                    break;
                case "show": Show(); break;
                case "load": Application.LoadLevel(rest); break;
                case "save": Save(); break;
                case "pause": PlayerLoop.ApplicationPause(true); break;
                case "resume": PlayerLoop.ApplicationPause(false); break;
                case "quit": return false;
                default: Console.WriteLine("unknown command: " + line); return true;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("bad command: " + line + " (" + e.Message + ")");
        }
        PlayerLoop.RunFrame();
        return true;
    }

    /// <summary>
    /// The active object of that name, else the active button with that label.
    /// </summary>
    public static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go != null) return go;
        foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
        {
            Text label = b.GetComponentInChildren<Text>();
            if (label != null && label.text == name) return b.gameObject;
        }
        Console.WriteLine("no active object " + name);
        return null;
    }

    // Press in one frame and release in the next, with the mouse there: a Button's onClick fires on release.
    static void Click(GameObject go)
    {
        if (go == null) return;
        Vector3 pos = ScreenPos(go.transform);
        Input.SetMouse(pos);
        Input.SetMouseButton(0, true);
        _uiEvent = () => {
            if (!EventSystem.Press(go, pos)) Console.WriteLine("click: " + go.name + " takes no pointer events");
        };
        PlayerLoop.RunFrame();
        Input.SetMouseButton(0, false);
        _uiEvent = () => EventSystem.Release(go, pos);
    }

    // UI on a screen canvas (its outermost RectTransform is the screen's size) is laid out in screen pixels;
    // anything else, UI on a world-space canvas too, is seen through the main camera.
    static Vector3 ScreenPos(Transform t)
    {
        Camera cam = Camera.main;
        RectTransform canvas = null;
        for (Transform p = t; p != null; p = p.parent) canvas = p as RectTransform ?? canvas;
        if (canvas != null && canvas.sizeDelta == new Vector2(Screen.width, Screen.height) || cam == null) return t.position;
        Vector3 v = cam.WorldToViewportPoint(t.position);
        return new Vector3(v.x * Screen.width, v.y * Screen.height);
    }

    // Each active object that draws something visible: kind, name, screen position, what it shows
    // (a control that takes no clicks shows greyed in Unity: here "(disabled)").
    static void Show()
    {
        Console.WriteLine("-- " + Application.loadedLevelName + " at " + Time.timeSinceLevelLoad.ToString("0.00", CultureInfo.InvariantCulture) + "s");
        foreach (Behaviour b in UnityEngine.Object.FindObjectsOfType<Behaviour>())
        {
            string what = b is Text ? (((Text)b).text == "" ? null : "\"" + ((Text)b).text + "\"")
                : b is Image && ((Image)b).sprite != null ? ((Image)b).sprite.name
                : b is tk2dBaseSprite ? ((tk2dBaseSprite)b).spriteName
                : b is SkeletonAnimation ? ((SkeletonAnimation)b).AnimationName : null;
            Color color = b is Graphic ? ((Graphic)b).color : b is tk2dBaseSprite ? ((tk2dBaseSprite)b).color : Color.white;
            if (what == null || !b.enabled || color.a < 0.01f || !Visible(b.transform)) continue;
            Selectable control = b.GetComponent<Selectable>();
            if (b is Graphic && control != null && !control.IsInteractable()) what += " (disabled)";
            Transform t = b.transform;
            Vector3 p = ScreenPos(t);
            string name = (t.parent != null ? t.parent.name + "/" : "") + t.name;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0,-17} {1,-26} ({2:0},{3:0}) {4}", b.GetType().Name, name, p.x, p.y, what));
        }
    }

    // The saved progress: gold, the last battle's result, unlocked and completed boards.
    static void Save()
    {
        string boards = "";
        for (int i = 0; i < GM.NUM_BOARDS; i++)
        {
            if (GM.SG.BoardUnlocked(i)) boards += " " + GM.BOARDS[i] + (GM.SG.BoardCompleted(i) ? "(completed)" : "");
        }
        Console.WriteLine("-- save: gold " + GM.SG.gold + ", battle " + GM.SG.battleState + ", boards" + boards);
    }

    static bool Visible(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && group.enabled && group.alpha <= 0f) return false;
        }
        return true;
    }
}
