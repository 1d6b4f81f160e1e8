/*
 * Checks that progress written with SaveToDisk is read back by a SaveGame built through its
 * non-public constructor, which loads what was last saved. FreshLoad does that construction, so
 * each assertion reads stored data rather than the live GM.SG.
 */
using System;
using UnityEngine;
using Xunit;

public class SaveGameTests : IClassFixture<TestHost>
{
    static SaveGame FreshLoad()
    {
        return (SaveGame)Activator.CreateInstance(typeof(SaveGame), nonPublic: true);
    }

    [Fact]
    public void SavedProgressIsReadBackOnTheNextStart()
    {
        SaveGame sg = GM.SG;
        sg.gold = 120;
        sg.mapCards.Clear();
        sg.mapCards.Add("Cards/Rats/Move2");
        sg.mapUnresolvedCard = "Cards/Rats/Sharks";
        sg.mapBoard = 2;
        sg.mapSeed = 77;
        sg.mapPos = 9;
        sg.battleState = SaveGame.BattleState.BossBattleLost;
        sg.characters["Jeff"].xp = 13;
        sg.characters["Sumo"].bonusStats[GM.STAT_LUCK] = 2;
        sg.SetSkillItem("Jeff_Shield", 2);
        sg.SetEvent("Shop.Intro", true);
        // Must run before FreshLoad, which only sees what has been written.
        sg.SaveToDisk();

        SaveGame loaded = FreshLoad();

        Assert.Equal(120, loaded.gold);
        Assert.Equal(new[] { "Cards/Rats/Move2" }, loaded.mapCards);
        Assert.Equal("Cards/Rats/Sharks", loaded.mapUnresolvedCard);
        Assert.Equal((2, 77, 9), (loaded.mapBoard, loaded.mapSeed, loaded.mapPos));
        Assert.Equal(SaveGame.BattleState.BossBattleLost, loaded.battleState);
        Assert.Equal(13, loaded.characters["Jeff"].xp);
        Assert.Equal(2, loaded.characters["Sumo"].bonusStats[GM.STAT_LUCK]);
        Assert.Equal(2, loaded.GetSkillItem("Jeff_Shield"));
        Assert.True(loaded.GetEvent("Shop.Intro"));
    }

    [Fact]
    public void AnOlderSaveIsRefused()
    {
        GM.SG.SetEvent("Map.EventCard", true);
        GM.SG.mapPos = 5;
        GM.SG.SaveToDisk();
        // The stored string is taken right after saving with event Map.EventCard set and position
        // 5.
        string olderSave = PlayerPrefs.GetString("SaveData");

        SaveGame sg = FreshLoad();
        sg.Reset();
        PlayerPrefs.SetString("SaveData", olderSave);
        // After Reset, the old string is written back and reloaded. A position still at 0 shows it
        // was not taken.
        sg.Reload();

        Assert.Equal(0, sg.mapPos);
    }
}
