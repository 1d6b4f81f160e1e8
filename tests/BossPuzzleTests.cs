/*
 * Loads boss levels by id and explore levels by an empty id plus a Level.Type, then checks each
 * special rule by mixing real turns with direct calls such as Damage, status.Apply, MoveEntity,
 * DebugKillRandEnemy and resetting skill cooldowns. EndTurn waits for the dice to show again,
 * which marks the end of the enemy turn, and RunUntilSaved polls GM.SG.battleState for a result.
 * Every test starts from BattleHost.Prepare, which also seeds UnityEngine.Random with 7, so enemy
 * choices and explore layouts repeat from run to run.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static BattleHost;
using EntityEffect = BattleEntityStatus.Effect;
using TileEffect = BattleTileStatus.Effect;

/// <summary>
/// Each boss's mechanic and each explore kind, played in the Battle scene as the example builds it.
/// </summary>
public class BossPuzzleTests : IClassFixture<TestHost>
{
    public BossPuzzleTests()
    {
        BattleHost.Prepare();
    }

    // A boss level by its id, an explore level by its kind (as the debug panel's buttons choose them).
    static void Load(string levelId, Level.Type type = Level.Type.Battle)
    {
        // isExplore is true only for the empty id, so a boss id always loads as a battle of the
        // given type.
        BattleHost.Load(new BattleManager.BattleParams { levelId = levelId, isExplore = levelId == "", levelType = type });
    }

    // Ends the turn and plays the enemy's, back to the next roll.
    static void EndTurn()
    {
        Program.Command("click EndTurn");
        // Boss turns get up to 30 seconds.
        TestHost.RunUntil(() => BM.battleUI.diceUI.d1.gameObject.activeSelf, 30);
    }

    static void Move(string hero, int x, int y)
    {
        Program.Command("click " + hero);
        Program.Command("click Tile_" + x + "_" + y);
        // Waits until the walk has finished as well as arrived, then lets 0.2 seconds of game time
        // pass before the next command.
        TestHost.RunUntil(() => Entity<BattleCharacter>(hero).gridPos == new Coord(x, y) && !Entity<BattleCharacter>(hero).isWalking, 5);
        PlayerLoop.RunSeconds(0.2f);
    }

    static void RunUntilSaved(SaveGame.BattleState state)
    {
        // Reads GM.SG directly, not a new SaveGame, giving up after 15 seconds.
        TestHost.RunUntil(() => GM.SG.battleState == state, 15);
    }

    [Fact]
    public void CrabzillaShiftsARowForAllEyesThenSlamsHeroesOffItsRows()
    {
        Load("boss_crabzilla");
        BattleEnemy crabzilla = Entity<BattleEnemy>("Boss_Crabzilla");
        Roll();
        // The first enemy turn.
        EndTurn();
        // All Eyes could hit no one from rows 1-2, so it first moved a row toward the middle.
        Assert.Equal(new Coord(4, 2), crabzilla.gridPos);

        Roll();
        EndTurn();
        // The slam swept rows 2-3 leftward: Sumo was shoved down off them; Jeff, boxed in, was hit and stopped it.
        Assert.Equal(new Coord(0, 4), Entity<BattleCharacter>("Sumo").gridPos);
        BattleCharacter jeff = Entity<BattleCharacter>("Jeff");
        Assert.True(jeff.health < jeff.charSpec.ScaledHealth);
        Assert.Equal(new Coord(1, 2), crabzilla.gridPos);
        Assert.Same(crabzilla, Tile(4, 3).currentEntity);
    }

    [Fact]
    public void BillyBonesVanishesLeavingMrSpooksAndComesBackOnHisTile()
    {
        Load("boss_billybones");
        BattleEnemy billy = Entity<BattleEnemy>("Boss_BillyBones");
        Coord start = billy.gridPos;
        Roll();
        // Clears the first skill's cooldown so Billy can use it on this enemy turn.
        billy.skills[0].cooldownLeft = 0;
        EndTurn();

        // Billy is paused away from the board, Mr Spooks marks his old tile and a marker shows
        // where he will return.
        Assert.True(billy.status.Has(EntityEffect.Paused));
        Assert.True(BM.GetTile(start).status.Has(TileEffect.MrSpooks));
        Coord reappear = billy.gridPos;
        Assert.True(BM.GetTile(reappear).status.Has(TileEffect.BillyBonesReappear));

        Roll();
        EndTurn();
        // After the next enemy turn he stands on the marked tile and is no longer paused.
        Assert.Same(billy, BM.GetTile(reappear).currentEntity);
        Assert.False(billy.status.Has(EntityEffect.Paused));
    }

    [Fact]
    public void RedbeardsFrenzyLaysChargeLinesThatHurtingHimClears()
    {
        Load("boss_redbeard");
        BattleEnemy redbeard = Entity<BattleEnemy>("Boss_Redbeard");
        Roll();
        // Stuck for two turns from no source keeps Redbeard in place before the frenzy.
        redbeard.status.Apply(EntityEffect.Stuck, new StatusEffectParams(Level.Entity.Type.None, 2));
        redbeard.skills[0].cooldownLeft = 0;
        EndTurn();

        Assert.True(redbeard.status.Has(EntityEffect.RedbeardFrenzy));
        // The frenzy line covers (3,2) and makes it unwalkable.
        Assert.True(Tile(3, 2).status.Has(TileEffect.RedbeardFrenzyUnwalkable));
        Assert.False(BM.IsTileWalkable(new Coord(3, 2)));
        // Jeff was hit and shoved off the line, onto a free tile (Sumo keeps his).
        BattleCharacter jeff = Entity<BattleCharacter>("Jeff"), sumo = Entity<BattleCharacter>("Sumo");
        Assert.NotEqual(2, jeff.gridPos.y);
        Assert.Same(jeff, BM.GetTile(jeff.gridPos).currentEntity);
        Assert.Same(sumo, BM.GetTile(sumo.gridPos).currentEntity);
        Assert.NotEmpty(Object.FindObjectsOfType<BossRedbeardFrenzyStar>());

        // A single point of damage ends the frenzy and opens the tile again.
        redbeard.Damage(1, false);
        Assert.False(redbeard.status.Has(EntityEffect.RedbeardFrenzy));
        Assert.True(BM.IsTileWalkable(new Coord(3, 2)));
    }

    [Fact]
    public void TheKrakenIsImmuneUntilItsTentaclesAreGone()
    {
        Load("boss_dougkraken");
        BattleEnemy kraken = Entity<BattleEnemy>("Boss_DougKraken");
        // Tentacles are told apart from the kraken by entityName; there must be exactly three,
        // each playing its spawn animation.
        BattleEnemy[] tentacles = Object.FindObjectsOfType<BattleEnemy>().Where(e => e.entityName == "Boss_DougKraken_Tentacle").ToArray();
        Assert.Equal(3, tentacles.Length);
        Assert.All(tentacles, t => Assert.Equal("spawn", t.GetComponent<SkeletonAnimation>().AnimationName));
        Roll();

        int health = kraken.health;
        kraken.Damage(5, false);
        // While tentacles live, 5 damage leaves the kraken's health unchanged.
        Assert.Equal(health, kraken.health);
        tentacles[0].status.Apply(EntityEffect.Stun, new StatusEffectParams(Level.Entity.Type.Character, 2));
        tentacles[0].status.Apply(EntityEffect.Charm, new StatusEffectParams(Level.Entity.Type.Character, 2));
        // Stun and Charm from characters do not stick to a tentacle.
        Assert.False(tentacles[0].status.Has(EntityEffect.Stun) || tentacles[0].status.Has(EntityEffect.Charm));

        foreach (BattleEnemy tentacle in tentacles)
        {
            // 99 damage is enough to kill each tentacle.
            tentacle.Damage(99, false);
        }
        kraken.Damage(5, false);
        // With no tentacles left, the full 5 damage lands.
        Assert.Equal(health - 5, kraken.health);
    }

    [Fact]
    public void ABeatenBossStaysInItsDefeatedPoseAndTheWinIsSavedAndItsDropPaysEveryCoin()
    {
        // Crabzilla fights alone: no other enemy's drop adds to the boss's coins.
        Load("boss_crabzilla");
        Roll();
        // The boss is the only enemy, so the random kill must take it.
        BM.DebugKillRandEnemy();

        // The win is recorded at the moment of the kill.
        Assert.Equal(SaveGame.BattleState.BossBattleWon, GM.SG.battleState);
        // After 2.5 seconds the boss has settled in its defeated pose; coins are counted after 1.5
        // seconds more.
        PlayerLoop.RunSeconds(2.5f);
        BattleEnemy crabzilla = Entity<BattleEnemy>("Boss_Crabzilla");
        Assert.Equal("defeated_idle", crabzilla.GetComponent<SkeletonAnimation>().AnimationName);
        PlayerLoop.RunSeconds(1.5f);
        // The drop pays ENEMY_NUM_FOR_BOSS times the base gold per enemy.
        Assert.Equal(GM.ENEMY_NUM_FOR_BOSS * GM.BASE_GOLD_PER_ENEMY, GM.SG.gold);
    }

    [Fact]
    public void AnyKindOfExploreIsAPuzzle()
    {
        // Type.Any is resolved to a concrete puzzle type on load.
        Load("", Level.Type.Any);
        Assert.True(BM.Lvl.puzzle && BM.Lvl.type != Level.Type.Any);
    }

    [Fact]
    public void AvoidShowsTheTurnsLeftBeforeYourTurnAndIsWonWhenNoHeroStandsInAnothersArea()
    {
        Load("", Level.Type.PuzzleAvoid);
        BannerUI banner = BM.battleUI.bannerUI;
        // Waits until the banner is fully shown; its text is the localized prefix followed by 3.
        TestHost.RunUntil(() => banner.bannerCanvas.alpha == 1f, 15);
        Assert.Equal(GM.L._("Battle.TurnsLeftU") + 3, banner.bannerText.text);
        Roll();
        // Jeff's step to (5,2) triggers a check that still finds heroes in each other's areas.
        Move("Jeff", 5, 2);
        // The last checks found heroes in each other's areas; only the next checks can win.
        Assert.Equal(SaveGame.BattleState.PuzzleLost, GM.SG.battleState);
        Program.Command("click EndTurn");
        RunUntilSaved(SaveGame.BattleState.PuzzleWon);
    }

    [Fact]
    public void ABarrelReachingColumnZeroLosesThePuzzle()
    {
        Load("", Level.Type.PuzzleBarrels);
        BattleEnemy[] barrels = Object.FindObjectsOfType<BattleEnemy>();
        // Exactly five barrels start in column 7.
        Assert.Equal(5, barrels.Count(b => b.entityName == PuzzleBarrelsAI.BARREL_ENEMY_NAME && b.gridPos.x == 7));
        Roll();
        // An enemy dropped instantly onto column 0 is enough to lose once the turn ends.
        BM.MoveEntity(barrels[0], new Coord(0, 0), BattleManager.MoveType.Instant);
        Program.Command("click EndTurn");
        RunUntilLeavingFor("Map");
        Assert.Equal(SaveGame.BattleState.PuzzleLost, GM.SG.battleState);
    }

    [Fact]
    public void ATotemLosesOneLevelPerHitAndFallenTotemsWin()
    {
        Load("", Level.Type.PuzzleTotems);
        // Damage of 5 takes only one level: health goes to 2 and the third level object is hidden.
        BattleEnemy_Totem totem = Entity<BattleEnemy_Totem>("Enemy_Totem3");
        Roll();
        totem.Damage(5, false);
        Assert.Equal(2, totem.health);
        Assert.False(totem.totemLevels[2].gameObject.activeSelf);

        // The puzzle stays unwon before each of the three kills and is won after the third.
        for (int i = 0; i < 3; i++)
        {
            Assert.NotEqual(SaveGame.BattleState.PuzzleWon, GM.SG.battleState);
            BM.DebugKillRandEnemy();
        }
        Assert.Equal(SaveGame.BattleState.PuzzleWon, GM.SG.battleState);
    }

    [Fact]
    public void AVisitedIslandIsMarkedAndSteppingOnItAgainRestarts()
    {
        Load("", Level.Type.PuzzleIslands);
        Roll();
        Move("Jeff", 2, 2);
        // Standing on an island marks it as visited.
        Assert.True(Tile(2, 2).status.Has(TileEffect.IslandsVisited));
        Move("Jeff", 1, 2);
        Program.Command("click Jeff");
        // Stepping back onto the visited island restarts the puzzle by loading Battle again.
        Program.Command("click Tile_2_2");
        RunUntilLeavingFor("Battle");
    }

    [Fact]
    public void ATrappedCrabStaysStuckAndTrappingEveryCrabWins()
    {
        Load("", Level.Type.PuzzleCrabs);
        BattleEnemy[] crabs = Object.FindObjectsOfType<BattleEnemy>();
        // Takes the crab starting at (6,0) and walks it into the trap at (4,0).
        BattleEnemy trapped = crabs.First(c => c.gridPos == new Coord(6, 0));
        Roll();
        BM.MoveEntity(trapped, new Coord(4, 0), BattleManager.MoveType.Walk);
        TestHost.RunUntil(() => !trapped.isWalking && trapped.gridPos == new Coord(4, 0), 5);
        EndTurn();
        // After the enemy turn it still stands on (4,0) and remains Stuck.
        Assert.Equal(new Coord(4, 0), trapped.gridPos);
        Assert.True(trapped.status.Has(EntityEffect.Stuck));

        // Kills every crab that is not trapped, so every survivor is stuck.
        foreach (BattleEnemy crab in crabs.Where(c => c != trapped && !c.status.Has(EntityEffect.Stuck)))
        {
            crab.Damage(99, false);
        }
        Roll();
        Program.Command("click EndTurn");
        RunUntilSaved(SaveGame.BattleState.PuzzleWon);
    }

    [Fact]
    public void ReachingEveryPlatformWins()
    {
        Load("", Level.Type.PuzzlePlatforms);
        Roll();
        // Places the heroes instantly in column 4 on rows 0, 2 and 4, y rising by 2 for each.
        int y = 0;
        foreach (string hero in GM.CHARACTERS)
        {
            BM.MoveEntity(Entity<BattleCharacter>(hero), new Coord(4, y), BattleManager.MoveType.Instant);
            y += 2;
        }
        Program.Command("click EndTurn");
        RunUntilSaved(SaveGame.BattleState.PuzzleWon);
    }
}
