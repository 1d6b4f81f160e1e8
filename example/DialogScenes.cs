using UnityEngine;

/// <summary>
/// The Dialog, DialogTest and Credits scenes' builders.
/// </summary>
public static class DialogScenes
{
    /// <summary>
    /// The cutscene that DialogUI.ShowDialog loads; the debug panel offers Skip here.
    /// </summary>
    public static void BuildDialog()
    {
        Scenes.MainCamera();
        Transform canvas = Scenes.Canvas();
        Scenes.Instantiate("DialogUI", canvas);
        Scenes.AddCommonUI(canvas, Scenes.UI.Debug);
    }

    /// <summary>
    /// The dialog browser: DialogUI wakes first, as DialogTest looks it up in Awake.
    /// </summary>
    public static void BuildDialogTest()
    {
        Scenes.MainCamera();
        Transform canvas = Scenes.Canvas();
        Scenes.Instantiate("DialogUI", canvas);
        Scenes.Instantiate("DialogTestUI", canvas);
        Scenes.AddCommonUI(canvas, Scenes.UI.Debug);
    }

    public static void BuildCredits()
    {
        Scenes.MainCamera();
        Scenes.Instantiate("CreditsUI", Scenes.Canvas());
    }
}
