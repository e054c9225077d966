using System.Collections.Generic;

/// <summary>
/// Experience of one equipment level, per rarity.
/// </summary>
public class EquipExpTable
{
    public int equipLevel;
    public Dictionary<int, int> equipExpList = new Dictionary<int, int>();
    public Dictionary<int, int> equipSumExpList = new Dictionary<int, int>();
    public Dictionary<int, int> supplyExpBonusList = new Dictionary<int, int>();
}
