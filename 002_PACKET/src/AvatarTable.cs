/*
 * A plain record of one sheet row: ids, class and slot, rank, drop and gacha settings, prefab and
 * icon paths, option ids and prices. It has no logic of its own.
 */
using System.Collections.Generic;

/// <summary>
/// One costume of the AvatarData sheet.
/// </summary>
public class AvatarTable
{
    public int avatarID;
    public CharacterClassType equipClass;
    public CharacterAvatarParts equipSlotType;
    public int equipRank;
    public bool isRandomDrop;
    public int GachaRatio;
    public string nameStringId;
    public string setOptionType;
    public string item3dPrefabPath;
    public string itemUiPrefabPath;
    public string itemIconPath;
    public string hideOtherParts;
    public int fixedOptionID1;
    public int fixedOptionID2;
    public int fixedOptionID3;
    public int sellingPrice;
    public int sellingCrystalPriceMin;
    public int sellingCrystalPriceMax;
}
