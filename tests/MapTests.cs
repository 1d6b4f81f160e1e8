/*
 * Sails the Map scene from a seeded save and checks the state it leaves in GM.SG. It drives the
 * scene through scene loads, Program commands and direct calls on MapManager.I. LoadMap resets the
 * save, fixes the seed and position, marks every board's intro dialog as seen, turns tutorials off
 * and seeds Unity's random generator. It then calls Reload, which runs until a turn is ready or
 * the skip button shows. TurnReady reads a private flag by reflection. SetAllSpaces retypes every
 * space but the last, so a roll lands on a known kind of space whatever the dice show.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The voyage: the Map scene as the example builds it, sailed by the dice and by cards.
/// </summary>
public class MapTests : IClassFixture<TestHost>
{
    /// <summary>
    /// The same seed must rebuild the same spaces, and it is expected back in the save after
    /// quitting.
    /// </summary>
    const int SEED = 4242;

    static MapManager MM { get { return MapManager.I; } }

    // Whether the player can roll or play a movement card: nothing on the screen tells it apart.
    static bool TurnReady { get { return (bool)typeof(MapManager).GetField("_turnReady", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MM); } }

    // The spaces in route order, as they were laid out.
    static MapNode[] Spaces { get { return Object.FindObjectsOfType<MapNode>(); } }

    // The card a card UI in the hand shows.
    static MapCard Card(string name)
    {
        // Card UI objects are named after the card's spec name plus "_UI", such as FullSail_UI for
        // "Map/Cards/FullSail".
        return GameObject.Find(name + "_UI").GetComponent<MapCardUI>().card;
    }

    // A saved voyage on the board, its intro seen, then the Map scene until the first turn.
    static void LoadMap(int pos = 0, Action<SaveGame> setup = null, params string[] cards)
    {
        Assert.NotNull(GM.AM);
        // Reset comes first because the fields set below would otherwise be wiped.
        GM.SG.Reset();
        GM.SG.mapSeed = SEED;
        GM.SG.mapPos = pos;
        GM.SG.mapCards.AddRange(cards);
        for (int b = 0; b < GM.NUM_BOARDS; b++)
        {
            // Marking every intro as seen keeps the Map load from diverting to the intro dialog,
            // which ANewBoardStartsAfreshAndPlaysItsIntroFirst shows happens otherwise.
            GM.SG.SetEvent("Dialog." + GM.BOARDS[b] + "_Intro", true);
        }
        // The setup runs after the defaults so it can override them, such as battleState or
        // mapUnresolvedCard.
        setup?.Invoke(GM.SG);
        TutorialUI.DEBUG_SKIPTUTORIALS = true;
        UnityEngine.Random.InitState(7);
        Reload();
    }

    static void Reload()
    {
        Scenes.Register();
        Application.LoadLevel("Map");
        // A drawn card that is waiting for an answer shows the skip button instead of making the
        // turn ready, so either one ends the wait.
        TestHost.RunUntil(() => MM != null && (TurnReady || MM.mapUI.skipButton.activeSelf), 10f);
    }

    static void SetAllSpaces(MapNode.Type type)
    {
        MapNode[] spaces = Spaces;
        // The last space is left as laid out, which TheSameSeedGivesTheSameSpaces expects to be
        // the Boss.
        foreach (MapNode node in spaces.Take(spaces.Length - 1))
        {
            node.AssignType(type);
        }
    }

    // Rolls the map dice as the player does, then sails until the next turn.
    static int Roll()
    {
        // Zeroed before each roll, so the count afterwards reflects only this turn. The first test
        // expects 1.
        GM.SG.mapTurnsSinceBattle = 0;
        Program.Command("click Dice1");
        TestHost.RunUntil(() => TurnReady, 15f);
        // The roll is read back from the text the map UI shows.
        return int.Parse(MM.mapUI.diceResultText.text);
    }

    [Fact]
    public void TheDiceSailTheShipTheMappedSumAndTheSpaceActs()
    {
        LoadMap(pos: 3);
        SetAllSpaces(MapNode.Type.Treasure);

        int rolled = Roll();

        Assert.InRange(rolled, 2, 6);
        // Starting from 3, a roll of 2 to 6 lands on space 5 to 9. A target of -1 means no move is
        // still pending.
        Assert.Equal(3 + rolled, GM.SG.mapPos);
        Assert.Equal(-1, GM.SG.mapTargetPos);
        Assert.Equal(25, GM.SG.gold);
        Vector3 space = Spaces[GM.SG.mapPos].transform.position;
        // The ship must stand within 0.1 units of the landing space, measured in x and y only.
        Assert.True(Vector2.Distance(Object.FindObjectOfType<MapShip>().transform.position, space) < 0.1f);
        Assert.Equal(1, GM.SG.mapTurnsSinceBattle);
    }

    [Fact]
    public void ANewBoardStartsAfreshAndPlaysItsIntroFirst()
    {
        // No LoadMap is called here, so the board's intro event keeps whatever Reset left. The
        // intro must show, and the position 7 and the card must be dropped.
        GM.SG.Reset();
        GM.SG.mapCards.Add("Map/Cards/FullSail");
        GM.SG.mapPos = 7;
        Scenes.Register();
        Application.LoadLevel("Map");
        TestHost.RunUntil(() => Application.loadedLevelName == "Dialog", 5f);

        Assert.Equal(0, GM.SG.mapPos);
        Assert.Empty(GM.SG.mapCards);
        PlayerLoop.RunFrame();
        // The intro ducks the board's music and ambience to a quarter of their full levels, and
        // its end brings the ambience back to its full level.
        Assert.Equal(SoundManager.MusicVolume * 0.8f * 0.25f, GM.S.musicVolume, 3);
        Assert.Equal(SoundManager.EffectVolume * 0.8f * 0.25f, GM.S.GetComponents<AudioSource>()[1].volume, 3);
        Object.FindObjectOfType<DialogUI>().SkipPressed();
        PlayerLoop.RunFrame();
        Assert.Equal(SoundManager.EffectVolume * 0.8f, GM.S.GetComponents<AudioSource>()[1].volume, 3);
        TestHost.RunUntil(() => Application.loadedLevelName == "Map", 5f);
    }

    [Fact]
    public void TheViewReachesTheMapsEdgesAtEitherZoomAndNoFurther()
    {
        LoadMap();
        MapCameraFollow follow = Object.FindObjectOfType<MapCameraFollow>();
        Camera camera = follow.GetComponentInChildren<Camera>();
        Bounds bounds = follow.boundsParent.GetComponentInChildren<BoxCollider2D>().bounds;
        // A target far beyond the map pushes the camera against its bounds, so the viewport's
        // top-right corner must sit on the bounds' maximum.
        follow.followTarget = new GameObject("FarCorner").transform;
        follow.followTarget.position = new Vector3(1000f, 1000f, 0f);

        // The corner is checked once at the starting zoom and once after Zoom is clicked.
        foreach (string zoom in new[] { "wait 0", "click Zoom" })
        {
            Program.Command(zoom);
            Vector3 corner = camera.ViewportToWorldPoint(Vector3.one);
            Assert.Equal(bounds.max.x, corner.x, 2);
            Assert.Equal(bounds.max.y, corner.y, 2);
        }
    }

    [Fact]
    public void TheSameSeedGivesTheSameSpaces()
    {
        LoadMap();
        // Type, land flag and position are compared for every space in the order FindObjectsOfType
        // returns them.
        var first = Spaces.Select(n => (n.type, n.onLand, n.transform.position)).ToList();

        Reload();

        Assert.Equal(first, Spaces.Select(n => (n.type, n.onLand, n.transform.position)).ToList());
        Assert.Equal(MapNode.Type.Boss, first.Last().type);
        Assert.Single(first, s => s.type == MapNode.Type.Shop);
    }

    [Fact]
    public void AMovementCardDraggedOntoTheSeaMovesAndIsSpent()
    {
        LoadMap(pos: 2, cards: "Map/Cards/FullSail");
        SetAllSpaces(MapNode.Type.Normal);
        PlayerLoop.RunSeconds(0.7f);

        // The drag starts on the card near the bottom of the screen, moves up to y 1200 over the
        // sea and is released there.
        foreach (string command in new[] { "mouse 768 100", "send FullSail_UI BeginDragDetect", "mouse 768 1200", "wait 0.2", "send FullSail_UI Drag", "send FullSail_UI EndDrag" })
        {
            Program.Command(command);
        }
        // From 2 to 6, so FullSail is expected to sail four spaces. Its UI object and its saved
        // entry must both go.
        TestHost.RunUntil(() => GM.SG.mapPos == 6 && TurnReady, 10f);

        Assert.Null(GameObject.Find("FullSail_UI"));
        Assert.Empty(GM.SG.mapCards);
    }

    [Fact]
    public void MovementCardsSailBackUnderSirensAndAreRefusedUnderManOverboard()
    {
        LoadMap(pos: 10, cards: new[] { "Map/Cards/FullSail", "Map/Cards/FairWinds" });
        SetAllSpaces(MapNode.Type.Normal);
        // With this status at 2, FullSail's four spaces run backwards, 10 to 6, and the count
        // drops to 1.
        GM.SG.SetSkillItem(GM.MAP_STATUSITEM_MOVECARDSREVERSED, 2);

        MM.UseCard(Card("FullSail"));
        TestHost.RunUntil(() => TurnReady, 10f);

        Assert.Equal(6, GM.SG.mapPos);
        Assert.Equal(1, GM.SG.GetSkillItem(GM.MAP_STATUSITEM_MOVECARDSREVERSED));

        GM.SG.SetSkillItem(GM.MAP_STATUSITEM_CARDSDISABLED, 1);
        MM.UseCard(Card("FairWinds"));
        PlayerLoop.RunSeconds(1f);

        // With cards disabled, FairWinds is refused: the position stays 6, the card stays in the
        // hand and the turn stays ready.
        Assert.Equal((6, 1), (GM.SG.mapPos, GM.SG.mapCards.Count));
        Assert.True(TurnReady);
    }

    [Fact]
    public void AResponseCardCancelsTheDrawnEventAndASkipLetsItActButUnderManOverboardNoResponseCardAnswersIt()
    {
        LoadMap(setup: sg => sg.mapUnresolvedCard = "Map/Cards/FloatingChest", cards: "Map/Cards/Parley");
        Assert.NotNull(GameObject.Find("FloatingChest_UI"));

        MM.UseCard(Card("Parley"));
        PlayerLoop.RunFrame();

        // Parley cancels the chest: the gold stays 0 and Parley is spent.
        Assert.Equal((0, 0), (GM.SG.gold, GM.SG.mapCards.Count));
        Assert.False(MM.mapUI.skipButton.activeSelf);
        Assert.Equal(string.Empty, GM.SG.mapUnresolvedCard);
        Assert.True(TurnReady);

        // A drawn card waits again after a reload, and the skip lets it act.
        GM.SG.mapCards.Add("Map/Cards/Parley");
        GM.SG.mapUnresolvedCard = "Map/Cards/FloatingChest";
        Reload();
        TestHost.RunUntil(() => MM.mapUI.skipButton.activeSelf, 5f);
        Program.Command("click Skip");

        // Skipping lets the chest act, giving 30 gold, and Parley stays in the hand.
        Assert.Equal((30, 1), (GM.SG.gold, GM.SG.mapCards.Count));

        // Under Man Overboard no response card answers the drawn event: it acts at once.
        LoadMap(setup: sg => { sg.mapUnresolvedCard = "Map/Cards/FloatingChest"; sg.SetSkillItem(GM.MAP_STATUSITEM_CARDSDISABLED, 1); }, cards: "Map/Cards/Parley");

        // LoadMap reset the gold to 0 again, so 30 means the chest acted during the load itself,
        // with Parley unused.
        Assert.Equal((30, 1), (GM.SG.gold, GM.SG.mapCards.Count));
    }

    [Fact]
    public void TheShopSpaceAsksOnlyYesUntilTheShopWasSeenThenNoSailsOn()
    {
        LoadMap(pos: 1);
        SetAllSpaces(MapNode.Type.Shop);
        Program.Command("click Dice1");
        TestHost.RunUntil(() => GameObject.Find("Question") != null, 15f);
        // Before Shop.Intro is seen, only Yes is offered, and it sets the next scene to Shop.
        Assert.Null(GameObject.Find("No"));
        Program.Command("click Yes");
        Assert.Equal("Shop", TransitionScene.SceneToLoad);

        GM.SG.SetEvent("Shop.Intro", true);
        Reload();
        SetAllSpaces(MapNode.Type.Shop);
        Program.Command("click Dice1");
        // Once the shop was seen, No appears and declining hands the turn back.
        TestHost.RunUntil(() => GameObject.Find("No") != null, 15f);
        Program.Command("click No");
        Assert.True(TurnReady);
    }

    [Fact]
    public void SharksAndRepairsKeepTheHullWithinItsBoundsAndNoHullStartsTheBoardOver()
    {
        LoadMap(pos: 1);
        SetAllSpaces(MapNode.Type.Repair);
        Roll();
        // The repair space fills the hull to its item maximum.
        Assert.Equal(GM.ITEM_MAX[GM.ITEM_HULL], GM.SG.GetSkillItem(GM.ITEM_HULL));

        SetAllSpaces(MapNode.Type.Shark);
        GM.SG.SetSkillItem(GM.ITEM_HULL, 2);
        Roll();
        // A shark takes one hull point, from 2 to 1.
        Assert.Equal(1, GM.SG.GetSkillItem(GM.ITEM_HULL));

        GM.SG.mapTurnsSinceBattle = 0;
        Program.Command("click Dice1");
        // The next shark empties the hull. The seed becoming 0 is the sign the board restarted,
        // with position 0 and hull 4.
        TestHost.RunUntil(() => GM.SG.mapSeed == 0, 10f);
        Assert.Equal((0, 4), (GM.SG.mapPos, GM.SG.GetSkillItem(GM.ITEM_HULL)));
        TestHost.RunUntil(() => MM != null && TurnReady, 10f);
    }

    [Fact]
    public void BuyingACardNeedsTheGold()
    {
        LoadMap();
        GM.SG.gold = GM.CARD_COST - 1;
        // One gold short, so nothing is bought.
        MM.BuyCard();
        Assert.Empty(GM.SG.mapCards);

        GM.SG.gold = GM.CARD_COST;
        MM.BuyCard();
        // Spending exactly the cost leaves 0 gold. The one card bought must be an action card, and
        // its path must be saved.
        Assert.Equal(0, GM.SG.gold);
        MapCard bought = MM.mapUI.cardContainer.GetComponentsInChildren<MapCardUI>().Single().card;
        Assert.True(bought.spec.IsActionCard);
        Assert.Equal(bought.spec.path, GM.SG.mapCards.Single());
    }

    [Fact]
    public void TheHandAndPositionSurviveQuittingAndStartingAgain()
    {
        LoadMap(pos: 5, cards: new[] { "Map/Cards/FullSail", "Map/Cards/Parley" });
        MM.UseCard(Card("FullSail"));
        PlayerLoop.RunSeconds(0.1f);
        // FullSail from 5 starts a move toward 9. Quitting 0.1 s later must already have saved the
        // target and the hand without FullSail.
        PlayerLoop.ApplicationQuit();

        var saved = (SaveGame)Activator.CreateInstance(typeof(SaveGame), nonPublic: true);
        Assert.Equal(new[] { "Map/Cards/Parley" }, saved.mapCards);
        Assert.Equal((9, SEED), (saved.mapTargetPos, saved.mapSeed));

        // Started again: the ship sails on to where it was going.
        Scenes.Register();
        Application.LoadLevel("Map");
        TestHost.RunUntil(() => GameObject.Find("Parley_UI") != null, 5f);
        Assert.Equal("Parley", MM.mapUI.cardContainer.GetComponentsInChildren<MapCardUI>().Single().card.spec.name);
        // After the restart, the ship continues from the saved target until it reaches 9.
        TestHost.RunUntil(() => GM.SG.mapPos == 9, 10f);
    }

    [Fact]
    public void ABossLossSendsTheShipBackAndAWinCompletesTheBoard()
    {
        LoadMap(20, sg => sg.battleState = SaveGame.BattleState.BossBattleLost);
        // The loss moves the ship from 20 by the penalty and sets the battle state back to None.
        Assert.Equal((20 + GM.BOSS_LOSE_DISTANCE_PENALTY, SaveGame.BattleState.None), (GM.SG.mapPos, GM.SG.battleState));

        LoadMap(20, sg => sg.battleState = SaveGame.BattleState.BossBattleWon);

        Assert.True(GM.SG.BoardCompleted(0));
        Assert.True(GM.SG.BoardUnlocked(1));
        Assert.Equal((1, 0, SaveGame.BattleState.None), (GM.SG.mapBoard, GM.SG.mapPos, GM.SG.battleState));
        // Winning board 0 completes it, unlocks board 1, moves to its start and draws a new seed.
        Assert.NotEqual(SEED, GM.SG.mapSeed);

        // After the last board the credits roll.
        GM.SG.mapBoard = GM.NUM_BOARDS - 1;
        GM.SG.battleState = SaveGame.BattleState.BossBattleWon;
        Application.LoadLevel("Map");
        // Winning the last board leads to Credits rather than to another board.
        TestHost.RunUntil(() => Application.loadedLevelName == "Credits", 10f);
        Assert.True(GM.SG.BoardCompleted(GM.NUM_BOARDS - 1));
    }
}
