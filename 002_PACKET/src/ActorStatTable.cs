/*
 * Loads the monster and player stat sheets, either at once or as a coroutine, and passes each row
 * to a parse callback. Monster rows are grouped by id and kept sorted by level, so a level lookup
 * can fall back to the nearest lower row. Player rows stay in a flat list and must match exactly.
 * In each row, ParseLine fills the named columns first, and then ParseStats reads the one cell
 * just past them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base stats of monsters (per monster id and level) and of player classes (per class, promotion
/// and level). The last column of both sheets lists the stats as "StatName:value|StatName:value",
/// with IntStatType or FloatStatType names.
/// </summary>
public class ActorStatTable : Table
{
    /// <summary>
    /// Paths are relative to a Resources folder and are loaded as TextAsset.
    /// </summary>
    const string MONSTER_STAT_TABLE_FILE_NAME = "Xmls/Tables/MonsterStatTable";
    const string PLAYER_STAT_TABLE_FILE_NAME = "Xmls/Tables/PlayerStatTable";

    // Monster id -> rows by ascending level.
    private Dictionary<string, List<MonsterStat>> _monsterStatList = new Dictionary<string, List<MonsterStat>>();
    /// <summary>
    /// GetPlayerStat searches this list linearly, so when rows repeat a class, promotion and level,
    /// the one added first wins.
    /// </summary>
    private List<PlayerStat> _playerStatList = new List<PlayerStat>();

    public override void LoadTable()
    {
        // The monster sheet is parsed before the player sheet, and every row goes to the matching
        // callback.
        ParseTableNew(Resources.Load(MONSTER_STAT_TABLE_FILE_NAME) as TextAsset, ParseMonsterStat);
        ParseTableNew(Resources.Load(PLAYER_STAT_TABLE_FILE_NAME) as TextAsset, ParsePlayerStat);
    }

    public override IEnumerator LoadTableAsync()
    {
        // Each yield finishes loading and parsing one sheet before the next starts, in the same
        // order as LoadTable.
        yield return LoadAsyncAndParse(MONSTER_STAT_TABLE_FILE_NAME, ParseMonsterStat);
        yield return LoadAsyncAndParse(PLAYER_STAT_TABLE_FILE_NAME, ParsePlayerStat);
    }

    private void ParseMonsterStat(string[] data)
    {
        MonsterStat stat = new MonsterStat();
        // ParseStats gets fields.Length as its index, so the stat cell must be the column right
        // after these 28 named ones (index 28).
        DataFieldDesc[] fields = new DataFieldDesc[]
        {
            new DataFieldDesc("monsterId"),
            new DataFieldDesc("monsterLevel"),
            new DataFieldDesc("monsterNameStringId"),
            new DataFieldDesc("monsterPrefab"),
            new DataFieldDesc("monsterGrade"),
            new DataFieldDesc("monsterSpecies"),
            new DataFieldDesc("monsterBattleType"),
            new DataFieldDesc("monsterTribe"),
            new DataFieldDesc("elementalType"),
            new DataFieldDesc("elementalValue"),
            new DataFieldDesc("staticType"),
            new DataFieldDesc("soundMaterial"),
            new DataFieldDesc("customAi"),
            new DataFieldDesc("customDepth"),
            new DataFieldDesc("hideMob"),
            new DataFieldDesc("ignoreReward"),
            new DataFieldDesc("useLockOn"),
            new DataFieldDesc("missionCompleteCondition"),
            new DataFieldDesc("useHit"),
            new DataFieldDesc("hitCount"),
            new DataFieldDesc("partsBreak"),
            new DataFieldDesc("effectScale"),
            new DataFieldDesc("isAggressive"),
            new DataFieldDesc("stunGaugeValue"),
            new DataFieldDesc("stunRegen"),
            new DataFieldDesc("stunRecovery"),
            new DataFieldDesc("meleeRange"),
            new DataFieldDesc("rangedRange")
        };
        // The check short-circuits, so ParseStats runs only after ParseLine succeeded. A failing
        // row is logged with its first cell and dropped whole, so even stats parsed before the
        // error never reach the table.
        if (ParseLine(data, stat, fields) == false || ParseStats(data, fields.Length, stat) == false)
        {
            GLog.Debug.LogError("MonsterStatTable: bad row " + data[0]);
            return;
        }

        List<MonsterStat> levels;
        // The first row of an id creates its level list.
        if (_monsterStatList.TryGetValue(stat.monsterId, out levels) == false)
        {
            levels = new List<MonsterStat>();
            _monsterStatList.Add(stat.monsterId, levels);
        }
        levels.Add(stat);
        // Sorting after every add keeps the list in ascending level whatever order the sheet has,
        // which GetMonsterStat relies on. List.Sort is not stable, so rows that share a level keep
        // no fixed order.
        levels.Sort((a, b) => a.monsterLevel.CompareTo(b.monsterLevel));
    }

    private void ParsePlayerStat(string[] data)
    {
        PlayerStat stat = new PlayerStat();
        DataFieldDesc[] fields = new DataFieldDesc[]
        {
            new DataFieldDesc("classType"),
            new DataFieldDesc("promotionLevel"),
            new DataFieldDesc("characterLevel"),
            new DataFieldDesc("effectScale"),
            new DataFieldDesc("spSphereCount"),
            new DataFieldDesc("addSkillPoint"),
            new DataFieldDesc("specialSkillID"),
            new DataFieldDesc("specialSkillType")
        };
        // Same rule as for monsters: a bad row is logged and not added.
        if (ParseLine(data, stat, fields) == false || ParseStats(data, fields.Length, stat) == false)
        {
            GLog.Debug.LogError("PlayerStatTable: bad row " + data[0]);
            return;
        }

        _playerStatList.Add(stat);
    }

    /// <summary>
    /// Reads the "name:value|..." cell at index into the stat arrays. A missing cell leaves all 0.
    /// </summary>
    private static bool ParseStats(string[] data, int index, BaseStat stat)
    {
        // A missing or blank cell counts as success and leaves the stat arrays untouched.
        if (index >= data.Length || string.IsNullOrEmpty(data[index].Trim()))
            return true;

        // For example, "A:120|B:0.5" gives the two entries "A:120" and "B:0.5". A trailing '|'
        // adds an empty entry, and that entry fails the check below.
        string[] entries = data[index].Split('|');
        for (int i = 0; i < entries.Length; i++)
        {
            string[] pair = entries[i].Split(':');
            // Any entry without exactly one ':' rejects the whole row.
            if (pair.Length != 2)
                return false;

            string name = pair[0].Trim();
            string text = pair[1].Trim();
            IntStatType intType;
            FloatStatType floatType;
            // The int enum is tried before the float enum, so a name found in both lands in the
            // int array. Enum.TryParse also accepts numeric text such as "3", which is why the
            // value is checked against 0 and the array length.
            if (Enum.TryParse(name, out intType) && intType >= 0 && (int)intType < stat._intStatType.Length)
            {
                int value;
                if (int.TryParse(text, out value) == false)
                    return false;
                stat._intStatType[(int)intType] = value;
            }
            else if (Enum.TryParse(name, out floatType) && floatType >= 0 && (int)floatType < stat._floatStatType.Length)
            {
                float value;
                // The invariant culture makes "0.5" parse the same on devices whose locale uses a
                // decimal comma.
                if (float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) == false)
                    return false;
                stat._floatStatType[(int)floatType] = value;
            }
            else
            {
                // A name that neither enum knows, or whose value falls outside its array, rejects
                // the row.
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The row of the monster at that level, or at the highest level below it (the lowest one
    /// when all are above). The row is shared, not copied. Null for an unknown monster.
    /// </summary>
    public MonsterStat GetMonsterStat(string monsterId, int level)
    {
        List<MonsterStat> levels;
        if (monsterId == null || _monsterStatList.TryGetValue(monsterId, out levels) == false || levels.Count == 0)
            return null;

        // The lowest level is the fallback. The loop then overwrites it with every level at or
        // below the request, and the ascending order makes the last one the closest. With levels
        // 1, 5 and 10, a request for 7 gives 5, for 0 gives 1, and for 20 gives 10.
        MonsterStat found = levels[0];
        for (int i = 0; i < levels.Count; i++)
        {
            if (levels[i].monsterLevel <= level)
                found = levels[i];
        }
        return found;
    }

    /// <summary>
    /// Monster id of a prefab path (with or without "Units/Enemy/"); the path's last part when no
    /// monster uses that prefab.
    /// </summary>
    public string GetMonsterId(string path)
    {
        // Replace removes the prefix wherever it occurs in the string, not only at the start.
        string prefab = path.Replace("Units/Enemy/", string.Empty);
        // This is a linear scan over every row. Dictionary order is not defined, so when two ids
        // share a prefab, which one is returned is not fixed.
        foreach (KeyValuePair<string, List<MonsterStat>> pair in _monsterStatList)
        {
            for (int i = 0; i < pair.Value.Count; i++)
            {
                if (pair.Value[i].monsterPrefab == prefab)
                    return pair.Key;
            }
        }

        // For example, "Units/Enemy/A/B" becomes "A/B"; if no row uses that prefab, the result is
        // "B".
        int slash = prefab.LastIndexOf('/');
        return slash >= 0 ? prefab.Substring(slash + 1) : prefab;
    }

    /// <summary>
    /// The row of exactly that class, promotion and level, or null.
    /// </summary>
    public PlayerStat GetPlayerStat(CharacterClassType classType, int promotionLevel, int level)
    {
        // A linear search that returns the first row matching all three keys.
        return _playerStatList.Find(x => x.classType == classType && x.promotionLevel == promotionLevel && x.characterLevel == level);
    }
}
