#region using

using System;
using System.Collections.Generic;

#endregion

#region 길드정보

/// <summary>
/// Guild summary shared by most guild responses.
/// </summary>
public class JsonGuildData
{
    /// <summary>
    /// The guild id is CommonKeyType here, while request packets carry GuildID as a string; both
    /// refer to the same guild.
    /// </summary>
    public CommonKeyType GUID; //길드 GUID
    public PlayerKeyType CreaterID; //생성자 CharacterGUID
    public string Name; //길드명
    public string Comment; //길드 설명
    /// <summary>
    /// With true the master must approve each join request; with false applicants join at once.
    /// Note that JsonGuildCreate describes the flag the other way round.
    /// </summary>
    public bool AutoAccept; // 가입 승인 (true : 마스터가 가입 거절 가능 ,  false : 바로 가입)
    public int Policy; //활동방침 - 일반 / 초보 / ...
    public int Activity; //활동시간 (어느 요일대 / 시간대)
    public int Emblem; //길드 엠블렘
    public int Level; //길드 레벨
    public int Exp; //길드 경험치
    /// <summary>
    /// Exp counts toward MaxExp. For example, Exp 300 with MaxExp 1000 means 700 more points are
    /// needed for the next level.
    /// </summary>
    public int MaxExp; //이 길드 레벨이 다음 레벨로 가기위한 필요 경험치
    public int DonatePoint; //길드 전체 기부점수
    /// <summary>
    /// Comma-separated name:level pairs, e.g. "Bld_1:1,Bld_2:2" gives Bld_1 level 1 and Bld_2 level
    /// 2. Parse by splitting on ',' and then on ':'.
    /// </summary>
    public string Decoration; //길드 건물 레벨 정보 (문자열) ("Bld_1:1,Bld_2:2")
    public int MemberCount; //현재 길드원 수
}

/// <summary>
///     현재 유저가 가진 길드정보
/// </summary>
public class JsonMyGuildData : PacketBase
{
    /// <summary>
    /// When IsInGuild is false, Guild should not be relied on.
    /// </summary>
    public bool IsInGuild;
    public JsonGuildData Guild;
}

/// <summary>
///     길드 정보 리스트
/// </summary>
public class JsonGuildList : PacketBase
{
    /// <summary>
    ///     검색 타입 (Name or Tag)
    /// </summary>
    public string SearchType;

    /// <summary>
    ///     검색할때 필요한 조건  받아본 JsonGuildList 값 그대로 돌려주면 됩니다
    /// </summary> ///
    public string GuildID;

    /// <summary>
    /// Search filters. The misspelled field names are JSON keys and must stay.
    /// </summary>
    public string GuildName;
    public int GuildTagActiviey;
    public int GuildTagPolicy;
    public bool GuildAutoAccept;

    public List<JsonGuildData> GuildData;
}
#endregion

#region 길드 만들기

/// <summary>
///     길드 생성요청
/// </summary>
public class JsonGuildCreate : PacketBase
{
    /// <summary>
    ///     2-12 글자 (%^&* 외 특수문자 불가능)
    /// </summary>
    public string GuildName;

    /// <summary>
    /// Tag field names follow the same misspelling as in JsonGuildList, because they are matched by
    /// JSON key.
    /// </summary>
    public string GuildComment;
    public int GuildEmblem;
    public int GuildTagActiviey;

    public int GuildTagPolicy;

    // 바로가입-false , 가입 승인 -true
    public bool GuildAutoAccept;

    // 길드를 만드는데에 소모한 골드 (끌어쓰기 허용)
    public int Gold;

    //길드를 만드는데에 소모한 다이아 (끌어쓰기 허용)
    public int Cash;
    /// <summary>
    /// Free_cash is the free-currency balance returned alongside Cash.
    /// </summary>
    public int Free_cash;

    /// <summary>
    ///     생성된 길드 정보
    /// </summary>
    public JsonGuildData Guild;
}
#endregion

#region 길드정보_업데이트

/// <summary>
///     길드 Name , Emblem 변경에 대한 응답처리
/// </summary>
public class JsonGuildUpdate_Name_Emblem : PacketBase
{
    /// <summary>
    /// Request fields are echoed back; the authoritative result is in Guild.
    /// </summary>
    public string GuildID;
    public string GuildName;
    public int GuildEmblem;

