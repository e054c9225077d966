/*
 * Plain data holder for one row of the EtcItemData sheet, adding these fields to ItemTableData.
 * The name id that GiftListItem reads, nameStringID, is not declared here and comes through
 * ItemTableData.
 */
using System.Collections.Generic;

/// <summary>
/// One item of the EtcItemData sheet (materials, tickets, potions...).
/// </summary>
public class EtcItemTable : ItemTableData
{
    public int itemId;
    public int cashId;
    public int itemCategory;
    public ElementalType elementalType;
    public int rarity;
    public string _2DIcon;
    public string _2DIconFrame;
    public int itemClass;
    public int maxStackNumber;
    public int possessMaxLimit;
    public EtcItemUseType useType;
    public string gachaTable;
    public CharacterClassType useTypeTargetClass;
    public int useTypeValue;
    public string potionStatusEffectId;
    public float itemCoolTime;
    public int socketGoldCost;
    public string priceType;
    public int buyPrice;
    public bool isSellable;
    public int sellPrice_Gold;
}
