/*
 * Server status and leaderboard reply shapes. JsonChannelStatus and JsonRelayStatus report user
 * counts and relay endpoints. The ranking packets share RankingDataBase for rank and identity, and
 * carry either class rankings or arena rankings, each with a separate entry for the requesting
 * player.
 */
#region using

using System.Collections.Generic;

#endregion

/// <summary>
///     DailyMissionLib 에서 Client Bundle 버전, FieldServer 연결 상태조회
/// </summary>
public class JsonChannelStatus : PacketBase
{
    public int ChannelUserMax;
    public ChannelStatusData ChannelStatus;
}

public class ChannelStatusData
{
    public int USER_COUNT;
    public List<int> CHANNEL_USER_COUNT;
}

/// <summary>
///     DailyMissionLib 에서 Relay 서버 연결 상태조회 요청 응답
/// </summary>
public class JsonRelayStatus : PacketBase
{
    public List<RelayStatusData> RelayStatus;
}

public class RelayStatusData
{
    public int ID;
    public string IP;
    public int PORT;
    public int USER_COUNT;
    public int CHANNEL_COUNT;
    public string LATEST_ACTIVE_TIME;
}

public class RankingDataBase
{
    public int Ranking;
    public string UserID;
    public string Nickname;
}

/// <summary>
/// Extends the base rank, UserID and Nickname fields with one character's class, level and points.
/// </summary>
public class RankingCharacterData : RankingDataBase
{
    public string CharacterGUID;
    public int Class;
    public int Level;
    public int PromotionLevel;
    /// <summary>
    /// Points are long here, while QuestClearRankingCharacterData declares the same names as int.
    /// </summary>
    public long DefensivePoint;
    public long OffensivePoint;
}

/// <summary>
///     직업별 랭킹보드 Json
/// </summary>
public class JsonRankingTopClass : PacketBase
{
    public List<RankingCharacterData> RankingData;
    /// <summary>
    /// The caller's own entry travels apart from the RankingData list, in the same shape.
    /// </summary>
    public RankingCharacterData MyRankingData;
}

/// <summary>
///     전체 랭킹보드 Json
/// </summary>
public class JsonRankingTopClasses : PacketBase
{
    public List<RankingCharacterData> RankingData;
}

/// <summary>
/// Carries no fields of its own, only the inherited success and err.
/// </summary>
public class JsonRankingUpdateClasses : PacketBase
{
}

public class QuestClearRankingCharacterData
{
    public string CharacterGUID;
    public int DefensivePoint;
    public int OffensivePoint;
}

public class PvpPlayerSimpleData
{
    public string GUID;
    public string UserID;
    public string AccountName;
    public int AccountLevel;
    public string UserCode;
    public int BattleCount;
    public int WinCount;
}

public class PvpPlayerRankingData
{
    public int Ranking;
    public int BattlePoint;
    public int Grade;
    public PvpPlayerSimpleData PlayerData;
    /// <summary>
    /// Holds plain ints, unlike the object entries in RankingCharacterData.
    /// </summary>
    public List<int> CharacterData;
}

/// <summary>
///     아레나 랭킹보드 Json
/// </summary>
public class JsonPvpRankingTop100 : PacketBase
{
    public List<PvpPlayerRankingData> RankingData;
    public PvpPlayerRankingData MyRankingData;
}
