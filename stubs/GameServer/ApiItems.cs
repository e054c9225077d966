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
}
