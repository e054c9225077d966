// Stand-in for the game's server: the calls of the skills and skill training job.
// Skills: BaseSkill rows (BaseSkillData) are a class's skills, each with up to two attribute skills; AttributeSkill
// rows (AttributeSkillData) are the levels of an attribute skill, each with its Require_Level, Consume_Gold and
// Consume_SP; an id's last digit is its level (0 the first), as CharacterData and SkillTable.GetBaseSkillData_Attr read
// it, so the next level's id is the id plus 1. Training: SkillTrainingTable rows (by position:
// UniqueID, class, base skill, attribute skills 1 and 2, RewardDiaCount, actions, command flags).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

internal sealed partial class Api
{
    /// <summary>The skill reset ticket (EtcItemTable 15291) that /skill/reset takes.</summary>
    private const int SkillResetItemId = 15291;

    private void AddSkillRoutes()
    {
        OnPlayer("/skill/buy", BuySkill);
        OnPlayer("/skill/reset", ResetSkills);
        OnPlayer("/skill/training/list", SkillTrainingList);
        OnPlayer("/skill/training/update", UpdateSkillTraining);
        OnPlayer("/skill/training/clear", ClearSkillTraining);
    }

    private DataTables.Row BaseSkillRow(int cls, int skillId)
    {
        return _tables.Sheet("BaseSkill", "BaseSkillData").Find(r => r.Int("Skill_ID") == skillId && r.Int("Class_ID") == cls);
    }

    private DataTables.Row AttributeSkillRow(int cls, int skillId)
    {
        return _tables.Sheet("AttributeSkill", "AttributeSkillData").Find(r => r.Int("Skill_ID") == skillId && r.Int("Class_ID") == cls);
    }

    /// <summary>
    /// A new character knows its class's base skills with no attribute level learned (the plainest rule: the skill
    /// windows show a base skill's attribute levels only for a base skill the character has); the levels are bought.
    /// </summary>
    private void GiveBaseSkills(PlayerState.Character c)
    {
        foreach (DataTables.Row r in _tables.Sheet("BaseSkill", "BaseSkillData"))
        {
            if (r.Int("Class_ID") == c.Class && !c.Skills.ContainsKey(r.Int("Skill_ID")))
            {
                c.Skills[r.Int("Skill_ID")] = new int[2];
            }
        }
    }

    /// <summary>
    /// Learns a base skill (its Require_Level, no cost) or the next level of an attribute skill: the first level
    /// (the base skill known, the attribute slot empty) or the owned level's id plus 1. The level's Require_Level
    /// and PromotionLevel must be met; its Consume_SP and Consume_Gold are taken.
    /// </summary>
    private JObject BuySkill(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Character c = p.FindCharacter(ctx.Form("GUID"));
        int skillId = ctx.FormInt("SkillID");
        if (c == null)
        {
            return Error("Invalid character");
        }
        DataTables.Row baseRow = BaseSkillRow(c.Class, skillId);
        if (baseRow != null)
        {
            if (c.Skills.ContainsKey(skillId))
            {
                return Error("already learned skill");
            }
            if (baseRow.Int("Require_Level") > c.Level || baseRow.Int("PromotionLevel") > c.PromotionLevel)
            {
                return Error("not enough level");
            }
            c.Skills[skillId] = new int[2];
            return BuySkillReply(p, c, skillId);
        }
        DataTables.Row row = AttributeSkillRow(c.Class, skillId);
        if (row == null)
        {
            return Error("Invalid skill");
        }
        int[] slots;
        if (!c.Skills.TryGetValue(row.Int("Base_Skill_ID"), out slots))
        {
            return Error("not enough base skill");
        }
        baseRow = BaseSkillRow(c.Class, row.Int("Base_Skill_ID"));
        int slot = -1;
        for (int i = 0; i < slots.Length; ++i)
        {
            DataTables.Row own = AttributeSkillRow(c.Class, slots[i]);
            bool sameSkill = own != null && own.Int("Skill_Attribute_ID") == row.Int("Skill_Attribute_ID");
            bool listedHere = slots[i] == 0 && baseRow != null && baseRow.Int("Skill_Attribute" + (i + 1)) == skillId;
            if (sameSkill || listedHere)
            {
                slot = i;
                break;
            }
        }
        if (slot < 0 || (slots[slot] == 0 ? row.Int("Skill_Level") != 1 : slots[slot] + 1 != skillId))
        {
            return Error("Invalid skill level");
        }
        if (row.Int("Require_Level") > c.Level || row.Int("PromotionLevel") > c.PromotionLevel)
        {
            return Error("not enough level");
        }
        if (row.Int("Consume_SP") > c.SkillPoint)
        {
            return Error("not enough skill point");
        }
        if (row.Int("Consume_Gold") > p.Gold)
        {
            return Error("not enough gold");
        }
        c.SkillPoint -= row.Int("Consume_SP");
        p.Gold -= row.Int("Consume_Gold");
        slots[slot] = skillId;
        return BuySkillReply(p, c, skillId);
    }

