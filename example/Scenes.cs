using System;
using UnityEngine;

/// <summary>
/// The build's scene list and what the scene files would hold: each builder creates the scene's root
/// objects from the prefabs in Assets/Data/Resources and sets the references between them.
/// </summary>
public static class Scenes
{
    public const float UI_WIDTH = 1536f;
    public const float UI_HEIGHT = 2048f;

    /// <summary>
    /// The scene-wide UI pieces AddCommonUI puts on the canvas.
    /// </summary>
    [Flags]
    public enum UI
    {
        None = 0,
        Status = 1,
        Pause = 2,
        Debug = 4,
        Tutorial = 8
    }

    /// <summary>
    /// Registers the builders in build-index order.
    /// </summary>
    public static void Register()
    {
        Application.RegisterScene("Title", BuildTitle);
        Application.RegisterScene("Map", MapScene.Build);
        Application.RegisterScene("Battle", BattleScene.Build);
        Application.RegisterScene("Shop", BuildShop);
        Application.RegisterScene("Dialog", DialogScenes.BuildDialog);
        Application.RegisterScene("DialogTest", DialogScenes.BuildDialogTest);
        Application.RegisterScene("Credits", DialogScenes.BuildCredits);
        Application.RegisterScene("Transition", BuildTransition);
    }

    public static void BuildTitle()
    {
        MainCamera();
        Transform canvas = Canvas();
        Instantiate("TitleUI", canvas);
        AddCommonUI(canvas, UI.Debug);
    }

    public static void BuildShop()
    {
        MainCamera();
        Transform canvas = Canvas();
        Instantiate("Shop/ShopUI", canvas);
        AddCommonUI(canvas, UI.Status | UI.Tutorial | UI.Pause | UI.Debug);
    }

    public static void BuildTransition()
    {
        MainCamera();
        new GameObject("TransitionScene").AddComponent<TransitionScene>();
    }

    /// <summary>
    /// The scene's main camera (Camera.main finds it by its tag), looking at the origin.
    /// </summary>
    public static Camera MainCamera()
    {
        var go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        go.transform.position = new Vector3(0f, 0f, -10f);
        return go.AddComponent<Camera>();
    }

    /// <summary>
    /// The UI root: its children's positions are screen pixels around the screen's centre.
    /// </summary>
    public static Transform Canvas()
    {
        var go = new GameObject("Canvas");
        RectTransform rt = go.AddComponent<RectTransform>();
        rt.sizeDelta = new Vector2(UI_WIDTH, UI_HEIGHT);
        rt.position = new Vector3(UI_WIDTH / 2f, UI_HEIGHT / 2f, 0f);
        return rt;
    }

    /// <summary>
    /// A scene object made from the prefab at path, named as the prefab and placed under parent
    /// before it wakes (active false leaves it asleep, for a builder that wires it first).
    /// </summary>
    public static GameObject Instantiate(string path, Transform parent = null, bool active = true)
    {
        var prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            throw new ArgumentException("no prefab " + path);
        }
        bool prefabActive = prefab.activeSelf;
        prefab.SetActive(false);
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        prefab.SetActive(prefabActive);
        go.name = prefab.name;
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.SetActive(active && prefabActive);
        return go;
    }

    /// <summary>
    /// Puts the chosen scene-wide UI on the canvas and, given its music, a MusicPlayer in the scene.
    /// StatusUI needs the main camera first.
    /// </summary>
    public static void AddCommonUI(Transform canvas, UI parts, string music = null, string ambient = null)
    {
        if ((parts & UI.Status) != 0)
        {
            Instantiate("StatusUI", canvas);
        }
        if ((parts & UI.Tutorial) != 0)
        {
            Instantiate("TutorialUI", canvas);
        }
        if ((parts & UI.Pause) != 0)
        {
            Instantiate("PauseUI", canvas);
        }
        if ((parts & UI.Debug) != 0)
        {
            Instantiate("DebugUI", canvas);
        }
        if (music != null)
        {
            MusicPlayer player = Instantiate("MusicPlayer").GetComponent<MusicPlayer>();
            player.music = Resources.Load<AudioClip>(music);
            player.ambient = ambient != null ? Resources.Load<AudioClip>(ambient) : null;
        }
    }
}
