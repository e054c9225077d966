using UnityEngine;

/// <summary>
/// One stat option of the item option sheet: the stat it raises and its value range. The kind of
/// any option id (stat, skill or trust option) is the table that holds it.
/// </summary>
public class ItemOptionTable
{
    public int optionId;
    public string option;
    public string optionNameId;
    public IntStatType optionAsIntStatType = IntStatType.None;
    public FloatStatType optionAsFloatStatType = FloatStatType.None;
    public string minValue;
    public string maxValue;
    public string burningMaxValue;
    public string growStep;
    // Jewel item of a socket option; 0 for other options.
    public int itemId;

    public bool IsIntStatType()
    {
        return optionAsIntStatType != IntStatType.None;
    }

    public bool IsFloatStatType()
    {
        return optionAsFloatStatType != FloatStatType.None;
    }

    public static bool IsStatOption(int optionId)
    {
        ItemTableList table = TableManager.instance.GetTable<ItemTableList>();
        return table != null && table.itemOptionTableList.ContainsKey(optionId);
    }

    public static bool IsSkillOption(int optionId)
    {
        SkillOptionTable table = TableManager.instance.GetTable<SkillOptionTable>();
        return table != null && table.GetSkillOptionData(optionId) != null;
    }

    public static bool IsTrustOption(int optionId)
    {
        TrustOptionTable table = TableManager.instance.GetTable<TrustOptionTable>();
        return table != null && table.GetTrustOptionData(optionId) != null;
    }

    /// <summary>
    /// The option text with its value: int stats as they are, float stats as percent. With
    /// isShowGem the jewel's name comes first.
    /// </summary>
    public void SetStringData(UILabel label, bool isShowGem = true)
    {
        string valueString;
        if (IsIntStatType())
        {
            valueString = minValue;
        }
        else
        {
            float value;
            float.TryParse(minValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
            valueString = string.Format("{0:0.0}", value * 100f);
        }

        string text = string.Format(TableManager.instance.GetStringData(optionNameId), valueString);
        if (isShowGem && itemId != 0)
        {
            EtcItemTable jewel = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(itemId);
            if (jewel != null)
                text = string.Format("{0} {1}", TableManager.instance.GetItemStringData(jewel.nameStringID), text);
        }

        label.text = text;
    }
}
