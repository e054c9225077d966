#region using

using System.Collections.Generic;

#endregion

/// <summary>
///     확성기 사용
/// </summary>
public class JsonLoudSpeaker
{
    /// <summary>
    /// Item changes after using the loudspeaker; this class has no err field.
    /// </summary>
    public bool success;
    public List<JsonItem> ItemData;
}

/// <summary>
///     유저의 모험치 정보
/// </summary>
public class JsonPlayerAP : PacketBase
{
    /// <summary>
    /// AdventurePoint against AdventurePointMax gives the current fill; the next, cooldown and
    /// regen fields time the recharge.
    /// </summary>
    public int AdventurePoint;
    public int AdventurePointMax;
    public int AdventurePointNext;
    public int AdventurePointCooltime;
    public string AdventurePointRegen;
}


/// <summary>
///     유저 닉네임 설정
/// </summary>
public class JsonUpdateNickname : PacketBase
{
    public List<JsonItem> ItemData;
}

/// <summary>
/// 닉네임 변경에 대한 설정
/// </summary>
public class JsonChangeNickname : PacketBase
{
    /// <summary>
    /// Time of the last nickname change, as a string.
    /// </summary>
    public string LastChangedAt;
}

/// <summary>
///     개인 장비 잠금 요청 정보
/// </summary>
public class JsonSetPlayerEquipmentLock
{
    /// <summary>
    ///     장비 잠금 등급(0-7, 기본값 7)
    /// </summary>
    public int LockRank;
}

/// <summary>
///     장비 배열로 묶어서 잠금요청
/// </summary>
public class JsonSetEquipmentLock
{
    /// <summary>
    /// Many pieces are locked in one request.
    /// </summary>
    public List<EquipData> EquipmentData;
}

/// <summary>
///     장비 배열로 묶어서 잠금요청
/// </summary>
public class JsonSetAvatarLock
{
    /// <summary>
    /// Avatar version of the bulk lock request.
    /// </summary>
    public List<AvatarData> AvatarData;
}
