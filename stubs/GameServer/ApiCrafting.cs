// Stand-in for the game's server: the calls of the crafting, compose and consumables jobs:
// equipment made from EquipMake's recipes, EtcItems composed by ComposeTable, tickets and exp books used.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddCraftingRoutes()
    {
        OnPlayer("/new/equipment/make", MakeEquipment);
        OnPlayer("/new/item/compose", ComposeItem);
        OnPlayer("/new/item/useticket", UseTicket);
        OnPlayer("/gacha/exchangeticket", ExchangeTicket);
        OnPlayer("/new/character/customize/buy", BuyCustomize);
    }

    /// <summary>What a new account starts with for these jobs (no table gives a first stock): four steel ingots
    /// (EtcItemTable 8601, EquipMake's material) six tier-one Mether (8611, ComposeTable's first material)
    /// three warrior's books of experience (8621), two choice boxes (8631)
    /// and two weapon tickets (8641).</summary>
    private static void AddCraftingStart(PlayerState p)
    {
        p.AddItem(8601, 4);
        p.AddItem(8611, 6);
        p.AddItem(8621, 3);
        p.AddItem(8631, 2);
        p.AddItem(8641, 2);
    }

    /// <summary>
    /// Makes a recipe's result: the EquipMake row of the Category, GroupID and MakeID takes its GoldCost, its Etc
    /// materials' amounts and its Equip materials (the pieces named in MaterialEquipmentID, one per Equip slot, of the
    /// slot's equipment id, neither worn nor locked), and gives one piece (Equip) or costume (Avatar) of the result id.
    /// The reply carries the new piece or costume, the pieces taken (no count left), the new stacks and the gold.
    /// </summary>
    private JObject MakeEquipment(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        DataTables.Row recipe = _tables.Sheet("EquipMake", "EquipMake").Find(r => r.Str("Category") == ctx.Form("Category")
            && r.Int("GroupID") == ctx.FormInt("GroupID") && r.Int("MakeID") == ctx.FormInt("MakeID"));
        if (recipe == null)
        {
            return Error("Invalid make");
        }
        List<string> guids = new List<string>(ctx.Form("MaterialEquipmentID").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
        List<PlayerState.Item> stacks = new List<PlayerState.Item>();
        List<PlayerState.Equipment> pieces = new List<PlayerState.Equipment>();
        for (int i = 1; i <= 8; ++i)
        {
            string type = recipe.Str("MaterialItemType_" + i);
            int id = recipe.Int("MaterialItemID_" + i);
            if (type == "Etc")
            {
                PlayerState.Item stack = p.Items.Find(it => it.ItemId == id);
                if (stack == null || stack.Count < recipe.Int("MaterialItemAmount_" + i))
                {
                    return Error("Not enough material");
                }
                stacks.Add(stack);
            }
            else if (type == "Equip")
            {
                PlayerState.Equipment piece = guids.Count > 0 ? p.FindEquipment(guids[0].Trim()) : null;
                if (piece == null || piece.EquipmentId != id || pieces.Contains(piece) || piece.Lock || piece.CharacterGuid != "0")
                {
                    return Error("Not enough material");
                }
                guids.RemoveAt(0);
                pieces.Add(piece);
            }
        }
        int cost = recipe.Int("GoldCost");
        if (p.Gold < cost)
        {
            return Error("Not enough gold");
        }

        p.Gold -= cost;
        for (int i = 1; i <= 8; ++i)
        {
            if (recipe.Str("MaterialItemType_" + i) == "Etc")
            {
                int id = recipe.Int("MaterialItemID_" + i);
                p.Items.Find(it => it.ItemId == id).Count -= recipe.Int("MaterialItemAmount_" + i);
            }
        }
        JArray equipment = new JArray();
        JArray avatars = new JArray();
        foreach (PlayerState.Equipment piece in pieces)
        {
            p.Equipments.Remove(piece);
            JObject gone = PlayerState.EquipmentJson(piece);
            gone["_count"] = 0;
            equipment.Add(gone);
        }
        if (recipe.Str("ResultItemType") == "Avatar")
        {
            PlayerState.Avatar a = new PlayerState.Avatar();
            a.Guid = p.NewKey();
            a.AvatarId = recipe.Int("ResultItemID");
            p.Avatars.Add(a);
            avatars.Add(PlayerState.AvatarJson(a));
        }
        else
        {
            equipment.Add(PlayerState.EquipmentJson(p.AddEquipment(recipe.Int("ResultItemID"))));
        }
        JArray items = new JArray();
        foreach (PlayerState.Item stack in stacks)
        {
            items.Add(PlayerState.ItemJson(stack));
        }
        p.Items.RemoveAll(it => it.Count <= 0);

        JObject o = Ok();
        o["EquipmentData"] = equipment;
        o["AvatarData"] = avatars;
        o["UpdateItemList"] = items;
        o["Gold"] = p.Gold;
        return o;
    }

    /// <summary>
    /// Composes an item Times over: its ComposeTable row (by MaterialItemID) takes MaterialItemCount of it and GoldCost
    /// each time and gives ResultItemCount of ResultItemID. A row whose result is its own material is the highest
    /// tier, which composes no further. The reply carries both stacks' new counts and the gold.
    /// </summary>
    private JObject ComposeItem(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int id = ctx.FormInt("MaterialItemID");
        int times = ctx.FormInt("Times");
        DataTables.Row row = _tables.Sheet("ComposeTable", "ComposeData").Find(r => r.Int("MaterialItemID") == id);
        if (row == null || times <= 0)
        {
            return Error("Invalid compose");
        }
        if (row.Int("ResultItemID") == id)
        {
            return Error("Compose max");
        }
        JObject error;
        JArray items = TakeMaterials(p, new[] { (id, row.Int("MaterialItemCount") * times) }, row.Int("GoldCost") * times, out error);
        if (items == null)
        {
            return error;
        }
        items.Add(PlayerState.ItemJson(p.AddItem(row.Int("ResultItemID"), row.Int("ResultItemCount") * times)));
        JObject o = Ok();
        o["UpdateItemList"] = items;
        o["Gold"] = p.Gold;
        return o;
    }

    /// <summary>
    /// Uses Count of an EtcItem held (ItemID): an ExpUpTicket gives its UseTypeValue of experience per item to the
    /// player's character of its UseTypeTargetClass, whose level rises by LVXPTable's character experience, at most to
    /// the table's last level (the client already holds the count to its promotion's level cap); a PickUpTicket opens
    /// into the reward chosen (OpenChoiceBox). Other kinds are not used this way. More than the count held is refused. The reply carries the stack, the character and the records.
    /// </summary>
    private JObject UseTicket(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int id = ctx.FormInt("ItemID");
        int count = ctx.FormInt("Count");
        DataTables.Row etc;
        PlayerState.Item stack = p.Items.Find(it => it.ItemId == id);
        if (!_tables.EtcItems.TryGetValue(id, out etc) || count <= 0)
        {
            return Error("Invalid item");
        }
        if (stack == null || stack.Count < count)
        {
            return Error("Not enough item");
        }
        if (etc.Str("UseType") == "PickUpTicket")
        {
            return OpenChoiceBox(p, etc, stack, ctx.FormInt("UniqueID"));
        }
        if (etc.Str("UseType") != "ExpUpTicket")
        {
            return Error("Cannot use");
        }
        PlayerState.Character c = p.Characters.Find(x => x.Class == etc.Int("UseTypeTargetClass"));
        if (c == null)
        {
            return Error("Invalid character");
        }
        stack.Count -= count;
        c.Exp += count * etc.Int("UseTypeValue");
        while (c.Level < _tables.LevelExp.Count && c.Exp >= ExpAtLevel(c.Level + 1, 1))
        {
            ++c.Level;
        }
        JObject o = Ok();
        o["ItemData"] = new JArray(PlayerState.ItemJson(stack));
        o["CharacterData"] = p.CharacterJson(c);
        o["DailyMissionData"] = new JArray(); // filled with the records as the reply goes out (RecordServed)
        p.Items.RemoveAll(it => it.Count <= 0);
        return o;
    }

    // ---- a locked look bought (the customise window's buy button) ----

    /// <summary>
    /// Opens the character's (GUID) CharacterCustomizingTable choices named in CustomizeID (comma separated) for their
    /// price: CostID 1 gold, 2 diamonds (the free ones first). A choice of another class or one already open is
    /// refused. The reply carries the totals and the character's open choices.
    /// </summary>
    private JObject BuyCustomize(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Character c = p.FindCharacter(ctx.Form("GUID"));
        if (c == null)
        {
            return Error("Invalid character");
        }
        List<DataTables.Row> rows = new List<DataTables.Row>();
        int gold = 0, dia = 0;
        foreach (string id in ctx.Form("CustomizeID").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            int uniqueId;
            int.TryParse(id.Trim(), out uniqueId);
            DataTables.Row row = FindRow("CharacterCustomizingTable", "CharacterCustomizingData", "UniqueID", uniqueId);
            if (row == null || row.Str("ClassType") != ClassName(c.Class) || c.OpenCustomizeIds.Contains(row.Int("UniqueID")))
            {
                return Error("Invalid customize");
            }
            rows.Add(row);
            if (row.Int("CostID") == 2)
            {
                dia += row.Int("CostAmount");
            }
            else
            {
                gold += row.Int("CostAmount");
            }
        }
        if (rows.Count == 0)
        {
            return Error("Invalid customize");
        }
        if (p.Gold < gold)
        {
            return Error("Not enough gold");
        }
        if (!TakeCash(p, dia))
        {
            return Error("Not enough dia");
        }
        p.Gold -= gold;
        foreach (DataTables.Row row in rows)
        {
            c.OpenCustomizeIds.Add(row.Int("UniqueID"));
        }
        JObject o = Ok();
        o["GUID"] = c.Guid;
        o["Gold"] = p.Gold;
        o["Cash"] = p.Cash;
        o["Free_cash"] = p.FreeCash;
        o["OpenCustomizeIDs"] = new JArray(c.OpenCustomizeIds);
        return o;
    }

    /// <summary>
    /// Opens one choice box (a PickUpTicket): the reward row UniqueID of the table its GachaTable names
    /// (PickUpTicketInfoTable's tables: UniqueID, RewardType, RewardID, RewardCount) is sent to the mailbox, as the
    /// client, which refreshes its mail list and tells the player to take the gift, expects. The mailbox holds item
    /// stacks, so an EtcItem reward is the kind served. The reply carries the box's stack.
    /// </summary>
    private JObject OpenChoiceBox(PlayerState p, DataTables.Row box, PlayerState.Item stack, int uniqueId)
    {
        string[] reward = _tables.Cells(box.Str("GachaTable")).Find(r => r.Length > 3 && r[0] == uniqueId.ToString());
        int id, count;
        if (reward == null || reward[1] != "EtcItem" || !int.TryParse(reward[2], out id) || !int.TryParse(reward[3], out count))
        {
            return Error("Invalid choice");
        }
        stack.Count -= 1;
        AddMail(p, "Item", id, count);
        JObject o = Ok();
        o["ItemData"] = new JArray(PlayerState.ItemJson(stack));
        o["DailyMissionData"] = new JArray(); // filled with the records as the reply goes out (RecordServed)
        p.Items.RemoveAll(it => it.Count <= 0);
        return o;
    }

    /// <summary>
    /// Exchanges Count tickets (TicketID, an EquipTicket, PandoraTicket or RandomBoxTicket held) for as many of
    /// GeneralSetting's default_gacha_ticket_id, one for one (the client shows one of it for one exchanged). The reply
    /// carries both stacks.
    /// </summary>
    private JObject ExchangeTicket(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int id = ctx.FormInt("TicketID");
        int count = ctx.FormInt("Count");
        string v;
        int target;
        DataTables.Row etc;
        if (!_tables.Settings.TryGetValue("default_gacha_ticket_id", out v) || !int.TryParse(v, out target) || target == 0 || id == target
            || !_tables.EtcItems.TryGetValue(id, out etc) || Array.IndexOf(new[] { "EquipTicket", "PandoraTicket", "RandomBoxTicket" }, etc.Str("UseType")) < 0
            || count <= 0)
        {
            return Error("Invalid ticket");
        }
        PlayerState.Item ticket = p.Items.Find(it => it.ItemId == id);
        if (ticket == null || ticket.Count < count)
        {
            return Error("Not enough item");
        }
        ticket.Count -= count;
        PlayerState.Item given = p.AddItem(target, count);
        JObject o = Ok();
        o["ItemData"] = new JArray(PlayerState.ItemJson(ticket), PlayerState.ItemJson(given));
        p.Items.RemoveAll(it => it.Count <= 0);
        return o;
    }
}