    /// <summary>
    ///     성공실패를 받으면 받아온 Guild 정보로 values 를 덮어씌우면 됩니다
    /// </summary>
    public JsonGuildData Guild;

    /// <summary>
    ///     변경에 의해 처리된 처리처 유저정보 (신규 보유캐쉬)
    /// </summary>
    public int Cash;

    /// <summary>
    /// Free_cash and Gold are returned as new balances, like Cash.
    /// </summary>
    public int Free_cash;
    public int Gold;
}

/// <summary>
///     길드 체계 내부 Comment, Tag , 가입정책 변경에 대한 응답처리
/// </summary>
public class JsonGuildUpdate_Setting : PacketBase
{
    public string GuildID;

    /// <summary>
    ///     댓글/Tag/정책 의 경우  전부 숫자로 보내고 받습니다
    ///     성공실패를 받으면 받아온 Guild 정보로 values 를 덮어씌우면 됩니다
    /// </summary>
    public string GuildComment;

    /// <summary>
    /// The field is spelled correctly here, unlike GuildTagActiviey elsewhere, so each packet must
    /// keep its own spelling.
    /// </summary>
    public int GuildTagActivity;
    public int GuildTagPolicy;
    /// <summary>
    /// Sent as an int here, but stored as a bool in JsonGuildData; converting between the two is
    /// the caller's job.
    /// </summary>
    public int GuildAutoAccept;
    /// <summary>
    /// On either result, overwrite local guild data from this object.
    /// </summary>
    public JsonGuildData Guild;
}

/// <summary>
///     길드 체계 내부Comment, Tag , 가입정책 변경에 대한 응답처리
/// </summary>
public class JsonGuildDestroy : PacketBase
{
    /// <summary>
    /// Only the guild id is sent and echoed.
    /// </summary>
    public string GuildID;
}
#endregion

#region 길드멤버

/// <summary>
///     길드원 정보
/// </summary>
public class JSonGuildMemberData
{
    /// <summary>
    /// The membership GUID is a string, separate from PlayerID, which identifies the character.
    /// </summary>
    public string GUID; // 멤버들 GUID
    public PlayerKeyType PlayerID; // 멤버 캐릭터GUID
    public string UserID; // 멤버 UserID
    public string NickName; // 닉네임
    public int Level; // 캐릭터 레벨
    public string MainCharacterType; // 메인 캐릭터 Class
    public int DonatePoint; // 개인 길드 총 기부점수 
    /// <summary>
    /// Role is a string.
    /// </summary>
    public string Role; // 역할 
    /// <summary>
    /// LastBoxDate is the date of the member's last guild box claim; LatestActiveTime is the last
    /// access time.
    /// </summary>
    public string LastBoxDate; // 마지막 수령일
    public string LatestActiveTime; // 접속 정보 
}

/// <summary>
///     JsoN정보를 모든 string 으로 수정
/// </summary>
public class JsonGuildMemberList : PacketBase
{
    /// <summary>
    /// The member list is sent along with the guild it belongs to.
    /// </summary>
    public string GuildID;

    public List<JSonGuildMemberData> GuildMemberData;
}
#endregion

#region 길드멤버 개별

/// <summary>
///     길드 멤버 정보
/// </summary>
public class JsonGuildMember : PacketBase
{
    /// <summary>
    /// Response for a single member, using the same shape as a list entry.
    /// </summary>
    public string GuildID;
    public JSonGuildMemberData GuildMemberData;
}
#endregion

#region 길드 가입요청

/// <summary>
///     길드 가입요청의 요청자 정보
/// </summary>
public class JsonGuildJoinRequestData
{
    /// <summary>
    /// GUID identifies the join request itself; PlayerID identifies the applicant's character.
    /// </summary>
    public string GUID;
    public PlayerKeyType PlayerID;
    public string NickName;
    public int Level;
    public string MainCharacterType;
}

