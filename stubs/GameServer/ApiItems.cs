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
        OnPlayer("/new/equipment/rarityup", RarityUpEquipment);
        OnPlayer("/new/equipment/promotion", PromoteEquipment);
        OnPlayer("/new/equipment/stone/set", SetStone);
        OnPlayer("/new/equipment/stone/remove", RemoveStone);
        OnPlayer("/new/item/stone/composite", MixJewel);
        PlayerState.SocketsOf = SocketCount;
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
        return CheatCharacter(ctx, (c, amount) =>
        {
            c.Level = RaiseLevel(c.Level, amount);
            c.Exp = ExpAtLevel(c.Level, 1);
        });
    }

    private JObject CheatSkillPoint(Ctx ctx)
    {
        return CheatCharacter(ctx, (c, amount) => c.SkillPoint += amount);
    }

    /// <summary>Gives the request's character (CharacterGUID) the request's Amount; replies with the character.</summary>
    private JObject CheatCharacter(Ctx ctx, Action<PlayerState.Character, int> give)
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
        give(c, amount);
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
    /// Takes an upgrade's cost: the material stacks (item id, count; a pair with no id or count asks for nothing) and
    /// the gold. Null with the error ("Not enough material", else "Not enough gold") where the player lacks any;
    /// else the stacks lowered, in the pairs' order, for the reply's UpdateItemList (emptied stacks are dropped).
    /// </summary>
    private static JArray TakeMaterials(PlayerState p, IEnumerable<(int Id, int Count)> needs, int gold, out JObject error)
    {
        List<(PlayerState.Item Stack, int Count)> takes = new List<(PlayerState.Item, int)>();
        foreach ((int id, int count) in needs)
        {
            if (id == 0 || count <= 0)
            {
                continue;
            }
            PlayerState.Item stack = p.Items.Find(it => it.ItemId == id);
            if (stack == null || stack.Count < count)
            {
                error = Error("Not enough material");
                return null;
            }
            takes.Add((stack, count));
        }
        if (p.Gold < gold)
        {
            error = Error("Not enough gold");
            return null;
        }
        p.Gold -= gold;
        JArray items = new JArray();
        foreach ((PlayerState.Item stack, int count) in takes)
        {
            stack.Count -= count;
            items.Add(PlayerState.ItemJson(stack));
        }
        p.Items.RemoveAll(it => it.Count <= 0);
        error = null;
        return items;
    }

    /// <summary>
    /// Raises a piece's grade by one: EquipGradeUpTable's row for its EquipBase rank and grade
    /// takes its gold and material items; the grade rises with the row's Ratio in tenths of a percent, raised by a
    /// running EquipGrowRateUp buff, as the window shows it (1000: always), else only the cost is taken. No row: the
    /// piece is at its highest grade.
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
        JObject error;
        JArray items = TakeMaterials(p, new[] { (row.Int("MaterialItemId"), row.Int("MaterialItemCount")) }, row.Int("NeedGold"), out error);
        if (items == null)
        {
            return error;
        }
        if (s_random.Next(1000) < Buffed("EquipGrowRateUp", row.Int("Ratio")))
        {
            ++e.Grade;
        }
        JObject o = Ok();
        o["EquipmentData"] = new JArray(PlayerState.EquipmentJson(e));
        o["UpdateItemList"] = items;
        o["Gold"] = p.Gold;
        return o;
    }

    /// <summary>The EquipRankInfo row of an equipment's EquipBase rank (MaxGrade, MaxRarity, Rank, SocketCount), or null.</summary>
    private DataTables.Row RankInfo(int equipmentId)
    {
        DataTables.Row baseRow;
        if (!_tables.Equipment.TryGetValue(equipmentId, out baseRow))
        {
            return null;
        }
        return _tables.Rows("EquipRankInfo", "EquipRankInfoData").Find(r => r.Int("Rank") == baseRow.Int("EquipRank"));
    }

    /// <summary>A new piece's sockets: its rank's EquipRankInfo SocketCount.</summary>
    private int SocketCount(int equipmentId)
    {
        DataTables.Row rank = RankInfo(equipmentId);
        return rank != null ? rank.Int("SocketCount") : 0;
    }

    /// <summary>The EtcItemTable item of a use type at a rarity (at most 5, as the client's GetEtcItem caps it), of an element if given.</summary>
    private int RarityMaterial(string useType, int rarity, string element)
    {
        rarity = Math.Min(rarity, 5);
        foreach (KeyValuePair<int, DataTables.Row> kv in _tables.EtcItems)
        {
            if (kv.Value.Str("UseType") == useType && kv.Value.Int("Rarity") == rarity
                && (element == null || string.Equals(kv.Value.Str("ElementalType"), element, StringComparison.OrdinalIgnoreCase)))
            {
                return kv.Key;
            }
        }
        return 0;
    }

    /// <summary>
    /// Raises a piece's rarity by one, by the client's own rule (WindowRarityUp): up to its rank's
    /// EquipRankInfo MaxRarity; RarityIngredient's row of the new rarity gives, at the piece's rank,
    /// the count of the Dranium item and of the Mether item of its element (EtcItemTable UseType at
    /// that rarity; a material the table lacks is not asked for); EquipRarityUpTable's gold of the
    /// current rarity. The piece starts again at level 1, as the window's preview shows it.
    /// </summary>
    private JObject RarityUpEquipment(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Equipment e = p.FindEquipment(ctx.Form("EquipmentGUID"));
        DataTables.Row baseRow;
        if (e == null || !_tables.Equipment.TryGetValue(e.EquipmentId, out baseRow))
        {
            return Error("Invalid equipment");
        }
        DataTables.Row rank = RankInfo(e.EquipmentId);
        if (rank == null || e.Rarity >= rank.Int("MaxRarity"))
        {
            return Error("Rarity max");
        }
        int target = e.Rarity + 1;
        int column = 1 + (baseRow.Int("EquipRank") - 1) * 2;
        string[] counts = _tables.Cells("RarityIngredient").Find(r => r[0] == target.ToString());
        string[] cost = _tables.Cells("EquipRarityUpTable").Find(r => r[0] == e.Rarity.ToString());
        if (counts == null || column < 1 || counts.Length <= column + 1 || cost == null || cost.Length < 2)
        {
            return Error("Cannot rarity up");
        }
        (int, int)[] needs =
        {
            (RarityMaterial("Dranium", target, null), int.Parse(counts[column])),
            (RarityMaterial("Mether", target, baseRow.Str("ElementalType")), int.Parse(counts[column + 1])),
        };
        JObject error;
        JArray items = TakeMaterials(p, needs, int.Parse(cost[1]), out error);
        if (items == null)
        {
            return error;
        }
        e.Rarity = target;
        e.Level = 1;
        e.Exp = 0;
        JObject o = Ok();
        o["EquipmentData"] = new JArray(PlayerState.EquipmentJson(e));
        o["UpdateItemList"] = items;
        o["Gold"] = p.Gold;
        o["Protect"] = 0;
        return o;
    }

    /// <summary>
    /// Promotes a free piece at its highest rarity (EquipRankInfo) and level (EquipRarityInfo) into its EquipBase
    /// PromotionTargetID, by the client's own checks (WindowPromotionUp): EquipPromotionTable's row of its
    /// EquipPromotionID takes its material items and gold. The piece (MaterialEquipmentID) is gone; the promoted one is
    /// a new piece of the target, as one is made (level 1, rarity 0, its rank's sockets: the tables carry nothing over).
    /// </summary>
    private JObject PromoteEquipment(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Equipment e = p.FindEquipment(ctx.Form("MaterialEquipmentID"));
        DataTables.Row baseRow;
        if (e == null || !_tables.Equipment.TryGetValue(e.EquipmentId, out baseRow) || baseRow.Int("PromotionTargetID") == 0
            || !_tables.Equipment.ContainsKey(baseRow.Int("PromotionTargetID")))
        {
            return Error("Cannot promote");
        }
        DataTables.Row rank = RankInfo(e.EquipmentId);
        int maxLevel;
        if (rank == null || e.Rarity < rank.Int("MaxRarity") || !_tables.RarityMaxLevel.TryGetValue(e.Rarity, out maxLevel) || e.Level < maxLevel)
        {
            return Error("Not enough level");
        }
        if (e.CharacterGuid != "0" || e.Lock)
        {
            return Error("Equipment in use or locked");
        }
        DataTables.Row row = _tables.Rows("EquipPromotionTable", "EquipPromotionData").Find(r => r.Str("EquipPromotionID") == baseRow.Str("EquipPromotionID"));
        if (row == null)
        {
            return Error("Cannot promote");
        }
        List<(int, int)> needs = new List<(int, int)>();
        for (int i = 1; i <= 4; ++i)
        {
            needs.Add((row.Int("MaterialID_" + i), row.Int("MaterialCount_" + i)));
        }
        JObject error;
        JArray items = TakeMaterials(p, needs, row.Int("PromotionGoldCost"), out error);
        if (items == null)
        {
            return error;
        }
        p.Equipments.Remove(e);
        PlayerState.Equipment promoted = p.AddEquipment(baseRow.Int("PromotionTargetID"));
        JObject gone = PlayerState.EquipmentJson(e);
        gone["_count"] = 0;
        JObject o = Ok();
        o["EquipmentData"] = new JArray(gone, PlayerState.EquipmentJson(promoted));
        o["UpdateItemList"] = items;
        o["Gold"] = p.Gold;
        return o;
    }

    // ---- jewels ----------------------------------------------------------------------------

    /// <summary>
    /// Sets jewels into a piece's empty sockets (StoneGUID1..4, one jewel of the stack each): each an
    /// EtcItemTable Jewel, costing its SocketGoldCost. The socket then holds the jewel's item id
    /// (the gem option's OptionId, as the socket window reads it).
    /// </summary>
    private JObject SetStone(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Equipment e = p.FindEquipment(ctx.Form("EquipmentGUID"));
        if (e == null)
        {
            return Error("Invalid equipment");
        }
        Dictionary<int, PlayerState.Item> chosen = new Dictionary<int, PlayerState.Item>();
        int cost = 0;
        for (int i = 0; i < 4; ++i)
        {
            string guid = ctx.Form("StoneGUID" + (i + 1));
            if (string.IsNullOrEmpty(guid) || guid == "0")
            {
                continue;
            }
            PlayerState.Item jewel = p.FindItem(guid);
            DataTables.Row row;
            if (jewel == null || !_tables.EtcItems.TryGetValue(jewel.ItemId, out row) || row.Str("UseType") != "Jewel")
            {
                return Error("Invalid jewel");
            }
            if (i >= e.Gems.Length || e.Gems[i] != 0)
            {
                return Error("Invalid socket");
            }
            int used = 0;
            foreach (PlayerState.Item it in chosen.Values)
            {
                used += it == jewel ? 1 : 0;
            }
            if (jewel.Count <= used)
            {
                return Error("Not enough jewel");
            }
            chosen[i] = jewel;
            cost += row.Int("SocketGoldCost");
        }
        if (chosen.Count == 0)
        {
            return Error("No jewel");
        }
        if (p.Gold < cost)
        {
            return Error("Not enough gold");
        }
        p.Gold -= cost;
        foreach (KeyValuePair<int, PlayerState.Item> kv in chosen)
        {
            kv.Value.Count -= 1;
            e.Gems[kv.Key] = kv.Value.ItemId;
        }
        JArray items = new JArray();
        foreach (PlayerState.Item it in new HashSet<PlayerState.Item>(chosen.Values))
        {
            items.Add(PlayerState.ItemJson(it));
        }
        p.Items.RemoveAll(it => it.Count <= 0);
        JObject o = Ok();
        o["EquipmentData"] = new JArray(PlayerState.EquipmentJson(e));
        o["UpdateItemList"] = items;
        o["Gold"] = p.Gold;
        return o;
    }

    // The removal item the socket window asks for before a removal (WindowSocketUp.OnRemoveStone: 11001).
    private const int RemovalItemId = 11001;

    /// <summary>
    /// Takes the jewel out of a socket (Index, from 0) for one removal item (the plainest rule: the
    /// window checks the player holds one); the jewel goes back to the player's stack.
    /// </summary>
    private JObject RemoveStone(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Equipment e = p.FindEquipment(ctx.Form("EquipmentGUID"));
        int index = ctx.FormInt("Index");
        if (e == null || index < 0 || index >= e.Gems.Length || e.Gems[index] <= 0)
        {
            return Error("Invalid socket");
        }
        PlayerState.Item removal = p.Items.Find(it => it.ItemId == RemovalItemId && it.Count > 0);
        if (removal == null)
        {
            return Error("Not enough material");
        }
        removal.Count -= 1;
        PlayerState.Item jewel = p.AddItem(e.Gems[index], 1);
        e.Gems[index] = 0;
        JObject o = Ok();
        o["EquipmentData"] = new JArray(PlayerState.EquipmentJson(e));
        o["UpdateItemList"] = new JArray(PlayerState.ItemJson(removal), PlayerState.ItemJson(jewel));
        o["Index"] = index;
        p.Items.RemoveAll(it => it.Count <= 0);
        return o;
    }

    /// <summary>
    /// Mixes a jewel (JewelType: its JewelMixTable ItemId) from its row's ingredient items (up to six pairs of item
    /// and count) for its GoldCost; one of the jewel is given (the row's RewerdItem, the ItemId itself).
    /// </summary>
    private JObject MixJewel(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        DataTables.Row row = _tables.Rows("JewelMixTable", "JewelMixTable").Find(r => r.Int("ItemId") == ctx.FormInt("JewelType"));
        if (row == null)
        {
            return Error("Invalid jewel");
        }
        string[] columns = { "Ingredient", "IngredientA", "IngredientB", "IngredientC", "IngredientD", "IngredientE" };
        JObject error;
        JArray items = TakeMaterials(p, Array.ConvertAll(columns, c => (row.Int(c), row.Int(c + "_Count"))), row.Int("GoldCost"), out error);
        if (items == null)
        {
            return error;
        }
        items.Insert(0, PlayerState.ItemJson(p.AddItem(row.Int("ItemId"), 1)));
        JObject o = Ok();
        o["UpdateItemList"] = items;
        o["Gold"] = p.Gold;
        return o;
    }

    // ---- inventory expansion ---------------------------------------------------------------

    // The inventory shop: the stand-in's own InventoryShopInfo table (ShopId, InventoryType, CostID, CostAmount,
    // ExpandCount, as the game's InventoryShopInfo), each bag (INVENTORY_TYPE EQUIP, AVATAR, ETC) in its steps,
    // shop ids 4TS (T the bag, S the step).
    private static readonly string[] ShopBags = { "EQUIP", "AVATAR", "ETC" };

    private static JObject ShopStepJson(string[] r)
    {
        JObject o = new JObject();
        o["ShopId"] = int.Parse(r[0]);
        o["InventoryType"] = r[1];
        o["CostID"] = int.Parse(r[2]);
        o["CostAmount"] = int.Parse(r[3]);
        o["ExpandCount"] = int.Parse(r[4]);
        return o;
    }

    private JObject InventoryShopInfo(Ctx ctx)
    {
        JArray lists = new JArray();
        for (int bag = 0; bag < ShopBags.Length; ++bag)
        {
            JArray steps = new JArray();
            foreach (string[] r in _tables.Cells("InventoryShopInfo").FindAll(r => r[1] == ShopBags[bag]))
            {
                steps.Add(ShopStepJson(r));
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
        string[] row = _tables.Cells("InventoryShopInfo").Find(r => r[0] == id.ToString());
        if (row == null || bag >= ShopBags.Length || row[1] != ShopBags[bag])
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
            int cost = int.Parse(row[3]);
            if (p.Gold < cost)
            {
                return Error("Not enough gold");
            }
            p.Gold -= cost;
        }
        p.BoughtSteps[bag] = step;
        p.BoughtSlots[bag] += int.Parse(row[4]);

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
