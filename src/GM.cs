/*
 * Holds the game's shared constants: board, boss and character names, per-character tables, level,
 * XP and economy numbers, item caps and achievement ids. It also keeps shortcut references to the
 * singleton managers and a global paused flag that any code can change.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GM
{
    /// <summary>
    /// Values match the STAT_COURAGE, STAT_POWER and STAT_LUCK integers below; NONE is -1.
    /// </summary>
    public enum STAT
    {
        NONE = -1,
        COURAGE = 0,
        POWER,
        LUCK
    }

    public const string RATS_BOARD = "Rats";
    public const string SHIPWRECK_BOARD = "ShipWreck";
    public const string GHOSTSHIP_BOARD = "GhostShip";
    public const string PIRATETOMB_BOARD = "PirateTomb";
    public const string ANCIENTRUINS_BOARD = "AncientRuins";
    public const string SHIPWRECK_KRAKEN_BOARD = "ShipWreck_Kraken";

    /// <summary>
    /// BOARDS holds twelve names; this count covers only its first six, with the six named
    /// constants after them.
    /// </summary>
    public const int NUM_BOARDS = 6;

    public readonly static string[] BOARDS =
    {
        "GlitteringShores",
        "CursedCoast",
        "ForbiddenIsles",
        "SwindlersCove",
        "WhaletoothBay",
        "DeadMansDeep",
        RATS_BOARD,
        SHIPWRECK_BOARD,
        GHOSTSHIP_BOARD,
        PIRATETOMB_BOARD,
        ANCIENTRUINS_BOARD,
        SHIPWRECK_KRAKEN_BOARD
    };

    public readonly static string[] BOSS_LEVELS =
    {
        "boss_doug",
        "boss_billybones",
        "boss_yugamusa",
        "boss_redbeard",
        "boss_crabzilla",
        "boss_dougkraken"
    };

    public readonly static string[] CHARACTERS =
    {
        "Clarence",
        "Jeff",
        "Sumo"
    };

    /// <summary>
    /// Keyed by the CHARACTERS names; indexing with any other name throws KeyNotFoundException.
    /// </summary>
    public readonly static Dictionary<string, int> CHARACTER_BASEHEALTH = new Dictionary<string, int>() {
        { "Clarence", 16 },
        { "Jeff", 12 },
        { "Sumo", 8 }
    };

    public readonly static Dictionary<string, int> CHARACTER_XP_REQ_OFFSET = new Dictionary<string, int>() {
        { "Clarence", 0 },
        { "Jeff", 4 },
        { "Sumo", 8 }
    };

    public readonly static int[] CHARACTER_SKILLACQUIRE_LEVELS = { 2, 6, 12, 18, 24 };

    /// <summary>
    /// These initializers can reference consts declared further down because consts are
    /// compile-time values; a static readonly field used this way would still be null.
    /// </summary>
    public readonly static Dictionary<string, int> ITEM_MAX = new Dictionary<string, int>() {
        { GM.ITEM_TONIC, 3 },
        { GM.ITEM_HULL, 4 }
    };

    /// <summary>
    /// Six entries, the same count as NUM_BOARDS and BOSS_LEVELS.
    /// </summary>
    public readonly static string[] ACHS_BOARD_COMPLETE = new string[] {
        ACH_GScomplete,
        ACH_CCcomplete,
        ACH_FIcomplete,
        ACH_SCcomplete,
        ACH_WTBcomplete,
        ACH_DMDcomplete
    };

    public const int BASE_XP_REQ = 20;
    public const int PERLEVEL_XP_REQ_INC = 8;
    public const int ENEMY_NUM_FOR_BOSS = 10;
    public const int ENEMY_NUM_FOR_PUZZLE = 3;
    public const int BASE_XP_PER_ENEMY = 2;
    public const int BASE_GOLD_PER_ENEMY = 10;
    public const int ENEMY_SCALED_LEVEL_DIV = 2;
    public const int CHARACTER_MAX_LEVEL = 30;
    public const int CHARACTER_SKILL_COUNT = 6;
    public const int STAT_COURAGE = 0;
    public const int STAT_POWER = 1;
    public const int STAT_LUCK = 2;

    public const string ITEM_TONIC = "Tonic";
    public const string ITEM_HULL = "Hull";

    public const string MAP_STATUSITEM_CARDSDISABLED = "CardsDisabled";
    public const string MAP_STATUSITEM_MOVECARDSREVERSED = "MoveCardsReversed";

    public const int BOSS_LOSE_DISTANCE_PENALTY = -10;
    public const float CURSED_DICE_CHANCE_INC = 0.06f;
    public const int CARD_COST = 50;

    public const string ACH_GScomplete = "Ach.GScomplete";
    public const string ACH_CCcomplete = "Ach.CCcomplete";
    public const string ACH_FIcomplete = "Ach.FIcomplete";
    public const string ACH_SCcomplete = "Ach.SCcomplete";
    public const string ACH_WTBcomplete = "Ach.WTBcomplete";
    public const string ACH_DMDcomplete = "Ach.DMDcomplete";
    public const string ACH_AllUpgrades = "Ach.AllUpgrades";
    public const string ACH_5000Gold = "Ach.5000Gold";
    public const string ACH_LevelMax = "Ach.LevelMax";
    public const string ACH_XMarksman = "Ach.XMarksman";
    public const string ACH_NoDamage = "Ach.NoDamage";

    // shortcut statics
    public readonly static AppManager AM = AppManager.Instance;
    /// <summary>
    /// Each shortcut reads its singleton's Instance once, when GM's static fields are initialized,
    /// and keeps that reference from then on.
    /// </summary>
    public readonly static SaveGame SG = SaveGame.Instance;
    public readonly static SoundManager S = SoundManager.Instance;
    public readonly static LanguageManager L = LanguageManager.Instance;

    /// <summary>
    /// Mutable global flag; GM itself never reads it.
    /// </summary>
    public static bool paused = false;
}
