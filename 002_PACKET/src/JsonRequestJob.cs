#region using

using System.Collections.Generic;

#endregion

/// <summary>
/// A single commission. Its two rewards follow the same numbered pattern as event rewards.
/// </summary>
public class JsonRequestJobData
{
    public string ID;
    public int RequestJobID;
    public string RequestJobName;
    public string ContentsType;
    public int ChaseChapterID;
    public int ChaseQuestID;
    public string TermsType;
    public string SubTermsType;
    public int TermsValue;
    public string TermsStringID;
    public int Count;
    public string RewardType1;
    public int RewardID1;
    public int RewardCount1;
    public string RewardType2;
    public int RewardID2;
    public int RewardCount2;
}

/// <summary>
///     의뢰 정보 요청
/// </summary>
public class JsonRequestJobList : PacketBase
{
    /// <summary>
    /// Renew dates arrive as strings and are not parsed here.
    /// </summary>
    public string NextRenewDate;
    public string LastRenewDate;
    /// <summary>
    /// RequestJobData and ReceivedJobData are separate lists of the same shape and can differ in
    /// content.
    /// </summary>
    public List<JsonRequestJobData> RequestJobData;
    public List<JsonRequestJobData> ReceivedJobData;
}

/// <summary>
///     의뢰 보상 받기 응답
/// </summary>
public class JsonRequestJobClear : AchievementData
{
    /// <summary>
    /// Declares success and err itself because it derives from AchievementData, not PacketBase.
    /// </summary>
    public bool success;
    public string err;
    public string NextRenewDate;
    public string LastRenewDate;
    public List<JsonRequestJobData> RequestJobData;
    public List<JsonRequestJobData> ReceivedJobData;
}

/// <summary>
///     전투외의 다른 시스템에서 의뢰 진행상황을 갱신하라고 요청할떄 사용합니다.
/// </summary>
public class JsonRequestJobUpdate
{
    /// <summary>
    ///     PackageShop
    ///     DiaShop
    ///     CrystalShop
    ///     GuildShop
    /// </summary>
    public string TermsType;

    /// <summary>
    ///     PackageA
    ///     PackageB
    ///     PackageC
    ///     Diamond
    ///     GetHeroEquipment
    ///     Exchange
    ///     Pickup
    ///     Gold
    /// </summary>
    public string SubTermsType;

    /// <summary>
    ///     실제로는 ch.TermsValue 에 일치하는 Item 을 체크해서 나온 갯수를 넣어줘야함.
    /// </summary>
    public int Count;

    /// <summary>
    ///     true : Count를 TermValue 갱신값으로 덮어쓰기 (ex.캐릭터 레벨)
    ///     false : 기존값에 Count 를 더해서 TermValue 갱신 (ex.아이템 제작을 몇회했는지)
    /// </summary>
    public bool Overwrite;
}

/// <summary>
///     의뢰 진행상황 갱신 응답
/// </summary>
public class JsonRequestJobUpdateReponse : PacketBase
{
    /// <summary>
    /// Only the received commissions come back after a progress update.
    /// </summary>
    public List<JsonRequestJobData> ReceivedJobData;
}
