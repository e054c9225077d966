/*
 * StatType gathers stat values from name and value text: each name is parsed into IntStatType or
 * FloatStatType and stored in the matching dictionary, and a missing stat reads as zero.
 * AddStatType inserts a stat once and records its name, while UpdateStatType adds onto what is
 * already there. BaseStat holds fixed-size stat arrays and maps each stat enum to a text id for
 * localized lookup; PlayerStat extends it with class, level and skill fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatType
{
    public Dictionary<IntStatType, int>     intStatType     = new Dictionary<IntStatType, int>();
    public Dictionary<FloatStatType, float> floatStatType   = new Dictionary<FloatStatType, float>();
    /// <summary>
    /// Names accepted by AddStatType, in call order; UpdateStatType does not add to this list.
    /// </summary>
    public List<string>                     addTypeList     = new List<string>();

    public void Clear()
    {
        intStatType.Clear();
        floatStatType.Clear();

        addTypeList.Clear();
    }

    public int GetIntStat(IntStatType type)
    {
        // An absent stat reads as 0, so callers cannot tell it apart from a stored zero.
        if (intStatType.ContainsKey(type))
        {
            return intStatType[type];
        }

        return 0;
    }

    public float GetFloatStat(FloatStatType type)
    {
        if (floatStatType.ContainsKey(type))
        {
            return floatStatType[type];
        }

        return 0f;
    }

    /// <summary>
    /// The int enum is tried first, so a name defined in both enums is stored as an int. A name in
    /// neither enum is ignored: nothing is stored, value is unchanged and the name is not listed.
    /// </summary>
    public void AddStatType(string type, ref string value)
    {
        IntStatType intType = FindIntStatType(type);
        if (intType != IntStatType.None)
        {
			int result = 0;
			// Bad int text is logged and 0 is still stored.
			if (int.TryParse(value, out result) == false)
			{
				GLog.Debug.LogError.Invoke(string.Format("ERROR! AddStatType int.Parse: intType = {0}, str = {1}", intType, value));
			}

            // Dictionary.Add throws on a duplicate key, so each stat can be added only once
            // between Clear calls.
            intStatType.Add(intType, result);
            addTypeList.Add(type);
            return;
        }

        FloatStatType floatType = FindFloatStatType(type);
        if (floatType != FloatStatType.None)
        {
            // Float text is read with the invariant culture, so "0.25" always means a quarter;
            // unparsable text throws.
            float result = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            floatStatType.Add(floatType, result);
            // The caller's string is rewritten as a percentage, "0.25" becoming "25", formatted
            // with the current culture.
            value = (result * 100f).ToString();
            addTypeList.Add(type);
        }
    }

    /// <summary>
    /// Adds onto an existing stat instead of replacing it: a stored 10 plus "5" gives 15, and a
    /// missing stat starts at the parsed value. Returns false only when the name matches neither
    /// enum.
    /// </summary>
    public bool UpdateStatType(string type, string value)
    {
        IntStatType intType = FindIntStatType(type);
        if (intType != IntStatType.None)
        {
            // Unlike AddStatType, bad int text throws here, and int.Parse reads it with the
            // current culture.
            int result = int.Parse(value);
            if (intStatType.ContainsKey(intType))
            {                
                intStatType[intType] += result;
            }
            else
            {
                intStatType.Add(intType, result);
            }
            return true;
        }

        FloatStatType floatType = FindFloatStatType(type);
        if (floatType != FloatStatType.None)
        {
            float result = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            if (floatStatType.ContainsKey(floatType))
            {                
                floatStatType[floatType] += result;
            }
            else
            {
                floatStatType.Add(floatType, result);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Enum.Parse here is case-sensitive and also accepts numeric text, so "3" yields the value 3
    /// even when no member has it; any exception, null input included, maps to None.
    /// </summary>
    public static IntStatType FindIntStatType(string type)
    {
        IntStatType result;
        try
        {
            result = (IntStatType)System.Enum.Parse(typeof(IntStatType), type);
        }
        catch
        {
            result = IntStatType.None;
        }

        return result;
    }

    /// <summary>
    /// Follows the same parsing rules as FindIntStatType, for the float enum.
    /// </summary>
    public static FloatStatType FindFloatStatType(string type)
    {
        FloatStatType result;
        try
        {
            result = (FloatStatType)System.Enum.Parse(typeof(FloatStatType), type);
        }
        catch
        {
            result = FloatStatType.None;
        }

        return result;
    }
}

public class BaseStat
{
    /// <summary>
    /// Fixed lengths: any index above 21 or 71 throws.
    /// </summary>
    public int[]    _intStatType    = new int[22];
    public float[]  _floatStatType  = new float[72];

    /// <summary>
    /// Returns the display text for the id GetStatTextID builds, looked up in the table manager's
    /// string data.
    /// </summary>
    public static string GetStatText(IntStatType intStatType)
    {
        return TableManager.instance.GetStringData(GetStatTextID(intStatType));
    }

    /// <summary>
    /// MAX_HP and MAX_STA map to shortened ids, Status_HP and Status_STA; every other listed case
    /// matches the default, which puts Status_ before the enum name, so a member named Foo gives
    /// Status_Foo.
    /// </summary>
    public static string GetStatTextID(IntStatType intStatType)
    {
        switch (intStatType)
        {
            case IntStatType.MAX_HP:
                return "Status_HP";

            case IntStatType.MAX_STA:
                return "Status_STA";

            case IntStatType.Attack_Physical:
                return "Status_Attack_Physical";

            case IntStatType.Attack_Magical:
                return "Status_Attack_Magical";

            case IntStatType.Defense_Physical:
                return "Status_Defense_Physical";

            case IntStatType.Defense_Magical:
                return "Status_Defense_Magical";

            case IntStatType.StunAttack:
                return "Status_StunAttack";

            case IntStatType.PerSecond_HP_Regen:
                return "Status_PerSecond_HP_Regen";

            case IntStatType.PerSecond_Stamina_Regen:
                return "Status_PerSecond_Stamina_Regen";

            case IntStatType.PerSuccessfulAttack_SP_Regen:
                return "Status_PerSuccessfulAttack_SP_Regen";

            case IntStatType.PerMobKill_HP_Regen:
                return "Status_PerMobKill_HP_Regen";

            case IntStatType.PerMobKill_Stamina_Regen:
                return "Status_PerMobKill_Stamina_Regen";

            default:
                return string.Format("Status_{0}", intStatType.ToString());
        }
    }   

    public static string GetStatText(FloatStatType floatStatType)
    {
        return TableManager.instance.GetStringData(GetStatTextID(floatStatType));
    }

    /// <summary>
    /// Each listed case equals what the default branch builds from the enum name, so every float
    /// stat id is Status_ followed by that name.
    /// </summary>
    public static string GetStatTextID(FloatStatType floatStatType)
    {
        switch (floatStatType)
        {
            case FloatStatType.Attack_AllElementalDamage:
                return "Status_Attack_AllElementalDamage";

            case FloatStatType.Defense_AllElementalDamage:
                return "Status_Defense_AllElementalDamage";

            case FloatStatType.Attack_StrongMonster:
                return "Status_Attack_StrongMonster";

            case FloatStatType.Defense_StrongMonster:
                return "Status_Defense_StrongMonster";

            case FloatStatType.Resist_AllDebuff:
                return "Status_Resist_AllDebuff";

            case FloatStatType.DebuffTimeReduce:
                return "Status_DebuffTimeReduce";

            case FloatStatType.CriticalApplyRate:
                return "Status_CriticalApplyRate";

            case FloatStatType.CriticalDamageAddRate:
                return "Status_CriticalDamageAddRate";

            case FloatStatType.NormalAttackSpeedAddRate:
                return "Status_NormalAttackSpeedAddRate";

            case FloatStatType.PartsHPAttackBonus:
                return "Status_PartsHPAttackBonus";

            case FloatStatType.StaminaUse:
                return "Status_StaminaUse";

            case FloatStatType.Attack_ElementalFire:
                return "Status_Attack_ElementalFire";

            case FloatStatType.Attack_ElementalIce:
                return "Status_Attack_ElementalIce";

            case FloatStatType.Attack_ElementalWind:
                return "Status_Attack_ElementalWind";

            case FloatStatType.Attack_ElementalLight:
                return "Status_Attack_ElementalLight";

            case FloatStatType.Attack_ElementalDark:
                return "Status_Attack_ElementalDark";

            case FloatStatType.Defense_ElementalFire:
                return "Status_Defense_ElementalFire";

            case FloatStatType.Defense_ElementalIce:
                return "Status_Defense_ElementalIce";

            case FloatStatType.Defense_ElementalWind:
                return "Status_Defense_ElementalWind";

            case FloatStatType.Defense_ElementalLight:
                return "Status_Defense_ElementalLight";

            case FloatStatType.Defense_ElementalDark:
                return "Status_Defense_ElementalDark";

            case FloatStatType.Move_Speed:
                return "Status_Move_Speed";

            case FloatStatType.Move_SpeedRate:
                return "Status_Move_SpeedRate";

            case FloatStatType.DefensePhysicalPenetrate:
                return "Status_DefensePhysicalPenetrate";

            case FloatStatType.DefenseMagicalPenetrate:
                return "Status_DefenseMagicalPenetrate";

            case FloatStatType.SpecialAttackDamageRate:
                return "Status_SpecialAttackDamageRate";

            case FloatStatType.SkillDamageRate:
                return "Status_SkillDamageRate";

            case FloatStatType.Add_SP_Rate:
                return "Status_Add_SP_Rate";

            case FloatStatType.GoldBonusRate:
                return "Status_GoldBonusRate";

            case FloatStatType.ItemBonusRate:
                return "Status_ItemBonusRate";

            case FloatStatType.ExpBonusRate:
                return "Status_ExpBonusRate";

            default:
                return string.Format("Status_{0}", floatStatType.ToString());
        }
    }
}

public class PlayerStat : BaseStat
{
    public CharacterClassType   classType;
    public int                  promotionLevel;
    public int                  characterLevel;
    public float                effectScale;
    /// <summary>
    /// Starts at 0; the other fields keep their C# defaults until set.
    /// </summary>
    public int spSphereCount = 0;
    public int addSkillPoint;
    public int specialSkillID;
    public SpecialSkillType specialSkillType;
}
