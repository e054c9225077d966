// Stand-in for the game's server: reads the game's shipped data tables (tab-separated text under
// Xmls/Tables, column names from DataManifest.txt) that seed the players' state: classes and their
// starting equipment, equipment slots, item stacks, quests and their rewards.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

internal sealed class DataTables
{
    public sealed class Row
    {
        private readonly Dictionary<string, string> _values;

        public Row(Dictionary<string, string> values)
        {
            _values = values;
        }

        public string Str(string column)
        {
            string v;
            return _values.TryGetValue(column, out v) ? v : string.Empty;
        }

        public int Int(string column)
        {
            int v;
            return int.TryParse(Str(column), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public long Long(string column)
        {
            long v;
            return long.TryParse(Str(column), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }
    }

    /// <summary>Starting equipment ids per class id (101 warrior, 201 archer, ...).</summary>
    public readonly Dictionary<int, List<int>> DefaultParts = new Dictionary<int, List<int>>();
    public readonly Dictionary<int, Row> Equipment = new Dictionary<int, Row>();
    public readonly Dictionary<int, Row> EtcItems = new Dictionary<int, Row>();
    public readonly Dictionary<long, Row> Quests = new Dictionary<long, Row>();
    public readonly Dictionary<int, Row> Rewards = new Dictionary<int, Row>();
    // quests: chapter star rewards by UniqueID (StarRewardTable)
    public readonly Dictionary<int, Row> StarRewards = new Dictionary<int, Row>();
    // ---- Items ----
    /// <summary>LVXPTable rows by level: account exp and character exp needed to pass that level.</summary>
    public readonly List<int[]> LevelExp = new List<int[]>();
    /// <summary>EquipBreakRewardTable rows by group: group, gold cost, item ids and counts ('|' separated).</summary>
    public readonly Dictionary<string, string[]> BreakRewards = new Dictionary<string, string[]>();
    /// <summary>EquipExpTable rows by level: after the level, per rarity from 0 the exp of the level and the supply bonus.</summary>
    public readonly Dictionary<int, int[]> EquipExp = new Dictionary<int, int[]>();
    /// <summary>EquipLevelUpTable rows by level (NeeGold_Rarity0..7).</summary>
    public readonly Dictionary<int, Row> EquipLevelUp = new Dictionary<int, Row>();
    /// <summary>EquipRarityInfo: the highest level per rarity.</summary>
    public readonly Dictionary<int, int> RarityMaxLevel = new Dictionary<int, int>();
    /// <summary>EquipGradeUpTable rows (Rank, Grade, NeedGold, Ratio, MaterialItemId, MaterialItemCount, ...).</summary>
    public readonly List<Row> EquipGradeUp = new List<Row>();
    /// <summary>GeneralSetting values by key (column 3).</summary>
    public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();
    // ---- end Items ----
    /// <summary>Days between account name changes (GeneralSetting change_nickname_cooltime).</summary>
    public readonly int NicknameCoolDays;
    // account: the energy (adventure point) cap of each account level (AccountLvTable: level, maxAp, ...)
    public readonly Dictionary<int, int> MaxApByLevel = new Dictionary<int, int>();
    // realtime: PVP tiers (PvpRankData, in file order) and the seeded PVP rivals (PvpBotTable).
    public readonly List<Row> PvpRanks = new List<Row>();
    public readonly List<Row> PvpBots = new List<Row>();
    public readonly List<Row> Colosseums = new List<Row>();
    // social: the friend limit per account level (AccountLvTable, read with MaxApByLevel).
    public readonly Dictionary<int, int> MaxFriends = new Dictionary<int, int>();
    // social: what a guild costs to create (GeneralSetting guild_create_gold).
    public readonly int GuildCreateGold;
    // social: the guild donation's item and the points one gives (GeneralSetting guild_donate_item, guild_donate_point).
    public int GuildDonateItem, GuildDonatePoint;
    // social: the exp each guild level needs for the next (GuildExpTable's third column).
    public readonly Dictionary<int, int> GuildLevelExp = new Dictionary<int, int>();
    // social: a guild's member limit per guild level (GuildExpTable: level, name, exp, members).
    private readonly Dictionary<int, int> _guildMaxMembers = new Dictionary<int, int>();
    public int GuildMaxMembers(int level)
    {
        int max;
        return _guildMaxMembers.TryGetValue(level, out max) ? max : 0;
    }

    private readonly Dictionary<string, string[]> _manifest = new Dictionary<string, string[]>();
    private readonly string _folder;

    // Each table file's lines, read once: the tables do not change while the server runs, and the event, buff and
    // shop answers read theirs on every call.
    private readonly System.Collections.Concurrent.ConcurrentDictionary<string, string[]> _lines =
        new System.Collections.Concurrent.ConcurrentDictionary<string, string[]>();

    /// <summary>The bundle manifest's sizes (AssetBundle/manifest.txt: name, size), by bundle name.</summary>
    public readonly Dictionary<string, long> BundleSizes = new Dictionary<string, long>();

    public DataTables(string dataFolder)
    {
        string bundles = string.IsNullOrEmpty(dataFolder) ? null : Path.Combine(dataFolder, "AssetBundle", "manifest.txt");
        foreach (string line in bundles != null && File.Exists(bundles) ? File.ReadAllLines(bundles) : new string[0])
        {
            string[] cols = line.Split('\t');
            long size;
            if (!line.StartsWith("#", StringComparison.Ordinal) && cols.Length > 1 && long.TryParse(cols[1], out size))
            {
                BundleSizes[cols[0]] = size;
            }
        }
        _folder = string.IsNullOrEmpty(dataFolder) ? null : Path.Combine(dataFolder, "Xmls", "Tables");
        if (_folder == null || !Directory.Exists(_folder))
        {
            Console.Error.WriteLine("GameServer: no data tables at " + (_folder ?? "(none)") + "; players start empty");
            _folder = null;
            return;
        }

        foreach (string[] row in ReadRows("DataManifest"))
        {
            if (row.Length > 1)
            {
                string[] columns = new string[row.Length - 1];
                Array.Copy(row, 1, columns, 0, columns.Length);
                _manifest[row[0]] = columns;
            }
        }

        // CharacterTable has no manifest entry; its 8th column lists the starting parts, e.g.
        // 101001|101002|..., whose ids start with the class id (101).
        foreach (string[] row in ReadRows("CharacterTable"))
        {
            if (row.Length < 8)
            {
                continue;
            }
            List<int> parts = new List<int>();
            foreach (string p in row[7].Split('|'))
            {
                int id;
                if (int.TryParse(p.Trim(), out id))
                {
                    parts.Add(id);
                }
            }
            if (parts.Count > 0)
            {
                DefaultParts[parts[0] / 1000] = parts;
            }
        }

        // GeneralSetting rows: key, group, value.
        foreach (string[] row in ReadRows("GeneralSetting"))
        {
            if (row.Length > 2)
            {
                Settings[row[0]] = row[2]; // Items
            }
            if (row.Length > 2 && row[0] == "change_nickname_cooltime")
            {
                int.TryParse(row[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out NicknameCoolDays);
            }
            if (row.Length > 2 && row[0] == "guild_create_gold") // social
            {
                int.TryParse(row[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out GuildCreateGold);
            }
            if (row.Length > 2 && row[0] == "guild_donate_item") // social
            {
                int.TryParse(row[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out GuildDonateItem);
            }
            if (row.Length > 2 && row[0] == "guild_donate_point") // social
            {
                int.TryParse(row[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out GuildDonatePoint);
            }
        }

        // social: GuildExpTable rows
        foreach (string[] row in ReadRows("GuildExpTable"))
        {
            int level, members, exp;
            if (row.Length > 3 && int.TryParse(row[0], out level) && int.TryParse(row[3], out members))
            {
                _guildMaxMembers[level] = members;
            }
            if (row.Length > 2 && int.TryParse(row[0], out level) && int.TryParse(row[2], out exp))
            {
                GuildLevelExp[level] = exp;
            }
        }

        // account, social: AccountLvTable rows (level, maxAp, rewardAP, maxFriend)
        foreach (string[] row in ReadRows("AccountLvTable"))
        {
            int level, maxAp, maxFriend;
            if (row.Length > 1 && int.TryParse(row[0], out level) && int.TryParse(row[1], out maxAp))
            {
                MaxApByLevel[level] = maxAp;
            }
            if (row.Length > 3 && int.TryParse(row[0], out level) && int.TryParse(row[3], out maxFriend))
            {
                MaxFriends[level] = maxFriend;
            }
        }

        // Items: LVXPTable columns lvId, accountLv, accountExp, characterLv, characterExp.
        foreach (string[] row in ReadRows("LVXPTable"))
        {
            int account, character;
            if (row.Length > 4 && int.TryParse(row[2], out account) && int.TryParse(row[4], out character))
            {
                LevelExp.Add(new[] { account, character });
            }
        }

        foreach (string[] row in ReadRows("EquipExpTable"))
        {
            int[] cells = Array.ConvertAll(row, c => { int v; int.TryParse(c, out v); return v; });
            if (cells.Length > 2)
            {
                EquipExp[cells[0]] = cells;
            }
        }
        EquipGradeUp.AddRange(Named("EquipGradeUpTable", "EquipGradeUpData"));
        foreach (Row r in Named("EquipLevelUpTable", "EquipLevelUpData"))
        {
            EquipLevelUp[r.Int("EquipLevel")] = r;
        }
        foreach (string[] row in ReadRows("EquipRarityInfo"))
        {
            int rarity, max;
            if (row.Length > 1 && int.TryParse(row[0], out rarity) && int.TryParse(row[1], out max))
            {
                RarityMaxLevel[rarity] = max;
            }
        }
        foreach (string[] row in ReadRows("EquipBreakRewardTable"))
        {
            if (row.Length > 3)
            {
                BreakRewards[row[0]] = row;
            }
        }

        foreach (Row r in Named("EquipBaseTable", "EquipBaseData"))
        {
            Equipment[r.Int("EquipmentID")] = r;
        }
        foreach (Row r in Named("EtcItemTable", "EtcItemData"))
        {
            EtcItems[r.Int("ItemID")] = r;
        }
        foreach (Row r in Named("QuestTable", "QuestInfoData"))
        {
            Quests[r.Long("QuestID")] = r;
        }
        foreach (Row r in Named("RewardTable", "RewardData"))
        {
            Rewards[r.Int("RewardID")] = r;
        }
        foreach (Row r in Named("StarRewardTable", "StarRewardTable"))
        {
            StarRewards[r.Int("UniqueID")] = r;
        }
        // realtime
        PvpRanks.AddRange(Named("PvpRankTable", "PvpRankData"));
        PvpBots.AddRange(Named("PvpBotTable", "PvpBotTable"));
        Colosseums.AddRange(Named("ColosseumTable", "ColosseumData"));
    }

    /// <summary>
    /// Data rows of a table file: the first line (the table name) is skipped, reading stops at the
    /// "NAME END" line.
    /// </summary>
    private IEnumerable<string[]> ReadRows(string file)
    {
        if (_folder == null)
        {
            yield break;
        }
        string path = Path.Combine(_folder, file + ".txt");
        if (!File.Exists(path))
        {
            yield break;
        }
        string[] lines = _lines.GetOrAdd(path, File.ReadAllLines);
        for (int i = 1; i < lines.Length; ++i)
        {
            string line = lines[i].TrimEnd('\r');
            if (line.EndsWith(" END", StringComparison.Ordinal) && line.IndexOf('\t') < 0)
            {
                yield break;
            }
            if (line.Length == 0)
            {
                continue;
            }
            yield return line.Split('\t');
        }
    }

    private IEnumerable<Row> Named(string file, string sheet)
    {
        string[] columns;
        if (!_manifest.TryGetValue(sheet, out columns))
        {
            yield break;
        }
        foreach (string[] row in ReadRows(file))
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            for (int i = 0; i < columns.Length && i < row.Length; ++i)
            {
                values[columns[i]] = row[i];
            }
            yield return new Row(values);
        }
    }

    // ---- rewards: the sheets of the daily missions, achievements, attendance and login bonus ----
    /// <summary>A sheet's rows by the column names of its manifest entry.</summary>
    public List<Row> Sheet(string file, string sheet)
    {
        return new List<Row>(Named(file, sheet));
    }

    // ---- shop (gacha, shops, packages) ----------------------------------------------------

    /// <summary>Data rows of a table read by position (no manifest entry), as their cells.</summary>
    public List<string[]> Cells(string file)
    {
        return new List<string[]>(ReadRows(file));
    }

    /// <summary>Data rows of a table by its manifest sheet's column names.</summary>
    public List<Row> Rows(string file, string sheet)
    {
        return new List<Row>(Named(file, sheet));
    }

    /// <summary>Equipment slot (0-based: helmet, armor, pants, glove, boots, main and sub weapon).</summary>
    public int SlotOf(int equipmentId)
    {
        Row r;
        return Equipment.TryGetValue(equipmentId, out r) ? Math.Max(0, r.Int("EquipSlotType") - 1) : 0;
    }
}
