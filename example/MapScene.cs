using System;
using UnityEngine;

/// <summary>
/// The Map scene's builder: the MapScene prefab holds the map and boat cameras, the camera's bounds, the
/// canvas with MapUI, and MapGen and MapManager asleep; the shared pieces join them, then MapGen grows
/// the route in its Awake and wakes MapManager with it. MAP_SEED (an int) seeds UnityEngine.Random
/// (dice, card draws) and, for a board not yet begun, the map, for a repeatable voyage.
/// </summary>
public static class MapScene
{
    // MAP_SEED seeds the first Map load only; later loads go on with the game's own draws and boards.
    static bool _seeded;

    public static void Build()
    {
        string seed = Environment.GetEnvironmentVariable("MAP_SEED");
        if (!string.IsNullOrEmpty(seed) && !_seeded)
        {
            _seeded = true;
            UnityEngine.Random.seed = int.Parse(seed);
            if (GM.SG.mapSeed == 0)
            {
                GM.SG.mapSeed = int.Parse(seed);
            }
        }

        Transform map = Scenes.Instantiate("Map/MapScene").transform;
        DiceManager dice = Scenes.Instantiate("DiceManager").GetComponent<DiceManager>();
        Transform canvas = map.Find("Canvas");
        CardCanvas cardCanvas = Scenes.Instantiate("Map/CardCanvas", canvas).GetComponent<CardCanvas>();
        Scenes.Instantiate("LevelUpUI", canvas);
        Scenes.AddCommonUI(canvas, Scenes.UI.Status | Scenes.UI.Tutorial | Scenes.UI.Pause | Scenes.UI.Debug);
        GameObject music = Scenes.Instantiate("MusicPlayer", null, false);

        MapManager manager = map.Find("MapManager").GetComponent<MapManager>();
        manager.diceManager = dice;
        manager.nodeIndicator = Scenes.Instantiate("Map/MapCurrentNodeIndicator").GetComponent<MapCurrentNodeIndicator>();
        manager.cardCanvas = cardCanvas;
        manager.musicPlayer = music.GetComponent<MusicPlayer>();
        map.Find("MapGen").gameObject.SetActive(true);
        music.SetActive(true);
    }
}
