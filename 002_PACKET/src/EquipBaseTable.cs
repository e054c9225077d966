/*
 * Plain data holder for one equipment row, with no logic of its own. Each public field is filled
 * by the code that parses the sheet, and fields it never sets keep their C# defaults: 0, false or
 * null.
 */
using System.Collections.Generic;

/// <summary>
/// One equipment item of the EquipBaseData sheet.
/// </summary>
public class EquipBaseTable
{
    public int equipmentId;
    public CharacterClassType equipClass;
    public bool isBurningOptionItem;
    public CharacterEquipParts equipSlotType;
    public ElementalType elementalType;
    public int equipRank;
    public int maxLevel;
    public int maxGrade;
    public bool isEquip;
    public bool isMaked;
    public string nameStringId;
    public string growType;
    public string optionType;
    public int optionCount;
    public int promotionTargetID;
    public string equipPromotionID;
    public string breakRewardGroup;
    public string item3dPrefabPath;
    public string itemUiPrefabPath;
    public string itemIconPath;
    public string hideOtherParts;
    public int fixedOptionID;
    public int sellingPrice;
    public int sellingCrystalPriceMin;
    public int sellingCrystalPriceMax;
    public int supplyExp;
    public int legendaryOptionId;
    public string setOptionType;
    /// <summary>
    /// statType starts as a new instance, so a freshly made row never holds a null StatType unless
    /// something replaces it.
    /// </summary>
    public StatType statType = new StatType();
}
