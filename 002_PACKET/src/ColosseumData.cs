
/// <summary>
/// Settings of one colosseum.
/// </summary>
public class ColosseumData
{
    /// <summary>
    /// Key under which ColosseumTable stores this row; a missing cell reads as 0.
    /// </summary>
    public int ColosseumID;
    public int PartyMemberLimit;
    public int MissionID;
    public int PvpListUpdateCoolTime;
    public int PvpListUpdateCostCount;
    public int MatchPvpListCount;
    public int BattleTimeLimit;
    public int PvpListResetCount;
}
