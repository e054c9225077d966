using System.Collections.Generic;

/// <summary>
/// Materials a rarity-up needs.
/// </summary>
public class RarityIngredientInfo
{
    public int draniumCount;
    public int metherCount;
}