/// <summary>
///     길드마스터에게 현재 가입요청중인 요청자 리스트 정보 전달
/// </summary>
public class JsonGuildJoinRequestList_Master : PacketBase
{
    /// <summary>
    /// Pending applicants for the master's guild.
    /// </summary>
    public string GuildID;
    public List<JsonGuildJoinRequestData> RequestData;
}

/// <summary>
///     플레이어 JSon 에 보낼 가입요청 리스트 정보
/// </summary>
public class JsonGuildJoinRequestList_Player : PacketBase
{
    /// <summary>
    /// Guilds the player has applied to.
    /// </summary>
    public List<JsonGuildData> GuildData;
}

/// <summary>
///     지원요창에 대한 응답
/// </summary>
public class JsonGuildJoinRequest : PacketBase
{
    /// <summary>
    /// Status is a string even though its summary describes it as true/false.
    /// </summary>
    public string GuildID;

    /// <summary>
    ///     false :  사용자가 가입지원 , true : 아직 처리되지 않은 가입지원건 거절
    /// </summary>
    public string Status;

    /// <summary>
    /// Ban time is carried as a string.
    /// </summary>
    public string ban_time;
}

/// <summary>
///     가입요청을 취소하는 경우의 정보
/// </summary>
public class JsonGuildJoinRequestCancel : PacketBase
{
    /// <summary>
    /// Identifies the guild whose request is cancelled.
    /// </summary>
    public string GuildID;
}

/// <summary>
///     길드마스터에게 자신의 길드에 current Idx 위치의 길드원이 가입요청 하였다는 정보 전달
/// </summary>
/// 
public class JsonGuildJoinAccept : PacketBase
{
    public string GuildID;
    /// <summary>
    /// Typed as long, unlike the PlayerKeyType PlayerID used by the other guild packets.
    /// </summary>
    public long PlayerID;
    /// <summary>
    /// The accepted player's new member record.
    /// </summary>
    public JSonGuildMemberData GuildMember;
}

/// <summary>
///     거절 요청에 대한 응답
/// </summary>
public class JsonGuildJoinReject : PacketBase
{
    /// <summary>
    /// Identifies the rejected applicant.
    /// </summary>
    public string GuildID;
    public PlayerKeyType PlayerID;
}
#endregion

#region 길드 마스터에 의한 인원 조정요청

/// <summary>
///     추방요청전달
/// </summary>
public class JsonGuildKickMember : PacketBase
{
    /// <summary>
    /// The kicked player is named by KickPlayerID, not PlayerID.
    /// </summary>
    public string GuildID;
    public PlayerKeyType KickPlayerID;
}

/// <summary>
///     길드에서 탈퇴요청
/// </summary>
public class JsonGuildLeftGuild : PacketBase
{
    /// <summary>
    /// Leaving only needs the guild id.
    /// </summary>
    public string GuildID;
}

/// <summary>
///     마스터 날리기
/// </summary>
public class JsonGuildChangeMaster : PacketBase
{
    /// <summary>
    ///     길드 정보
    /// </summary>
    public string GuildID;

    /// <summary>
    ///     마스터를 교체하고 싶은 유저의 CharacterGUID
    /// </summary>
    public PlayerKeyType PlayerID;
    /// <summary>
    /// Both member records are returned so the two roles can be updated locally without another
    /// request.
    /// </summary>
    public JSonGuildMemberData OldMaster;
    public JSonGuildMemberData NewMaster;
}

/// <summary>
///     마스터가 부마스터 임명/해임
/// </summary>
public class JsonGuildChangeViceMaster : PacketBase
{
    /// <summary>
    ///     길드 정보
    /// </summary>
    public string GuildID;

    /// <summary>
    ///     유저 CharacterGUID
    /// </summary>
    public PlayerKeyType PlayerID;
    /// <summary>
    /// The member record after the appointment.
    /// </summary>
    public JSonGuildMemberData GuildMember;
}

/// <summary>
/// Same shape as JsonGuildChangeViceMaster, used for dismissal.
/// </summary>
public class JsonGuildDismissViceMaster : PacketBase
{
    /// <summary>
    ///     길드 정보
    /// </summary>
    public string GuildID;

