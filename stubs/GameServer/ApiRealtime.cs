// Stand-in for the game's server: the calls of the jobs of nest raids and board, PVP colosseum and tier test, rankings.
// Rankings: a character's record is the attack and defence points the village reports for it
// (/ranking/update/classes); a class ranking orders the records of that class by the point the
// ranking window shows (attack x defence / 10000), then by level. The PVP ranking orders the
// players' PVP records and the rivals seeded from PvpBotTable by battle point; a record's grade is
// the PvpRankTable tier (colosseum 1) whose MinBattlePoint it has reached.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private const int ColosseumId = 1;

    private sealed class ClassRecord
    {
        public PlayerState Player;
        public PlayerState.Character Character;
        public long Offensive;
        public long Defensive;

        public long Point
        {
            get { return Offensive * Defensive / 10000; }
        }
    }

    private sealed class PvpRecord
    {
        public PlayerState Player;   // null for a seeded rival
        public string UserId;
        public string Guid;
        public string Name;
        public string UserCode;
        public int BattlePoint;
        public int BattleCount;
        public int WinCount;
        public List<int> Classes = new List<int>();
    }

    private void AddRealtimeRoutes()
    {
        OnPlayer("/ranking/update/classes", UpdateClassRanking);
        OnPlayer("/ranking/top/classes", ctx =>
        {
            // The first of each class.
            JObject o = Ok();
            JArray list = new JArray();
            Dictionary<int, bool> seen = new Dictionary<int, bool>();
            foreach (ClassRecord r in ClassRecords(0))
            {
                if (!seen.ContainsKey(r.Character.Class))
                {
                    seen[r.Character.Class] = true;
                    list.Add(ClassRecordJson(r, 1));
                }
            }
            o["RankingData"] = list;
            return o;
        });
        OnPlayer("/ranking/top/class", ctx =>
        {
            // The records of one class in order; MyRankingData is the player's best one (null if none).
            JObject o = Ok();
            JArray list = new JArray();
            JToken mine = JValue.CreateNull();
            List<ClassRecord> records = ClassRecords(ctx.FormInt("Class"));
            for (int i = 0; i < records.Count; ++i)
            {
                list.Add(ClassRecordJson(records[i], i + 1));
                if (records[i].Player == ctx.Player && mine.Type == JTokenType.Null)
                {
                    mine = ClassRecordJson(records[i], i + 1);
                }
            }
            o["RankingData"] = list;
            o["MyRankingData"] = mine;
            return o;
        });
        OnPlayer("/search/character", ctx =>
        {
            // One character of a user, as a neighbor; nothing found gives an empty list.
            JObject o = Ok();
            JArray list = new JArray();
            PlayerState p;
            if (_players.TryGetValue(ctx.Form("UserID"), out p) && p.FindCharacter(ctx.Form("CharacterGUID")) != null)
            {
                list.Add(NeighborJson(p, p.FindCharacter(ctx.Form("CharacterGUID"))));
            }
            o["NeighborDataList"] = list;
            return o;
        });
        OnPlayer("/pvp/ranking/top", ctx =>
        {
            JObject o = Ok();
            JArray list = new JArray();
            JToken mine = JValue.CreateNull();
            List<PvpRecord> records = PvpRecords(ctx.Player);
            for (int i = 0; i < records.Count; ++i)
            {
                list.Add(PvpRankingJson(records[i], i + 1));
                if (records[i].Player == ctx.Player)
                {
                    mine = PvpRankingJson(records[i], i + 1);
                }
            }
            o["RankingData"] = list;
            o["MyRankingData"] = mine;
            return o;
        });
    }

    // ---- rankings ----------------------------------------------------------------------------

    private JObject UpdateClassRanking(Ctx ctx)
    {
        // ClassPointList: the player's characters with their points; each is kept for its own character.
        JArray list = JArray.Parse(string.IsNullOrEmpty(ctx.Form("ClassPointList")) || ctx.Form("ClassPointList") == "null"
            ? "[]" : ctx.Form("ClassPointList"));
        foreach (JToken t in list)
        {
            string guid = (string)t["CharacterGUID"];
            if (ctx.Player.FindCharacter(guid) != null)
            {
                ctx.Player.ClassPoints[guid] = new[] { (long)t["OffensivePoint"], (long)t["DefensivePoint"] };
            }
        }
        return Ok();
    }

    /// <summary>Every reported character of the class (0: all classes), best first.</summary>
    private List<ClassRecord> ClassRecords(int classType)
    {
        List<ClassRecord> records = new List<ClassRecord>();
        foreach (PlayerState p in _players.Values)
        {
            foreach (KeyValuePair<string, long[]> kv in p.ClassPoints)
            {
                PlayerState.Character c = p.FindCharacter(kv.Key);
                if (c != null && (classType == 0 || c.Class == classType))
                {
                    records.Add(new ClassRecord { Player = p, Character = c, Offensive = kv.Value[0], Defensive = kv.Value[1] });
                }
            }
        }
        records.Sort((a, b) => a.Point != b.Point ? b.Point.CompareTo(a.Point) : b.Character.Level.CompareTo(a.Character.Level));
        return records;
    }

    private static JObject ClassRecordJson(ClassRecord r, int ranking)
    {
        JObject o = new JObject();
        o["Ranking"] = ranking;
        o["UserID"] = r.Player.UserId;
        o["Nickname"] = r.Player.AccountName;
        o["CharacterGUID"] = r.Character.Guid;
        o["Class"] = r.Character.Class;
        o["Level"] = r.Character.Level;
        o["PromotionLevel"] = r.Character.PromotionLevel;
        o["OffensivePoint"] = r.Offensive;
        o["DefensivePoint"] = r.Defensive;
        return o;
    }

    private JObject NeighborJson(PlayerState p, PlayerState.Character c)
    {
        JObject player = new JObject();
        player["GUID"] = p.Guid;
        player["UserID"] = p.UserId;
        player["AccountName"] = p.AccountName;
        player["AccountLevel"] = p.AccountLevel;
        player["UserCode"] = p.UserCode;
        JArray equipment = new JArray();
        foreach (PlayerState.Equipment e in p.Equipments)
        {
            if (e.CharacterGuid == c.Guid)
            {
                equipment.Add(PlayerState.EquipmentJson(e));
            }
        }
        JObject o = new JObject();
        o["PlayerData"] = player;
        o["CharacterData"] = p.CharacterJson(c);
        o["EquipmentData"] = equipment;
        o["AvatarData"] = new JArray();
        return o;
    }

    // ---- PVP records -------------------------------------------------------------------------

    /// <summary>The player's PVP battle point; a new record starts at the first tier's ResetBattlePoint.</summary>
    private int PvpPoint(PlayerState p)
    {
        if (p.PvpBattlePoint < 0)
        {
            p.PvpBattlePoint = _tables.PvpRanks.Count > 0 ? _tables.PvpRanks[0].Int("ResetBattlePoint") : 0;
        }
        return p.PvpBattlePoint;
    }

    /// <summary>The PvpRankID of the highest tier of colosseum 1 whose MinBattlePoint the point reaches.</summary>
    private int PvpGrade(int battlePoint)
    {
        int grade = 0;
        foreach (DataTables.Row r in _tables.PvpRanks)
        {
            if (r.Int("ColosseumID") == ColosseumId && battlePoint >= r.Int("MinBattlePoint"))
            {
                grade = r.Int("PvpRankID");
            }
        }
        return grade;
    }

    /// <summary>The named players' records and the seeded rivals, best first.</summary>
    private List<PvpRecord> PvpRecords(PlayerState asking)
    {
        List<PvpRecord> records = new List<PvpRecord>();
        foreach (PlayerState p in _players.Values)
        {
            if (!p.Created || (string.IsNullOrEmpty(p.AccountName) && p != asking))
            {
                continue;
            }
            PvpRecord r = new PvpRecord { Player = p, UserId = p.UserId, Guid = p.Guid, Name = p.AccountName, UserCode = p.UserCode };
            r.BattlePoint = PvpPoint(p);
            r.BattleCount = p.PvpBattleCount;
            r.WinCount = p.PvpWinCount;
            foreach (PlayerState.Character c in p.Characters)
            {
                r.Classes.Add(c.Class);
            }
            records.Add(r);
        }
        foreach (DataTables.Row b in _tables.PvpBots)
        {
            PvpRecord r = new PvpRecord { UserId = "bot" + b.Str("UniqueID"), Guid = b.Str("UniqueID"), Name = b.Str("BotNameString") };
            r.UserCode = r.UserId;
            r.BattlePoint = b.Int("BotDataBattlePoint");
            records.Add(r);
        }
        records.Sort((a, b) => b.BattlePoint.CompareTo(a.BattlePoint));
        return records;
    }

    private JObject PvpRankingJson(PvpRecord r, int ranking)
    {
        JObject player = new JObject();
        player["GUID"] = r.Guid;
        player["UserID"] = r.UserId;
        player["AccountName"] = r.Name;
        player["AccountLevel"] = r.Player != null ? r.Player.AccountLevel : 1;
        player["UserCode"] = r.UserCode;
        player["BattleCount"] = r.BattleCount;
        player["WinCount"] = r.WinCount;
        JObject o = new JObject();
        o["Ranking"] = ranking;
        o["BattlePoint"] = r.BattlePoint;
        o["Grade"] = PvpGrade(r.BattlePoint);
        o["PlayerData"] = player;
        o["CharacterData"] = new JArray(r.Classes);
        return o;
    }
}
