using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Map scene's builder: the map camera and the boat camera, the UI, then MapGen, which grows the
/// route in its Awake and wakes MapManager with it. MAP_SEED (an int) seeds UnityEngine.Random (dice,
/// card draws) and, for a board not yet begun, the map, for a repeatable voyage.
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

        var water = new GameObject("WaterBG").transform;
        GameObject cam = Scenes.Instantiate("Map/MapCamera", null, false);
        var follow = cam.GetComponent<MapCameraFollow>();
        follow.boundsParent = water;
        cam.SetActive(true);

        var boatCam = new GameObject("BoatCamera");
        boatCam.tag = "BoatCamera";
        boatCam.transform.position = new Vector3(0f, 0f, -10f);
        boatCam.AddComponent<Camera>();

        DiceManager dice = Scenes.Instantiate("DiceManager").GetComponent<DiceManager>();

        Transform canvas = Scenes.Canvas();
        var mapUI = Scenes.Instantiate("Map/MapUI", canvas).GetComponent<MapUI>();
        mapUI.transform.Find("Zoom").GetComponent<Button>().onClick.AddListener(follow.ZoomToggle);
        var cardCanvas = Scenes.Instantiate("Map/CardCanvas", canvas).GetComponent<CardCanvas>();
        Scenes.Instantiate("LevelUpUI", canvas);
        Scenes.AddCommonUI(canvas, Scenes.UI.Status | Scenes.UI.Tutorial | Scenes.UI.Pause | Scenes.UI.Debug);
        var music = Scenes.Instantiate("MusicPlayer", null, false).GetComponent<MusicPlayer>();

        var mm = new GameObject("MapManager");
        mm.SetActive(false);
        MapManager manager = mm.AddComponent<MapManager>();
        manager.mapUI = mapUI;
        manager.diceManager = dice;
        manager.cameraFollow = follow;
        manager.nodeIndicator = Scenes.Instantiate("Map/MapCurrentNodeIndicator").GetComponent<MapCurrentNodeIndicator>();
        manager.cardCanvas = cardCanvas;
        manager.musicPlayer = music;
        manager.nodePrefab = Resources.Load<MapNode>("Map/MapNode");
        manager.shipPrefab = Resources.Load<MapShip>("Map/MapShip");
        manager.ship3DPrefab = Resources.Load<MapShip3D>("Map/MapShip3D");
        manager.treasureSnd = Resources.Load<AudioClip>("Effects/map_treasure");
        manager.repairSnd = Resources.Load<AudioClip>("Effects/map_repair");

        var gen = new GameObject("MapGen");
        gen.SetActive(false);
        MapGen mapGen = gen.AddComponent<MapGen>();
        mapGen.mm = manager;
        mapGen.waterBGParent = water;
        mapGen.lineMat = Resources.Load<Material>("Map/PathLine");
        gen.SetActive(true);
        music.gameObject.SetActive(true);
    }
}
