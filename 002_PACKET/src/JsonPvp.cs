#region using

using System.Collections.Generic;

#endregion

/// <summary>
///     PVP 다른플레이어 정보
/// </summary>
public class PvpTargetPlayerData : JsonPVPPlayer
{
    /// <summary>
    /// Adds points, grade and status to the opponent's player data.
    /// </summary>
    public int BattlePoint;
    public int Grade;
    public string Status;
}

/// <summary>
///     PVP 히스토리 정보
/// </summary>
public class PvpHistoryData
{
    /// <summary>
    /// One past battle: opponent nickname, result string and the points earned.
    /// </summary>
    public string targetNickName;
    public string battleResult;
    public int earnPoint;
}

/// <summary>
///     이전 시즌 정보
/// </summary>
public class PvpPrevInfo
{
    public int PrevRanking;
    public int PrevScore;
    public int PrevBattleCount;
    public int PrevWinCount;
    public int PrevGrade;
    /// <summary>
    /// Colosseum id of the previous season.
    /// </summary>
    public int ColosseumID;
}

/// <summary>
///     PVP 정보 요청에대한 응답
/// </summary>
public class JsonPvpGetMyInfo : PacketBase
{
    /// <summary>
    /// Current season figures; Score, BattleCount and WinCount count within the season.
    /// </summary>
    public int Ranking;
    public int Score;
    public int BattleCount;
    public int WinCount;
    public int Grade;
    public string NextRenewDate;
    public string LastRenewDate;
    /// <summary>
    /// The key is LastHIstory with a capital I, and the field must keep it.
    /// </summary>
    public List<PvpHistoryData> LastHIstory;
    public List<PvpTargetPlayerData> TargetPlayerData;
}

/// <summary>
///     대전 상대 갱신 응답
/// </summary>
public class JsonPvpTargetRenew : PacketBase
{
    public string LastRenewDate;
    public string NextRenewDate;
    public int Cash;
    /// <summary>
    /// The key is Free_Cash with a capital C, unlike Free_cash in the guild packets.
    /// </summary>
    public int Free_Cash;
    public List<PvpTargetPlayerData> TargetPlayerData;
}

/// <summary>
///     특정대상과 PVP 시작요청전문
/// </summary>
public class JsonPvpStart : PacketBase
{
    /// <summary>
    ///     서버에 저장된 현재 PVP 키
    /// </summary>
    public string PVPKey;

    /// <summary>
    /// Opponent data for the match that is starting.
    /// </summary>
    public PvpTargetPlayerData PartyData;
}

/// <summary>
///     서버에서 받은 보상 데이터
/// </summary>
public class PvpRewardRawData
{
    /// <summary>
    /// Raw reward triple as the server sent it.
    /// </summary>
    public string RewardType;
    public int RewardID;
    public int RewardCount;
}

/// <summary>
///     PVP 시작요청에대한 응답
/// </summary>
public class JsonPvpEnd : QuestResult
{
    /// <summary>
    /// Extends QuestResult with the updated arena rank, score, grade and rewards.
    /// </summary>
    public int Ranking;
    public int Score;
    public int Grade;
    public List<PvpRewardRawData> RewardRawData;
}

/// <summary>
/// Pvp 티어 테스트 정보
/// </summary>
public class JsonPvpTierTestInfo : PacketBase
{
    /// <summary>
    /// 티어 테스트 필요 여부
    /// </summary>
    public bool NeedTest;

    /// <summary>
    /// 승패 기록 히스토리
    /// </summary>
    public List<bool> BattleHistory;

    /// <summary>
    /// 대전 요청할 상대 정보
    /// </summary>
    public PvpTargetPlayerData NextTarget;
}

/// <summary>
/// Pvp 티어 테스트 시작에 대한 응답
/// </summary>
public class JsonPvpTierTestStart : PacketBase
{
    /// <summary>
    /// 상대방 데이터
    /// </summary>
    public PvpTargetPlayerData PartyData;
}

/// <summary>
/// PvP 전체 상태 확인
/// </summary>
public class JsonPvpState : PacketBase
{
    /// <summary>
    /// Open : 입장가능  Ended : 입장 불가능  Calculate : 결과 정산중
    /// </summary>
    public string PvPStatus;

    /// <summary>
    /// 다음 시즌 시작 일시
    /// </summary>
    public string NextSeasonOffDate;

    /// <summary>
    /// (컨텐츠가 닫힌경우) 결과 정산시작 일시
    /// </summary>
    public string CalculateStart;

    /// <summary>
    /// (컨텐츠가 닫힌경우) 결과 정산종로 일
    /// </summary>
    public string CalculateEnd;

    /// <summary>
    /// 이전 시즌 정보 (Status == Open 인 경우에만 표시)
    /// </summary>
    public PvpPrevInfo PrevInfo;
}
