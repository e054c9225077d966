// Stand-in for the game's server: the calls of the jobs of stages, star rewards, promotion, weekly/event/challenge quests, hard mode, Dark Lair.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddQuestRoutes()
    {
        OnPlayer("/starreward/clear", StarRewardClear);
    }

    // A chapter's stars: one for each star slot that a cleared quest of the chapter won (QuestScore above 0).
    private static int ChapterStars(PlayerState p, int chapterId)
    {
        int stars = 0;
        foreach (PlayerState.ClearedQuest q in p.ClearedQuests.Values)
        {
            if (q.ChapterId == chapterId)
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
            e["Complated"] = ChapterStars(p, r.Int("ChapterID")) >= r.Int("StarCount");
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
        if (ChapterStars(p, r.Int("ChapterID")) < r.Int("StarCount"))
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
        o["ClearedStarRewardID"] = id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        return o;
    }

}
