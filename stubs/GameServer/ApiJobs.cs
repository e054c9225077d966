// Stand-in for the game's server: the jobs' calls that change the player's state (quest start,
// clear and quit with rewards from the data tables; mail list and receive; equip, lock and sell),
// the leader choice, and the billing and age/limit calls (purchases are never verified).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddJobRoutes()
    {
        OnPlayer("/quest/start", QuestStart);
        OnPlayer("/quest/clear", ctx => QuestEnd(ctx, true));
        OnPlayer("/quest/quit", ctx => QuestEnd(ctx, false));

        OnPlayer("/mail/list", MailList);
        OnPlayer("/mail/receive", MailReceive);
        OnPlayer("/mail/receive/all", MailReceiveAll);

        OnPlayer("/new/character/equip", Equip);
        OnPlayer("/new/character/equipset", EquipWholeSet);
        OnPlayer("/new/character/selectequipset", SelectEquipSet);
        OnPlayer("/new/character/selectsetindex", SelectSetIndex);
        OnPlayer("/new/equipment/lock", EquipmentLock);
        OnPlayer("/new/equipment/multisell", SellEquipments);
        OnPlayer("/item/multisell", SellItems);
        OnPlayer("/new/character/selectleader", SelectLeader);

        // Billing: the receipt is never verified, so every purchase fails.
        foreach (string path in new[] { "/payment/diashop", "/payment/packageshop" })
        {
            OnPlayer(path, ctx => Error("Purchase not verified"));
        }
        On("/gacct/setage", SetAge);
        On("/gacct/limit", Limit);
    }

    // ---- quests ----------------------------------------------------------------------------

    private static JObject PlayerReward(int gold, int cash, int accountExp, int characterExp, int sp)
    {
        JObject o = new JObject();
        o["Gold"] = gold;
        o["Cash"] = cash;
        o["AccountExp"] = accountExp;
        o["CharacterExp"] = characterExp;
        o["CharacterSP"] = sp;
        return o;
    }

    private static JObject ItemCount(int itemId, int count)
    {
        JObject it = new JObject();
        it["ItemID"] = itemId;
        it["ItemCount"] = count;
        return it;
    }

    // A RewardTable row's item stacks (EtcItemID1..12, EtcCount1..12).
    private static JArray RewardItems(DataTables.Row r)
    {
        JArray items = new JArray();
        for (int i = 1; i <= 12; ++i)
        {
            int id = r.Int("EtcItemID" + i);
            int count = r.Int("EtcCount" + i);
            if (id > 0 && count > 0)
            {
                items.Add(ItemCount(id, count));
            }
        }
        return items;
    }

    private JObject RewardJson(int rewardId)
    {
        DataTables.Row r;
        JObject o = new JObject();
        bool found = _tables.Rewards.TryGetValue(rewardId, out r);
        o["Player"] = found
            ? PlayerReward(r.Int("Gold"), r.Int("Cash"), r.Int("AccountEXP"), r.Int("CharacterEXP"), r.Int("CharacterSP"))
            : PlayerReward(0, 0, 0, 0, 0);
        o["ItemData"] = found ? RewardItems(r) : new JArray();
        o["EquipmentData"] = new JArray();
        return o;
    }

    private JObject QuestStart(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        long questId = ctx.FormLong("QuestID");
        DataTables.Row quest;
        if (!_tables.Quests.TryGetValue(questId, out quest) && _tables.Quests.Count > 0)
        {
            return Error("Invalid quest");
        }
        int ap = quest != null ? quest.Int("AdventurePoint") : 0;
        RegenAdventurePoint(p); // the energy refilled since the last call (ApiStageExtras)
        if (p.AdventurePoint < ap)
        {
            return Error("Not enough AP");
        }
        foreach (string guid in ctx.Form("CharacterData").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            if (p.FindCharacter(guid) == null)
            {
                return Error("Invalid character");
            }
        }
        if (IsNestQuest(questId) && SpendNestPlay(p) != null) // realtime: a nest raid spends a play
        {
            return Error("no nest plays left");
        }
        p.AdventurePoint -= ap;
        bool cleared = p.ClearedQuests.ContainsKey(questId);
        return QuestStarted(p, questId, ctx.FormInt("ChapterID"), quest == null ? 0 : quest.Int(cleared ? "RepeatRewardID" : "RewardID"));
    }

    /// <summary>A quest's start (main, promotion, event): its new key and ids kept, the reply with the clear's reward.</summary>
    private JObject QuestStarted(PlayerState p, long questId, int chapterId, int rewardId)
    {
        p.ActiveQuestKey = Guid.NewGuid().ToString("N");
        p.ActiveQuestId = questId;
        p.ActiveChapterId = chapterId;
        JObject o = Ok();
        o["QuestKey"] = p.ActiveQuestKey;
        o["ItemData"] = new JArray();
        o["RewardData"] = RewardJson(rewardId);
        o["BoostRewardData"] = RewardJson(0);
        o["FirstClearRewardData"] = RewardJson(0);
        o["TreasureData"] = new JArray();
        o["BossPartsData"] = new JArray();
        o["EventMonsterData"] = new JArray();
        return o;
    }

    /// <summary>
    /// Clear: the quest's reward (first-clear or repeat, from QuestTable/RewardTable) goes to the
    /// account and the party, and the quest is recorded with its score. Quit: nothing is given.
    /// Either way the reply is the whole account (QuestResult) plus the rewards given.
    /// </summary>
    private JObject QuestEnd(Ctx ctx, bool clear)
    {
        PlayerState p = ctx.Player;
        long questId = ctx.FormLong("QuestID");
        if (p.ActiveQuestKey == null || ctx.Form("QuestKey") != p.ActiveQuestKey || questId != p.ActiveQuestId)
        {
            return Error("Invalid quest key");
        }
        p.ActiveQuestKey = null;

        JArray rewards = new JArray();
        if (clear)
        {
            DataTables.Row quest;
            _tables.Quests.TryGetValue(questId, out quest);
            bool first = !p.ClearedQuests.ContainsKey(questId);
            DataTables.Row r;
            int rewardId = quest == null ? 0 : quest.Int(first ? "RewardID" : "RepeatRewardID");
            if (_tables.Rewards.TryGetValue(rewardId, out r))
            {
                p.Gold += r.Int("Gold");
                p.FreeCash += r.Int("Cash");
                p.Crystal += r.Int("Crystal");
                p.AccountExp += Buffed("RewardAccountEXPUp", r.Int("AccountEXP")); // rewards: the running event buffs
                foreach (PlayerState.Character c in p.Characters)
                {
                    if (c.PartyPos >= 0)
                    {
                        c.Exp += r.Int("CharacterEXP");
                        c.SkillPoint += r.Int("CharacterSP");
                    }
                }
                rewards = RewardItems(r);
                foreach (JToken it in rewards)
                {
                    p.AddItem((int)it["ItemID"], (int)it["ItemCount"]);
                }
            }

            PlayerState.ClearedQuest cq;
            if (!p.ClearedQuests.TryGetValue(questId, out cq))
            {
                cq = new PlayerState.ClearedQuest();
                cq.QuestId = questId;
                cq.ChapterId = ctx.FormInt("ChapterID") != 0 ? ctx.FormInt("ChapterID") : p.ActiveChapterId;
                p.ClearedQuests[questId] = cq;
            }
            List<int> score = new List<int>();
            foreach (string s in ctx.Form("QuestScore").Split(','))
            {
                int v;
                score.Add(int.TryParse(s, out v) ? v : 0);
            }
            // The best result per star slot is kept.
            for (int i = 0; i < score.Count; ++i)
            {
                if (i < cq.Score.Count)
                {
                    cq.Score[i] = Math.Max(cq.Score[i], score[i]);
                }
                else
                {
                    cq.Score.Add(score[i]);
                }
            }
        }

        // QuestResult: the account totals after the clear, the item stacks that changed, the
        // equipment gained (none from the shipped tables), the party, and the rewards given.
        JObject o = Ok();
        p.AddTotalsJson(o);
        JArray changed = new JArray();
        foreach (JToken reward in rewards)
        {
            PlayerState.Item it = p.Items.Find(i => i.ItemId == (int)reward["ItemID"]);
            if (it != null)
            {
                changed.Add(PlayerState.ItemJson(it));
            }
        }
        o["ItemData"] = changed;
        o["EquipmentData"] = new JArray();
        o["AvatarData"] = new JArray();
        JArray party = new JArray();
        foreach (PlayerState.Character c in p.Characters)
        {
            if (c.PartyPos >= 0)
            {
                party.Add(p.CharacterJson(c));
            }
        }
        o["CharacterData"] = party;
        o["RewardData"] = rewards;
        return o;
    }

    // ---- mail ------------------------------------------------------------------------------

    private static JObject MailJson(PlayerState.Mail m)
    {
        JObject o = new JObject();
        o["GUID"] = m.MailId.ToString(CultureInfo.InvariantCulture);
        o["EndTime"] = Time(m.Sent.AddDays(30));
        o["Opened"] = 0;
        o["Gold"] = m.RewardType == "Gold" ? m.RewardCount : 0;
        o["Cash"] = m.RewardType == "Cash" ? m.RewardCount : 0;
        o["AdventurePoint"] = m.RewardType == "AdventurePoint" ? m.RewardCount : 0;
        o["Crystal"] = 0;
        o["HonorMedal"] = 0;
        o["Items"] = m.RewardType == "Item" ? new JArray(ItemCount(m.RewardId, m.RewardCount)) : new JArray();
        o["Equipments"] = new JArray();
        o["Avatars"] = new JArray();
        return o;
    }

    private JObject MailList(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        // rewards: a mail past its end time (30 days after it was sent) is gone from the box.
        p.Mails.RemoveAll(m => m.Sent.AddDays(30) < DateTime.UtcNow);
        JArray list = new JArray();
        foreach (PlayerState.Mail m in p.Mails)
        {
            list.Add(MailJson(m));
        }
        JObject o = Ok();
        o["MailTotalCount"] = p.Mails.Count;
        o["MailData"] = list;
        return o;
    }

    private static JObject ReceiveReply(PlayerState p, List<PlayerState.Mail> mails)
    {
        int gold = 0, cash = 0, ap = 0;
        JArray items = new JArray();
        foreach (PlayerState.Mail m in mails)
        {
            switch (m.RewardType)
            {
                case "Gold":
                    gold += m.RewardCount;
                    break;
                case "Cash":
                    cash += m.RewardCount;
                    break;
                case "AdventurePoint":
                    ap += m.RewardCount;
                    break;
                case "Item":
                    items.Add(PlayerState.ItemJson(p.AddItem(m.RewardId, m.RewardCount)));
                    break;
            }
            p.Mails.Remove(m);
        }
        p.Gold += gold;
        p.FreeCash += cash;
        p.AdventurePoint += ap;

        return GivenReply(p, items, new JArray());
    }

    /// <summary>What a mail or an event task gave: the totals after it, as the account now holds them, and the new stacks and pieces.</summary>
    private static JObject GivenReply(PlayerState p, JArray items, JArray equipments)
    {
        JObject o = Ok();
        o["Gold"] = p.Gold;
        o["Cash"] = p.Cash;
        o["Free_cash"] = p.FreeCash;
        o["AdventurePoint"] = p.AdventurePoint;
        o["Crystal"] = p.Crystal;
        o["HonorMedal"] = p.HonorMedal;
        o["ItemData"] = items;
        o["EquipmentData"] = equipments;
        o["AvatarData"] = new JArray();
        return o;
    }

    private JObject MailReceive(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string id = ctx.Form("MailID");
        PlayerState.Mail mail = p.Mails.Find(m => m.MailId.ToString(CultureInfo.InvariantCulture) == id);
        if (mail == null)
        {
            return Error("Mail not found");
        }
        if (mail.Sent.AddDays(30) < DateTime.UtcNow)
        {
            return Error("Mail expired");
        }
        return ReceiveReply(p, new List<PlayerState.Mail> { mail });
    }

    private JObject MailReceiveAll(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        List<PlayerState.Mail> all = new List<PlayerState.Mail>(p.Mails);
        JArray ids = new JArray();
        foreach (PlayerState.Mail m in all)
        {
            ids.Add(m.MailId);
        }
        JObject o = ReceiveReply(p, all);
        JObject idList = new JObject();
        idList["MailList"] = ids;
        o["MailID"] = idList;
        return o;
    }

    // ---- inventory -------------------------------------------------------------------------

    private static JArray SetsJson(PlayerState.Character c)
    {
        JArray sets = new JArray();
        foreach (string[] set in c.EquipSets)
        {
            sets.Add(new JArray(set));
        }
        return sets;
    }

    /// <summary>
    /// Puts the piece (or "0" to take the slot off) in the slot of the character's set; a piece
    /// worn by another character is taken off that character first.
    /// </summary>
    private JObject Equip(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Character c = p.FindCharacter(ctx.Form("GUID"));
        int setIndex = ctx.FormInt("EquipmentSetIndex");
        int slot = ctx.FormInt("EquipPartIndex");
        if (c == null || setIndex < 0 || setIndex >= PlayerState.EquipSetCount || slot < 0 || slot >= PlayerState.SlotCount)
        {
            return Error("Invalid character");
        }
        string itemGuid = ctx.Form("EquipItemID");
        PlayerState.Equipment e = null;
        if (!string.IsNullOrEmpty(itemGuid) && itemGuid != "0")
        {
            e = p.FindEquipment(itemGuid);
            if (e == null)
            {
                return Error("Invalid equipment");
            }
        }

        JObject o = Ok();
        o["UnequipCharacterGUID"] = "0";
        o["UnequipEquipmentSet"] = new JArray();
        string previous = PutOn(p, c, c.EquipSets[setIndex], slot, e, o);
        o["GUID"] = c.Guid;
        o["EquipItemID"] = e != null ? e.Guid : "0";
        o["PreEquipItemID"] = previous;
        o["EquipmentSetIndex"] = setIndex;
        o["EquipItemData"] = SetsJson(c);
        return o;
    }

    /// <summary>
    /// Fills the whole set from the comma-separated list (one piece per slot, "0" = empty),
    /// taking each piece off any other character first.
    /// </summary>
    private JObject EquipWholeSet(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Character c = p.FindCharacter(ctx.Form("GUID"));
        int setIndex = ctx.FormInt("EquipmentSetIndex");
        if (c == null || setIndex < 0 || setIndex >= PlayerState.EquipSetCount)
        {
            return Error("Invalid character");
        }
        string[] pieces = ctx.Form("EquipItemSet").Split(',');
        if (pieces.Length > PlayerState.SlotCount)
        {
            return Error("Invalid equipment");
        }
        foreach (string piece in pieces)
        {
            string g = piece.Trim();
            if (g.Length > 0 && g != "0" && p.FindEquipment(g) == null)
            {
                return Error("Invalid equipment");
            }
        }

        JObject o = Ok();
        o["UnequipCharacterGUID"] = "0";
        o["UnequipEquipmentSet"] = new JArray();
        string[] set = c.EquipSets[setIndex];
        for (int slot = 0; slot < PlayerState.SlotCount; ++slot)
        {
            string g = slot < pieces.Length && pieces[slot].Trim().Length > 0 ? pieces[slot].Trim() : "0";
            PutOn(p, c, set, slot, g == "0" ? null : p.FindEquipment(g), o);
        }
        o["GUID"] = c.Guid;
        o["EquipItemID"] = "0";
        o["PreEquipItemID"] = "0";
        o["EquipmentSetIndex"] = setIndex;
        o["EquipItemData"] = SetsJson(c);
        return o;
    }

    private JObject SelectEquipSet(Ctx ctx)
    {
        PlayerState.Character c = ctx.Player.FindCharacter(ctx.Form("GUID"));
        int setIndex = ctx.FormInt("EquipmentSetIndex");
        if (c == null || setIndex < 0 || setIndex >= PlayerState.EquipSetCount)
        {
            return Error("Invalid character");
        }
        c.EquipSetIndex = setIndex;
        JObject o = Ok();
        o["CurrentIndex"] = setIndex;
        o["EquipItemData"] = SetsJson(c);
        return o;
    }

    private JObject SelectSetIndex(Ctx ctx)
    {
        PlayerState.Character c = ctx.Player.FindCharacter(ctx.Form("GUID"));
        int equipIndex = ctx.FormInt("EquipmentSetIndex");
        int avatarIndex = ctx.FormInt("AvatarSetIndex");
        if (c == null || equipIndex < 0 || equipIndex >= PlayerState.EquipSetCount
            || avatarIndex < 0 || avatarIndex >= PlayerState.AvatarSetCount)
        {
            return Error("Invalid character");
        }
        c.EquipSetIndex = equipIndex;
        c.AvatarSetIndex = avatarIndex;
        JObject o = Ok();
        o["EquipmentSetIndex"] = equipIndex;
        o["AvatarSetIndex"] = avatarIndex;
        return o;
    }

    /// <summary>
    /// Puts the piece (null: none) in the slot of the character's set, taking it off another
    /// character first (named in the reply); the piece it replaces is freed unless the character
    /// still wears it in another set. Returns the replaced piece's guid.
    /// </summary>
    private static string PutOn(PlayerState p, PlayerState.Character c, string[] set, int slot, PlayerState.Equipment e, JObject reply)
    {
        if (e != null && e.CharacterGuid != "0" && e.CharacterGuid != c.Guid)
        {
            PlayerState.Character other = p.FindCharacter(e.CharacterGuid);
            if (other != null)
            {
                TakeOff(other, e.Guid);
                reply["UnequipCharacterGUID"] = other.Guid;
                reply["UnequipEquipmentSet"] = SetsJson(other);
            }
        }
        string previous = set[slot];
        set[slot] = e != null ? e.Guid : "0";
        if (e != null)
        {
            e.CharacterGuid = c.Guid;
        }
        PlayerState.Equipment prev = p.FindEquipment(previous);
        if (prev != null && !Wears(c, prev.Guid))
        {
            prev.CharacterGuid = "0";
        }
        return previous;
    }

    private static void TakeOff(PlayerState.Character c, string guid)
    {
        foreach (string[] set in c.EquipSets)
        {
            for (int s = 0; s < set.Length; ++s)
            {
                if (set[s] == guid)
                {
                    set[s] = "0";
                }
            }
        }
    }

    private static bool Wears(PlayerState.Character c, string guid)
    {
        foreach (string[] set in c.EquipSets)
        {
            if (Array.IndexOf(set, guid) >= 0)
            {
                return true;
            }
        }
        return false;
    }

    private JObject EquipmentLock(Ctx ctx)
    {
        PlayerState.Equipment e = ctx.Player.FindEquipment(ctx.Form("EquipmentGUID"));
        if (e == null)
        {
            return Error("Invalid equipment");
        }
        e.Lock = string.Equals(ctx.Form("Lock"), "true", StringComparison.OrdinalIgnoreCase);
        JObject o = Ok();
        o["EquipmentData"] = new JArray(PlayerState.EquipmentJson(e));
        return o;
    }

    private JObject SellEquipments(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        List<PlayerState.Equipment> sold = new List<PlayerState.Equipment>();
        foreach (string guid in ctx.Form("EquipmentData").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            PlayerState.Equipment e = p.FindEquipment(guid.Trim());
            if (e == null)
            {
                return Error("Invalid equipment");
            }
            if (e.Lock || e.CharacterGuid != "0")
            {
                return Error("Equipment in use or locked");
            }
            sold.Add(e);
        }
        int gold = 0;
        JArray list = new JArray();
        foreach (PlayerState.Equipment e in sold)
        {
            DataTables.Row row;
            if (_tables.Equipment.TryGetValue(e.EquipmentId, out row))
            {
                gold += row.Int("SellingPrice");
            }
            p.Equipments.Remove(e);
            JObject gone = PlayerState.EquipmentJson(e);
            gone["_count"] = 0; // Items: a sold piece comes back with no count left (the client drops it)
            list.Add(gone);
        }
        p.Gold += gold;
        JObject o = Ok();
        o["EquipmentData"] = list;
        o["Gold"] = p.Gold;
        o["Crystal"] = p.Crystal;
        return o;
    }

    private JObject SellItems(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string[] guids = ctx.Form("ItemData").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        string[] counts = ctx.Form("CountData").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        if (guids.Length != counts.Length)
        {
            return Error("Invalid item");
        }
        List<KeyValuePair<PlayerState.Item, int>> sales = new List<KeyValuePair<PlayerState.Item, int>>();
        for (int i = 0; i < guids.Length; ++i)
        {
            PlayerState.Item it = p.FindItem(guids[i].Trim());
            int count;
            if (it == null || !int.TryParse(counts[i], out count) || count <= 0 || count > it.Count)
            {
                return Error("Invalid item");
            }
            sales.Add(new KeyValuePair<PlayerState.Item, int>(it, count));
        }
        JArray updated = new JArray();
        foreach (KeyValuePair<PlayerState.Item, int> sale in sales)
        {
            DataTables.Row row;
            if (_tables.EtcItems.TryGetValue(sale.Key.ItemId, out row))
            {
                p.Gold += row.Int("SellPrice_Gold") * sale.Value;
            }
            sale.Key.Count -= sale.Value;
            updated.Add(PlayerState.ItemJson(sale.Key));
        }
        p.Items.RemoveAll(it => it.Count <= 0);
        JObject o = Ok();
        o["UpdateItemList"] = updated;
        o["Gold"] = p.Gold;
        return o;
    }

    private JObject SelectLeader(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Character c = p.FindCharacter(ctx.Form("GUID"));
        if (c == null)
        {
            return Error("Invalid character");
        }
        foreach (PlayerState.Character other in p.Characters)
        {
            if (other.PartyPos == 0)
            {
                other.PartyPos = -1;
            }
        }
        c.PartyPos = 0;
        JObject o = Ok();
        o["GUID"] = long.Parse(c.Guid, CultureInfo.InvariantCulture);
        o["MainCharacterType"] = c.Class.ToString(CultureInfo.InvariantCulture);
        return o;
    }

    // ---- age and spending limit -----------------------------------------------------------

    private static JObject GAcctReply()
    {
        JObject o = new JObject();
        o["events"] = new JArray();
        o["rs"] = 0;
        o["CurrentServerTime"] = Time(DateTime.UtcNow);
        return o;
    }

    private JObject SetAge(Ctx ctx)
    {
        int year = ctx.FormInt("year");
        int month = ctx.FormInt("month");
        if (year < 1900 || year > DateTime.UtcNow.Year || month < 1 || month > 12)
        {
            return Error("Invalid age");
        }
        PlayerState p = ctx.Player;
        string key = p != null ? p.UserId : string.Empty;
        _agesByDevice[key] = new[] { year, month };
        return GAcctReply();
    }

    /// <summary>
    /// Monthly spending limit by age: under 16, 5000; 16 to 19, 10000; no limit from 20. Nothing
    /// is ever charged here (no purchase is verified), so the month's spending is 0.
    /// </summary>
    private JObject Limit(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int[] birth;
        if (!_agesByDevice.TryGetValue(p != null ? p.UserId : string.Empty, out birth))
        {
            return Error("Age not set");
        }
        DateTime now = DateTime.UtcNow;
        int age = now.Year - birth[0] - (now.Month < birth[1] ? 1 : 0);
        int price = ctx.FormInt("price");
        int limit = age < 16 ? 5000 : age < 20 ? 10000 : int.MaxValue;
        JObject o = GAcctReply();
        o["CanCharge"] = price <= limit ? "true" : "false";
        return o;
    }
}