    /// <summary>
    ///     유저 CharacterGUID
    /// </summary>
    public PlayerKeyType PlayerID;
    /// <summary>
    /// The member record after the dismissal.
    /// </summary>
    public JSonGuildMemberData GuildMember;
}
#endregion

#region 길드기부

/// <summary>
/// Declares success and err itself instead of deriving from PacketBase. Guild and GuildMember
/// return the updated totals after the donation.
/// </summary>
public class JsonGuildDonate
{
    public string GuildID;
    public int Count;
    public bool success;
    public JsonGuildData Guild;
    public JSonGuildMemberData GuildMember;

    /// <summary>
    ///     본인 음식 기부횟수
    /// </summary>
    public int DonateCount;

    /// <summary>
    /// DonateItem gives the item and count involved in the donation.
    /// </summary>
    public JsonDonateItem DonateItem;
    public string err;
}

/// <summary>
/// Item entry given with a donation.
/// </summary>
public class JsonDonateItem
{
    public string GUID;
    public int ItemID;
    public int ItemCount;
}
#endregion

#region 길드웨이브

/// <summary>
/// Response to a guild box claim; AchievementData is the base.
/// </summary>
public class JsonGuildBox : AchievementData
{
    public JSonGuildMemberData GuildMember;

    /// <summary>
    ///     수령한 GuildBoxID 리스트
    /// </summary>
    public List<int> ReceivedGuildBox;

    /// <summary>
    /// Bonus hero points granted with the claim.
    /// </summary>
    public int BonusHeroPoint;
}
#endregion

#region 길드상점

/// <summary>
///     길드상점 개별 정보
/// </summary>
public class GuildShopData
{
    /// <summary>
    ///     플레이어가 가지고 있는 상품 중 Unique
    /// </summary>
    public int UniqueID;

    /// <summary>
    /// ShopId is an int here, while period and colosseum shop items use string ids.
    /// </summary>
    public int ShopId;
    public string RewardType;
    public int RewardID;
    public int RewardCount;
    public int BuyPrice;
    /// <summary>
    /// CanBuy comes from the server; BuyCount against Buylimit is sent alongside it.
    /// </summary>
    public bool CanBuy;

    /// <summary>
    ///     1 : 골드 , 2 : 캐쉬
    /// </summary>
    public int PriceType;

    /// <summary>
    /// The key is Buylimit with a lowercase l.
    /// </summary>
    public int Buylimit;
    public int BuyCount;
}

/// <summary>
///     길드상점  정보
/// </summary>
public class JsonGuildShopList
{
    public bool success;

    /// <summary>
    ///     정해진 리셋시간 전에 새로고침 가능 횟수(DB 테이블 참조)
    /// </summary>
    public int ShowItemCount;

    /// <summary>
    /// Hero point cost shown for a renew.
    /// </summary>
    public int RenewHeroPoint;

    /// <summary>
    ///     상점 리스트 다음 리셋시간(일)
    /// </summary>
    public string NextResetTime;

    /// <summary>
    ///     상점 리스트 마지막 리셋시간(일)
    /// </summary>
    public string LastResetTime;

    /// <summary>
    /// Items in the guild shop list.
    /// </summary>
    public List<GuildShopData> ShopList;
    
    public string err;
}
#endregion

#region 기간제 상점

/// <summary>
/// Item owned for a limited time; StartTime and EndTime default to empty strings, not null.
/// </summary>
public class PermanentItemData
{
    public string PermanentType;
    /// <summary>
    /// Cache for permanentItemType; it is not serialized as a key because it is private.
    /// </summary>
    private PermanentItemType _permanentItemType;
    public int ItemID;
    public int Count;
    public string NameStringID;
    public string _2DIcon;
    public string _2DIconFrame;
    public string TableName;
    public string StartTime = string.Empty;
    public string EndTime = string.Empty;

    public PermanentItemType permanentItemType
    {
        get
        {
            // Parses on first read, ignoring case. If the parsed value equals the enum default,
            // the cache test fails and parsing repeats on every read. Enum.Parse throws when
            // PermanentType is null or not a member name.
            if (_permanentItemType == default(PermanentItemType))
                _permanentItemType = (PermanentItemType)Enum.Parse(typeof(PermanentItemType), PermanentType, true);

            return _permanentItemType;
        }
    }
}

