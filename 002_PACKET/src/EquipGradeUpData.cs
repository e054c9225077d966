using System.Collections.Generic;

/// <summary>
/// Cost and chance of one grade-up step.
/// </summary>
public class EquipGradeUpData
{
    public int rank;
    public int grade;
    public float increaseWeight;
    public int needGold;
    public int ratio;
    public int materialItemId;
    public int materialItemCount;
    public int jellyCount;
    public string effectId;
}
