// Stand-in for the game's server: the story stage's remaining calls: a fallen party revived in a running quest
// (/quest/revivecharacter), and the energy's cool time: one point back each AdventurePointCoolSeconds below the maximum
// (/player/ap tells the client, whose village counts it down; /quest/start takes the refilled energy); the fellow taken
// into a chapter's nest stage (/friend/fellowupdate records it, /friend/fellowrecord lists the record).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    // The revivals bought in each running quest (by its quest key).
    private readonly Dictionary<string, int> _revivesByQuestKey = new Dictionary<string, int>();
    // Each player's fellows (user id) and when each was last taken along.
    private readonly Dictionary<string, Dictionary<string, DateTime>> _fellowsByUser = new Dictionary<string, Dictionary<string, DateTime>>();

    // No table gives the energy's cool time; five minutes, as /player/ap answered it.
    private const int AdventurePointCoolSeconds = 300;

    /// <summary>Gives back the points the cool time refilled since the last call (none at the maximum).</summary>
    private static void RegenAdventurePoint(PlayerState p)
    {
        DateTime now = DateTime.UtcNow;
        if (p.AdventurePoint >= p.AdventurePointMax)
        {
            p.AdventurePointRegenFrom = now;
            return;
        }
        int points = (int)((now - p.AdventurePointRegenFrom).TotalSeconds / AdventurePointCoolSeconds);
        p.AdventurePoint = Math.Min(p.AdventurePointMax, p.AdventurePoint + points);
        p.AdventurePointRegenFrom = p.AdventurePoint >= p.AdventurePointMax ? now : p.AdventurePointRegenFrom.AddSeconds(points * AdventurePointCoolSeconds);
    }

    /// <summary>The countdown's fields (JsonPlayerAP; the load reply carries them too).</summary>
    private static JObject AddAdventurePointTimes(PlayerState p, JObject o)
    {
        o["AdventurePointNext"] = AdventurePointNext(p);
        o["AdventurePointCooltime"] = AdventurePointCoolSeconds;
        o["AdventurePointRegen"] = Time(p.AdventurePointRegenFrom);
        return o;
    }

    /// <summary>Seconds to the next point; at the maximum the whole cool time, which runs once energy is spent.</summary>
    private static int AdventurePointNext(PlayerState p)
    {
        if (p.AdventurePoint >= p.AdventurePointMax)
        {
            return AdventurePointCoolSeconds;
        }
        return Math.Max(1, AdventurePointCoolSeconds - (int)(DateTime.UtcNow - p.AdventurePointRegenFrom).TotalSeconds);
    }

    private void AddStageExtraRoutes()
    {
        OnPlayer("/quest/revivecharacter", QuestRevive);
        OnPlayer("/friend/fellowrecord", ctx => FellowRecord(ctx.Player));
        OnPlayer("/friend/fellowupdate", FellowUpdate);
    }

    /// <summary>
    /// Revives in the running quest (its key): GeneralSetting's revive_count of the revive_item (UseItem) or revive_dia
    /// diamonds, for each party member when the whole party is revived (ReviveType party), as the recover popup prices
    /// it. The reply carries the diamonds left, the item stack and the quest's revival count.
    /// </summary>
    private JObject QuestRevive(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string key = ctx.Form("QuestKey");
        if (p.ActiveQuestKey == null || key != p.ActiveQuestKey || ctx.FormLong("QuestID") != p.ActiveQuestId)
        {
            return Error("Invalid quest key");
        }
        int members = ctx.Form("ReviveType") == "party" ? Math.Max(1, p.Characters.FindAll(c => c.PartyPos >= 0).Count) : 1;
        JArray items = new JArray();
        if (ctx.Form("UseItem") == "True")
        {
            int itemId = SettingInt("revive_item");
            int count = SettingInt("revive_count") * members;
            PlayerState.Item stack = p.Items.Find(i => i.ItemId == itemId);
            if (stack == null || stack.Count < count)
            {
                return Error("Not enough items");
            }
            stack.Count -= count;
            items.Add(PlayerState.ItemJson(stack));
        }
        else if (!TakeCash(p, SettingInt("revive_dia") * members))
        {
            return Error("Not enough diamonds");
        }
        int revives;
        _revivesByQuestKey.TryGetValue(key, out revives);
        _revivesByQuestKey[key] = ++revives;

        JObject o = Ok();
        o["Cash"] = p.Cash;
        o["Free_cash"] = p.FreeCash;
        o["ReviveCount"] = revives;
        o["ItemData"] = items;
        return o;
    }

    private Dictionary<string, DateTime> FellowsOf(PlayerState p)
    {
        Dictionary<string, DateTime> fellows;
        if (!_fellowsByUser.TryGetValue(p.UserId, out fellows))
        {
            fellows = new Dictionary<string, DateTime>();
            _fellowsByUser[p.UserId] = fellows;
        }
        return fellows;
    }

    /// <summary>The fellows taken along so far, each with its last date (JsonFellowRecord).</summary>
    private JObject FellowRecord(PlayerState p)
    {
        JArray a = new JArray();
        foreach (KeyValuePair<string, DateTime> f in FellowsOf(p))
        {
            JObject e = new JObject();
            e["FellowID"] = f.Key;
            e["LastFellowDate"] = Time(f.Value);
            a.Add(e);
        }
        JObject o = Ok();
        o["FellowRecord"] = a;
        return o;
    }

    /// <summary>
    /// A fellow (another player, a friend or one the recommend list offered) is taken along now; the tables give no
    /// limit, so any other player is taken and the date recorded.
    /// </summary>
    private JObject FellowUpdate(Ctx ctx)
    {
        PlayerState q = OtherPlayer(ctx.Player, ctx.Form("FellowID"));
        if (q == null)
        {
            return Error("Invalid fellow");
        }
        FellowsOf(ctx.Player)[q.UserId] = DateTime.UtcNow;
        return FellowRecord(ctx.Player);
    }
}
