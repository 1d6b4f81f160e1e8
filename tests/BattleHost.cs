using UnityEngine;
using Xunit;

/// <summary>
/// The Battle scene as the example builds it, started on a level and played through the example's
/// commands, from a fresh save with the tutorials and the debug panel off.
/// </summary>
public static class BattleHost
{
    public static BattleManager BM { get { return BattleManager.I; } }

    // Each test class's constructor: a fresh save, no tutorials, no debug panel, no map-card bonus.
    public static void Prepare()
    {
        GM.SG.Reset();
        GM.paused = false;
        Time.timeScale = 1f;
        TutorialUI.DEBUG_SKIPTUTORIALS = true;
        PlayerPrefs.SetInt("DebugUI", 0);
        BattleManager.mapCardAPBonus = 0;
        UnityEngine.Random.InitState(7);
    }

    public static void Load(BattleManager.BattleParams battleParams)
    {
        BattleManager.battleParams = battleParams;
        Scenes.Register();
        Application.LoadLevel("Battle");
        TestHost.RunUntil(() => BM != null && BM.Lvl != null, 5);
    }

    public static T Entity<T>(string name) where T : BattleEntity
    {
        return GameObject.Find(name).GetComponent<T>();
    }

    public static BattleTile Tile(int x, int y)
    {
        return BM.GetTile(new Coord(x, y));
    }

    // The dice are clicked and every AP gem has landed.
    public static void Roll()
    {
        TestHost.RunUntil(() => BM.battleUI.diceUI.d1.gameObject.activeSelf, 10);
        Program.Command("click Dice1");
        TestHost.RunUntil(() => BM.battleUI.EndTurnInteractable, 10);
    }

    // The battle is over and the Transition scene leads to the given scene, which stays unloaded:
    // other tests start from no scene.
    public static void RunUntilLeavingFor(string scene)
    {
        TestHost.RunUntil(() => Application.loadedLevelName == "Transition", 30);
        Assert.Equal(scene, TransitionScene.SceneToLoad);
        Object.Destroy(Object.FindObjectOfType<TransitionScene>().gameObject);
        PlayerLoop.RunFrame();
    }
}
