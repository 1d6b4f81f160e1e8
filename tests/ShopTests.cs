/*
 * Buys upgrades in the Shop scene by clicking item names. Before each test the constructor resets
 * the save and turns tutorials off, and Load sets the gold, loads the scene and runs one frame.
 * Offered reports whether any Text in the scene shows a given name, which is how the tests see the
 * items on offer.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Shop scene as the example builds it: upgrades bought with the saved gold.
/// </summary>
public class ShopTests : IClassFixture<TestHost>
{
    public ShopTests()
    {
        GM.SG.Reset();
        TutorialUI.DEBUG_SKIPTUTORIALS = true;
    }

    static void Load(int gold)
    {
        GM.SG.gold = gold;
        Scenes.Register();
        Application.LoadLevel("Shop");
        PlayerLoop.RunFrame();
    }

    static bool Offered(string item)
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().Any(text => text.text == item);
    }

    [Fact]
    public void ASkillUpgradeIsPaidForSavedAndOfferedNoMore()
    {
        Load(250);

        // Starting from 250, a remaining 50 makes the upgrade cost 200. The save on disk must hold
        // the gold and a skill item level of 2.
        Program.Command("click Sea Shanty");

        Assert.True(Resources.Load<BattleSkillSpec>("Skills/Clarence_Heal").Upgraded);
        Assert.Equal("50", StatusUI.I.goldText.text);
        Assert.False(Offered("Sea Shanty"));
        Assert.True(Offered("Courage"));
        SaveGame saved = (SaveGame)Activator.CreateInstance(typeof(SaveGame), nonPublic: true);
        Assert.Equal((50, 2), (saved.gold, saved.GetSkillItem("Clarence_Heal")));
    }

    [Fact]
    public void AStatUpgradeRaisesItForEveryHeroAndTooLittleGoldBuysNothing()
    {
        Load(200);

        // Courage brings 200 down to 50, which is too little for Power, so Power changes nothing.
        Program.Command("click Courage");
        Program.Command("click Power");

        Assert.Equal(50, GM.SG.gold);
        // Every hero's bonus stats must be exactly one point in the first stat and none in the
        // other two.
        Assert.All(GM.SG.characters.Values, hero => Assert.Equal(new[] { 1, 0, 0 }, hero.bonusStats));
    }

    [Fact]
    public void EveryRowStandsInsideTheListWhenEveryUpgradeIsOffered()
    {
        Load(0);
        foreach (ShopItemSpec item in ShopUI.I.items.Where(item => item.skill != null)) item.skill.Unlock();
        ShopUI.I.ListItems();
        PlayerLoop.RunFrame();
        // Two frames run after relisting before the rows are measured.
        PlayerLoop.RunFrame();

        Transform list = ShopUI.I.itemList.transform;
        Assert.Equal(14, list.childCount);
        float bottom = list.position.y + ((RectTransform)list).rect.yMin;
        // The list's bottom edge is taken in world y. Every row's bottom must be at or above it,
        // with fourteen rows listed.
        foreach (RectTransform row in list) Assert.True(row.position.y + row.rect.yMin >= bottom);
    }
}
