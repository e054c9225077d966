using System.Collections.Generic;

/// <summary>
/// Limits of an equipment rank.
/// </summary>
public class RankInfoTable
{
    public int rank;
    public int maxGrade;
    public int maxRarity;
    public int socketCount;
}
