using System.Collections.Generic;

/// <summary>
/// Rarity-up materials of one rarity, by equipment rank.
/// </summary>
public class RarityIngredientTable
{
    public int rarity;
    public Dictionary<int, RarityIngredientInfo> dicReinforceStoneCountRank = new Dictionary<int, RarityIngredientInfo>();
}
