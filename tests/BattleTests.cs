/*
 * Plays the tutorial battle through BattleHost and text commands sent to Program.Command, with
 * every test starting from the state BattleHost.Prepare sets in the constructor. Each test loads
 * the level and rolls before acting, then reads the turn's AP back from the text of the result
 * label. Fights that finish are followed through RunUntilLeavingFor, and their outcome is checked
 * on GM.SG and on a new SaveGame made by its non-public constructor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static BattleHost;

/// <summary>
/// The Battle scene as the example builds it, played through the example's commands on the tutorial
/// level (Clarence, Jeff and Sumo down the left column, one crab at (4,2)).
/// </summary>
public class BattleTests : IClassFixture<TestHost>
{
    /// <summary>
    /// xUnit builds a new instance for each test, so Prepare runs before every test, not once per
    /// class.
    /// </summary>
    public BattleTests()
    {
        BattleHost.Prepare();
    }

    static void Load()
    {
        BattleHost.Load(new BattleManager.BattleParams { levelId = "battle_tutorial" });
    }

    /// <summary>
    /// Commands run strictly in the given order, one Program.Command call each.
    /// </summary>
    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Command(command);
        }
    }

    /// <summary>
    /// int.Parse throws if the label holds anything but a whole number.
    /// </summary>
    static int AP { get { return int.Parse(BM.battleUI.resultText.text); } }

    // Selects the hero and walks it to the tile, back in the player's hands.
    static void Move(string hero, int x, int y)
    {
        Run("click " + hero, "click Tile_" + x + "_" + y);
        TestHost.RunUntil(() => Entity<BattleCharacter>(hero).gridPos == new Coord(x, y) && BM.battleUI.skillGrid.childCount > 0, 5);
    }

    static SaveGame SavedGame()
    {
        // nonPublic: true lets Activator reach a constructor that is not public; each call returns
        // a separate instance.
        return (SaveGame)Activator.CreateInstance(typeof(SaveGame), nonPublic: true);
    }

    [Fact]
    public void ABattleIsRolledMovedFoughtAndWonWithGoldAndXP()
    {
        Load();
        Roll();
        int ap = AP;
        // With no map-card bonus, the dice alone set the AP, which must fall between 4 and 10.
        Assert.InRange(ap, 4, 10);

        Move("Jeff", 2, 2);
        // The move from the left column to (2,2) costs exactly one AP.
        Assert.Equal(ap - 1, AP);
        BattleEnemy crab = Entity<BattleEnemy>("Enemy_Crab");
        // Up to three basic attacks, each given 1.5 seconds to play out; the loop stops early once
        // the crab is dead.
        for (int i = 0; i < 3 && !crab.isDead; i++)
        {
            Run("click Jeff_Basic_UI", "click Enemy_Crab", "wait 1.5");
        }
        Assert.True(crab.isDead);
        // The attacks together cost two AP more than the move: ap - 1 after moving, ap - 3 at the
        // end.
        Assert.Equal(ap - 3, AP);

        RunUntilLeavingFor("Map");
        Assert.Equal(SaveGame.BattleState.BattleWon, SavedGame().battleState);
        // The save was reset, so the gold is exactly one enemy's base payout.
        Assert.Equal(GM.BASE_GOLD_PER_ENEMY, GM.SG.gold);
        // Every hero in GM.CHARACTERS gains 2 XP, not only Jeff, who fought.
        Assert.All(GM.CHARACTERS, c => Assert.Equal(2, SavedGame().characters[c].xp));
    }

    [Fact]
    public void TheTurnsAPAreTheDiceMapOfBothFacesPlusTheMapCardBonus()
    {
        BattleManager.mapCardAPBonus = 2;
        Load();
        Roll();

        // The thrown dice have settled and handed over their faces.
        Assert.Equal(DiceManager.States.Inactive, BM.diceManager.GetState());
        // [^1] is the last character of the sprite name; subtracting '0' turns a trailing '4' into
        // 4, which indexes BATTLE_DICE_VALUE_MAP.
        int d1 = BM.battleUI.d1Value.sprite.name[^1] - '0', d2 = BM.battleUI.d2Value.sprite.name[^1] - '0';
        // For example, faces 3 and 5 give map[3] + map[5] + 2.
        Assert.Equal(DiceManager.BATTLE_DICE_VALUE_MAP[d1] + DiceManager.BATTLE_DICE_VALUE_MAP[d2] + 2, AP);
        Assert.Equal("+2", BM.battleUI.bannerUI.diceBonusText.text);

        // ResetBoard must clear the bonus back to 0.
        GM.SG.ResetBoard();
        Assert.Equal(0, BattleManager.mapCardAPBonus);
    }

    [Fact]
    public void AMoveCostsItsTileAndIsRefusedWithoutAP()
    {
        Load();
        Roll();
        Run("click Clarence");
        Assert.Equal(1, Tile(1, 1).moveCost);

        // Clarence walks between (0,1) and (1,1) at one AP a step until none is left.
        while (AP > 0)
        {
            Move("Clarence", Entity<BattleCharacter>("Clarence").gridPos.x == 0 ? 1 : 0, 1);
        }
        Coord pos = Entity<BattleCharacter>("Clarence").gridPos;
        // Takes the other column's tile on row 1, e.g. (1,1) when Clarence stands at x 0, and
        // scales its viewport point to pixels for the mouse command.
        Vector3 v = Camera.main.WorldToViewportPoint(Tile(1 - pos.x, 1).transform.position);
        Run("click Clarence", "mouse " + v.x * Screen.width + " " + v.y * Screen.height);
        // Hovering with no AP shows the localized refusal in the move popup.
        Assert.Equal(GM.L._("Battle.NoAP"), GameObject.Find("BattleMoveUI(Clone)").GetComponentInChildren<Text>().text);

        // Pressing and releasing there moves nothing.
        Run("down", "up", "wait 1");
        Assert.Equal(pos, Entity<BattleCharacter>("Clarence").gridPos);
    }

    [Fact]
    public void ASkillIsRefusedOnCooldownOrForWantOfAP()
    {
        // A bonus of 10 leaves enough AP for every action in the first half.
        BattleManager.mapCardAPBonus = 10;
        // The upgraded Pepper is expected to show a cooldown of 1 in its popup.
        GM.SG.SetSkillItem("Clarence_Pepper", 2);
        Load();
        Roll();
        int ap = AP;
        BattleCharacter clarence = Entity<BattleCharacter>("Clarence");
        // The popup shows the upgraded cooldown.
        Run("click Clarence", "send Clarence_Pepper_UI MouseOver");
        Assert.Equal("1", UnityEngine.Object.FindObjectOfType<BattleSkillDetailUI>().skillCooldownText.text);
        // Heal makes Clarence's own tile at (0,1) targetable; clicking him casts it for 3 AP.
        Run("click Clarence", "click Clarence_Heal_UI");
        Assert.True(Tile(0, 1).targetable);
        Run("click Clarence", "wait 1.5");
        Assert.Equal(ap - 3, AP);

        // A second Heal in the same turn is refused by its cooldown: no target and no AP spent.
        Run("click Clarence_Heal_UI");
        Assert.False(Tile(0, 1).targetable);
        Assert.Equal(ap - 3, AP);

        BattleManager.mapCardAPBonus = 0;
        Load();
        Roll();
        // Stepping one AP at a time stops at exactly 2, e.g. five steps from a roll of 7.
        while (AP > 2)
        {
            Move("Clarence", Entity<BattleCharacter>("Clarence").gridPos.x == 0 ? 1 : 0, 1);
        }
        Run("click Clarence", "click Clarence_Heal_UI");
        // With 2 AP left, the 3-AP Heal offers no target.
        Assert.False(BM.GetTile(Entity<BattleEntity>("Clarence").gridPos).targetable);
        Assert.Equal(2, AP);
    }

    [Fact]
    public void TheEnemyTurnMovesAndStrikes()
    {
        Load();
        Roll();
        Move("Jeff", 2, 2);
        BattleCharacter jeff = Entity<BattleCharacter>("Jeff");
        int health = jeff.health;

        Run("click EndTurn");
        // The dice showing again marks the end of the enemy turn; 15 seconds at most.
        TestHost.RunUntil(() => BM.battleUI.diceUI.d1.gameObject.activeSelf, 15);

        // The crab steps from (4,2) to (3,2) and strikes Jeff for 2.
        Assert.Equal(new Coord(3, 2), Entity<BattleEnemy>("Enemy_Crab").gridPos);
        Assert.Equal(health - 2, jeff.health);

        // A Special enemy other than the crab boss does nothing, and the enemy turn still ends.
        BattleEnemy crab = Entity<BattleEnemy>("Enemy_Crab");
        // A clone of the spec, so changing aiType affects only this crab.
        crab.enemySpec = UnityEngine.Object.Instantiate(crab.enemySpec);
        crab.enemySpec.aiType = BattleEnemy.AIType.Special;
        Roll();
        Run("click EndTurn");
        TestHost.RunUntil(() => BM.battleUI.diceUI.d1.gameObject.activeSelf, 15);
        Assert.Equal(health - 2, jeff.health);
    }

    // A boss battle's loss is saved as such.
    [Theory]
    [InlineData("battle_tutorial", SaveGame.BattleState.BattleLost)]
    [InlineData("boss_yugamusa", SaveGame.BattleState.BossBattleLost)]
    public void TheBattleIsLostWhenTheHeroesFall(string levelId, SaveGame.BattleState lost)
    {
        // The debug panel supplies the Kill Char button, pressed once for each of the three
        // heroes.
        PlayerPrefs.SetInt("DebugUI", 1);
        BattleHost.Load(new BattleManager.BattleParams { levelId = levelId });
        Roll();

        Run("click Kill Char", "click Kill Char", "click Kill Char");

        RunUntilLeavingFor("Map");
        Assert.Equal(lost, SavedGame().battleState);
    }

    [Fact]
    public void TheLevelUpChoiceIsAppliedAndSaved()
    {
        PlayerPrefs.SetInt("DebugUI", 1);
        // Tutorials stay on so the first level-up's tutorial appears.
        TutorialUI.DEBUG_SKIPTUTORIALS = false;
        // One XP short of the next level, so the kill's XP levels Clarence up.
        GM.SG.characters["Clarence"].xp = GM.SG.characters["Clarence"].NextLevelXP - 1;
        Load();
        Roll();

        Run("click Kill Enemy");
        // The choice offers two skills, with Clarence_Basic first.
        TestHost.RunUntil(() => LevelUpUI.I.upgradeSelectionGrid.childCount == 2, 15);
        Assert.Equal(GM.L._("Skill.Clarence_Basic"), LevelUpUI.I.upgradeSelectionGrid.GetChild(0).GetComponentInChildren<Text>().text);
        // The first level-up's tutorial pauses the game until the choice is made.
        TestHost.RunUntil(() => TutorialUI.I.gameObject.activeSelf, 5);
        // The short wait lets the choice take effect before checking that the pause was lifted.
        Run("click Close", "click " + GM.L._("Skill.Clarence_Basic"), "wait 0.1");
        Assert.False(GM.paused);

        RunUntilLeavingFor("Map");
        SaveGame saved = SavedGame();
        // Level 2 with Basic raised to 1 and Shield left at 0.
        Assert.Equal(2, saved.characters["Clarence"].level);
        Assert.Equal(1, saved.GetSkillItem("Clarence_Basic"));
        Assert.Equal(0, saved.GetSkillItem("Clarence_Shield"));
    }
}
