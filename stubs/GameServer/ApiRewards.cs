// Stand-in for the game's server: the calls of the jobs of achievements, daily missions, attendance, events, request jobs.
//
// Progress is counted from the server's own record of the player's calls (PlayerState.Served: each call answered
// with success, with its time). The counter of each mission and achievement type (DailyMissionType, the tables'
// MissionType / TermsType column) is the number of calls of one path:
//   None (the login mission, Mission_Login)  /login            Story_Clear        /quest/clear
//   Equipment_Upgrade   /new/equipment/levelup                  Equipment_Make     /new/equipment/make
//   Equipment_Sell      /new/equipment/multisell                Item_Compose       /new/item/compose
//   Request_Job_Clear   /requestjob/clear                       DailyMission_Clear /dailymission/clear
// A daily mission counts the calls of the day (UTC); an achievement counts them all. A type not listed counts
// nothing. Attendance: the first /player/load of a day stamps the next day of the attendance set and of each login
// bonus event running, and mails that day's reward (DailyRewardTable) to the player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private static readonly Dictionary<string, string> CountedPaths = new Dictionary<string, string>
    {
        { "None", "/login" },
        { "Story_Clear", "/quest/clear" },
        { "Equipment_Upgrade", "/new/equipment/levelup" },
        { "Equipment_Make", "/new/equipment/make" },
        { "Equipment_Sell", "/new/equipment/multisell" },
        { "Item_Compose", "/new/item/compose" },
        { "Request_Job_Clear", "/requestjob/clear" },
        { "DailyMission_Clear", "/dailymission/clear" },
    };

    /// <summary>The attendance reward set (DailyRewardTable RewardSet) of every player.</summary>
    private const int AttendanceSet = 1;

    private void AddRewardRoutes()
    {
        OnPlayer("/dailymission/clear", DailyMissionClear);
        OnPlayer("/dailymission/finalclear", DailyFinalMissionClear);
        OnPlayer("/achievement/clear", ctx => AchievementClear(ctx, false));
        OnPlayer("/achievement/clear/mail", ctx => AchievementClear(ctx, true));
        OnPlayer("/event/eventinfo/clear", EventClear);
        OnPlayer("/requestjob/list", ctx => JobsReply(ctx.Player, Ok()));
        OnPlayer("/requestjob/renew", JobsRenew);
        OnPlayer("/requestjob/start", JobStart);
        OnPlayer("/requestjob/cancel", JobCancel);
        OnPlayer("/requestjob/clear", JobClear);
        OnPlayer("/requestjob/update", JobUpdate);
    }

    // ---- the record of calls ---------------------------------------------------------------

    /// <summary>
    /// Keeps each call answered with success; a reply carrying the whole account (MyData) is given the day's missions,
    /// the achievements, the attendance and the login bonus events, as counted from that record.
    /// </summary>
    private void RecordServed(Ctx ctx, string path, JObject body)
    {
        PlayerState p = ctx.Player;
        JToken success = body["success"];
        if (p == null || success == null || success.Type != JTokenType.Boolean || !(bool)success)
        {
            return;
        }
        p.Served.Add(new KeyValuePair<string, DateTime>(path, DateTime.UtcNow));
        if (body["DailyMissionData"] is JArray)
        {
            AddRecordsJson(p, path == "/player/load", body);
        }
    }

    private int CountServed(PlayerState p, string type, bool today)
    {
        string path;
        if (!CountedPaths.TryGetValue(type, out path))
        {
            return 0;
        }
        int n = 0;
        foreach (KeyValuePair<string, DateTime> call in p.Served)
        {
            if (call.Key == path && (!today || call.Value.Date == DateTime.UtcNow.Date))
            {
                n++;
            }
        }
        return n;
    }

    private static bool RewardedToday(PlayerState p, string missionId)
    {
        DateTime day;
        return p.MissionsRewarded.TryGetValue(missionId, out day) && day.Date == DateTime.UtcNow.Date;
    }

    private void AddRecordsJson(PlayerState p, bool entering, JObject o)
    {
        if (entering && p.AttendanceDay.Date != DateTime.UtcNow.Date)
        {
            StampAttendance(p);
            o["NewAttendance"] = true;
        }
        o["AttendanceType"] = AttendanceSet.ToString(CultureInfo.InvariantCulture);
        o["AttendanceCount"] = p.AttendanceCount;

        JArray missions = new JArray();
        foreach (DataTables.Row r in _tables.Sheet("DailyMissionTable", "DailyMissionData"))
        {
            int complete = r.Int("CompleteValue");
            int count = Math.Min(CountServed(p, r.Str("MissionType"), true), complete);
            JObject m = new JObject();
            m["DailyMissionID"] = r.Str("DailyMissionID");
            m["CurrentValue"] = count;
            m["Complated"] = count >= complete;
            m["Rewarded"] = RewardedToday(p, r.Str("DailyMissionID"));
            missions.Add(m);
        }
        o["DailyMissionData"] = missions;

        JArray achievements = new JArray();
        foreach (DataTables.Row r in _tables.Sheet("AchievementDataTable", "AchievementDataTable"))
        {
            int terms = r.Int("TermsValue");
            int count = Math.Min(CountServed(p, r.Str("TermsType"), false), terms);
            JObject a = new JObject();
            a["AchievementID"] = r.Str("AchievementID");
            a["CurrentValue"] = count;
            a["Complated"] = count >= terms;
            a["Rewarded"] = p.AchievementsRewarded.Contains(r.Int("AchievementID"));
            achievements.Add(a);
        }
        o["AchievementData"] = achievements;

        JArray bonus = new JArray();
        foreach (KeyValuePair<int, int> e in p.LoginBonusCounts)
        {
            JObject b = new JObject();
            b["UniqueID"] = e.Key;
            b["AttendanceCount"] = e.Value;
            bonus.Add(b);
        }
        o["CountdownAttendance"] = bonus;
        o["EventData"] = EventsJson(p);
        o["EventBuff"] = EventBuffsJson();
        o["ReceivedJobData"] = AcceptedJson(p);
    }

    /// <summary>The rows of one reward set of DailyRewardTable, by day (1-based).</summary>
    private List<DataTables.Row> DailyRewards(int set)
    {
        List<DataTables.Row> days = _tables.Sheet("DailyRewardTable", "DailyRewardData").FindAll(r => r.Int("RewardSet") == set);
        days.Sort((a, b) => a.Int("Day").CompareTo(b.Int("Day")));
        return days;
    }

    /// <summary>
    /// The day's attendance: the next day of the attendance set (after its last day, day 1 again) and of each login
    /// bonus event whose dates hold today (CountdownRewardTable: id, start, end, images, reward set; its last day
    /// stays the last), each day's reward mailed.
    /// </summary>
    private void StampAttendance(PlayerState p)
    {
        p.AttendanceDay = DateTime.UtcNow;
        List<DataTables.Row> days = DailyRewards(AttendanceSet);
        if (days.Count > 0)
        {
            p.AttendanceCount = p.AttendanceCount % days.Count + 1;
            MailReward(p, days[p.AttendanceCount - 1]);
        }
        foreach (string[] e in _tables.Cells("CountdownRewardTable"))
        {
            DateTime start, end;
            int id, set;
            if (e.Length < 6 || !int.TryParse(e[0], out id) || !int.TryParse(e[5], out set)
                || !DateTime.TryParse(e[1], CultureInfo.InvariantCulture, DateTimeStyles.None, out start)
                || !DateTime.TryParse(e[2], CultureInfo.InvariantCulture, DateTimeStyles.None, out end)
                || DateTime.UtcNow < start || DateTime.UtcNow > end)
            {
                continue;
            }
            List<DataTables.Row> bonusDays = DailyRewards(set);
            int count;
            p.LoginBonusCounts.TryGetValue(id, out count);
            if (count < bonusDays.Count)
            {
                p.LoginBonusCounts[id] = count + 1;
                MailReward(p, bonusDays[count]);
            }
        }
    }

    // ---- rewards ---------------------------------------------------------------------------

    /// <summary>
    /// Gives a reward of the tables' kinds: Etc (id 1 gold, 2 cash, 3 adventure points, 4 crystal), EtcItem (an item
    /// stack) or EquipItem (pieces of equipment); the item stacks and pieces it changed go into the lists.
    /// </summary>
    private static bool GiveReward(PlayerState p, string type, int id, int count, JArray items, JArray equipments)
    {
        switch (type)
        {
            case "Etc":
                switch (id)
                {
                    case 1: p.Gold += count; return true;
                    case 2: p.FreeCash += count; return true;
                    case 3: p.AdventurePoint += count; return true;
                    case 4: p.Crystal += count; return true;
                    case 12: p.HonorMedal += count; return true;
                }
                return false;
            case "EtcItem":
                items.Add(PlayerState.ItemJson(p.AddItem(id, count)));
                return true;
            case "EquipItem":
                for (int i = 0; i < count; ++i)
                {
                    equipments.Add(PlayerState.EquipmentJson(p.AddEquipment(id)));
                }
                return count > 0;
        }
        return false;
    }

    /// <summary>Mails a table row's reward (RewardType, RewardID, RewardCount) as the mail kinds hold it.</summary>
    private void MailReward(PlayerState p, DataTables.Row r)
    {
        MailReward(p, r.Str("RewardType"), r.Int("RewardID"), r.Int("RewardCount"));
    }

    private bool MailReward(PlayerState p, string type, int id, int count)
    {
        if (type == "EtcItem")
        {
            AddMail(p, "Item", id, count);
            return true;
        }
        string[] etc = { null, "Gold", "Cash", "AdventurePoint" };
        if (type == "Etc" && id > 0 && id < etc.Length)
        {
            AddMail(p, etc[id], 0, count);
            return true;
        }
        return false;
    }

    /// <summary>AchievementData: the account totals after the reward, and what it added.</summary>
    private static JObject TotalsReply(PlayerState p, JArray items, JArray equipments)
    {
        JObject o = Ok();
        p.AddTotalsJson(o);
        o["ItemData"] = items;
        o["EquipmentData"] = equipments;
        o["AvatarData"] = new JArray();
        return o;
    }

    // ---- daily missions --------------------------------------------------------------------

    private JObject DailyMissionClear(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string id = ctx.Form("DailyMissionID");
        DataTables.Row mission = _tables.Sheet("DailyMissionTable", "DailyMissionData").Find(r => r.Str("DailyMissionID") == id);
        if (mission == null)
        {
            return Error("Invalid daily mission");
        }
        if (RewardedToday(p, id))
        {
            return Error("Already rewarded");
        }
        if (CountServed(p, mission.Str("MissionType"), true) < mission.Int("CompleteValue"))
        {
            return Error("Mission not complete");
        }
        JArray items = new JArray();
        JArray equipments = new JArray();
        GiveReward(p, mission.Str("RewardType"), mission.Int("RewardID"), mission.Int("RewardCount"), items, equipments);
        p.MissionsRewarded[id] = DateTime.UtcNow;
        JObject o = TotalsReply(p, items, equipments);
        o["ClearedDailyMissionID"] = id;
        return o;
    }

    /// <summary>
    /// The final rewards: each grade named ("final_GRADE") whose count of the day's claimed missions is reached
    /// (FinalMissionData TermsValue) and not yet taken today.
    /// </summary>
    private JObject DailyFinalMissionClear(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        List<DataTables.Row> grades = _tables.Sheet("DailyFinalMissionTable", "FinalMissionData");
        int claimed = 0;
        foreach (DataTables.Row r in _tables.Sheet("DailyMissionTable", "DailyMissionData"))
        {
            if (RewardedToday(p, r.Str("DailyMissionID")))
            {
                claimed++;
            }
        }
        List<DataTables.Row> taken = new List<DataTables.Row>();
        List<string> ids = new List<string>();
        foreach (string name in ctx.Form("FinalMissionIDs").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string id = name.Trim();
            DataTables.Row grade = grades.Find(r => "final_" + r.Str("Grade") == id);
            if (grade == null)
            {
                return Error("Invalid daily mission");
            }
            if (RewardedToday(p, id))
            {
                return Error("Already rewarded");
            }
            if (claimed < grade.Int("TermsValue"))
            {
                return Error("Mission not complete");
            }
            taken.Add(grade);
            ids.Add(id);
        }
        if (taken.Count == 0)
        {
            return Error("Invalid daily mission");
        }
        JArray items = new JArray();
        JArray equipments = new JArray();
        for (int i = 0; i < taken.Count; ++i)
        {
            GiveReward(p, taken[i].Str("RewardType"), taken[i].Int("RewardID"), taken[i].Int("RewardCount"), items, equipments);
            p.MissionsRewarded[ids[i]] = DateTime.UtcNow;
        }
        JObject o = TotalsReply(p, items, equipments);
        o["ClearedFinalMissionIDs"] = new JArray(ids.ToArray());
        return o;
    }

    // ---- achievements ----------------------------------------------------------------------

    /// <summary>
    /// Clears the achievements named (comma separated) whose count is met and whose reward is not yet taken: the
    /// reward is given (/achievement/clear, the account totals in the reply) or mailed (/achievement/clear/mail, the
    /// achievements cleared in the reply). One not met refuses the whole call.
    /// </summary>
    private JObject AchievementClear(Ctx ctx, bool mail)
    {
        PlayerState p = ctx.Player;
        List<DataTables.Row> table = _tables.Sheet("AchievementDataTable", "AchievementDataTable");
        List<DataTables.Row> cleared = new List<DataTables.Row>();
        foreach (string name in ctx.Form("Achievements").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            DataTables.Row a = table.Find(r => r.Str("AchievementID") == name.Trim());
            if (a == null)
            {
                return Error("Invalid achievement");
            }
            if (p.AchievementsRewarded.Contains(a.Int("AchievementID")))
            {
                return Error("Already rewarded");
            }
            if (CountServed(p, a.Str("TermsType"), false) < a.Int("TermsValue"))
            {
                return Error("Achievement not complete");
            }
            cleared.Add(a);
        }
        if (cleared.Count == 0)
        {
            return Error("Invalid achievement");
        }
        JArray items = new JArray();
        JArray equipments = new JArray();
        JArray list = new JArray();
        foreach (DataTables.Row a in cleared)
        {
            if (mail)
            {
                MailReward(p, a);
            }
            else
            {
                GiveReward(p, a.Str("RewardType"), a.Int("RewardID"), a.Int("RewardCount"), items, equipments);
            }
            p.AchievementsRewarded.Add(a.Int("AchievementID"));
            JObject info = new JObject();
            info["AchievementID"] = a.Str("AchievementID");
            info["CurrentValue"] = a.Int("TermsValue");
            info["Complated"] = true;
            info["Rewarded"] = true;
            list.Add(info);
        }
        if (mail)
        {
            JObject m = Ok();
            m["AchievementData"] = list;
            return m;
        }
        return TotalsReply(p, items, equipments);
    }

    // ---- events and event buffs --------------------------------------------------------------

    /// <summary>
    /// The server's event schedule (JsonEventData reaches the game whole; the first commit's tables hold no events), from
    /// the stand-in's own tables: EventScheduleTable (id, start, end, description) and EventTaskTable (id, event id,
    /// counter as the missions' types, count, reward kind, id, count, description), as id, start, end, description,
    /// then its tasks. A task counts the calls from the event's start.
    /// </summary>
    private object[][] Events
    {
        get
        {
            return _tables.Cells("EventScheduleTable").ConvertAll(e => new object[] { int.Parse(e[0]), e[1], e[2], e[3] }
                .Concat(_tables.Cells("EventTaskTable").FindAll(t => t[1] == e[0]).Select(t => (object)new object[]
                    { int.Parse(t[0]), t[2], int.Parse(t[3]), t[4], int.Parse(t[5]), int.Parse(t[6]), t[7] })).ToArray()).ToArray();
        }
    }

    /// <summary>
    /// The event buffs of the schedule (the stand-in's own EventBuffScheduleTable): EventBuffTable id, start, end, rate
    /// (the game adds it to 1: 0.5 is half as much again), open every day all day. The game reads the buff by its
    /// EventBuffTable name.
    /// </summary>
    private object[][] Buffs
    {
        get
        {
            return _tables.Cells("EventBuffScheduleTable").ConvertAll(b => new object[]
                { int.Parse(b[0]), b[1], b[2], double.Parse(b[3], CultureInfo.InvariantCulture) }).ToArray();
        }
    }

    private static bool Running(object[] e)
    {
        DateTime now = DateTime.UtcNow;
        return now >= DateTime.Parse((string)e[1], CultureInfo.InvariantCulture)
            && now <= DateTime.Parse((string)e[2], CultureInfo.InvariantCulture);
    }

    private int CountSince(PlayerState p, string type, DateTime start)
    {
        string path;
        if (!CountedPaths.TryGetValue(type, out path))
        {
            return 0;
        }
        return p.Served.FindAll(c => c.Key == path && c.Value >= start).Count;
    }

    /// <summary>The events whose dates hold today, with each task's count and whether its reward was taken.</summary>
    private JArray EventsJson(PlayerState p)
    {
        JArray list = new JArray();
        foreach (object[] e in Events)
        {
            if (!Running(e))
            {
                continue;
            }
            JObject ev = new JObject();
            ev["UniqueID"] = (int)e[0];
            ev["EventTable"] = "Event";
            ev["BannerImg"] = "banner_event_" + e[0];
            ev["BannerIllust"] = "illust_event_" + e[0];
            ev["Desc"] = (string)e[3];
            ev["Start"] = (string)e[1];
            ev["End"] = (string)e[2];
            JArray tasks = new JArray();
            DateTime start = DateTime.Parse((string)e[1], CultureInfo.InvariantCulture);
            for (int i = 4; i < e.Length; ++i)
            {
                object[] t = (object[])e[i];
                JObject task = new JObject();
                task["IsRewarded"] = p.EventTasksRewarded.Contains((int)t[0]);
                task["UniqueID"] = (int)t[0];
                task["CurrentValue"] = Math.Min(CountSince(p, (string)t[1], start), (int)t[2]);
                task["TermsType"] = (string)t[1];
                task["Count"] = (int)t[2];
                task["MaxCount"] = (int)t[2];
                task["RewardType1"] = (string)t[3];
                task["RewardID1"] = (int)t[4];
                task["RewardCount1"] = (int)t[5];
                task["RewardType2"] = "None";
                task["RewardID2"] = 0;
                task["RewardCount2"] = 0;
                task["RewardType3"] = "None";
                task["RewardID3"] = 0;
                task["RewardCount3"] = 0;
                task["Desc"] = (string)t[6];
                tasks.Add(task);
            }
            ev["ClearData"] = tasks;
            list.Add(ev);
        }
        return list;
    }

    /// <summary>
    /// The amount with the running buffs of that EventBuffTable name applied (a rate of 0.5 gives half as much again),
    /// where the reward is computed: RewardAccountEXPUp on the account EXP of a quest's clear.
    /// </summary>
    private int Buffed(string buffName, int amount)
    {
        double rate = 0;
        foreach (object[] b in Buffs)
        {
            string[] row = _tables.Cells("EventBuffTable").Find(r => r[0] == b[0].ToString());
            if (Running(b) && row != null && row.Length > 1 && row[1] == buffName)
            {
                rate += (double)b[3];
            }
        }
        return (int)(amount * (1 + rate));
    }

    private JArray EventBuffsJson()
    {
        JArray list = new JArray();
        foreach (object[] b in Buffs)
        {
            JObject buff = new JObject();
            buff["UniqueID"] = (int)b[0];
            buff["Start"] = (string)b[1];
            buff["End"] = (string)b[2];
            buff["Rate"] = (double)b[3];
            buff["WeekDays"] = new JArray(1, 1, 1, 1, 1, 1, 1);
            buff["OpenCondition"] = new JArray();
            list.Add(buff);
        }
        return list;
    }

    /// <summary>
    /// An event task's reward, when its event is running, its count is met and it was not yet taken: the totals after
    /// it (as a mail receive), what it added, and the events again.
    /// </summary>
    private JObject EventClear(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        object[] ev = Array.Find(Events, e => (int)e[0] == ctx.FormInt("EventID"));
        if (ev == null || !Running(ev))
        {
            return Error("Event not running");
        }
        object[] task = null;
        for (int i = 4; i < ev.Length; ++i)
        {
            if ((int)((object[])ev[i])[0] == ctx.FormInt("EventAchievementID"))
            {
                task = (object[])ev[i];
            }
        }
        if (task == null)
        {
            return Error("Invalid event");
        }
        if (p.EventTasksRewarded.Contains((int)task[0]))
        {
            return Error("Already rewarded");
        }
        if (CountSince(p, (string)task[1], DateTime.Parse((string)ev[1], CultureInfo.InvariantCulture)) < (int)task[2])
        {
            return Error("Event not complete");
        }
        JArray items = new JArray();
        JArray equipments = new JArray();
        GiveReward(p, (string)task[3], (int)task[4], (int)task[5], items, equipments);
        p.EventTasksRewarded.Add((int)task[0]);
        JObject o = GivenReply(p, items, equipments);
        o["EventData"] = EventsJson(p);
        return o;
    }

    // ---- request jobs ------------------------------------------------------------------------

    /// <summary>
    /// The server's request jobs (JsonRequestJobData reaches the game whole; the first commit's tables hold none): id,
    /// name, terms (RequestJobTermsType), target, two rewards (kind, id, count). Three are offered at a time, the next
    /// three of this list at each renewal, which opens an hour after the last; at most three are accepted. A job's
    /// count adds what the game reports through /requestjob/update for its terms since it was accepted (a mission's
    /// end reports Target_Stage_Play and Target_Stage_Clear, ActionAnalysisManager.FlushRequestJopUpdate). The
    /// village elder's second reward is honor medals (kind Etc 12, the game's honor coin): the colosseum shop's money.
    /// </summary>
    private static readonly object[][] Jobs =
    {
        new object[] { 6001, "RequestJob_6001", "Target_Stage_Clear", 1, "Etc", 1, 500, "Etc", 12, 300 },
        new object[] { 6002, "RequestJob_6002", "Emoticon_Use", 3, "Etc", 1, 300, "None", 0, 0 },
        new object[] { 6003, "RequestJob_6003", "SocialFunction_Use", 1, "Etc", 1, 200, "None", 0, 0 },
        new object[] { 6004, "RequestJob_6004", "Gold_Use", 1000, "EtcItem", 12001, 2, "None", 0, 0 },
        new object[] { 6005, "RequestJob_6005", "Skill_Use", 10, "Etc", 1, 400, "Etc", 2, 5 },
    };

    private static readonly TimeSpan JobRenewTime = TimeSpan.FromHours(1);

    private static object[] Job(int id)
    {
        return Array.Find(Jobs, j => (int)j[0] == id);
    }

    private void OfferJobs(PlayerState p)
    {
        p.JobsOffered.Clear();
        for (int i = 0; i < 3; ++i)
        {
            p.JobsOffered.Add((int)Jobs[(p.JobsRenewCount * 3 + i) % Jobs.Length][0]);
        }
        p.JobsRenewed = DateTime.UtcNow;
        p.JobsRenewCount++;
    }

    private int JobCount(PlayerState p, PlayerState.AcceptedJob a)
    {
        object[] job = Job(a.JobId);
        return Math.Min(a.Reported, (int)job[3]);
    }

    private JObject JobJson(object[] job, int count)
    {
        JObject o = new JObject();
        o["ID"] = job[0].ToString();
        o["RequestJobID"] = (int)job[0];
        o["RequestJobName"] = (string)job[1];
        o["ContentsType"] = "NONE";
        o["ChaseChapterID"] = 0;
        o["ChaseQuestID"] = 0;
        o["TermsType"] = (string)job[2];
        o["SubTermsType"] = "NONE";
        o["TermsValue"] = (int)job[3];
        o["TermsStringID"] = (string)job[1] + "_Terms";
        o["Count"] = count;
        o["RewardType1"] = (string)job[4];
        o["RewardID1"] = (int)job[5];
        o["RewardCount1"] = (int)job[6];
        o["RewardType2"] = (string)job[7];
        o["RewardID2"] = (int)job[8];
        o["RewardCount2"] = (int)job[9];
        return o;
    }

    private JArray AcceptedJson(PlayerState p)
    {
        JArray accepted = new JArray();
        foreach (PlayerState.AcceptedJob a in p.JobsAccepted)
        {
            accepted.Add(JobJson(Job(a.JobId), JobCount(p, a)));
        }
        return accepted;
    }

    /// <summary>The offered and accepted jobs and the renewal dates, added to the reply.</summary>
    private JObject JobsReply(PlayerState p, JObject o)
    {
        if (p.JobsRenewCount == 0)
        {
            OfferJobs(p);
        }
        JArray offered = new JArray();
        foreach (int id in p.JobsOffered)
        {
            offered.Add(JobJson(Job(id), 0));
        }
        o["LastRenewDate"] = Time(p.JobsRenewed);
        o["NextRenewDate"] = Time(p.JobsRenewed + JobRenewTime);
        o["RequestJobData"] = offered;
        o["ReceivedJobData"] = AcceptedJson(p);
        return o;
    }

    private JObject JobsRenew(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        if (p.JobsRenewCount > 0 && DateTime.UtcNow < p.JobsRenewed + JobRenewTime)
        {
            return Error("Renew not yet");
        }
        OfferJobs(p);
        return JobsReply(p, Ok());
    }

    private JObject JobStart(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int id = ctx.FormInt("ID");
        if (p.JobsAccepted.Exists(a => a.JobId == id))
        {
            return Error("Request already accepted");
        }
        if (!p.JobsOffered.Contains(id))
        {
            return Error("Invalid request");
        }
        if (p.JobsAccepted.Count >= 3)
        {
            return Error("Too many requests");
        }
        p.JobsOffered.Remove(id);
        PlayerState.AcceptedJob job = new PlayerState.AcceptedJob();
        job.JobId = id;
        job.Started = DateTime.UtcNow;
        p.JobsAccepted.Add(job);
        return JobsReply(p, Ok());
    }

    /// <summary>A cancelled job is dropped (it is not offered again until a renewal brings it).</summary>
    private JObject JobCancel(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int id = ctx.FormInt("ID");
        if (p.JobsAccepted.RemoveAll(a => a.JobId == id) == 0)
        {
            return Error("Invalid request");
        }
        return JobsReply(p, Ok());
    }

    private JObject JobClear(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int id = ctx.FormInt("ID");
        PlayerState.AcceptedJob accepted = p.JobsAccepted.Find(a => a.JobId == id);
        if (accepted == null)
        {
            return Error("Invalid request");
        }
        object[] job = Job(id);
        if (JobCount(p, accepted) < (int)job[3])
        {
            return Error("Request not complete");
        }
        JArray items = new JArray();
        JArray equipments = new JArray();
        GiveReward(p, (string)job[4], (int)job[5], (int)job[6], items, equipments);
        GiveReward(p, (string)job[7], (int)job[8], (int)job[9], items, equipments);
        p.JobsAccepted.Remove(accepted);
        return JobsReply(p, TotalsReply(p, items, equipments));
    }

    /// <summary>The game's reports of progress (JsonRequestJobUpdate: terms, sub terms, count, overwrite).</summary>
    private JObject JobUpdate(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        JArray reports;
        try
        {
            reports = JArray.Parse(ctx.Form("Request"));
        }
        catch (Newtonsoft.Json.JsonReaderException)
        {
            return Error("Invalid request");
        }
        foreach (JToken r in reports)
        {
            foreach (PlayerState.AcceptedJob a in p.JobsAccepted)
            {
                if ((string)Job(a.JobId)[2] == (string)r["TermsType"])
                {
                    a.Reported = (bool?)r["Overwrite"] == true ? (int)r["Count"] : a.Reported + (int)r["Count"];
                }
            }
        }
        JObject o = Ok();
        o["ReceivedJobData"] = AcceptedJson(p);
        return o;
    }
}
