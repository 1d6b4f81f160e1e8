/// <summary>
/// The Battle scene's builder (owned by the battle issue; this first version holds just the camera).
/// </summary>
public static class BattleScene
{
    public static void Build()
    {
        Scenes.MainCamera();
    }
}
