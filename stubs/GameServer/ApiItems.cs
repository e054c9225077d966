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
}
