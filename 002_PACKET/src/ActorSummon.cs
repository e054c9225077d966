/// <summary>
/// Summons monsterId at frameStart, placed by summonPositionType with a random offset and turn.
/// areaType 0 summons a monster, otherwise an area actor. Int fields are 0/1 flags except where
/// named as values.
/// </summary>
public class ActorSummon : ActorFrameEvent
{
    public string monsterId = string.Empty;
    public int areaType;
    public string customAi = string.Empty;
    public string customAnimation = string.Empty;
    public ActionKind summonAnimation = ActionKind.LAST;
    public string trustCondition = string.Empty;

    public SummonPositionType summonPositionType = SummonPositionType.Summoner;
    public int designationAreaId;
    public float offsetMinX;
    public float offsetMaxX;
    public float offsetMinZ;
    public float offsetMaxZ;
    public int rotateMinY;
    public int rotateMaxY;

    public int useSummonerLevel;
    public int useSelfStat;
    public int dontDestroyOnLoad;
    public int transferMissionInfo;
    public int keepHpRate;
    public int clampPosition;
    public int clampRotate;
    public float duration;
    public int ownBySummoner;
    public int useReviveWait;
    public int shareTeamTarget;
}
