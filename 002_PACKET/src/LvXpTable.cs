using System.Collections.Generic;

/// <summary>
/// Experience of one account/character level. The sums are the experience needed to reach the level.
/// </summary>
public class LvXpTable
{
    public byte lvId;
    public byte accountLv;
    public int accountExp;
    public int sumAccountExp;
    public byte characterLv;
    public int characterExp;
    public int sumCharacterExp;
}
