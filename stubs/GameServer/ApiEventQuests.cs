// Stand-in for the game's server: the calls of the weekly, event and challenge quests and of the Dark Lair tower
// (/event/weeklyquest/open, /event/eventquest/list, /event/darklairquest/*, /player/savedarklairstate), and the
// weekly, event and Dark Lair entries of the account (MyData). The stages themselves are played through
// /quest/start and /quest/clear (ApiJobs.cs), which are wrapped here to keep the rules of these chapters.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddEventQuestRoutes()
    {
        PlayerState.AddEventQuestsJson = AddEventQuestsJson;
        OnPlayer("/event/weeklyquest/open", WeeklyQuestOpen);
        OnPlayer("/event/eventquest/list", ctx => EventQuestListReply(ctx.Player));
        OnPlayer("/event/darklairquest/open", DarkLairOpen);
        OnPlayer("/event/darklairquest/savefloor", DarkLairSaveFloor);
        OnPlayer("/event/darklairquest/receiveclearreward", DarkLairReceiveClearReward);
        OnPlayer("/event/darklairquest/reset", DarkLairReset);
        OnPlayer("/player/savedarklairstate", DarkLairSaveState);

        Func<Ctx, JObject> start = _routes["/quest/start"].Handler;
        Func<Ctx, JObject> clear = _routes["/quest/clear"].Handler;
        OnPlayer("/quest/start", ctx => ChallengeQuestStart(ctx, start));
        OnPlayer("/quest/clear", ctx => ChallengeQuestClear(ctx, clear));
    }

    private void AddEventQuestsJson(PlayerState p, JObject o)
    {
        o["WeeklyQuest"] = WeeklyQuestList(p);
        o["EventQuest"] = EventQuestList(p);
        o["DarkLairQuest"] = DarkLairList(p);
        o["DarkLairTicket"] = DarkLairTicketJson(p);
        o["DarkLairState"] = p.DarkLairState;
    }

    private int SettingInt(string key)
    {
        string v;
        int n;
        return _tables.Settings.TryGetValue(key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
    }

    private List<int> ChapterIds(string category)
    {
        List<int> ids = new List<int>();
        foreach (string[] row in _tables.Cells("ChapterTable"))
        {
            int id;
            if (row.Length > 1 && row[0] == category && int.TryParse(row[1], out id))
            {
                ids.Add(id);
            }
        }
        return ids;
    }

    private string QuestCategory(long questId)
    {
        DataTables.Row q;
        return _tables.Quests.TryGetValue(questId, out q) ? q.Str("Category") : string.Empty;
    }

    // ---- weekly quests -----------------------------------------------------------------------

    // A weekly chapter (ChapterTable "Week", ids 1..7) is open on its weekday: the game reads the id modulo 7 as the
    // DayOfWeek (7 Sunday). On other days it opens for GeneralSetting's weeklyquest_open_cash diamonds, for 24 hours.
    private static int WeekdayIndex(int chapterId)
    {
        return (chapterId % 7 + 6) % 7; // Monday first, as WeekDays is read
    }

    private static bool WeeklyOpenToday(int chapterId)
    {
        return WeekdayIndex(chapterId) == ((int)DateTime.UtcNow.DayOfWeek + 6) % 7;
    }

    private bool WeeklyOpen(PlayerState p, int chapterId)
    {
        DateTime end;
        return WeeklyOpenToday(chapterId) || (p.WeeklyOpened.TryGetValue(chapterId, out end) && DateTime.UtcNow < end);
    }

    /// <summary>The weekly chapters as JsonWeeklyQuest, today's first and then the days that follow.</summary>
    private JArray WeeklyQuestList(PlayerState p)
    {
        List<int> ids = ChapterIds("Week");
        ids.Sort((a, b) => ((WeekdayIndex(a) - WeeklyTodayIndex() + 7) % 7).CompareTo((WeekdayIndex(b) - WeeklyTodayIndex() + 7) % 7));
        JArray list = new JArray();
        foreach (int id in ids)
        {
            JObject e = new JObject();
            e["ChapterId"] = id.ToString(CultureInfo.InvariantCulture);
            e["Start"] = string.Empty;
            e["End"] = string.Empty;
            JArray days = new JArray();
            for (int d = 0; d < 7; ++d)
            {
                days.Add(d == WeekdayIndex(id) ? 1 : 0);
            }
            e["WeekDays"] = days;
            JObject condition = new JObject();
            condition["Type"] = "Cash";
            condition["Count"] = SettingInt("weeklyquest_open_cash");
            e["OpenCondition"] = condition;
            DateTime end;
            if (p.WeeklyOpened.TryGetValue(id, out end) && DateTime.UtcNow < end)
            {
                JObject opened = new JObject();
                opened["Start"] = Time(end.AddHours(-24));
                opened["End"] = Time(end);
                e["Opened"] = opened;
            }
            else
            {
                e["Opened"] = null;
            }
            list.Add(e);
        }
        return list;
    }

    private static int WeeklyTodayIndex()
    {
        return ((int)DateTime.UtcNow.DayOfWeek + 6) % 7;
    }

    /// <summary>Opens a weekly chapter that is shut today: its price in diamonds is taken (free ones first).</summary>
    private JObject WeeklyQuestOpen(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int id = ctx.FormInt("ChapterID");
        if (!ChapterIds("Week").Contains(id))
        {
            return Error("Invalid chapter");
        }
        if (WeeklyOpen(p, id))
        {
            return Error("Already opened");
        }
        if (!TakeCash(p, SettingInt("weeklyquest_open_cash")))
        {
            return Error("Not enough cash");
        }
        p.WeeklyOpened[id] = DateTime.UtcNow.AddHours(24);
        JObject o = Ok();
        o["Gold"] = p.Gold;
        o["Cash"] = p.Cash;
        o["Free_cash"] = p.FreeCash;
        o["WeeklyQuest"] = WeeklyQuestList(p);
        return o;
    }

    // ---- event quests ------------------------------------------------------------------------

    // Each event chapter of ChapterTable runs every day with no end; its quests can be cleared GeneralSetting's
    // eventquest_play_max times a day (PlayCount: the day's clears of the chapter).
    private int EventClearsToday(PlayerState p, int chapterId)
    {
        return p.EventClears.FindAll(c => c.Key == chapterId && c.Value.Date == DateTime.UtcNow.Date).Count;
    }

    private JArray EventQuestList(PlayerState p)
    {
        JArray list = new JArray();
        foreach (int id in ChapterIds("Event"))
        {
            JObject e = new JObject();
            e["ChapterID"] = id;
            e["Start"] = string.Empty;
            e["End"] = string.Empty;
            e["WeekDays"] = new JArray(1, 1, 1, 1, 1, 1, 1);
            e["OpenCondition"] = new JArray();
            e["PlayCount"] = EventClearsToday(p, id);
            e["PlayMax"] = SettingInt("eventquest_play_max");
            list.Add(e);
        }
        return list;
    }

    private JObject EventQuestListReply(PlayerState p)
    {
        JObject o = Ok();
        o["EventQuest"] = EventQuestList(p);
        return o;
    }

    /// <summary>
    /// A weekly quest starts only while its chapter is open, an event quest only while the day's clears are under
    /// the limit; the rest is the stage start of ApiJobs.
    /// </summary>
    private JObject ChallengeQuestStart(Ctx ctx, Func<Ctx, JObject> start)
    {
        PlayerState p = ctx.Player;
        if (ctx.FormInt("ChapterID") == DarkLairChapterId)
        {
            return DarkLairFloorStart(ctx);
        }
        string category = QuestCategory(ctx.FormLong("QuestID"));
        if (category == "WEEK" && !WeeklyOpen(p, ctx.FormInt("ChapterID")))
        {
            return Error("Weekly quest not open");
        }
        if (category == "EVENT" && EventClearsToday(p, ctx.FormInt("ChapterID")) >= SettingInt("eventquest_play_max"))
        {
            return Error("Event quest play count exceeded");
        }
        return start(ctx);
    }

    private JObject ChallengeQuestClear(Ctx ctx, Func<Ctx, JObject> clear)
    {
        PlayerState p = ctx.Player;
        int chapterId = p.ActiveChapterId;
        JObject o = clear(ctx);
        if ((bool)o["success"] && QuestCategory(ctx.FormLong("QuestID")) == "EVENT")
        {
            p.EventClears.Add(new KeyValuePair<int, DateTime>(chapterId, DateTime.UtcNow));
            o["EventQuest"] = EventQuestList(p);
        }
        return o;
    }

    // ---- the Dark Lair -----------------------------------------------------------------------

    // DarkLairSettingTable: DarkLairID, group, title, card image, reward icon, open quest. DarkLairMissionTable:
    // group, floor, mission id, name, description, element, boss, level, reward id, reward icon, boss image.
    // Opening a lair takes the day's one ticket (the game shows "x / 1"; it comes back at the next day's start). Each
    // cleared floor is saved in order; once the last floor of the lair's group is saved, the clear reward (the
    // RewardTable row of the last floor's reward id) is received once. Reset closes the lair.
    // A floor's stage is started as chapter 999 with the quest id that WindowTeam packs from the floor:
    // 900000000000 + group * 10^10 + floor * 10^8 + mission id.
    private const int DarkLairChapterId = 999;

    /// <summary>
    /// A floor's battle: only the open lair's next floor starts (it costs no energy; the lair's reward comes with its
    /// clear reward). /quest/clear then takes it as any stage's clear, with nothing given.
    /// </summary>
    private JObject DarkLairFloorStart(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        long questId = ctx.FormLong("QuestID");
        int floor = (int)(questId / 100000000L % 100L);
        List<string[]> floors = DarkLairFloors(p.DarkLairOpenId);
        if (p.DarkLairOpenId == 0 || floor != p.DarkLairFloor + 2 || floor > floors.Count
            || questId % 100000000L != long.Parse(floors[floor - 1][2], CultureInfo.InvariantCulture))
        {
            return Error("Invalid dark lair floor");
        }
        foreach (string guid in ctx.Form("CharacterData").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (p.FindCharacter(guid) == null)
            {
                return Error("Invalid character");
            }
        }
        return QuestStarted(p, questId, DarkLairChapterId, 0);
    }

    private List<string[]> DarkLairFloors(int darkLairId)
    {
        string group = null;
        foreach (string[] row in _tables.Cells("DarkLairSettingTable"))
        {
            if (row.Length > 1 && row[0] == darkLairId.ToString(CultureInfo.InvariantCulture))
            {
                group = row[1];
            }
        }
        List<string[]> floors = new List<string[]>();
        foreach (string[] row in _tables.Cells("DarkLairMissionTable"))
        {
            if (group != null && row.Length > 8 && row[0] == group)
            {
                floors.Add(row);
            }
        }
        return floors;
    }

    private JArray DarkLairList(PlayerState p)
    {
        JArray list = new JArray();
        foreach (string[] row in _tables.Cells("DarkLairSettingTable"))
        {
            int id, group;
            if (row.Length < 2 || !int.TryParse(row[0], out id) || !int.TryParse(row[1], out group))
            {
                continue;
            }
            bool open = p.DarkLairOpenId == id;
            JObject e = new JObject();
            e["DarkLairID"] = id;
            e["GroupID"] = group;
            e["Cleared"] = open && p.DarkLairFloor >= DarkLairFloors(id).Count - 1;
            if (open)
            {
                JObject opened = new JObject();
                opened["Floor"] = p.DarkLairFloor;
                opened["Received"] = p.DarkLairReceived;
                e["Opened"] = opened;
            }
            else
            {
                e["Opened"] = null;
            }
            list.Add(e);
        }
        return list;
    }

    private static int DarkLairTickets(PlayerState p)
    {
        return p.DarkLairTicketUsed.Date == DateTime.UtcNow.Date ? 0 : 1;
    }

    private static JObject DarkLairTicketJson(PlayerState p)
    {
        JObject t = new JObject();
        t["Count"] = DarkLairTickets(p);
        t["RegenTime"] = Time(DateTime.UtcNow.Date.AddDays(1));
        return t;
    }

    private JObject DarkLairReply(PlayerState p)
    {
        JObject o = Ok();
        o["DarkLairQuest"] = DarkLairList(p);
        o["DarkLairTicket"] = DarkLairTicketJson(p);
        return o;
    }

    private JObject DarkLairOpen(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int id = ctx.FormInt("DarkLairID");
        if (DarkLairFloors(id).Count == 0)
        {
            return Error("Invalid dark lair");
        }
        if (p.DarkLairOpenId != 0)
        {
            return Error("Dark lair already open");
        }
        if (DarkLairTickets(p) < 1)
        {
            return Error("Not enough dark lair ticket");
        }
        p.DarkLairTicketUsed = DateTime.UtcNow;
        p.DarkLairOpenId = id;
        p.DarkLairFloor = -1;
        p.DarkLairReceived = false;
        p.DarkLairState = string.Empty;
        return DarkLairReply(p);
    }

    /// <summary>A floor is saved only as the next one of the open lair.</summary>
    private JObject DarkLairSaveFloor(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int floor = ctx.FormInt("Floor");
        if (p.DarkLairOpenId == 0 || ctx.FormInt("DarkLairID") != p.DarkLairOpenId)
        {
            return Error("Dark lair not open");
        }
        if (floor != p.DarkLairFloor + 1 || floor >= DarkLairFloors(p.DarkLairOpenId).Count)
        {
            return Error("Invalid floor");
        }
        p.DarkLairFloor = floor;
        return DarkLairReply(p);
    }

    private JObject DarkLairReceiveClearReward(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        List<string[]> floors = DarkLairFloors(p.DarkLairOpenId);
        if (p.DarkLairOpenId == 0 || ctx.FormInt("DarkLairID") != p.DarkLairOpenId || p.DarkLairFloor < floors.Count - 1)
        {
            return Error("Dark lair not cleared");
        }
        if (p.DarkLairReceived)
        {
            return Error("Already received");
        }
        p.DarkLairReceived = true;
        int rewardId;
        int.TryParse(floors[floors.Count - 1][8], out rewardId);
        DataTables.Row r;
        JArray items = new JArray();
        if (_tables.Rewards.TryGetValue(rewardId, out r))
        {
            p.Gold += r.Int("Gold");
            p.FreeCash += r.Int("Cash");
            foreach (JToken it in RewardItems(r))
            {
                items.Add(PlayerState.ItemJson(p.AddItem((int)it["ItemID"], (int)it["ItemCount"])));
            }
        }
        JObject o = Ok();
        p.AddTotalsJson(o);
        o["ItemData"] = items;
        o["EquipmentData"] = new JArray();
        o["AvatarData"] = new JArray();
        return o;
    }

    private JObject DarkLairReset(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        if (p.DarkLairOpenId == 0)
        {
            return Error("Dark lair not open");
        }
        p.DarkLairOpenId = 0;
        p.DarkLairFloor = -1;
        p.DarkLairReceived = false;
        p.DarkLairState = string.Empty;
        return DarkLairReply(p);
    }

    /// <summary>Keeps the game's own record of the open lair (floor and the characters' HP), given back in MyData.</summary>
    private JObject DarkLairSaveState(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        if (p.DarkLairOpenId == 0)
        {
            return Error("Dark lair not open");
        }
        p.DarkLairState = ctx.Form("DarkLairState");
        JObject o = Ok();
        o["DarkLairState"] = p.DarkLairState;
        return o;
    }
}