    private static JObject BuySkillReply(PlayerState p, PlayerState.Character c, int skillId)
    {
        // JsonBuySkill: the character, the skill bought, the gold and skill points left.
        JObject o = Ok();
        o["GUID"] = c.Guid;
        o["SkillID"] = skillId;
        o["Gold"] = p.Gold;
        o["SP"] = c.SkillPoint;
        return o;
    }

    /// <summary>
    /// Takes one skill reset ticket and forgets every attribute level of the character, giving back the Consume_SP
    /// of each level learned (the gold spent is not given back: the reply has no gold).
    /// </summary>
    private JObject ResetSkills(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        PlayerState.Character c = p.FindCharacter(ctx.Form("CharacterGUID"));
        if (c == null)
        {
            return Error("Invalid character");
        }
        PlayerState.Item ticket = p.Items.Find(i => i.ItemId == SkillResetItemId && i.Count > 0);
        if (ticket == null)
        {
            return Error("not enough item");
        }
        int points = 0;
        foreach (int[] slots in c.Skills.Values)
        {
            for (int i = 0; i < slots.Length; ++i)
            {
                for (int id = slots[i]; id > 0; id -= 1)
                {
                    DataTables.Row row = AttributeSkillRow(c.Class, id);
                    if (row == null)
                    {
                        break;
                    }
                    points += row.Int("Consume_SP");
                    if (row.Int("Skill_Level") <= 1)
                    {
                        break;
                    }
                }
                slots[i] = 0;
            }
        }
        if (points == 0)
        {
            return Error("no skill level to reset");
        }
        ticket.Count -= 1;
        c.SkillPoint += points;
        // JsonSkillReset: the character, its skill points now, the ticket stack, its skills.
        JObject o = Ok();
        o["GUID"] = c.Guid;
        o["NewSkillPoint"] = c.SkillPoint;
        o["UpdatedItem"] = PlayerState.ItemJson(ticket);
        JArray skills = new JArray();
        foreach (KeyValuePair<int, int[]> skill in c.Skills)
        {
            // JsonSkillData: the base skill and its (now empty) attribute slots.
            JObject s = new JObject();
            s["BaseSkillID"] = skill.Key;
            JArray attributes = new JArray();
            foreach (int id in skill.Value)
            {
                JObject a = new JObject();
                a["AttributeSkillID"] = id;
                a["AttributeSkillLevel"] = 0;
                attributes.Add(a);
            }
            s["AttributeSkillData"] = attributes;
            skills.Add(s);
        }
        o["SkillData"] = skills;
        return o;
    }

    // ---- skill training --------------------------------------------------------------------

    /// <summary>The SkillTrainingTable rows of a class (the class column holds CharacterClassType's name).</summary>
    private List<string[]> TrainingRows(int cls)
    {
        return _tables.Cells("SkillTrainingTable").FindAll(r => r.Length > 5 && TrainingClassId(r[1]) == cls);
    }

