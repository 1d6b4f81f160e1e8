/*
 * Holds the player's persistent progress in one lazily created shared object. It stores that
 * progress in PlayerPrefs under "SaveData" as Base64 text of a ByteSerializer stream. Save writes
 * the fields in a fixed sequence and LoadFromSaveData reads them back in that same sequence, so
 * the two must change together. When no save exists, Load fills in starting values, and a stored
 * save older than the in-memory timestamp is refused. Board progress is kept as named boolean
 * events, and skills and items as named integer levels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class SaveGame {
    public enum BattleState {
        PuzzleLost = -3,
        BossBattleLost = -2,
        BattleLost = -1,
        None = 0,
        BattleWon = 1,
        BossBattleWon = 2,
        PuzzleWon = 3
    }

    /// <summary>
    /// UTC ticks of the last stamp; on load, a stored value below this one is refused.
    /// </summary>
    private long _timestamp;
    public List<string> mapCards;
    public string mapUnresolvedCard;
    public int mapBoard;
    public int mapSeed;
    public int mapPos;
    public int mapTargetPos;
    public int mapTurnsSinceBattle;
    public BattleState battleState;
    private int _gold;
    /// <summary>
    /// Running total of gold gained; it only ever grows, through the gold setter.
    /// </summary>
    private int _goldCollected;
    public Dictionary<string, SGCharacter> characters;
    private Dictionary<string, int> _skillsItems;
    private Dictionary<string, bool> _events;

    private static SaveGame _instance;

    /// <summary>
    /// If reading throws, for example on bad Base64 or too few bytes, all PlayerPrefs are wiped, so
    /// the second Load finds no data and builds a fresh game.
    /// </summary>
    private SaveGame() {
        try {
            Load();
        } catch (Exception e) {
            Debug.LogError(e.Message);
            PlayerPrefs.DeleteAll();
            Load();
        }
    }

    public int gold {
        get { return _gold; }
        set {
            // Only gains count toward _goldCollected: going from 10 to 25 adds 15, while going
            // from 25 to 5 leaves it unchanged.
            var diff = value - _gold;
            if (diff > 0) _goldCollected += diff;
            _gold += diff;
        }
    }
    
    public void ResetBoard () {
        mapPos = 0;
        // -1 matches the value a fresh save starts with.
        mapTargetPos = -1;
        mapSeed = 0;
        mapTurnsSinceBattle = 0;
        mapCards.Clear();
        mapUnresolvedCard = string.Empty;
        battleState = BattleState.None;

        // how much hull you start with
        GM.SG.SetSkillItem("Hull", GM.ITEM_MAX["Hull"]);
        SetSkillItem("CardsDisabled", 0);
        SetSkillItem("MoveCardsReversed", 0);

        BattleManager.ClearMapCardBonuses();
    }

    public MapBoardSpec MapBoard {
        get { return Resources.Load<MapBoardSpec>("Boards/Map/" + GM.BOARDS[mapBoard] + "_Map"); }
    }

    public int EnemyLevel {
        // Integer division from the first character's level: if the divisor were 3, level 1 would
        // give 0 and level 7 would give 2.
        get { return (characters[GM.CHARACTERS[0]].level - 1)/GM.ENEMY_SCALED_LEVEL_DIV; }
    }

    public int EnemyXP {
        get { return ( GM.BASE_XP_PER_ENEMY + EnemyLevel ); }
    }
    
    public int EnemyBonusHealth {
        // Mathf.RoundToInt sends halves to the even integer: level 1 gives 3.5, which becomes 4,
        // and level 3 gives 10.5, which becomes 10.
        get { return Mathf.RoundToInt(EnemyLevel*3.5f); }
    }

    public int EnemyBonusPower {
        // Level 1 gives 0.5, which rounds to 0; level 3 gives 1.5, which rounds to 2.
        get { return Mathf.RoundToInt(EnemyLevel*0.5f); }
    }

    public int EnemyBonusLuck {
        get { return 0; }
    }

    public int GetSkillItem(string skillItem) {
        int level;
        // Names that were never set read as level 0.
        return _skillsItems.TryGetValue(skillItem, out level) ? level : 0;
    }

    public void SetSkillItem(string skillItem, int level) {
        _skillsItems[skillItem] = level;
    }

    public void IncSkillItem(string skillItem, int inc = 1) {
        // Unlike GetSkillItem, this needs the key to exist already, or the dictionary indexer
        // throws.
        _skillsItems[skillItem] += inc;
    }

    public bool GetEvent(string eventId) {
        bool value;
        // Ids that were never set read as false.
        return _events.TryGetValue(eventId, out value) && value;
    }

    public void SetEvent(string eventId, bool eventOccured) {
        _events[eventId] = eventOccured;
    }

    public bool BoardCompleted(int boardInd) {
        return BoardCompleted(GM.BOARDS[boardInd]);
    }

    public bool BoardCompleted(string board) {
        return GetEvent(board + "_Completed");
    }

    public bool BoardUnlocked(int boardInd) {
        return BoardUnlocked(GM.BOARDS[boardInd]);
    }

    public bool BoardUnlocked(string board) {
        return GetEvent(board + "_Unlocked");
    }

    public void CompleteBoard(int boardInd) {
        SetEvent(GM.BOARDS[boardInd] + "_Completed", true);
        var nextBoardInd = boardInd + 1;
        // The last board has no successor, so completing it only records completion.
        if (nextBoardInd < GM.NUM_BOARDS) UnlockBoard(nextBoardInd);
    }

    public void UnlockBoard(int boardInd) {
        UnlockBoard(GM.BOARDS[boardInd]);
    }

    public void UnlockBoard(string board) {
        SetEvent(board + "_Unlocked", true);
    }

    public static SaveGame Instance {
        get {
            // Creating the object on first access also runs the initial load.
            if (_instance == null)
                _instance = new SaveGame();

            return _instance;
        }
    }

    public void Reload () {
        // The level is reloaded only when a save was applied. There is no catch here, so a
        // malformed save throws to the caller.
        if (Load()) {
            GM.AM.ReloadLevel();
        }
    }

    private bool Load() {
        var data = PlayerPrefs.GetString("SaveData", string.Empty);
        if (data != String.Empty) {
            // Returning before any field is assigned leaves the previous in-memory state intact.
            if (!LoadFromSaveData(data)) return false;
        } else {
            _timestamp = 0;
            mapCards = new List<string>();
            mapUnresolvedCard = string.Empty;
            mapBoard = 0;
            mapSeed = 0;
            mapPos = 0;
            mapTargetPos = -1;
            mapTurnsSinceBattle = 0;
            battleState = BattleState.None;
            _gold = 0;
            _goldCollected = 0;
            characters = new Dictionary<string, SGCharacter>();
            foreach (var c in GM.CHARACTERS) {
                characters.Add(c, new SGCharacter(c));
            }
            _skillsItems = new Dictionary<string, int> ();
            // Each character starts with one skill at level 1: "Clarence" gets a Heal entry, and
            // every other character gets a Basic entry.
            _skillsItems["Tonic"] = 0;
            _skillsItems["Hull"] = GM.ITEM_MAX["Hull"];
            foreach (var character in GM.CHARACTERS) {
                if (character == "Clarence") {
                    _skillsItems[character + "_Heal"] = 1;
                } else {
                    _skillsItems[character + "_Basic"] = 1;
                }
            }
            _events = new Dictionary<string, bool>();
            // Only the first board starts unlocked.
            UnlockBoard(GM.BOARDS[0]);
        }
        return true;
    }

    public void Reset() {
        // With the key gone, Load builds the starting state. Stamping the current time makes any
        // older save read later fail the timestamp check. Nothing is written back until
        // SaveToDisk.
        PlayerPrefs.DeleteKey("SaveData");
        PlayerPrefs.Save();
        Load();
        _timestamp = DateTime.UtcNow.Ticks;
    }

    private bool LoadFromSaveData(string data) {
        var bytes = Convert.FromBase64String(data);
        var deserializer = new ByteSerializer(bytes);
        deserializer.BeginRead();
        var timestamp = deserializer.GetLong();
        // During the first load the field still holds 0, so any non-negative stored value passes.
        if (timestamp < _timestamp) {
            // There was some accident, resetting to earlier save can't be resolved automatically
            return false;
        }
        _timestamp = timestamp;
        var count = deserializer.GetInt();
        mapCards = new List<string>(count);
        for (var i = 0; i < count; i++) {
            mapCards.Add(deserializer.GetString());
        }
        mapUnresolvedCard = deserializer.GetString();
        mapBoard = deserializer.GetInt();
        mapSeed = deserializer.GetInt();
        mapPos = deserializer.GetInt();
        mapTargetPos = deserializer.GetInt();
        mapTurnsSinceBattle = deserializer.GetInt();
        battleState = (BattleState)deserializer.GetInt();
        _gold = deserializer.GetInt();
        _goldCollected = deserializer.GetInt();
        characters = new Dictionary<string, SGCharacter>(GM.CHARACTERS.Length);
        // Characters are stored without a count, in GM.CHARACTERS order, so that list must be the
        // same at load as at save.
        foreach (var c in GM.CHARACTERS) {
            characters.Add(c, new SGCharacter(c).Load(deserializer));
        }
        count = deserializer.GetInt();
        _skillsItems = new Dictionary<string, int>(count);
        for (var i = 0; i < count; i++) {
            // C# evaluates the index before the right-hand side, so the name is read before its
            // level, matching the order Save writes them.
            _skillsItems[deserializer.GetString()] = deserializer.GetInt();
        }
        count = deserializer.GetInt();
        _events = new Dictionary<string, bool>(count);
        for (var i = 0; i < count; i++) {
            _events[deserializer.GetString()] = deserializer.GetBoolean();
        }
        return true;
    }

    public void SaveToDisk() {
        // The timestamp is refreshed only after the "Map.EventCard" tutorial has been shown;
        // before that, saves keep their earlier stamp.
        if (TutorialUI.DidShow("Map.EventCard")) {
            _timestamp = DateTime.UtcNow.Ticks;
        }
        Save();
        // Save only stages the string; PlayerPrefs.Save writes it to storage.
        PlayerPrefs.Save();
    }

    private void Save () {
        var serializer = new ByteSerializer();
        serializer.Add(_timestamp);
        serializer.Add(mapCards.Count);
        foreach (var card in mapCards) {
            serializer.Add(card);
        }
        serializer.Add(mapUnresolvedCard);
        serializer.Add(mapBoard);
        serializer.Add(mapSeed);
        serializer.Add(mapPos);
        serializer.Add(mapTargetPos);
        serializer.Add(mapTurnsSinceBattle);
        serializer.Add((int)battleState);
        serializer.Add(_gold);
        serializer.Add(_goldCollected);
        foreach (var character in GM.CHARACTERS) {
            characters[character].Save(serializer);
        }
        serializer.Add(_skillsItems.Count);
        // Pair order in the stream doesn't matter, since loading rebuilds the dictionary by key.
        foreach (var skillLevel in _skillsItems) {
            serializer.Add(skillLevel.Key);
            serializer.Add(skillLevel.Value);
        }
        serializer.Add(_events.Count);
        foreach (var ev in _events) {
            serializer.Add(ev.Key);
            serializer.Add(ev.Value);
        }
        // Base64 turns the raw bytes into text that PlayerPrefs.SetString can hold.
        PlayerPrefs.SetString("SaveData", Convert.ToBase64String(serializer.GetBytes()));
    }

    public void CheckGoldCollectedAchievement() {
    }
}