/// <summary>
/// Period shop item; its ids and times are strings.
/// </summary>
public class PeriodShopData
{
    public string PermanentType;
    private PermanentItemType _permanentItemType;
    public string ShopId;
    public string RewardType;
    public int RewardID;
    public int RewardCount;
    public int BuyPrice;
    public int Buylimit;
    public int BuyCount;
    public string NameStringID;
    public string _2DIcon;
    public string _2DIconFrame;
    public string TableName;
    public string PackageItemID;
    public string StartTime;
    public string EndTime;

    public PermanentItemType permanentItemType
    {
        get
        {
            // A null or empty type maps to None without calling Enum.Parse, so that case cannot
            // throw.
            if (string.IsNullOrEmpty(PermanentType))
                return PermanentItemType.None;

            // Parses again on every read; the field only holds the latest result. An unknown name
            // still makes Enum.Parse throw.
            _permanentItemType = (PermanentItemType)Enum.Parse(typeof(PermanentItemType), PermanentType, true);
            return _permanentItemType;
        }
    }
}

/// <summary>
/// PriceItemId names the item used as currency for the whole period shop.
/// </summary>
public class JsonPeriodShopInfo
{
    public bool success;
    public string err;
    public int PriceItemId;
    public string StartTime;
    public string EndTime;
    public List<PeriodShopData> PeriodShopList;
}
#endregion

#region 콜로세움 상점

/// <summary>
/// Unlike the period shop, permanentItemType here is a plain field filled straight from JSON.
/// </summary>
public class ColosseumShopDataItem
{
    public string ShopId;
    public string ItemVersion;
    public string RewardType;
    public int RewardID;
    public int RewardCount;
    public int BuyPrice;
    public int Buylimit;
    public int BuyCount;
    public string NameStringID;
    public string _2DIcon;
    public string _2DIconFrame;
    public string TableName;
    public string PackageItemID;
    public string StartTime;
    public string EndTime;
    public PermanentItemType permanentItemType;
}

public class JsonColosseumShopInfo
{
    public bool success;
    public string err;
    public List<ColosseumShopDataItem> ColosseumShopData;
}

public class JsonBuyColosseumShopItem
{
    public bool success;
    public string err;
    /// <summary>
    /// HonorMedal is the medal balance returned after the purchase.
    /// </summary>
    public int HonorMedal;
    public List<PermanentItemData> PermanentData;
}
#endregion

#region 인벤토리 상점

/// <summary>
/// One inventory type group; the JSON key List must keep that name.
/// </summary>
public class InventoryTypeList
{
    public List<InventoryShopInfo> List;
}

public class JsonInventoryShopInfo
{
    public List<InventoryTypeList> InventoryShopList;
    public string ShopType;
}

/// <summary>
/// Balances and the result status are returned in the underscore-prefixed fields.
/// </summary>
public class JsonInventoryShop
{
    public int _shopid;
    public string _inventoryType;
    public int _crystal;
    public int _cash;
    public int _free_cash;
    public int _gold;
    public int _status;
    public string _msg;
    public List<JsonItem> ItemDataList;
    public JsonBuyinventory Buyinventory;
}
#endregion

#region 상점 구매

/// <summary>
/// Adds the HeroPoint balance to the refreshed shop list.
/// </summary>
public class JsonRenewGuildShopList : JsonGuildShopList
{
    public int HeroPoint;
}

/// <summary>
/// Declares success itself because AchievementData is the base.
/// </summary>
public class JsonBuyGuildShopItem : AchievementData
{
    public bool success;
    public string LastResetTime;
    public List<GuildShopData> ShopList;
    public JsonRandomBoxInfo RandomBoxInfo;
}

/// <summary>
/// Returns owned period items and the character data together.
/// </summary>
public class JsonBuyPeriodShopItem : AchievementData
{
    public bool success;
    public string err;
    public List<PermanentItemData> PermanentData;
    public List<JsonCharacter> CharacterData;
}

public class JsonGetPermanentItem
{
    public bool success;
    public string err;
    public List<PermanentItemData> PermanentData;
}
#endregion
