// Stand-in for the game's server: the calls of the jobs of stages, star rewards, promotion, weekly/event/challenge quests, hard mode, Dark Lair.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddQuestRoutes()
    {
        OnPlayer("/starreward/clear", StarRewardClear);

        // promotion: a promotion quest's start and clear come before the story stages' (ApiJobs).
        Func<Ctx, JObject> questStart = _routes["/quest/start"].Handler;
        Func<Ctx, JObject> questClear = _routes["/quest/clear"].Handler;
        OnPlayer("/quest/start", ctx => PromoteQuestStart(ctx) ?? HardQuestStart(ctx) ?? questStart(ctx));
        OnPlayer("/quest/clear", ctx => PromoteQuestClear(ctx) ?? questClear(ctx));

        // hard mode: the effects of the hard stages, asked for as the player loads.
        OnPlayer("/quest/hardmode/effectlist", HardModeEffectList);
    }

    // A chapter's stars: one for each star slot that a cleared quest of the chapter and category (MAIN, HARD: a hard
    // chapter shares its main chapter's id) won (QuestScore above 0).
    private int ChapterStars(PlayerState p, string category, int chapterId)
    {
        int stars = 0;
        foreach (PlayerState.ClearedQuest q in p.ClearedQuests.Values)
        {
            DataTables.Row quest;
            if (q.ChapterId == chapterId && _tables.Quests.TryGetValue(q.QuestId, out quest) && quest.Str("Category") == category)
            {
                stars += q.Score.FindAll(v => v > 0).Count;
            }
        }
        return stars;
    }

    /// <summary>The player's state of every star reward of the tables (StarRewardData of /quest/cleardata).</summary>
    private JArray StarRewardList(PlayerState p)
    {
        JArray list = new JArray();
        foreach (DataTables.Row r in _tables.StarRewards.Values)
        {
            JObject e = new JObject();
            e["StarRewardID"] = r.Int("UniqueID");
            e["Category"] = r.Str("Category");
            e["ChapterID"] = r.Int("ChapterID");
            e["Complated"] = ChapterStars(p, r.Str("Category"), r.Int("ChapterID")) >= r.Int("StarCount");
            e["Rewarded"] = p.StarRewardsReceived.Contains(r.Int("UniqueID"));
            list.Add(e);
        }
        return list;
    }

    /// <summary>
    /// A chapter's star reward: refused until the chapter's stars reach its StarCount, or once received; the
    /// reward is given and the reply carries the account totals and the stack that changed.
    /// </summary>
    private JObject StarRewardClear(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int id = ctx.FormInt("StarRewardID");
        DataTables.Row r;
        if (!_tables.StarRewards.TryGetValue(id, out r) || r.Str("RewardType") != "EtcItem")
        {
            return Error("Invalid star reward");
        }
        if (p.StarRewardsReceived.Contains(id))
        {
            return Error("Already received");
        }
        if (ChapterStars(p, r.Str("Category"), r.Int("ChapterID")) < r.Int("StarCount"))
        {
            return Error("Not enough stars");
        }
        p.StarRewardsReceived.Add(id);
        // The tables' star rewards are item stacks (RewardType EtcItem).
        JArray items = new JArray(PlayerState.ItemJson(p.AddItem(r.Int("RewardID"), r.Int("RewardCount"))));
        JObject o = Ok();
        p.AddTotalsJson(o);
        o["ItemData"] = items;
        o["EquipmentData"] = new JArray();
        o["AvatarData"] = new JArray();
        o["ClearedStarRewardID"] = id.ToString(CultureInfo.InvariantCulture);
        return o;
    }

    // ---- promotion --------------------------------------------------------------------------

    // The character that each player's running promotion quest was started with.
    private readonly Dictionary<PlayerState, string> _promoteCharacters = new Dictionary<PlayerState, string>();

    // PromotionQuestTable's row of a quest (read by position, as the game reads it): 1 chapter, 2 quest, 16 entry
    // class, 17 entry level, 18 energy, 19 reward, 21 the promotion level that the quest is taken at.
    private string[] PromoteQuestRow(long questId)
    {
        return _tables.Cells("PromotionQuestTable").Find(r => r.Length > 21 && r[2] == questId.ToString(CultureInfo.InvariantCulture));
    }

    // The party's character that may take the quest: of its entry class, at its promotion level.
    private static PlayerState.Character PromoteCharacter(PlayerState p, Ctx ctx, string[] row)
    {
        foreach (string guid in ctx.Form("CharacterData").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            PlayerState.Character c = p.FindCharacter(guid);
            if (c != null && c.Class.ToString(CultureInfo.InvariantCulture) == row[16])
            {
                return c;
            }
        }
        return null;
    }

    /// <summary>
    /// A promotion quest's start (null for any other quest): refused without a character of its entry class in the
    /// party, below its entry level (as the quest list refuses it), already promoted past it, or without its energy;
    /// the energy is taken and the quest key given. It drops nothing (the table has no drop reward for it).
    /// </summary>
    private JObject PromoteQuestStart(Ctx ctx)
    {
        string[] row = PromoteQuestRow(ctx.FormLong("QuestID"));
        if (row == null)
        {
            return null;
        }
        PlayerState p = ctx.Player;
        PlayerState.Character c = PromoteCharacter(p, ctx, row);
        if (c == null)
        {
            return Error("Invalid character");
        }
        if (c.Level < int.Parse(row[17], CultureInfo.InvariantCulture))
        {
            return Error("Not enough level");
        }
        if (c.PromotionLevel != int.Parse(row[21], CultureInfo.InvariantCulture))
        {
            return Error("Already promoted");
        }
        int ap = int.Parse(row[18], CultureInfo.InvariantCulture);
        if (p.AdventurePoint < ap)
        {
            return Error("Not enough AP");
        }
        p.AdventurePoint -= ap;
        _promoteCharacters[p] = c.Guid;
        return QuestStarted(p, ctx.FormLong("QuestID"), ctx.FormInt("ChapterID"), 0);
    }

    /// <summary>
    /// A promotion quest's clear (null for any other quest): the character that it was started with is promoted one
    /// level (while PromotionTable has the next level of its class) and takes the quest's reward (RewardTable:
    /// diamonds to the account, skill points to the character); the story stages' clear then records the quest and
    /// replies with the account and the party.
    /// </summary>
    private JObject PromoteQuestClear(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string[] row = PromoteQuestRow(ctx.FormLong("QuestID"));
        if (row == null || p.ActiveQuestKey == null || ctx.Form("QuestKey") != p.ActiveQuestKey || ctx.FormLong("QuestID") != p.ActiveQuestId)
        {
            return null;
        }
        string guid;
        PlayerState.Character c = _promoteCharacters.TryGetValue(p, out guid) ? p.FindCharacter(guid) : null;
        if (c == null)
        {
            return Error("Invalid character");
        }
        string className = null;
        foreach (string[] r in _tables.Cells("PromotionTable"))
        {
            if (r.Length > 2 && r[0] == ClassName(c.Class) && r[1] == (c.PromotionLevel + 1).ToString(CultureInfo.InvariantCulture))
            {
                className = r[2];
            }
        }
        if (className != null)
        {
            c.PromotionLevel++;
        }
        DataTables.Row reward;
        if (_tables.Rewards.TryGetValue(int.Parse(row[19], CultureInfo.InvariantCulture), out reward))
        {
            p.FreeCash += reward.Int("Cash");
            c.SkillPoint += reward.Int("CharacterSP");
        }
        return null;
    }

    // ---- hard mode --------------------------------------------------------------------------

    // The hard-mode effects: StatusEffectList's rows named SE_Hard..., in table order. The first commit gives no rule
    // for which effects a hard stage gets, so every hard stage gets these, one per clear rank (the stage's three
    // stars), the same every day (the reset times are the day's).
    private List<string> HardModeEffects()
    {
        List<string> ids = new List<string>();
        foreach (string[] r in _tables.Cells("StatusEffectList"))
        {
            if (r.Length > 22 && r[22].StartsWith("SE_Hard", StringComparison.Ordinal) && ids.Count < 3)
            {
                ids.Add(r[22]);
            }
        }
        return ids;
    }

    /// <summary>JsonHardModeEffectList: each hard stage of QuestTable (chapter, its area, quest) with its effects.</summary>
    private JObject HardModeEffectList(Ctx ctx)
    {
        JArray list = new JArray();
        foreach (DataTables.Row q in _tables.Quests.Values)
        {
            if (q.Str("Category") == "HARD")
            {
                JObject e = new JObject();
                e["ChapterID"] = q.Int("ChapterID");
                e["Stage"] = q.Int("AreaID");
                e["QuestID"] = q.Int("QuestID");
                e["EffectIDs"] = new JArray(HardModeEffects());
                list.Add(e);
            }
        }
        JObject o = Ok();
        o["EffectList"] = list;
        o["LastResetTime"] = Time(DateTime.UtcNow.Date);
        o["NextResetTime"] = Time(DateTime.UtcNow.Date.AddDays(1));
        return o;
    }

    /// <summary>
    /// A hard stage's start (null for any other quest, whose start goes on as a story stage's): refused while a main
    /// quest of the tables is not cleared (hard mode opens once every main chapter is cleared, as the world map opens
    /// it: QuestTable.IsChapterClear skips a chapter's nest quest, CHAPTERNEST), or without an effect chosen, or with an effect that is not the stage's.
    /// </summary>
    private JObject HardQuestStart(Ctx ctx)
    {
        DataTables.Row quest;
        if (!_tables.Quests.TryGetValue(ctx.FormLong("QuestID"), out quest) || quest.Str("Category") != "HARD")
        {
            return null;
        }
        foreach (DataTables.Row q in _tables.Quests.Values)
        {
            if (q.Str("Category") == "MAIN" && q.Str("Type") != "CHAPTERNEST" && !ctx.Player.ClearedQuests.ContainsKey(q.Long("QuestID")))
            {
                return Error("Hard mode locked");
            }
        }
        string[] chosen = ctx.Form("HardEffectData").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        List<string> effects = HardModeEffects();
        if (chosen.Length == 0 || Array.Exists(chosen, id => !effects.Contains(id)))
        {
            return Error("Invalid hard mode effect");
        }
        return null;
    }
}
