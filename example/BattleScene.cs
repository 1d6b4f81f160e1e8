using System;
using UnityEngine;

/// <summary>
/// The Battle scene's builder. BATTLE_SEED (an int) seeds UnityEngine.Random and BATTLE_LEVEL names
/// the first level to play (else BattleManager.battleParams choose it), for a repeatable battle.
/// </summary>
public static class BattleScene
{
    // The board (8 tiles of 2.22 units) fills the screen's width; the battle UI sits above and below it.
    const float CAMERA_SIZE = 12f;

    // BATTLE_LEVEL picks the first battle's level; later ones are the game's (the debug panel's) choice.
    static bool _levelChosen;

    public static void Build()
    {
        string seed = Environment.GetEnvironmentVariable("BATTLE_SEED");
        if (!string.IsNullOrEmpty(seed))
        {
            UnityEngine.Random.seed = int.Parse(seed);
        }
        string level = Environment.GetEnvironmentVariable("BATTLE_LEVEL");
        if (!string.IsNullOrEmpty(level) && !_levelChosen)
        {
            BattleManager.battleParams.levelId = level;
            _levelChosen = true;
        }

        Scenes.MainCamera().orthographicSize = CAMERA_SIZE;
        DiceManager diceManager = Scenes.Instantiate("DiceManager").GetComponent<DiceManager>();
        Transform canvas = Scenes.Canvas();
        BattleUI battleUI = Scenes.Instantiate("Battle/BattleUI", canvas).GetComponent<BattleUI>();
        Scenes.Instantiate("LevelUpUI", canvas);
        Scenes.AddCommonUI(canvas, Scenes.UI.Status | Scenes.UI.Tutorial | Scenes.UI.Pause | Scenes.UI.Debug, "Music/Music_Battle", "Music/Ambience_Sea");
        Scenes.Instantiate("GoldCoinPool");

        GameObject manager = Scenes.Instantiate("Battle/BattleManager", null, false);
        BattleManager battleManager = manager.GetComponent<BattleManager>();
        battleManager.battleUI = battleUI;
        battleManager.diceManager = diceManager;
        manager.SetActive(true);
    }
}
