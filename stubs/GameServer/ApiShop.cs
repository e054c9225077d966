// Stand-in for the game's server: the calls of the jobs of skills and training, gacha, shops and packages.
// Gacha: the boxes are RandomBoxInfoTable's rows, each drawing from its own gacha table (rows: id, reward type,
// reward id, count, ratio, preview, pick-up, sort slot, rate), by the rows' ratios. Shops: the diamond packs of
// DiaShopTable (sold for real money: billing is never verified, see ApiJobs), the crystal shop of CrystalShopTable and
// the event shop of EventShopTable (the stand-in's own list: id, reward type, reward id, count, price type, price,
// limit), bought with the player's currencies. The period shop: the stand-in's PeriodShopTable (id, permanent type,
// reward type, reward id, count, price, limit, name string, icon, frame), paid with one etc item. The colosseum shop:
// the stand-in's ColosseumShopTable (the period shop's columns), paid with honor medals (PlayerState.HonorMedal, which
// the request jobs' rewards of kind Etc 12, the game's honor coin, give); its goods are mailed (the game's buy reply
// carries only the medals left and the permanent items, and it refreshes the mail list after a purchase). The package
// shop: the stand-in's PackageShopTable, sold for real money (never granted); so no level package is held. The key shop:
// energy (keys) recharged for GeneralSetting's key_shop_price in diamonds or for one key recharge ticket.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private readonly Random _gachaRandom = new Random();
    // Draws per player and gacha id: { single draws, ten-draws } (the discount counts of GachaCount).
    private readonly Dictionary<string, Dictionary<int, int[]>> _gachaCounts = new Dictionary<string, Dictionary<int, int[]>>();
    // Purchases per player and shop item ("Crystal5001", "Event5002"): what the buy limits count.
    private readonly Dictionary<string, Dictionary<string, int>> _shopBuys = new Dictionary<string, Dictionary<string, int>>();

    private void AddShopRoutes()
    {
        OnPlayer("/gacha/cash", CashGacha);
        OnPlayer("/shop/diashopinfo", DiaShopInfo);
        OnPlayer("/shop/crystalshopinfo", CrystalShopInfo);
        OnPlayer("/shop/crystalshop", BuyCrystalShop);
        OnPlayer("/shop/eventshopinfo", EventShopInfo);
        OnPlayer("/shop/eventshop", BuyEventShop);
        OnPlayer("/shop/periodshopinfo", PeriodShopInfo);
        OnPlayer("/shop/periodshop", BuyPeriodShop);
        OnPlayer("/shop/colosseumshopinfo", ColosseumShopInfo);
        OnPlayer("/shop/colosseumshop", BuyColosseumShop);
        OnPlayer("/shop/packageshopinfo", PackageShopInfo);
        OnPlayer("/shop/levelpackagesend", LevelPackageSend);
        OnPlayer("/shop/keyshop", BuyKeyShop);
    }

    private static DateTime TableTime(string s)
    {
        DateTime t;
        return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out t) ? t : DateTime.MinValue;
    }

    /// <summary>Takes the price in diamonds: the free ones first, then the paid ones (the plainest order).</summary>
    private static bool TakeCash(PlayerState p, int price)
    {
        if (price < 0 || p.FreeCash + p.Cash < price)
        {
            return false;
        }
        int free = Math.Min(p.FreeCash, price);
        p.FreeCash -= free;
        p.Cash -= price - free;
        return true;
    }

    private Dictionary<int, int[]> GachaCounts(PlayerState p)
    {
        Dictionary<int, int[]> counts;
        if (!_gachaCounts.TryGetValue(p.UserId, out counts))
        {
            counts = new Dictionary<int, int[]>();
            _gachaCounts[p.UserId] = counts;
        }
        return counts;
    }

    /// <summary>
    /// A draw of Count (1 or 10) from the box GachaID. The price is the box's DiaPrice1EA or DiaPrice10EA, or its
    /// discount price while the discount runs and the player's draws of that kind are under the discount count (as
    /// WindowGachaShop.GetPrice reckons it). Each draw picks one row of the box's table by the rows' ratios; what is
    /// drawn goes to the inventory.
    /// </summary>
    private JObject CashGacha(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        int gachaId = ctx.FormInt("GachaID");
        int count = ctx.FormInt("Count");
        string[] box = _tables.Cells("RandomBoxInfoTable").Find(r => r[0] == gachaId.ToString(CultureInfo.InvariantCulture));
        if (box == null || box.Length < 18 || (count != 1 && count != 10))
        {
            return Error("Invalid gacha");
        }
        DateTime now = DateTime.UtcNow;
        if (!(TableTime(box[12]) < now && now < TableTime(box[13])))
        {
            return Error("Not period of use");
        }
        List<string[]> pool = _tables.Cells(box[2]).FindAll(r => r.Length >= 5);
        int total = 0;
        foreach (string[] r in pool)
        {
            total += Math.Max(0, int.Parse(r[4], CultureInfo.InvariantCulture));
        }
        if (total <= 0)
        {
            return Error("Invalid gacha");
        }

        int[] drawn;
        Dictionary<int, int[]> counts = GachaCounts(p);
        if (!counts.TryGetValue(gachaId, out drawn))
        {
            drawn = new int[2];
        }
        int kind = count == 1 ? 0 : 1;
        bool discount = TableTime(box[14]) < now && now < TableTime(box[15])
            && drawn[kind] < int.Parse(box[16 + kind], CultureInfo.InvariantCulture);
        int price = int.Parse(box[count == 1 ? (discount ? 8 : 7) : (discount ? 10 : 9)], CultureInfo.InvariantCulture);
        if (!TakeCash(p, price))
        {
            return Error("Not enough cash");
        }
        drawn[kind]++;
        counts[gachaId] = drawn;

        JArray equipments = new JArray();
        JArray items = new JArray();
        JArray results = new JArray();
        for (int i = 0; i < count; ++i)
        {
            int roll = _gachaRandom.Next(total);
            string[] row = pool[pool.Count - 1];
            foreach (string[] r in pool)
            {
                roll -= Math.Max(0, int.Parse(r[4], CultureInfo.InvariantCulture));
                if (roll < 0)
                {
                    row = r;
                    break;
                }
            }
            int rewardId = int.Parse(row[2], CultureInfo.InvariantCulture);
            int rewardCount = Math.Max(1, int.Parse(row[3], CultureInfo.InvariantCulture));
            if (row[1] == "EquipItem")
            {
                for (int n = 0; n < rewardCount; ++n)
                {
                    equipments.Add(PlayerState.EquipmentJson(p.AddEquipment(rewardId)));
                }
            }
            else
            {
                items.Add(PlayerState.ItemJson(p.AddItem(rewardId, rewardCount)));
            }
            JObject result = new JObject();
            result["RewardType"] = row[1];
            result["RewardID"] = rewardId;
            result["RewardCount"] = rewardCount;
            results.Add(result);
        }

        JObject o = Ok();
        p.AddTotalsJson(o);
        o["EquipmentData"] = equipments;
        o["AvatarData"] = new JArray();
        o["ItemData"] = items;
        o["RandomBoxData"] = results;
        JObject boxInfo = new JObject();
        boxInfo["FreeNormal"] = 0;
        boxInfo["CooltimeNormal"] = 0;
        boxInfo["FreePremium"] = 0;
        boxInfo["CooltimePremium"] = 0;
        o["RandomBoxInfo"] = boxInfo;
        JArray gachaCount = new JArray();
        foreach (KeyValuePair<int, int[]> c in counts)
        {
            JObject gc = new JObject();
            gc["GachaID"] = c.Key;
            gc["Gacha1EA"] = c.Value[0];
            gc["Gacha10EA"] = c.Value[1];
            gachaCount.Add(gc);
        }
        o["GachaCount"] = gachaCount;
        return o;
    }
    // ---- shops -----------------------------------------------------------------------------

    private int Bought(PlayerState p, string key)
    {
        Dictionary<string, int> buys;
        int n;
        return _shopBuys.TryGetValue(p.UserId, out buys) && buys.TryGetValue(key, out n) ? n : 0;
    }

    private void AddBought(PlayerState p, string key)
    {
        Dictionary<string, int> buys;
        if (!_shopBuys.TryGetValue(p.UserId, out buys))
        {
            buys = new Dictionary<string, int>();
            _shopBuys[p.UserId] = buys;
        }
        buys[key] = Bought(p, key) + 1;
    }

    /// <summary>The diamond packs of the device's store (the android rows: the device build's setup).</summary>
    private JObject DiaShopInfo(Ctx ctx)
    {
        JArray list = new JArray();
        foreach (DataTables.Row r in _tables.Rows("DiaShopTable", "DiaShopData"))
        {
            if (r.Str("OsType") != "android")
            {
                continue;
            }
            JObject o = new JObject();
            o["OsType"] = r.Str("OsType");
            o["ProductId"] = r.Str("ProductID");
            o["ShopId"] = r.Int("ShopId");
            o["ShopIcon"] = r.Str("ShopIcon");
            o["CashCount"] = r.Int("CashCount");
            o["BonusCashCount"] = r.Int("BonusCashCount");
            o["ViewPrice"] = r.Int("ViewPrice");
            o["BuyPrice"] = r.Int("BuyPrice");
            o["MoneyType"] = r.Str("MoneyType");
            o["EventChack"] = r.Str("EventChack") == "True";
            list.Add(o);
        }
        JObject reply = Ok();
        reply["Ver"] = 1;
        reply["DiaShopList"] = list;
        return reply;
    }

    private JObject CrystalShopInfo(Ctx ctx)
    {
        JArray list = new JArray();
        foreach (string[] r in _tables.Cells("CrystalShopTable"))
        {
            JObject o = new JObject();
            o["ShopId"] = int.Parse(r[0], CultureInfo.InvariantCulture);
            o["NameString"] = r[1];
            o["ShopIcon"] = r[2];
            o["ItemType"] = r[3];
            o["ItemId"] = r[4];
            o["ItemCount"] = int.Parse(r[5], CultureInfo.InvariantCulture);
            o["buyPrice"] = int.Parse(r[6], CultureInfo.InvariantCulture);
            o["Buylimit"] = 0;
            o["BuyProductCnt"] = Bought(ctx.Player, "Crystal" + r[0]);
            list.Add(o);
        }
        JObject reply = Ok();
        reply["Ver"] = 1;
        reply["CrystalShopList"] = list;
        return reply;
    }

    /// <summary>
    /// A crystal shop item: its price in crystals is taken and the goods go to the mailbox (the reply, read by
    /// CrystalShop, carries only the crystals left, so the game learns of the goods through its mail list). A refusal
    /// answers _status 1 and the _msg the game shows.
    /// </summary>
    private JObject BuyCrystalShop(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string[] row = _tables.Cells("CrystalShopTable").Find(r => r[0] == ctx.Form("ShopId"));
        if (row == null)
        {
            return ShopRefusal("Invalid item");
        }
        int price = int.Parse(row[6], CultureInfo.InvariantCulture);
        if (p.Crystal < price)
        {
            return ShopRefusal("Not enough crystal");
        }
        p.Crystal -= price;
        int count = int.Parse(row[5], CultureInfo.InvariantCulture);
        AddMail(p, "Item", int.Parse(row[4], CultureInfo.InvariantCulture), count);
        AddBought(p, "Crystal" + row[0]);
        JObject o = Ok();
        o["_shopid"] = int.Parse(row[0], CultureInfo.InvariantCulture);
        o["_namestring"] = row[1];
        o["_itemtype"] = row[3];
        o["_itemid"] = row[4];
        o["_buyprice"] = price;
        o["_amount"] = count;
        o["_crystal"] = p.Crystal;
        o["_status"] = 0;
        o["_msg"] = string.Empty;
        o["BuyProductCnt"] = Bought(p, "Crystal" + row[0]);
        return o;
    }

    private static JObject ShopRefusal(string err)
    {
        JObject o = Error(err);
        o["_status"] = 1;
        o["_msg"] = err;
        return o;
    }

    private JObject EventShopInfo(Ctx ctx)
    {
        JArray list = new JArray();
        foreach (string[] r in _tables.Cells("EventShopTable"))
        {
            JObject o = new JObject();
            o["UniqueID"] = int.Parse(r[0], CultureInfo.InvariantCulture);
            o["ShopId"] = int.Parse(r[0], CultureInfo.InvariantCulture);
            o["RewardType"] = r[1];
            o["RewardID"] = int.Parse(r[2], CultureInfo.InvariantCulture);
            o["RewardCount"] = int.Parse(r[3], CultureInfo.InvariantCulture);
            o["PriceType"] = int.Parse(r[4], CultureInfo.InvariantCulture);
            o["BuyPrice"] = int.Parse(r[5], CultureInfo.InvariantCulture);
            o["Buylimit"] = int.Parse(r[6], CultureInfo.InvariantCulture);
            o["BuyCount"] = Bought(ctx.Player, "Event" + r[0]);
            list.Add(o);
        }
        // The list renews at the next midnight (UTC).
        JObject reply = Ok();
        reply["LastRenewDate"] = Time(DateTime.UtcNow.Date);
        reply["NextRenewDate"] = Time(DateTime.UtcNow.Date.AddDays(1));
        reply["Ver"] = 1;
        reply["EventShopData"] = list;
        return reply;
    }

    /// <summary>Takes the price in its currency (1 gold, 2 diamonds, 4 crystals) and gives the goods.</summary>
    private JObject BuyEventShop(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string[] row = _tables.Cells("EventShopTable").Find(r => r[0] == ctx.Form("ShopId"));
        if (row == null)
        {
            return Error("Invalid item");
        }
        int limit = int.Parse(row[6], CultureInfo.InvariantCulture);
        if (limit > 0 && Bought(p, "Event" + row[0]) >= limit)
        {
            return Error("Sold out");
        }
        int price = int.Parse(row[5], CultureInfo.InvariantCulture);
        switch (row[4])
        {
            case "1":
                if (p.Gold < price)
                {
                    return Error("Not enough gold");
                }
                p.Gold -= price;
                break;
            case "2":
                if (!TakeCash(p, price))
                {
                    return Error("Not enough cash");
                }
                break;
            case "4":
                if (p.Crystal < price)
                {
                    return Error("Not enough crystal");
                }
                p.Crystal -= price;
                break;
            default:
                return Error("Invalid item");
        }
        AddBought(p, "Event" + row[0]);
        JObject o = Ok();
        p.AddTotalsJson(o);
        o["EquipmentData"] = new JArray();
        o["AvatarData"] = new JArray();
        o["ItemData"] = new JArray();
        int id = int.Parse(row[2], CultureInfo.InvariantCulture);
        int count = int.Parse(row[3], CultureInfo.InvariantCulture);
        if (row[1] == "Equip")
        {
            for (int i = 0; i < count; ++i)
            {
                ((JArray)o["EquipmentData"]).Add(PlayerState.EquipmentJson(p.AddEquipment(id)));
            }
        }
        else
        {
            ((JArray)o["ItemData"]).Add(PlayerState.ItemJson(p.AddItem(id, count)));
        }
        return o;
    }
    // ---- period shop -----------------------------------------------------------------------

    /// <summary>The period shop's currency: the period medal (EtcItemTable 5011), which new accounts start with.</summary>
    public const int PeriodShopPriceItem = 5011;

    /// <summary>The period runs for the week from today (UTC midnight).</summary>
    private JObject PeriodShopInfo(Ctx ctx)
    {
        JArray list = new JArray();
        foreach (string[] r in _tables.Cells("PeriodShopTable"))
        {
            JObject o = new JObject();
            o["ShopId"] = r[0];
            o["PermanentType"] = r[1];
            o["RewardType"] = r[2];
            o["RewardID"] = int.Parse(r[3], CultureInfo.InvariantCulture);
            o["RewardCount"] = int.Parse(r[4], CultureInfo.InvariantCulture);
            o["BuyPrice"] = int.Parse(r[5], CultureInfo.InvariantCulture);
            o["Buylimit"] = int.Parse(r[6], CultureInfo.InvariantCulture);
            o["BuyCount"] = Bought(ctx.Player, "Period" + r[0]);
            o["NameStringID"] = r[7];
            o["_2DIcon"] = r[8];
            o["_2DIconFrame"] = r[9];
            o["StartTime"] = Time(DateTime.UtcNow.Date);
            o["EndTime"] = Time(DateTime.UtcNow.Date.AddDays(7));
            list.Add(o);
        }
        JObject reply = Ok();
        reply["PriceItemId"] = PeriodShopPriceItem;
        reply["StartTime"] = Time(DateTime.UtcNow.Date);
        reply["EndTime"] = Time(DateTime.UtcNow.Date.AddDays(7));
        reply["PeriodShopList"] = list;
        return reply;
    }

    /// <summary>
    /// Takes the price in the shop's item and gives the goods. The reply carries the item stacks that changed (the
    /// price item's too: the game takes nothing itself) and no currency totals (the game would set each one given).
    /// </summary>
    private JObject BuyPeriodShop(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string[] row = _tables.Cells("PeriodShopTable").Find(r => r[0] == ctx.Form("ShopId"));
        if (row == null)
        {
            return Error("Invalid item");
        }
        int limit = int.Parse(row[6], CultureInfo.InvariantCulture);
        if (limit > 0 && Bought(p, "Period" + row[0]) >= limit)
        {
            return Error("Sold out");
        }
        int price = int.Parse(row[5], CultureInfo.InvariantCulture);
        PlayerState.Item money = p.Items.Find(it => it.ItemId == PeriodShopPriceItem);
        if (money == null || money.Count < price)
        {
            return Error("Not enough item");
        }
        money.Count -= price;
        AddBought(p, "Period" + row[0]);

        JObject o = Ok();
        JArray items = new JArray(PlayerState.ItemJson(money));
        JArray equipments = new JArray();
        int id = int.Parse(row[3], CultureInfo.InvariantCulture);
        int count = int.Parse(row[4], CultureInfo.InvariantCulture);
        if (row[2] == "EquipItem")
        {
            for (int i = 0; i < count; ++i)
            {
                equipments.Add(PlayerState.EquipmentJson(p.AddEquipment(id)));
            }
        }
        else
        {
            items.Add(PlayerState.ItemJson(p.AddItem(id, count)));
        }
        p.Items.RemoveAll(it => it.Count <= 0);
        o["ItemData"] = items;
        o["EquipmentData"] = equipments;
        o["AvatarData"] = new JArray();
        o["PermanentData"] = new JArray();
        o["CharacterData"] = new JArray();
        return o;
    }

    private JObject ColosseumShopInfo(Ctx ctx)
    {
        JArray list = new JArray();
        foreach (string[] r in _tables.Cells("ColosseumShopTable"))
        {
            JObject o = new JObject();
            o["ShopId"] = r[0];
            o["RewardType"] = r[2];
            o["RewardID"] = int.Parse(r[3], CultureInfo.InvariantCulture);
            o["RewardCount"] = int.Parse(r[4], CultureInfo.InvariantCulture);
            o["BuyPrice"] = int.Parse(r[5], CultureInfo.InvariantCulture);
            o["Buylimit"] = int.Parse(r[6], CultureInfo.InvariantCulture);
            o["BuyCount"] = Bought(ctx.Player, "Colosseum" + r[0]);
            o["NameStringID"] = r[7];
            o["_2DIcon"] = r[8];
            o["_2DIconFrame"] = r[9];
            list.Add(o);
        }
        JObject reply = Ok();
        reply["ColosseumShopData"] = list;
        return reply;
    }

    /// <summary>Takes the price in honor medals and mails the goods (etc items, the kind a mail holds).</summary>
    private JObject BuyColosseumShop(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        string[] row = _tables.Cells("ColosseumShopTable").Find(r => r[0] == ctx.Form("ShopId"));
        if (row == null || row[2] != "EtcItem")
        {
            return Error("Invalid item");
        }
        int limit = int.Parse(row[6], CultureInfo.InvariantCulture);
        if (limit > 0 && Bought(p, "Colosseum" + row[0]) >= limit)
        {
            return Error("Sold out");
        }
        int price = int.Parse(row[5], CultureInfo.InvariantCulture);
        if (p.HonorMedal < price)
        {
            return Error("Not enough honor medal");
        }
        p.HonorMedal -= price;
        AddMail(p, "Item", int.Parse(row[3], CultureInfo.InvariantCulture), int.Parse(row[4], CultureInfo.InvariantCulture));
        AddBought(p, "Colosseum" + row[0]);
        JObject o = Ok();
        o["HonorMedal"] = p.HonorMedal;
        o["PermanentData"] = new JArray();
        return o;
    }

    /// <summary>
    /// The package shop: the stand-in's PackageShopTable (id, category, money type, store product id, banner, group
    /// type, name string, buy limit, price), each sold for real money through the store (/payment/packageshop, which
    /// billing never grants); on sale for the week from today.
    /// </summary>
    private JObject PackageShopInfo(Ctx ctx)
    {
        JArray list = new JArray();
        foreach (string[] r in _tables.Cells("PackageShopTable"))
        {
            JObject o = new JObject();
            o["ShopId"] = int.Parse(r[0], CultureInfo.InvariantCulture);
            o["Category"] = r[1];
            o["MoneyType"] = r[2];
            o["ProductId"] = r[3];
            o["BannerName"] = r[4];
            o["IllustName"] = r[4];
            o["GroupType"] = r[5];
            o["NameString"] = r[6];
            o["Buylimit"] = int.Parse(r[7], CultureInfo.InvariantCulture);
            o["BuyPrice"] = int.Parse(r[8], CultureInfo.InvariantCulture);
            o["BuyProductCnt"] = 0;
            o["OpenTime"] = Time(DateTime.UtcNow.Date);
            o["CloseTime"] = Time(DateTime.UtcNow.Date.AddDays(7));
            o["package"] = new JArray();
            list.Add(o);
        }
        JObject reply = Ok();
        reply["Ver"] = 1;
        reply["PackageShopList"] = list;
        return reply;
    }

    /// <summary>
    /// A level package's reward (JsonLevelUpReward: ID, SequenceID). The package is a real-money purchase
    /// (/payment/packageshop, LevelupPackage), which billing never grants: no player holds one, so every claim is
    /// refused. The refusal carries the diamonds held (RecvLevelUpPackage sets them from the reply without looking at
    /// its success).
    /// </summary>
    private JObject LevelPackageSend(Ctx ctx)
    {
        JObject o = Error("Package not purchased");
        o["_cash"] = ctx.Player.Cash;
        o["_free_cash"] = ctx.Player.FreeCash;
        return o;
    }

    // ---- key shop (items) ----------------------------------------------------------------------

    /// <summary>The game's key recharge ticket (StaticFunction.KeyRechargeTicket).</summary>
    private const int KeyRechargeTicket = 11002;

    /// <summary>
    /// A key (energy) recharge (PktBuykeyShop): type "dia" costs GeneralSetting key_shop_price diamonds, type "item" one
    /// key recharge ticket. No table says how much energy one recharge gives: the plainest rule, it fills the energy to
    /// its cap. Full energy or too little of the price is refused in the reply's own terms (JsonBuykeyShop's _status and
    /// _msg, which the game shows as the "Max Ap" toast).
    /// </summary>
    private JObject BuyKeyShop(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        RegenAdventurePoint(p);
        bool ticket = ctx.Form("type") == "item";
        int price = ticket ? 1 : int.Parse(_tables.Settings["key_shop_price"], CultureInfo.InvariantCulture);
        JObject o = Ok();
        o["_pricetype"] = ticket ? "item" : "dia";
        o["_buyprice"] = price;
        // The ticket is taken as an upgrade's materials are (TakeMaterials: the stack lowered into the reply's list).
        bool full = p.AdventurePoint >= p.AdventurePointMax;
        JArray taken = !full && ticket ? TakeMaterials(p, new[] { (KeyRechargeTicket, price) }, 0, out _) : null;
        bool paid = !full && (ticket ? taken != null : TakeCash(p, price));
        if (full)
        {
            o["_status"] = 1;
            o["_msg"] = "Max Ap";
        }
        else if (!paid)
        {
            o["_status"] = 2;
            o["_msg"] = ticket ? "Not enough item" : "Not enough cash";
        }
        else
        {
            p.AdventurePoint = p.AdventurePointMax;
            p.AdventurePointRegenFrom = DateTime.UtcNow;
            o["_status"] = 0;
            o["_msg"] = string.Empty;
        }
        o["_cash"] = p.Cash;
        o["_free_cash"] = p.FreeCash;
        o["_advpoint"] = p.AdventurePoint;
        o["ItemDataList"] = taken ?? new JArray();
        return o;
    }
}
