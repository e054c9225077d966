#region using

#endregion

/// <summary>
///     미니게임 플레이여부 조회
/// </summary>
public class JsonMiniGameState
{
    /// <summary>
    /// This class and JsonCompleteMiniGame declare success and err directly rather than deriving
    /// from PacketBase.
    /// </summary>
    public bool success;

    /// <summary>
    ///     미니게임 플레이여부
    /// </summary>
    public bool CompleteMiniGame;

    /// <summary>
    ///     미니게임 보상을 받았는지 여부
    /// </summary>
    public bool RewardedMiniGame;

    public string err;
}

/// <summary>
///     미니게임 완료
/// </summary>
public class JsonCompleteMiniGame
{
    public bool success;
    public string err;
}
