#region using

using System.Collections.Generic;

#endregion

/// <summary>
/// Base for the friend packets that identify another player by FriendID.
/// </summary>
public class JsonFriendID : PacketBase
{
    public string FriendID;
}

/// <summary>
///     친구신청 취소
/// </summary>
public class JsonFriendCancel : JsonFriendID
{
}

/// <summary>
///     친구신청
/// </summary>
public class JsonFriendRequest : JsonFriendID
{
    /// <summary>
    ///     신청 or 취소에 대한 결과 (1이면 친구신청 끝, 0이면 취소한 상태)
    /// </summary>
    public int Status;
}

/// <summary>
///     친구 정보
/// </summary>
public class JsonFriendInfo : JsonFriendID
{
    public string UserID;

    /// <summary>
    ///     구버전에서는 본인 CharacterGUID 이지만 UserID 로 고정되므로 CharacterGUID 를 FriendGUID 로 확장
    /// </summary>
    public PlayerKeyType FriendGUID;

    /// <summary>
    /// CharacterClass, level and promotion describe the friend's displayed character.
    /// </summary>
    public int CharacterClass;
    public int CharacterLevel;
    public string AccountName;
    public string RequestTime;
    public int PromotionLevel;
}

/// <summary>
///     내 친구 정보
/// </summary>
public class JsonMyFriendInfo : JsonFriendInfo
{
    public int MainWeapon;
    public string UserCode;

    /// <summary>
    /// Alias of RequestTime with no storage of its own: setting either name changes both.
    /// </summary>
    public string LatestActiveTime
    {
        get { return RequestTime; }
        set { RequestTime = value; }
    }
}

/// <summary>
///     친구 입장수 요청
/// </summary>
public class JsonFellowFriend
{
    /// <summary>
    /// One record per fellow: FellowID and the last date recorded with them.
    /// </summary>
    public string FellowID;
    public string LastFellowDate;
}

/// <summary>
///     친구 입장수 요청
/// </summary>
public class JsonFellowRecord : PacketBase
{
    public List<JsonFellowFriend> FellowRecord;
}

/// <summary>
///     블랙리스트 정보
/// </summary>
public class JsonBlackListInfo
{
    /// <summary>
    /// Holds the same display fields as JsonMyFriendInfo, but LatestActiveTime is a real field
    /// here, not an alias.
    /// </summary>
    public string UserID;
    public string BlacklistID;
    public PlayerKeyType BlacklistGUID;
    public int CharacterClass;
    public int CharacterLevel;
    public int MainWeapon;
    public int PromotionLevel;
    public string AccountName;
    public string LatestActiveTime;
}

/// <summary>
/// Response to adding a player to the blacklist; it returns only the added entry.
/// </summary>
public class JsonBlackListAddedInfo : PacketBase
{
    public JsonBlackListInfo BlacklistPlayer;
}

/// <summary>
///     블랙리스트 정보,
/// </summary>
public class JsonBlackListInfoList : PacketBase
{
    public List<JsonBlackListInfo> Blacklist;
}

/// <summary>
///     친구요청 리스트
/// </summary>
public class JsonOutboundFriendRequest
{
    /// <summary>
    /// OutboundRequestList holds requests sent by this user; InboundRequestList holds requests
    /// received.
    /// </summary>
    public List<JsonFriendInfo> OutboundRequestList;
}

public class JsonInboundFriendRequest
{
    public List<JsonFriendInfo> InboundRequestList;
}

public class JsonFriendList
{
    /// <summary>
    /// Typed as JsonMyFriendInfo, so entries carry MainWeapon, UserCode and LatestActiveTime.
    /// </summary>
    public List<JsonMyFriendInfo> FriendList;
}

public class JsonRecommandFriendList
{
    /// <summary>
    /// The JSON key is RecommendList, spelled differently from the class name; the field name must
    /// stay as it is.
    /// </summary>
    public List<JsonMyFriendInfo> RecommendList;
}
