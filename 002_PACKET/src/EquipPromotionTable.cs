using System.Collections.Generic;

/// <summary>
/// Gold and materials of one equipment promotion.
/// </summary>
public class EquipPromotionTable
{
    public string equipPromotionID;
    public int promotionGoldCost;
    public int materialID_1;
    public int materialCount_1;
    public int materialID_2;
    public int materialCount_2;
    public int materialID_3;
    public int materialCount_3;
    public int materialID_4;
    public int materialCount_4;
}
