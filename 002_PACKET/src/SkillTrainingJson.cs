using System.Collections.Generic;

/// <summary>
/// 클래스별 수행상태 정보 
/// </summary>
public class JsonSkillTraining
{
    /// <summary>
    /// UniqueID identifies the training entry; the two flags track whether it was completed and
    /// whether it was rewarded.
    /// </summary>
    public int UniqueID;
    public bool IsCompleted;
    public bool IsRewarded;
}

/// <summary>
/// 클래스별 수련 정보
/// </summary>
public class JsonTrainingInfo
{
    /// <summary>
    /// Training entries grouped by ClassID.
    /// </summary>
    public int ClassID;
    public List<JsonSkillTraining> SkillTraining;
}
/// <summary>
/// 수련 리스트 요청 응답
/// </summary>
public class JsonSkillTrainingList : PacketBase
{
    /// <summary>
    /// One entry per class.
    /// </summary>
    public List<JsonTrainingInfo> TrainingInfos;
}

/// <summary>
/// 수련 정보 요청 응답
/// </summary>
public class JsonSkillTrainingInfo : PacketBase
{
    /// <summary>
    /// Single-class version of the list.
    /// </summary>
    public JsonTrainingInfo TrainingInfo;
}
