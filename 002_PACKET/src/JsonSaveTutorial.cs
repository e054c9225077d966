#region using


#endregion

/// <summary>
///     튜토리얼 완료 정보 저장 요청 데이터
/// </summary>
public class JsonSaveTutorial
{
    /// <summary>
    /// Steps are sent as one string, not a list.
    /// </summary>
    public string TutorialSteps;
}
