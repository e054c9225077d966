// Stand-in for the game's server: the calls of the jobs of nest raids and board, PVP colosseum and tier test, rankings.
// Rankings: a character's record is the attack and defence points the village reports for it
// (/ranking/update/classes); a class ranking orders the records of that class by the point the
// ranking window shows (attack x defence / 10000), then by level. The PVP ranking orders the
// players' PVP records and the rivals seeded from PvpBotTable by battle point; a record's grade is
// the PvpRankTable tier (colosseum 1) whose MinBattlePoint it has reached.
// PVP colosseum (colosseum 1 of ColosseumTable): a player first plays the tier test, as many battles
// as the colosseum window has result slots (5), each against the nearest opponent; then ranked
// matches against the MatchPvpListCount opponents offered, renewed free once PvpListUpdateCoolTime
// minutes have passed since the last renewal, else for PvpListUpdateCostCount dia. Opponents are
// the other players who have characters and the PvpBotTable rivals, whose team is the first
// PartyMemberLimit classes of CharacterTable in their starting equipment; they are offered nearest
// in battle point first. A battle moves the player's battle point by the plainest fixed rule, a win
// +20 and a loss -10 (never below 0); the opponent's record stays as it is.
// Nest raids: the nests of NestInfoTable are open every day with no end; a player has
// GeneralSetting nest_ticket_max plays, one spent by each nest quest's /quest/start (host or guest),
// none regenerated over time (the plainest rule: they come back by charging); a charge costs
// nest_charge_count dia and fills the plays to the max, at most nest_ticket_charge charges. The
// nest board keeps each quest's messages in memory; the most thumbed up (at least one) is the top.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private const int ColosseumId = 1;
    private const int TierTestBattles = 5;
    private const int WinPoint = 20;
    private const int LosePoint = 10;

    private List<PlayerState> _pvpBots;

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
        public PlayerState Player;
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
        AddNestRoutes();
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
        OnPlayer("/pvp/status", ctx =>
        {
            JObject o = Ok();
            o["PvPStatus"] = ctx.Player.TierTestResults.Count < TierTestBattles ? "Batch" : "Match";
            o["NextSeasonOffDate"] = Time(DateTime.UtcNow.Date.AddDays(7));
            o["CalculateStart"] = Time(DateTime.UtcNow.Date.AddDays(7));
            o["CalculateEnd"] = Time(DateTime.UtcNow.Date.AddDays(8));
            return o;
        });
        OnPlayer("/pvp/tiertest/info", ctx =>
        {
            PlayerState p = ctx.Player;
            JObject o = Ok();
            o["NeedTest"] = p.TierTestResults.Count < TierTestBattles;
            o["BattleHistory"] = new JArray(p.TierTestResults);
            List<PlayerState> opponents = Opponents(p, 1);
            p.PvpTarget = opponents.Count > 0 ? opponents[0].UserId : null;
            o["NextTarget"] = opponents.Count > 0 ? TargetJson(opponents[0]) : null;
            return o;
        });
        OnPlayer("/pvp/tiertest/start", ctx =>
        {
            PlayerState target = FindPvpPlayer(ctx.Player.PvpTarget);
            string err = ctx.Player.TierTestResults.Count >= TierTestBattles ? "the tier test is over"
                : target == null ? "no opponent" : CheckTeam(ctx);
            if (err != null)
            {
                return Error(err);
            }
            JObject o = Ok();
            o["PartyData"] = TargetJson(ctx.Player, Team(ctx));
            return o;
        });
        OnPlayer("/pvp/tiertest/clear", ctx =>
        {
            PlayerState p = ctx.Player;
            PlayerState target = FindPvpPlayer(p.PvpTarget);
            if (p.TierTestResults.Count >= TierTestBattles || target == null)
            {
                return Error("the tier test is over");
            }
            bool win = ctx.Form("BattleResult") == "WIN";
            p.TierTestResults.Add(win);
            RecordBattle(p, target, win);
            p.PvpTarget = null;
            return Ok();
        });
        OnPlayer("/pvp/getmyinfo", ctx =>
        {
            PlayerState p = ctx.Player;
            if (p.PvpTargets.Count == 0)
            {
                RenewTargets(p);
            }
            JObject o = Ok();
            AddMyPvpJson(p, o);
            JArray history = new JArray();
            foreach (JObject h in p.PvpHistory)
            {
                history.Add(h);
            }
            o["LastHIstory"] = history;
            o["TargetPlayerData"] = TargetsJson(p);
            return o;
        });
        OnPlayer("/pvp/target/renew", ctx =>
        {
            PlayerState p = ctx.Player;
            DateTime next = NextRenew(p);
            if (DateTime.UtcNow < next)
            {
                int cost = Colosseum().Int("PvpListUpdateCostCount");
                if (ctx.Form("UseCash") != "True")
                {
                    return Error("renew cool time");
                }
                if (p.Cash + p.FreeCash < cost)
                {
                    return Error("not enough cash");
                }
                // Free dia first, then paid.
                int free = Math.Min(p.FreeCash, cost);
                p.FreeCash -= free;
                p.Cash -= cost - free;
            }
            RenewTargets(p);
            JObject o = Ok();
            o["LastRenewDate"] = Time(p.PvpLastRenew);
            o["NextRenewDate"] = Time(NextRenew(p));
            o["Cash"] = p.Cash;
            o["Free_Cash"] = p.FreeCash;
            o["TargetPlayerData"] = TargetsJson(p);
            return o;
        });
        OnPlayer("/pvp/start", ctx =>
        {
            PlayerState p = ctx.Player;
            string targetId = ctx.Form("TargetID");
            PlayerState target = p.PvpTargets.Contains(targetId) ? FindPvpPlayer(targetId) : null;
            string err = p.TierTestResults.Count < TierTestBattles ? "the tier test comes first"
                : target == null ? "not an offered opponent" : CheckTeam(ctx);
            if (err != null)
            {
                return Error(err);
            }
            p.PvpTarget = targetId;
            p.PvpKey = Guid.NewGuid().ToString("N");
            JObject o = Ok();
            o["PVPKey"] = p.PvpKey;
            o["PartyData"] = TargetJson(p, Team(ctx));
            return o;
        });
        OnPlayer("/pvp/end", ctx =>
        {
            PlayerState p = ctx.Player;
            PlayerState target = FindPvpPlayer(p.PvpTarget);
            if (p.PvpKey == null || ctx.Form("PVPKey") != p.PvpKey || ctx.Form("TargetID") != p.PvpTarget || target == null)
            {
                return Error("no such battle");
            }
            RecordBattle(p, target, ctx.Form("BattleResult") == "WIN");
            p.PvpKey = null;
            JObject o = p.MyDataJson();
            AddMyPvpJson(p, o);
            o["RewardData"] = new JArray();
            o["RewardRawData"] = new JArray();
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
        List<PlayerState> all = new List<PlayerState>(PvpBots());
        foreach (PlayerState p in _players.Values)
        {
            if (p.Created && (!string.IsNullOrEmpty(p.AccountName) || p == asking))
            {
                all.Add(p);
            }
        }
        foreach (PlayerState p in all)
        {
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
        // Equal points: by name.
        records.Sort((a, b) => a.BattlePoint != b.BattlePoint ? b.BattlePoint.CompareTo(a.BattlePoint) : string.CompareOrdinal(a.Name, b.Name));
        return records;
    }

    private DataTables.Row Colosseum()
    {
        DataTables.Row row = _tables.Colosseums.Find(r => r.Int("ColosseumID") == ColosseumId);
        return row ?? new DataTables.Row(new Dictionary<string, string>());
    }

    /// <summary>The PvpBotTable rivals as players: a name, a battle point and a team in starting equipment.</summary>
    private List<PlayerState> PvpBots()
    {
        if (_pvpBots != null)
        {
            return _pvpBots;
        }
        _pvpBots = new List<PlayerState>();
        List<int> classes = new List<int>(_tables.DefaultParts.Keys);
        classes.Sort();
        int teamSize = Math.Min(classes.Count, Math.Max(1, Colosseum().Int("PartyMemberLimit")));
        foreach (DataTables.Row b in _tables.PvpBots)
        {
            PlayerState bot = new PlayerState("bot" + b.Str("UniqueID"), b.Int("UniqueID"));
            bot.Created = true;
            bot.AccountName = b.Str("BotNameString");
            bot.PvpBattlePoint = b.Int("BotDataBattlePoint");
            for (int i = 0; i < teamSize; ++i)
            {
                PlayerState.Character c = new PlayerState.Character();
                c.Guid = bot.NewKey();
                c.Class = classes[i];
                c.Name = bot.AccountName;
                c.PartyPos = i;
                bot.Characters.Add(c);
                foreach (int id in _tables.DefaultParts[classes[i]])
                {
                    PlayerState.Equipment e = bot.AddEquipment(id);
                    e.CharacterGuid = c.Guid;
                    c.EquipSets[0][_tables.SlotOf(id)] = e.Guid;
                }
            }
            _pvpBots.Add(bot);
        }
        return _pvpBots;
    }

    private PlayerState FindPvpPlayer(string userId)
    {
        PlayerState p;
        if (userId == null)
        {
            return null;
        }
        return _players.TryGetValue(userId, out p) ? p : PvpBots().Find(b => b.UserId == userId);
    }

    /// <summary>Up to count opponents for the player: other players with characters and the rivals, nearest in battle point first.</summary>
    private List<PlayerState> Opponents(PlayerState p, int count)
    {
        List<PlayerState> all = new List<PlayerState>(PvpBots());
        foreach (PlayerState other in _players.Values)
        {
            if (other != p && other.Characters.Count > 0)
            {
                all.Add(other);
            }
        }
        int mine = PvpPoint(p);
        all.Sort((a, b) => Math.Abs(PvpPoint(a) - mine).CompareTo(Math.Abs(PvpPoint(b) - mine)));
        return all.GetRange(0, Math.Min(count, all.Count));
    }

    private void RenewTargets(PlayerState p)
    {
        // A renewal offers the nearest opponents that were not offered last time, topped up with the nearest ones.
        int count = Math.Max(1, Colosseum().Int("MatchPvpListCount"));
        List<PlayerState> all = Opponents(p, int.MaxValue);
        List<PlayerState> fresh = all.FindAll(o => !p.PvpTargets.Contains(o.UserId));
        fresh.AddRange(all.FindAll(o => p.PvpTargets.Contains(o.UserId)));
        p.PvpTargets.Clear();
        foreach (PlayerState o in fresh.GetRange(0, Math.Min(count, fresh.Count)))
        {
            p.PvpTargets.Add(o.UserId);
        }
        p.PvpLastRenew = DateTime.UtcNow;
    }

    private DateTime NextRenew(PlayerState p)
    {
        return p.PvpLastRenew == DateTime.MinValue ? DateTime.UtcNow : p.PvpLastRenew.AddMinutes(Colosseum().Int("PvpListUpdateCoolTime"));
    }

    /// <summary>The team sent (CharacterData, comma separated) must be the player's own characters, PartyMemberLimit at most.</summary>
    private string CheckTeam(Ctx ctx)
    {
        string[] ids = ctx.Form("CharacterData").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (ids.Length == 0 || ids.Length > Math.Max(1, Colosseum().Int("PartyMemberLimit")))
        {
            return "invalid team";
        }
        foreach (string id in ids)
        {
            if (ctx.Player.FindCharacter(id) == null)
            {
                return "invalid team";
            }
        }
        return null;
    }

    /// <summary>The team sent (checked by CheckTeam), in the order sent: the fight's own side (PartyData of the start).</summary>
    private List<PlayerState.Character> Team(Ctx ctx)
    {
        List<PlayerState.Character> team = new List<PlayerState.Character>();
        foreach (string id in ctx.Form("CharacterData").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            team.Add(ctx.Player.FindCharacter(id));
        }
        return team;
    }

    private void RecordBattle(PlayerState p, PlayerState target, bool win)
    {
        int before = PvpPoint(p);
        p.PvpBattlePoint = win ? before + WinPoint : Math.Max(0, before - LosePoint);
        p.PvpBattleCount++;
        if (win)
        {
            p.PvpWinCount++;
        }
        JObject h = new JObject();
        h["targetNickName"] = target.AccountName;
        h["battleResult"] = win ? "WIN" : "LOSE";
        h["earnPoint"] = p.PvpBattlePoint - before;
        p.PvpHistory.Insert(0, h);
    }

    private void AddMyPvpJson(PlayerState p, JObject o)
    {
        List<PvpRecord> records = PvpRecords(p);
        o["Ranking"] = records.FindIndex(r => r.Player == p) + 1;
        o["Score"] = PvpPoint(p);
        o["BattleCount"] = p.PvpBattleCount;
        o["WinCount"] = p.PvpWinCount;
        o["Grade"] = PvpGrade(PvpPoint(p));
        o["LastRenewDate"] = Time(p.PvpLastRenew == DateTime.MinValue ? DateTime.UtcNow : p.PvpLastRenew);
        o["NextRenewDate"] = Time(NextRenew(p));
    }

    /// <summary>An opponent as PvpTargetPlayerData: the player, its team (party order) and their equipment.</summary>
    private JObject TargetJson(PlayerState t, List<PlayerState.Character> chosen = null)
    {
        JObject player = new JObject();
        player["GUID"] = t.Guid;
        player["UserID"] = t.UserId;
        player["AccountName"] = t.AccountName;
        player["AccountLevel"] = t.AccountLevel;
        player["UserCode"] = t.UserCode;
        List<PlayerState.Character> team = new List<PlayerState.Character>(t.Characters);
        team.Sort((a, b) => (a.PartyPos < 0 ? int.MaxValue : a.PartyPos).CompareTo(b.PartyPos < 0 ? int.MaxValue : b.PartyPos));
        team = chosen ?? team.GetRange(0, Math.Min(team.Count, Math.Max(1, Colosseum().Int("PartyMemberLimit"))));
        JArray characters = new JArray();
        JArray equipment = new JArray();
        foreach (PlayerState.Character c in team)
        {
            characters.Add(t.CharacterJson(c));
            foreach (PlayerState.Equipment e in t.Equipments)
            {
                if (e.CharacterGuid == c.Guid)
                {
                    equipment.Add(PlayerState.EquipmentJson(e));
                }
            }
        }
        JObject o = new JObject();
        o["PlayerData"] = player;
        o["CharacterData"] = characters;
        o["EquipmentData"] = equipment;
        o["AvatarData"] = new JArray();
        o["BattlePoint"] = PvpPoint(t);
        o["Grade"] = PvpGrade(PvpPoint(t));
        o["Status"] = string.Empty;
        return o;
    }

    private JArray TargetsJson(PlayerState p)
    {
        JArray a = new JArray();
        foreach (string id in p.PvpTargets)
        {
            PlayerState t = FindPvpPlayer(id);
            if (t != null)
            {
                a.Add(TargetJson(t));
            }
        }
        return a;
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

    // ---- nest raids and the nest board ----------------------------------------------------------

    private sealed class NestBoardMessage
    {
        public string Id;
        public long QuestId;
        public string Text;
        public PlayerState Writer;
        public int ThumbUp;
        public int ThumbDn;
        public DateTime Created;
        public readonly Dictionary<string, int> Votes = new Dictionary<string, int>();
    }

    private readonly List<NestBoardMessage> _nestBoard = new List<NestBoardMessage>();
    private readonly HashSet<long> _nestQuests = new HashSet<long>();
    private int _nextNestMessage = 1;

    private void AddNestRoutes()
    {
        PlayerState.NestTicketMax = (int)Setting("nest_ticket_max");
        if (_server != null && _server.Relay != null)
        {
            _server.Relay.NestPlayerData = NestPlayerData;
        }
        JArray nests = new JArray();
        foreach (string[] row in _tables.Cells("NestInfoTable"))
        {
            int nestId;
            if (row.Length > 1 && int.TryParse(row[1], out nestId))
            {
                JObject n = new JObject();
                n["NestID"] = nestId;
                n["Start"] = string.Empty;
                n["End"] = string.Empty;
                n["WeekDays"] = new JArray(1, 1, 1, 1, 1, 1, 1);
                n["OpenCondition"] = new JArray();
                nests.Add(n);
            }
        }
        PlayerState.NestQuestJson = nests;
        // NestQuestTable: chapter, quest, ..., rewardID (15), repeatRewardID (16). A nest quest joins the
        // quests /quest/start and /quest/clear serve, costing no AP and giving its rewards.
        foreach (string[] row in _tables.Cells("NestQuestTable"))
        {
            long questId;
            if (row.Length > 16 && long.TryParse(row[1], out questId))
            {
                _nestQuests.Add(questId);
                Dictionary<string, string> quest = new Dictionary<string, string>();
                quest["QuestID"] = row[1];
                quest["AdventurePoint"] = "0";
                quest["RewardID"] = row[15];
                quest["RepeatRewardID"] = row[16];
                _tables.Quests[questId] = new DataTables.Row(quest);
            }
        }

        OnPlayer("/event/nestquest/list", ctx =>
        {
            JObject o = Ok();
            o["NestQuest"] = PlayerState.NestQuestJson;
            return o;
        });
        OnPlayer("/event/nestquest/play", ctx =>
        {
            string err = SpendNestPlay(ctx.Player);
            if (err != null)
            {
                return Error(err);
            }
            JObject o = Ok();
            o["NestTicket"] = ctx.Player.NestTicketJson();
            return o;
        });
        OnPlayer("/event/nestquest/charge", ctx =>
        {
            PlayerState p = ctx.Player;
            int cost = (int)Setting("nest_charge_count");
            if (p.NestCharge >= (int)Setting("nest_ticket_charge"))
            {
                return Error("no more charges");
            }
            if (p.Cash + p.FreeCash < cost)
            {
                return Error("not enough cash");
            }
            // Free dia first, then paid.
            int free = Math.Min(p.FreeCash, cost);
            p.FreeCash -= free;
            p.Cash -= cost - free;
            p.NestCharge++;
            p.NestTicketCount = PlayerState.NestTicketMax;
            JObject o = Ok();
            o["NestTicket"] = p.NestTicketJson();
            o["Cash"] = p.Cash;
            o["FreeCash"] = p.FreeCash;
            return o;
        });
        OnPlayer("/nestboard/list", ctx =>
        {
            long questId = ctx.FormLong("QuestID");
            List<NestBoardMessage> list = _nestBoard.FindAll(m => m.QuestId == questId);
            // SortType time: newest first; thumb: most thumbed up first; my: this player's, newest first.
            if (ctx.Form("SortType") == "my")
            {
                list = list.FindAll(m => m.Writer == ctx.Player);
            }
            if (ctx.Form("SortType") == "thumb")
            {
                list.Sort((a, b) => b.ThumbUp != a.ThumbUp ? b.ThumbUp.CompareTo(a.ThumbUp) : b.Created.CompareTo(a.Created));
            }
            else
            {
                list.Sort((a, b) => b.Created.CompareTo(a.Created));
            }
            JArray top = new JArray();
            NestBoardMessage best = null;
            foreach (NestBoardMessage m in list)
            {
                if (m.ThumbUp > 0 && (best == null || m.ThumbUp > best.ThumbUp))
                {
                    best = m;
                }
            }
            if (best != null)
            {
                top.Add(NestBoardJson(best));
            }
            JArray messages = new JArray();
            foreach (NestBoardMessage m in list)
            {
                messages.Add(NestBoardJson(m));
            }
            JObject o = Ok();
            o["top"] = top;
            o["messages"] = messages;
            return o;
        });
        OnPlayer("/nestboard/write", ctx =>
        {
            string text = ctx.Form("MessageText");
            if (string.IsNullOrEmpty(text) || !_nestQuests.Contains(ctx.FormLong("QuestID")))
            {
                return Error("nothing to write");
            }
            NestBoardMessage m = new NestBoardMessage();
            m.Id = (_nextNestMessage++).ToString();
            m.QuestId = ctx.FormLong("QuestID");
            m.Text = text;
            m.Writer = ctx.Player;
            m.Created = DateTime.UtcNow;
            _nestBoard.Add(m);
            JObject o = Ok();
            o["message"] = NestBoardJson(m);
            return o;
        });
        OnPlayer("/nestboard/thumb", ctx =>
        {
            // One vote per player and message: a second vote replaces the first.
            NestBoardMessage m = _nestBoard.Find(x => x.Id == ctx.Form("MessageID"));
            if (m == null)
            {
                return Error("no such message");
            }
            int vote = ctx.FormInt("ThumbUp") > 0 ? 1 : ctx.FormInt("ThumbDn") > 0 ? -1 : 0;
            int old;
            if (m.Votes.TryGetValue(ctx.Player.UserId, out old))
            {
                m.ThumbUp -= old > 0 ? 1 : 0;
                m.ThumbDn -= old < 0 ? 1 : 0;
            }
            m.Votes[ctx.Player.UserId] = vote;
            m.ThumbUp += vote > 0 ? 1 : 0;
            m.ThumbDn += vote < 0 ? 1 : 0;
            JObject o = Ok();
            o["message"] = NestBoardJson(m);
            return o;
        });
        OnPlayer("/nestboard/delete", ctx =>
        {
            NestBoardMessage m = _nestBoard.Find(x => x.Id == ctx.Form("MessageID"));
            if (m == null || m.Writer != ctx.Player)
            {
                return Error("not your message");
            }
            _nestBoard.Remove(m);
            JObject o = Ok();
            o["delete_message_id"] = m.Id;
            return o;
        });
    }

    /// <summary>
    /// PLAYER_DATA_NEST of a player's main character (USERINDEX, CHARACTERID, ACCTID, NAME, CLASSTYPE,
    /// LEVEL, PROMOTIONLEVEL, READY, HOST, SLOTNUM, hair type and colours, shininess, intensity, eye
    /// colour, eyes and make-up, and its equipment worn (EQUIP_NEST: ID, PARTS, RARITY, LEVEL, TIER,
    /// GRADE, ..., SHOW); null for an unknown player or one without a character.
    /// </summary>
    private byte[] NestPlayerData(string guid)
    {
        lock (_sync)
        {
            PlayerState p = null;
            foreach (PlayerState q in _players.Values)
            {
                if (q.Guid == guid)
                {
                    p = q;
                }
            }
            PlayerState.Character c = p != null ? MainCharacter(p) : null;
            if (c == null)
            {
                return null;
            }
            List<object> equips = new List<object>();
            string[] worn = c.EquipSets != null ? c.EquipSets[c.EquipSetIndex] : new string[0];
            for (int slot = 0; slot < worn.Length; ++slot)
            {
                PlayerState.Equipment e = p.Equipments.Find(x => x.Guid == worn[slot]);
                if (e != null)
                {
                    equips.Add(new FbTable(e.EquipmentId, slot, e.Rarity, e.Level, e.Tier, e.Grade, null, null, null, true));
                }
            }
            return new FbTable(p.Guid, c.Guid, p.UserId, p.AccountName, c.Class, c.Level, c.PromotionLevel, false, false, 0,
                c.HairType, c.HairColor1, c.HairColor2, c.HairColor3,
                BitConverter.SingleToInt32Bits(c.HairShininess), BitConverter.SingleToInt32Bits(c.HairIntensity),
                c.EyeColor, c.FaceType, string.Empty, equips.ToArray()).Finish();
        }
    }

    /// <summary>Whether a quest is a nest quest (NestQuestTable).</summary>
    private bool IsNestQuest(long questId)
    {
        return _nestQuests.Contains(questId);
    }

    /// <summary>Spends one nest play; the error when none is left.</summary>
    private static string SpendNestPlay(PlayerState p)
    {
        if (p.NestTicketCount < 1)
        {
            return "no nest plays left";
        }
        p.NestTicketCount--;
        return null;
    }

    private static JObject NestBoardJson(NestBoardMessage m)
    {
        JObject o = new JObject();
        o["MessageID"] = m.Id;
        o["QuestID"] = m.QuestId;
        o["Text"] = m.Text;
        o["Nickname"] = m.Writer.AccountName;
        o["PlayerID"] = m.Writer.Guid;
        o["ThumbUp"] = m.ThumbUp;
        o["ThumbDn"] = m.ThumbDn;
        o["CreatedAt"] = Time(m.Created);
        o["best"] = false;
        return o;
    }
}
