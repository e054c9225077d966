// Stand-in for the game's server: the calls of the jobs of stages, star rewards, promotion, weekly/event/challenge quests, hard mode, Dark Lair.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddQuestRoutes()
    {
        OnPlayer("/requestjob/update", RequestJobUpdate);
    }

    /// <summary>
    /// A mission's end reports its request-job terms (stage played, cleared, ...): each count is added to the player's
    /// progress. The reply lists the accepted jobs that the progress completed; a player holds none that the stand-in
    /// hands out, so the list is empty.
    /// </summary>
    private JObject RequestJobUpdate(Ctx ctx)
    {
        JArray updates;
        try
        {
            updates = JArray.Parse(ctx.Form("Request"));
        }
        catch (Newtonsoft.Json.JsonException)
        {
            return Error("Invalid request");
        }
        foreach (JToken u in updates)
        {
            string key = (string)u["TermsType"] + "/" + (string)u["SubTermsType"];
            int count;
            ctx.Player.RequestJobProgress.TryGetValue(key, out count);
            ctx.Player.RequestJobProgress[key] = (bool?)u["Overwrite"] == true ? (int)u["Count"] : count + (int)u["Count"];
        }
        JObject o = Ok();
        o["ReceivedJobData"] = new JArray();
        return o;
    }
}
