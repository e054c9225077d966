// Stand-in for the game's server: the calls of the jobs of QA cheats, inventory, equipment upgrades, crafting, consumables, costumes.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private void AddItemRoutes()
    {
        OnPlayer("/test/reward", CheatReward);
        OnPlayer("/test/levelup/player", CheatLevelupPlayer);
        OnPlayer("/test/levelup/character", CheatLevelupCharacter);
        OnPlayer("/test/skillpoint", CheatSkillPoint);
        OnPlayer("/new/equipment/break", BreakEquipment);
        OnPlayer("/new/equipment/levelup", LevelUpEquipment);
        OnPlayer("/new/equipment/gradeup", GradeUpEquipment);
        OnPlayer("/shop/inventoryshopinfo", InventoryShopInfo);
        OnPlayer("/shop/inventoryshop", InventoryShop);
    }

    // ---- QA cheats -------------------------------------------------------------------------

    /// <summary>The popup's money rows: Type Gold, Cash (free dia) or AdventurePoint, Amount added.</summary>
    private JObject CheatReward(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int amount = ctx.FormInt("Amount");
        if (amount <= 0)
        {
            return Error("Invalid amount");
        }
        switch (ctx.Form("Type"))
        {
            case "Gold":
                p.Gold += amount;
                break;
            case "Cash":
                p.FreeCash += amount;
                break;
            case "AdventurePoint":
                p.AdventurePoint += amount;
                break;
            default:
                return Error("Invalid reward type");
        }
        JObject o = Ok();
        o["Gold"] = p.Gold;
        o["Free_cash"] = p.FreeCash;
        o["AdventurePoint"] = p.AdventurePoint;
        return o;
    }

    /// <summary>
    /// The exp that starts a level: the sum of the LVXPTable exp (column 0 account, 1 character)
    /// of the levels below it.
    /// </summary>
    private int ExpAtLevel(int level, int column)
    {
        int sum = 0;
        for (int i = 0; i < level - 1 && i < _tables.LevelExp.Count; ++i)
        {
            sum += _tables.LevelExp[i][column];
        }
        return sum;
    }

    /// <summary>Raises a level by the amount, at most to the last LVXPTable level; the exp becomes that level's start.</summary>
    private int RaiseLevel(int level, int amount)
    {
        return Math.Max(1, Math.Min(level + amount, Math.Max(level, _tables.LevelExp.Count)));
    }

    private JObject CheatLevelupPlayer(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int amount = ctx.FormInt("Amount");
        if (amount <= 0)
        {
            return Error("Invalid amount");
        }
        p.AccountLevel = RaiseLevel(p.AccountLevel, amount);
        p.AccountExp = ExpAtLevel(p.AccountLevel, 0);
        return p.MyDataJson();
    }

    private static JObject CheatCharacterJson(PlayerState.Character c)
    {
        JObject o = Ok();
        o["GUID"] = c.Guid;
        o["Level"] = c.Level;
        o["EXP"] = c.Exp;
        o["SkillPoint"] = c.SkillPoint;
        return o;
    }

    private JObject CheatLevelupCharacter(Ctx ctx)
    {
        PlayerState.Character c = ctx.Player.FindCharacter(ctx.Form("CharacterGUID"));
        int amount = ctx.FormInt("Amount");
        if (c == null)
        {
            return Error("Invalid character");
        }
        if (amount <= 0)
        {
            return Error("Invalid amount");
        }
        c.Level = RaiseLevel(c.Level, amount);
        c.Exp = ExpAtLevel(c.Level, 1);
        return CheatCharacterJson(c);
    }

    private JObject CheatSkillPoint(Ctx ctx)
    {
        PlayerState.Character c = ctx.Player.FindCharacter(ctx.Form("CharacterGUID"));
        int amount = ctx.FormInt("Amount");
        if (c == null)
        {
            return Error("Invalid character");
        }
        if (amount <= 0)
        {
            return Error("Invalid amount");
        }
        c.SkillPoint += amount;
        return CheatCharacterJson(c);
    }

    // ---- crafting, compose, dismantle ------------------------------------------------------

    /// <summary>
    /// Dismantles a piece: its EquipBase BreakRewardGroup row of EquipBreakRewardTable gives the
    /// gold it costs and the items it yields. A worn piece is taken off its character first; a
    /// locked one is refused, as a sale is. The reply carries the piece with no count left, the
    /// gold and the new totals of the items given.
    /// </summary>
    private JObject BreakEquipment(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Equipment e = p.FindEquipment(ctx.Form("EquipmentGUID"));
        if (e == null)
        {
            return Error("Invalid equipment");
        }
        if (e.Lock)
        {
            return Error("Equipment locked");
        }
        DataTables.Row baseRow;
        string[] reward;
        if (!_tables.Equipment.TryGetValue(e.EquipmentId, out baseRow)
            || !_tables.BreakRewards.TryGetValue(baseRow.Str("BreakRewardGroup"), out reward))
        {
            return Error("Cannot break");
        }
        int cost;
        int.TryParse(reward[1], out cost);
        if (p.Gold < cost)
        {
            return Error("Not enough gold");
        }
        p.Gold -= cost;
        foreach (PlayerState.Character c in p.Characters)
        {
            TakeOff(c, e.Guid);
        }
        p.Equipments.Remove(e);

        JArray items = new JArray();
        string[] ids = reward[2].Split('|');
        string[] counts = reward[3].Split('|');
        for (int i = 0; i < ids.Length && i < counts.Length; ++i)
        {
            int id, count;
            if (int.TryParse(ids[i], out id) && int.TryParse(counts[i], out count) && id > 0 && count > 0)
            {
                items.Add(PlayerState.ItemJson(p.AddItem(id, count)));
            }
        }
        JObject gone = PlayerState.EquipmentJson(e);
        gone["_count"] = 0;
        JObject o = Ok();
        o["Gold"] = p.Gold;
        o["EquipmentData"] = new JArray(gone);
        o["UpdateItemList"] = items;
        return o;
    }

    // ---- equipment upgrades ----------------------------------------------------------------

    /// <summary>The exp needed to pass the level at the rarity, summed from level 1 (EquipExpTable); 0 past the table.</summary>
    private int EquipSumExp(int level, int rarity)
    {
        int sum = 0;
        for (int l = 1; l <= level; ++l)
        {
            int[] row;
            if (!_tables.EquipExp.TryGetValue(l, out row) || row.Length <= 1 + rarity * 2)
            {
                return 0;
            }
            sum += row[1 + rarity * 2];
        }
        return sum;
    }

    private float Setting(string key)
    {
        string v;
        float f;
        return _tables.Settings.TryGetValue(key, out v) && float.TryParse(v, System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.InvariantCulture, out f) ? f : 1f;
    }

    /// <summary>
    /// Levels a piece up by consuming other pieces, by the client's own rule (LevelResultBox): each
    /// material gives (its SupplyExp + EquipExpTable's supply bonus at its level and rarity) times
    /// GeneralSetting's bonus (Equip_Levelup_ExpBonus_Dual for the same slot and element,
    /// _Parts for one of them), truncated; each costs EquipLevelUpTable's gold at the base's level
    /// and rarity. The level rises while the exp reaches the level's sum, up to EquipRarityInfo's
    /// highest level. The result is always a plain success (SuccessType 0). Worn or locked
    /// materials are refused.
    /// </summary>
    private JObject LevelUpEquipment(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Equipment e = p.FindEquipment(ctx.Form("EquipmentGUID"));
        DataTables.Row baseRow;
        if (e == null || !_tables.Equipment.TryGetValue(e.EquipmentId, out baseRow))
        {
            return Error("Invalid equipment");
        }
        List<PlayerState.Equipment> materials = new List<PlayerState.Equipment>();
        foreach (string guid in ctx.Form("IngredientEquipments").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            PlayerState.Equipment m = p.FindEquipment(guid.Trim());
            if (m == null || m == e || materials.Contains(m))
            {
                return Error("Invalid equipment");
            }
            if (m.Lock || m.CharacterGuid != "0")
            {
                return Error("Equipment in use or locked");
            }
            materials.Add(m);
        }
        if (materials.Count == 0)
        {
            return Error("No material");
        }
        DataTables.Row costRow;
        int cost = _tables.EquipLevelUp.TryGetValue(e.Level, out costRow) ? costRow.Int("NeeGold_Rarity" + e.Rarity) * materials.Count : 0;
        if (p.Gold < cost)
        {
            return Error("Not enough gold");
        }

        int gained = 0;
        foreach (PlayerState.Equipment m in materials)
        {
            DataTables.Row mRow;
            _tables.Equipment.TryGetValue(m.EquipmentId, out mRow);
            int matches = 0;
            if (mRow != null && mRow.Str("EquipSlotType") == baseRow.Str("EquipSlotType"))
            {
                ++matches;
            }
            if (mRow != null && baseRow.Str("ElementalType") != "VOID" && mRow.Str("ElementalType") == baseRow.Str("ElementalType"))
            {
                ++matches;
            }
            float ratio = matches == 2 ? Setting("Equip_Levelup_ExpBonus_Dual") : matches == 1 ? Setting("Equip_Levelup_ExpBonus_Parts") : 1f;
            int[] expRow;
            int bonus = _tables.EquipExp.TryGetValue(m.Level, out expRow) && expRow.Length > 2 + m.Rarity * 2 ? expRow[2 + m.Rarity * 2] : 0;
            gained += (int)(((mRow != null ? mRow.Int("SupplyExp") : 0) + bonus) * ratio);
        }

        p.Gold -= cost;
        e.Exp += gained;
        int max;
        if (!_tables.RarityMaxLevel.TryGetValue(e.Rarity, out max))
        {
            max = e.Level;
        }
        while (e.Level < max && e.Exp >= EquipSumExp(e.Level, e.Rarity))
        {
            ++e.Level;
        }

        JArray changed = new JArray(PlayerState.EquipmentJson(e));
        foreach (PlayerState.Equipment m in materials)
        {
            p.Equipments.Remove(m);
            JObject gone = PlayerState.EquipmentJson(m);
            gone["_count"] = 0;
            changed.Add(gone);
        }
        JObject o = Ok();
        o["EquipmentData"] = changed;
        o["Gold"] = p.Gold;
        o["SuccessType"] = 0;
        return o;
    }

    private static readonly Random s_random = new Random();

    /// <summary>
    /// Raises a piece's grade by one: EquipGradeUpTable's row for its EquipBase rank and grade
    /// takes its gold and material items; the grade rises with the row's Ratio in percent (100:
    /// always), else only the cost is taken. No row: the piece is at its highest grade.
    /// </summary>
    private JObject GradeUpEquipment(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Equipment e = p.FindEquipment(ctx.Form("EquipmentGUID"));
        DataTables.Row baseRow;
        if (e == null || !_tables.Equipment.TryGetValue(e.EquipmentId, out baseRow))
        {
            return Error("Invalid equipment");
        }
        DataTables.Row row = _tables.EquipGradeUp.Find(r => r.Int("Rank") == baseRow.Int("EquipRank") && r.Int("Grade") == e.Grade);
        if (row == null)
        {
            return Error("Grade max");
        }
        PlayerState.Item material = p.Items.Find(i => i.ItemId == row.Int("MaterialItemId"));
        if (material == null || material.Count < row.Int("MaterialItemCount"))
        {
            return Error("Not enough material");
        }
        if (p.Gold < row.Int("NeedGold"))
        {
            return Error("Not enough gold");
        }
        p.Gold -= row.Int("NeedGold");
        material.Count -= row.Int("MaterialItemCount");
        if (s_random.Next(100) < row.Int("Ratio"))
        {
            ++e.Grade;
        }
        JObject o = Ok();
        o["EquipmentData"] = new JArray(PlayerState.EquipmentJson(e));
        o["UpdateItemList"] = new JArray(PlayerState.ItemJson(material));
        o["Gold"] = p.Gold;
        p.Items.RemoveAll(i => i.Count <= 0);
        return o;
    }

    // ---- inventory expansion ---------------------------------------------------------------

    // The inventory shop: no data table holds it (the server's own list), so the plainest one: each bag
    // (INVENTORY_TYPE EQUIP, AVATAR, ETC) in three steps of 10 slots for 1000, 2000 and 3000 gold (CostID 1, GOLD),
    // shop ids 4TS (T the bag, S the step).
    private static readonly string[] ShopBags = { "EQUIP", "AVATAR", "ETC" };
    private const int ShopSteps = 3;
    private const int ShopSlots = 10;

    private static JObject ShopStepJson(int bag, int step)
    {
        JObject o = new JObject();
        o["ShopId"] = 400 + bag * 10 + step;
        o["InventoryType"] = ShopBags[bag];
        o["CostID"] = 1;
        o["CostAmount"] = 1000 * step;
        o["ExpandCount"] = ShopSlots;
        return o;
    }

    private JObject InventoryShopInfo(Ctx ctx)
    {
        JArray lists = new JArray();
        for (int bag = 0; bag < ShopBags.Length; ++bag)
        {
            JArray steps = new JArray();
            for (int step = 1; step <= ShopSteps; ++step)
            {
                steps.Add(ShopStepJson(bag, step));
            }
            JObject list = new JObject();
            list["List"] = steps;
            lists.Add(list);
        }
        JObject o = Ok();
        o["InventoryShopList"] = lists;
        o["ShopType"] = "Normal";
        return o;
    }

    /// <summary>
    /// Buys a bag's next expansion step (ShopId): with its gold ("dia", the currency way) or with one
    /// expansion ticket ("item": EtcItem 11021 for equipment, 11023 for the others, as the client picks).
    /// </summary>
    private JObject InventoryShop(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int id = ctx.FormInt("ShopId");
        int bag = (id - 400) / 10;
        int step = (id - 400) % 10;
        if (id < 400 || bag >= ShopBags.Length || step < 1 || step > ShopSteps)
        {
            return Error("Invalid shop");
        }
        if (step != p.BoughtSteps[bag] + 1)
        {
            return Error("Invalid step");
        }
        JArray items = new JArray();
        if (ctx.Form("type") == "item")
        {
            PlayerState.Item ticket = p.Items.Find(i => i.ItemId == (bag == 0 ? 11021 : 11023) && i.Count > 0);
            if (ticket == null)
            {
                return Error("Not enough ticket");
            }
            ticket.Count -= 1;
            items.Add(PlayerState.ItemJson(ticket));
            p.Items.RemoveAll(i => i.Count <= 0);
        }
        else
        {
            int cost = (int)ShopStepJson(bag, step)["CostAmount"];
            if (p.Gold < cost)
            {
                return Error("Not enough gold");
            }
            p.Gold -= cost;
        }
        p.BoughtSteps[bag] = step;
        p.BoughtSlots[bag] += ShopSlots;

        JObject o = Ok();
        o["_shopid"] = id;
        o["_inventoryType"] = ShopBags[bag];
        o["_gold"] = p.Gold;
        o["_cash"] = p.Cash;
        o["_free_cash"] = p.FreeCash;
        o["_crystal"] = p.Crystal;
        o["_status"] = 0;
        o["_msg"] = string.Empty;
        o["ItemDataList"] = items;
        o["Buyinventory"] = p.BuyinventoryJson();
        return o;
    }
}