    /// <summary>The classes of the training table, in its order.</summary>
    private List<int> TrainingClasses()
    {
        List<int> classes = new List<int>();
        foreach (string[] r in _tables.Cells("SkillTrainingTable"))
        {
            int cls = r.Length > 5 ? TrainingClassId(r[1]) : 0;
            if (cls != 0 && !classes.Contains(cls))
            {
                classes.Add(cls);
            }
        }
        return classes;
    }

    private static int TrainingClassId(string name)
    {
        switch (name.ToUpperInvariant())
        {
            case "WARRIOR": return 101;
            case "ARCHER": return 201;
            case "CLERIC": return 301;
            case "SORCERESS": return 401;
        }
        return 0;
    }

    private static JObject TrainingInfoJson(PlayerState p, int cls, List<string[]> rows)
    {
        // JsonTrainingInfo: the class and one JsonSkillTraining per row of its table.
        JObject info = new JObject();
        info["ClassID"] = cls;
        JArray list = new JArray();
        foreach (string[] r in rows)
        {
            int uniqueId = int.Parse(r[0]);
            bool[] state;
            p.Trainings.TryGetValue(uniqueId, out state);
            JObject t = new JObject();
            t["UniqueID"] = uniqueId;
            t["IsCompleted"] = state != null && state[0];
            t["IsRewarded"] = state != null && state[1];
            list.Add(t);
        }
        info["SkillTraining"] = list;
        return info;
    }

    /// <summary>The player's training state of each class of the training table (one entry per class, as
    /// JsonSkillTrainingList holds it: the list is read once, at load, before a new account has characters).</summary>
    private JObject SkillTrainingList(Ctx ctx)
    {
        PlayerState p = ctx.Player;
        JObject o = Ok();
        JArray infos = new JArray();
        foreach (int cls in TrainingClasses())
        {
            infos.Add(TrainingInfoJson(p, cls, TrainingRows(cls)));
        }
        o["TrainingInfos"] = infos;
        return o;
    }

    /// <summary>The training screen reports a training performed: it is marked completed.</summary>
    private JObject UpdateSkillTraining(Ctx ctx)
    {
        return MarkTraining(ctx, 0, "already completed training", null);
    }

    /// <summary>A completed training's reward, its RewardDiaCount, is given once as paid diamonds (the screen adds
    /// it to the paid cash).</summary>
    private JObject ClearSkillTraining(Ctx ctx)
    {
        return MarkTraining(ctx, 1, "already rewarded", (p, row) => p.Cash += int.Parse(row[5]));
    }

    /// <summary>Marks a step (0: completed, 1: rewarded; a reward needs the training completed) of the request's
    /// training (ClassID, UniqueID) of a class the player has, gives what the step gives, and replies with the class's
    /// trainings.</summary>
    private JObject MarkTraining(Ctx ctx, int step, string already, Action<PlayerState, string[]> give)
    {
        int cls = ctx.FormInt("ClassID");
        int uniqueId = ctx.FormInt("UniqueID");
        List<string[]> rows = TrainingRows(cls);
        string[] row = rows.Find(r => int.Parse(r[0]) == uniqueId);
        if (!ctx.Player.Characters.Exists(c => c.Class == cls) || row == null)
        {
            return Error("Invalid training");
        }
        PlayerState p = ctx.Player;
        bool[] state;
        if (!p.Trainings.TryGetValue(uniqueId, out state))
        {
            state = new bool[2];
        }
        if (step > 0 && !state[0])
        {
            return Error("not completed training");
        }
        if (state[step])
        {
            return Error(already);
        }
        state[step] = true;
        p.Trainings[uniqueId] = state;
        if (give != null)
        {
            give(p, row);
        }
        JObject o = Ok();
        o["TrainingInfo"] = TrainingInfoJson(p, cls, rows);
        return o;
    }
}
