using System.Collections.Generic;

/// <summary>
/// Limits of an equipment rarity.
/// </summary>
public class RarityInfoTable
{
    public int rarity;
    public int maxLevel;
}
