// Stand-in for the game's server: the calls of the jobs of skills and training, gacha, shops and packages.
// Gacha: the boxes are RandomBoxInfoTable's rows, each drawing from its own gacha table (rows: id, reward type,
// reward id, count, ratio, preview, pick-up, sort slot, rate), by the rows' ratios.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    private readonly Random _gachaRandom = new Random();
    // Draws per player and gacha id: { single draws, ten-draws } (the discount counts of GachaCount).
    private readonly Dictionary<string, Dictionary<int, int[]>> _gachaCounts = new Dictionary<string, Dictionary<int, int[]>>();

    private void AddShopRoutes()
    {
        OnPlayer("/gacha/cash", CashGacha);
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
}
