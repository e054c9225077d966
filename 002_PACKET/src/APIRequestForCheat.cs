/*
 * Defines one request class per server endpoint, each derived from APIRequest. The constructor
 * sets uri to a fixed path and fills the param entries that endpoint expects, turning numbers,
 * flags and enums into text. When a reply arrives, Parse uses Newtonsoft.Json to turn its JSON
 * body into the typed response field, replacing any earlier value. HandleResponse in every class
 * here ends at once without yielding, so the reply stays in response for the caller to read. The
 * order of use is: construct, send through whatever consumes APIRequest, call Parse, then read
 * response, which stays null until Parse has run.
 */
using UnityEngine;
using System;
using System.Collections;
using Newtonsoft.Json;

#region ROOT
/// <summary>
/// Writes a guild board notice by sending the guild ID and the message text. Both strings go into
/// param unchanged, with no length or empty check here.
/// </summary>
public class PktGuildBoardNoticeWrite : APIRequest
{
    /// <summary>
    /// Holds the deserialized reply. It stays null until Parse runs, and each later Parse call
    /// overwrites it.
    /// </summary>
    public JsonGuildBoardNoticeWrite response;

    public PktGuildBoardNoticeWrite(string guildID, string messageText)
    {
        uri = "/guild/board/notice/write";
        param["GuildID"] = guildID;
        param["MessageText"] = messageText;
    }

    public override void Parse(string json)
    {
        // DeserializeObject throws a JsonException on malformed text and returns null for the
        // literal "null", so response can still be null after a reply.
        response = JsonConvert.DeserializeObject<JsonGuildBoardNoticeWrite>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        // The iterator finishes on its first MoveNext and does no work, so this request reacts to
        // the reply only through what Parse stored.
        yield break;
    }
}

/// <summary>
/// Refers to an existing notice by MessageID together with GuildID. The write request sends text
/// instead.
/// </summary>
public class PktGuildBoardNoticeCopy : APIRequest
{
    public JsonGuildBoardNoticeCopy response;

    public PktGuildBoardNoticeCopy(string guildID, string messageID)
    {
        // The path differs from the write request only in its last segment.
        uri = "/guild/board/notice/copy";
        param["GuildID"] = guildID;
        param["MessageID"] = messageID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildBoardNoticeCopy>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Sends saveData unchanged under the key TutorialSteps. The caller decides what format the string
/// has.
/// </summary>
public class PktSaveTutorial : APIRequest
{
    public JsonSaveTutorial response;

    public PktSaveTutorial(string saveData)
    {
        uri = "/player/savetutorial";
        param["TutorialSteps"] = saveData;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonSaveTutorial>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Adds no param entries, so the request carries only its path and whatever APIRequest adds by
/// itself.
/// </summary>
public class PktMyGuild : APIRequest
{
    public JsonMyGuildData response;

    public PktMyGuild()
    {
        uri = "/guild/getmyguild";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonMyGuildData>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktGuildList : APIRequest
{
    public JsonGuildList response;

    /// <summary>
    /// Sends all six filters whatever searchType is. For example, searchType goes as its enum
    /// member name, activityHour 3 becomes "3" and autoApprove false becomes "False".
    /// </summary>
    public PktGuildList(Guild_SearchType searchType, string guildID, string guildName, int activityHour, int policy, bool autoApprove)
    {
        uri = "/guild/list";
        // Enum ToString gives the member name, not its number, so the server receives the name
        // text.
        param["SearchType"] = searchType.ToString();
        param["GuildID"] = guildID;
        param["GuildName"] = guildName;
        // activityHour travels under the key GuildTagActivity. Any code on the receiving side must
        // use this key, not one named after hours.
        param["GuildTagActivity"] = activityHour.ToString();
        param["GuildTagPolicy"] = policy.ToString();
        param["GuildAutoAccept"] = autoApprove.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildList>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktGuildCreate : APIRequest
{
    public JsonGuildCreate response;

    /// <summary>
    /// Uses the same three tag keys as the list and setting requests: GuildTagActivity,
    /// GuildTagPolicy and GuildAutoAccept. It adds name, comment and emblem.
    /// </summary>
    public PktGuildCreate(string guildName, string comment, int emblem, int activityHour, int policy, bool autoApprove)
    {
        uri = "/guild/create";
        param["GuildName"] = guildName;
        param["GuildComment"] = comment;
        // emblem goes as decimal text; for example, 12 becomes "12".
        param["GuildEmblem"] = emblem.ToString();
        param["GuildTagActivity"] = activityHour.ToString();
        param["GuildTagPolicy"] = policy.ToString();
        param["GuildAutoAccept"] = autoApprove.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildCreate>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Changes name and emblem together on a path under /guild/master/. Both values are sent every
/// time, even if only one of them changed.
/// </summary>
public class PktGuildUpdate_Name_Emblem : APIRequest
{
    public JsonGuildUpdate_Name_Emblem response;

    public PktGuildUpdate_Name_Emblem(string guildID, string guildName, int emblem)
    {
        uri = "/guild/master/update/nameandemblem";
        param["GuildID"] = guildID;
        param["GuildName"] = guildName;
        param["GuildEmblem"] = emblem.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildUpdate_Name_Emblem>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktGuildUpdate_Setting : APIRequest
{
    public JsonGuildUpdate_Setting response;

    /// <summary>
    /// Sends the comment and the tag values but not the name or emblem. Those are sent by
    /// PktGuildUpdate_Name_Emblem.
    /// </summary>
    public PktGuildUpdate_Setting(string guildID, string comment, int activityHour, int policy, bool autoApprove)
    {
        uri = "/guild/master/update/setting";
        param["GuildID"] = guildID;
        param["GuildComment"] = comment;
        param["GuildTagActivity"] = activityHour.ToString();
        param["GuildTagPolicy"] = policy.ToString();
        // bool.ToString gives "True" or "False" with a capital first letter.
        param["GuildAutoAccept"] = autoApprove.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildUpdate_Setting>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Sends only GuildID to the master destroy path.
/// </summary>
public class PktGuildDestroy : APIRequest
{
    public JsonGuildDestroy response;

    public PktGuildDestroy(string guildID)
    {
        uri = "/guild/master/destroy";
        param["GuildID"] = guildID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildDestroy>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Asks for the member list of the guild named by GuildID.
/// </summary>
public class PktGuildMemberList : APIRequest
{
    public JsonGuildMemberList response;

    public PktGuildMemberList(string guildID)
    {
        uri = "/guild/member/list";
        param["GuildID"] = guildID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildMemberList>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktGuildMember : APIRequest
{
    public JsonGuildMember response;

    /// <summary>
    /// memberGUID is sent under the key PlayerID, not under a key with GUID in its name.
    /// </summary>
    public PktGuildMember(string guildID, string memberGUID)
    {
        uri = "/guild/member";
        param["GuildID"] = guildID;
        param["PlayerID"] = memberGUID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildMember>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Sends GuildID to the master join request list path. PktGuildJoinRequestList_Player below sends
/// no param at all.
/// </summary>
public class PktGuildJoinRequestList_Master : APIRequest
{
    public JsonGuildJoinRequestList_Master response;

    public PktGuildJoinRequestList_Master(string guildID)
    {
        uri = "/guild/master/join/requestlist";
        param["GuildID"] = guildID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildJoinRequestList_Master>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Adds no param entries. Only the path tells this apart from the master version.
/// </summary>
public class PktGuildJoinRequestList_Player : APIRequest
{
    public JsonGuildJoinRequestList_Player response;

    public PktGuildJoinRequestList_Player()
    {
        uri = "/guild/join/requestlist";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildJoinRequestList_Player>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Sends only the target GuildID. The requesting player is not put into param.
/// </summary>
public class PktGuildJoinRequest : APIRequest
{
    public JsonGuildJoinRequest response;

    public PktGuildJoinRequest(string guildID)
    {
        uri = "/guild/join/request";
        param["GuildID"] = guildID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildJoinRequest>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Accepts a join request for the player given by playerID, within the guild given by guildID.
/// </summary>
public class PktGuildJoinAccept : APIRequest
{
    public JsonGuildJoinAccept response;

    public PktGuildJoinAccept(string guildID, PlayerKeyType playerID)
    {
        uri = "/guild/master/join/accept";
        param["GuildID"] = guildID;
        // playerID is a PlayerKeyType assigned straight into param with no ToString call, unlike
        // the int and bool values. How it becomes text depends on param and PlayerKeyType.
        param["PlayerID"] = playerID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildJoinAccept>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Sends only GuildID to the cancel path. It names no player.
/// </summary>
public class PktGuildJoinRequestCancel : APIRequest
{
    public JsonGuildJoinRequestCancel response;

    public PktGuildJoinRequestCancel(string guildID)
    {
        uri = "/guild/join/cancel";
        param["GuildID"] = guildID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildJoinRequestCancel>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Same shape as the accept request. Only the path and the response type differ.
/// </summary>
public class PktGuildJoinReject : APIRequest
{
    public JsonGuildJoinReject response;

    public PktGuildJoinReject(string guildID, PlayerKeyType playerID)
    {
        uri = "/guild/master/join/reject";
        param["GuildID"] = guildID;
        param["PlayerID"] = playerID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildJoinReject>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Sends the member to remove under KickPlayerID, not PlayerID, which the accept, reject and
/// appoint requests use.
/// </summary>
public class PktGuildKickMember : APIRequest
{
    public JsonGuildKickMember response;

    public PktGuildKickMember(string guildID, PlayerKeyType kickPlayerID)
    {
        uri = "/guild/master/kickmember";
        param["GuildID"] = guildID;
        param["KickPlayerID"] = kickPlayerID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildKickMember>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Sends only GuildID to the leave path.
/// </summary>
public class PktGuildLeftGuild : APIRequest
{
    public JsonGuildLeftGuild response;

    public PktGuildLeftGuild(string guildID)
    {
        uri = "/guild/leftguild";
        param["GuildID"] = guildID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildLeftGuild>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// newMasterID is sent as PlayerID to the appointmaster path.
/// </summary>
public class PktGuildChangeMaster : APIRequest
{
    public JsonGuildChangeMaster response;

    public PktGuildChangeMaster(string guildID, PlayerKeyType newMasterID)
    {
        uri = "/guild/master/appointmaster";
        param["GuildID"] = guildID;
        param["PlayerID"] = newMasterID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildChangeMaster>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// The constructor argument is named newMasterID, but its value goes as PlayerID to the
/// appointvicemaster path.
/// </summary>
public class PktGuildChangeViceMaster : APIRequest
{
    public JsonGuildChangeViceMaster response;

    public PktGuildChangeViceMaster(string guildID, PlayerKeyType newMasterID)
    {
        uri = "/guild/master/appointvicemaster";
        param["GuildID"] = guildID;
        param["PlayerID"] = newMasterID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildChangeViceMaster>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Same param shape as the vice master appoint request. Only the path and the response type differ.
/// </summary>
public class PktGuildDismissViceMaster : APIRequest
{
    public JsonGuildDismissViceMaster response;

    public PktGuildDismissViceMaster(string guildID, PlayerKeyType newMasterID)
    {
        uri = "/guild/master/dismissvicemaster";
        param["GuildID"] = guildID;
        param["PlayerID"] = newMasterID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildDismissViceMaster>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// count is sent as decimal text with no range check here, so zero or negative values reach the
/// server as typed.
/// </summary>
public class PktGuildDonate : APIRequest
{
    public JsonGuildDonate response;

    public PktGuildDonate(string guildID, int count)
    {
        uri = "/guild/donate";
        param["GuildID"] = guildID;
        param["Count"] = count.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildDonate>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Sends only GuildID to the guild box path.
/// </summary>
public class PktGuildBox : APIRequest
{
    public JsonGuildBox response;

    public PktGuildBox(string guildID)
    {
        uri = "/guild/guildbox";
        param["GuildID"] = guildID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildBox>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Fetches the guild shop list. It sends the same param as PktRenewGuildShopList but uses a
/// different path and response type.
/// </summary>
public class PktGetGuildShopList : APIRequest
{
    public JsonGuildShopList response;

    public PktGetGuildShopList(string guildID)
    {
        uri = "/guild/shop/list";
        param["GuildID"] = guildID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGuildShopList>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Asks for a renewed guild shop list. The reply is parsed into JsonRenewGuildShopList, not
/// JsonGuildShopList.
/// </summary>
public class PktRenewGuildShopList : APIRequest
{
    public JsonRenewGuildShopList response;

    public PktRenewGuildShopList(string guildID)
    {
        uri = "/guild/shop/renew";
        param["GuildID"] = guildID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonRenewGuildShopList>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktBuyGuildShopItem : APIRequest
{
    public JsonBuyGuildShopItem response;

    /// <summary>
    /// uniqueID is sent as decimal text under UniqueID, next to GuildID.
    /// </summary>
    public PktBuyGuildShopItem(string guildID, int uniqueID)
    {
        uri = "/guild/shop/buy";
        param["GuildID"] = guildID;
        param["UniqueID"] = uniqueID.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonBuyGuildShopItem>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Adds no param entries.
/// </summary>
public class PktInventoryShopInfo : APIRequest
{
    public JsonInventoryShopInfo response;

    public PktInventoryShopInfo()
    {
        uri = "/shop/inventoryshopinfo";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonInventoryShopInfo>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktInventoryShop : APIRequest
{
    public JsonInventoryShop response;

    /// <summary>
    /// ticketType picks the value of the lowercase key "type": true sends "item", false sends
    /// "dia". shopID is sent as decimal text under ShopId.
    /// </summary>
    public PktInventoryShop(string shopType, int shopID, bool ticketType)
    {
        uri = "/shop/inventoryshop";
        param["ShopType"] = shopType;
        param["ShopId"] = shopID.ToString();
        // This key is all lowercase, while the other keys here start with a capital letter. The
        // server side must match it exactly.
        param["type"] = ticketType ? "item" : "dia";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonInventoryShop>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// lockRank is sent as decimal text under LockRank. This request takes no equipment ID.
/// </summary>
public class PktSetPlayerEquipmentLock : APIRequest
{
    public JsonSetPlayerEquipmentLock response;

    public PktSetPlayerEquipmentLock(int lockRank)
    {
        uri = "/player/equipmentlock";
        param["LockRank"] = lockRank.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonSetPlayerEquipmentLock>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Locks or unlocks one equipment entry by its key. For example, isLock true sends Lock as "True".
/// </summary>
public class PktSetEquipmentLock : APIRequest
{
    public JsonSetEquipmentLock response;

    public PktSetEquipmentLock(EquipmentKeyType guid, bool isLock)
    {
        uri = "/new/equipment/lock";
        // The EquipmentKeyType value is assigned to param directly, like the player keys above.
        param["EquipmentGUID"] = guid;
        param["Lock"] = isLock.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonSetEquipmentLock>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Same shape as the equipment lock, using AvatarGUID and an AvatarKeyType key.
/// </summary>
public class PktSetAvatarLock : APIRequest
{
    public JsonSetAvatarLock response;

    public PktSetAvatarLock(AvatarKeyType guid, bool isLock)
    {
        uri = "/new/avatar/lock";
        param["AvatarGUID"] = guid;
        param["Lock"] = isLock.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonSetAvatarLock>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Adds no param entries. It reads the hard mode effect list.
/// </summary>
public class PktHardModeEffectList : APIRequest
{
    public JsonHardModeEffectList response;

    public PktHardModeEffectList()
    {
        uri = "/quest/hardmode/effectlist";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonHardModeEffectList>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Adds no param entries. It reads the hard mode state.
/// </summary>
public class PktHardModeState : APIRequest
{
    public JsonHardModeState response;

    public PktHardModeState()
    {
        uri = "/quest/hardmode/state";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonHardModeState>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Adds no param entries. It queries the channel path under /svrstatus/.
/// </summary>
public class PktChannelStatus : APIRequest
{
    public JsonChannelStatus response;

    public PktChannelStatus()
    {
        uri = "/svrstatus/channel";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonChannelStatus>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Adds no param entries. It queries the relay path under /svrstatus/.
/// </summary>
public class PktRelayStatus : APIRequest
{
    public JsonRelayStatus response;

    public PktRelayStatus()
    {
        uri = "/svrstatus/relay";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonRelayStatus>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// classType is passed unchanged under the key Class.
/// </summary>
public class PktRankingTopClass : APIRequest
{
    public JsonRankingTopClass response;

    public PktRankingTopClass(string classType)
    {
        uri = "/ranking/top/class";
        param["Class"] = classType;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonRankingTopClass>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Adds no param entries. Unlike PktRankingTopClass, it names no class.
/// </summary>
public class PktRankingTopClasses : APIRequest
{
    public JsonRankingTopClasses response;

    public PktRankingTopClasses()
    {
        uri = "/ranking/top/classes";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonRankingTopClasses>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktRankingUpdateClasses : APIRequest
{
    public JsonRankingUpdateClasses response;

    /// <summary>
    /// Serializes the whole list into one JSON string and sends it under ClassPointList. An empty
    /// list becomes "[]" and a null list becomes "null".
    /// </summary>
    public PktRankingUpdateClasses(System.Collections.Generic.List<RankingCharacterData> rankingData)
    {
        uri = "/ranking/update/classes";
        // The JSON property names come from how Newtonsoft serializes RankingCharacterData, so
        // renaming its fields changes what is sent.
        var jsonStr = JsonConvert.SerializeObject(rankingData);
        param["ClassPointList"] = jsonStr;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonRankingUpdateClasses>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Adds no param entries, even though the class name mentions a count. Any limit is set by the
/// server reply.
/// </summary>
public class PktPvpRankingTop100 : APIRequest
{
    public JsonPvpRankingTop100 response;

    public PktPvpRankingTop100()
    {
        uri = "/pvp/ranking/top";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonPvpRankingTop100>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Stores the reply as PacketBase, so fields beyond what PacketBase declares are dropped when
/// parsing.
/// </summary>
public class PktCustomerSupport : APIRequest
{
    public PacketBase response;

    /// <summary>
    /// Parameter names start in mixed case, and the param keys keep that mix: Email, userId,
    /// accountName, Category, Replytype, Content.
    /// </summary>
    public PktCustomerSupport(string email, string userId, string accountName, string Category, int Replytype, string Content)
    {
        uri = "/customer/support";
        param["Email"] = email;
        param["userId"] = userId;
        param["accountName"] = accountName;
        param["Category"] = Category;
        // Replytype is the only number here and is sent as decimal text.
        param["Replytype"] = Replytype.ToString();
        param["Content"] = Content;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<PacketBase>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

#endregion // ROOT

#region CHEAT

/// <summary>
/// Sends a type string and an amount to /test/reward. amount is sent as decimal text with no range
/// check here.
/// </summary>
public class PktCheatReward : APIRequest
{
    public JsonCheatReward response;

    public PktCheatReward(string type, int amount)
    {
        uri = "/test/reward";
        param["Type"] = type;
        param["Amount"] = amount.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonCheatReward>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Sends only Amount as decimal text to the player level-up test path.
/// </summary>
public class PktCheatLevelupPlayer : APIRequest
{
    public JsonCheatLevelupPlayer response;

    public PktCheatLevelupPlayer(int amount)
    {
        uri = "/test/levelup/player";
        param["Amount"] = amount.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonCheatLevelupPlayer>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Targets one character by CharacterKeyType under CharacterGUID, together with Amount.
/// </summary>
public class PktCheatLevelupCharacter : APIRequest
{
    public JsonCheatLevelupCharacter response;

    public PktCheatLevelupCharacter(CharacterKeyType characterGUID, int amount)
    {
        uri = "/test/levelup/character";
        param["CharacterGUID"] = characterGUID;
        param["Amount"] = amount.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonCheatLevelupCharacter>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Same param shape as the character level-up request but a different path and response type.
/// </summary>
public class PktCheatSkillPoint : APIRequest
{
    public JsonCheatSkillPoint response;

    public PktCheatSkillPoint(CharacterKeyType characterGUID, int amount)
    {
        uri = "/test/skillpoint";
        param["CharacterGUID"] = characterGUID;
        param["Amount"] = amount.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonCheatSkillPoint>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

#endregion // CHEAT

#region PVP

/// <summary>
/// The reply type is JsonPvpState, not a type named after Status.
/// </summary>
public class PktPvpStatus : APIRequest
{
    public JsonPvpState response;

    public PktPvpStatus()
    {
        uri = "/pvp/status";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonPvpState>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Adds no param entries.
/// </summary>
public class PktPvpGetMyInfo : APIRequest
{
    public JsonPvpGetMyInfo response;

    public PktPvpGetMyInfo()
    {
        uri = "/pvp/getmyinfo";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonPvpGetMyInfo>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktPvpTargetRenew : APIRequest
{
    public JsonPvpTargetRenew response;

    /// <summary>
    /// useCash is sent as "True" or "False" under UseCash.
    /// </summary>
    public PktPvpTargetRenew(bool useCash)
    {
        uri = "/pvp/target/renew";
        param["UseCash"] = useCash.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonPvpTargetRenew>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktPvpStart : APIRequest
{
    public JsonPvpStart response;

    /// <summary>
    /// Sends the opponent as TargetID and the chosen characters as one comma-separated string under
    /// CharacterData.
    /// </summary>
    public PktPvpStart(string userID, System.Collections.Generic.List<CharacterKeyType> characterData)
    {
        uri = "/pvp/start";
        param["TargetID"] = userID;
        // Starts empty, so a null or empty list still sends CharacterData as an empty string.
        string ids = string.Empty;
        if (characterData != null)
        {
            for (int i = 0; i < characterData.Count; ++i)
            {
                // Concatenating with a string appends each key's text form in list order.
                ids += characterData[i];
                // Adds a comma only between entries. For example, three keys A, B and C give
                // "A,B,C", and one key gives "A" with no trailing comma.
                if (i != characterData.Count - 1)
                {
                    ids += ",";
                }
            }
        }
        param["CharacterData"] = ids;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonPvpStart>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktPvpEnd : APIRequest
{
    public JsonPvpEnd response;

    /// <summary>
    /// Reports a finished match. isWin maps to "WIN" or "LOSE", and playTime is sent as decimal
    /// text in whatever unit the caller uses.
    /// </summary>
    public PktPvpEnd(string userID, string pvpKey, bool isWin, int playTime)
    {
        uri = "/pvp/end";
        param["TargetID"] = userID;
        // pvpKey is passed back unchanged under PVPKey, exactly as the caller supplies it.
        param["PVPKey"] = pvpKey;
        param["BattleResult"] = isWin ? "WIN" : "LOSE";
        param["PlayTime"] = playTime.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonPvpEnd>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Adds no param entries.
/// </summary>
public class PktPvpTierTestInfo : APIRequest
{
    public JsonPvpTierTestInfo response;

    public PktPvpTierTestInfo()
    {
        uri = "/pvp/tiertest/info";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonPvpTierTestInfo>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktPvpTierTestStart : APIRequest
{
    public JsonPvpTierTestStart response;

    /// <summary>
    /// Builds CharacterData the same way PktPvpStart does, but sends no TargetID.
    /// </summary>
    public PktPvpTierTestStart(System.Collections.Generic.List<CharacterKeyType> characterData)
    {
        uri = "/pvp/tiertest/start";
        string ids = string.Empty;
        if (characterData != null)
        {
            for (int i = 0; i < characterData.Count; ++i)
            {
                ids += characterData[i];
                if (i != characterData.Count - 1)
                {
                    ids += ",";
                }
            }
        }
        param["CharacterData"] = ids;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonPvpTierTestStart>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Sends only BattleResult, "WIN" or "LOSE", and parses the reply as plain PacketBase.
/// </summary>
public class PktPvpTierTestClear : APIRequest
{
    public PacketBase response;

    public PktPvpTierTestClear(bool isWin)
    {
        uri = "/pvp/tiertest/clear";
        param["BattleResult"] = isWin ? "WIN" : "LOSE";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<PacketBase>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktRankingList : APIRequest
{
    /// <summary>
    /// Newtonsoft fills these two fields by matching JSON property names, ignoring case by default.
    /// Properties missing from the reply leave PlayerDataList null and success false.
    /// </summary>
    public class Response
    {
        public System.Collections.Generic.List<JsonPVPPlayer> PlayerDataList;
        public bool success;
    }

    public Response response;

    /// <summary>
    /// ranking is sent as decimal text under Ranking.
    /// </summary>
    public PktRankingList(int ranking, bool isJPNRealServer)
    {
        uri = "/ranking/list";
        param["Ranking"] = ranking.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<Response>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

#endregion // PVP 

#region GACHA_SIMULATION

/// <summary>
/// Sends GachaID and Count as decimal text and parses the reply into JsonPandoraBoxData.
/// </summary>
public class PktCashGachaSimulation : APIRequest
{
    public JsonPandoraBoxData response;

    public PktCashGachaSimulation(int gachaID, int count)
    {
        uri = "/simulate/gacha/cash";
        param["GachaID"] = gachaID.ToString();
        param["Count"] = count.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonPandoraBoxData>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Parses into the same JsonPandoraBoxData as the cash version but sends TicketID in place of
/// GachaID.
/// </summary>
public class PktTicketGachaSimulation : APIRequest
{
    public JsonPandoraBoxData response;

    public PktTicketGachaSimulation(int ticketID, int count)
    {
        uri = "/simulate/gacha/ticket";
        param["TicketID"] = ticketID.ToString();
        param["Count"] = count.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonPandoraBoxData>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

#endregion // GACHA_SIMULATION

#region ITEM

/// <summary>
/// Message is passed unchanged to the speaker item path, with no length check here.
/// </summary>
public class PktLoudSpeaker : APIRequest
{
    public JsonLoudSpeaker response;

    public PktLoudSpeaker(string Message)
    {
        uri = "/new/item/speaker";
        param["Message"] = Message;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonLoudSpeaker>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

#endregion // ITEM

#region SKILL_TRAINING

/// <summary>
/// Adds no param entries.
/// </summary>
public class PktSkillTrainingList : APIRequest
{
    public JsonSkillTrainingList response;

    public PktSkillTrainingList()
    {
        uri = "/skill/training/list";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonSkillTrainingList>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// ClassID is sent unchanged and UniqueID as decimal text. The reply is parsed into
/// JsonSkillTrainingInfo.
/// </summary>
public class PktUpdateSkillTraining : APIRequest
{
    public JsonSkillTrainingInfo response;

    public PktUpdateSkillTraining(string ClassID, int UniqueID)
    {
        uri = "/skill/training/update";
        param["ClassID"] = ClassID;
        param["UniqueID"] = UniqueID.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonSkillTrainingInfo>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

/// <summary>
/// Same param keys and response type as the update request. Only the path differs.
/// </summary>
public class PktClearSkillTraining : APIRequest
{
    public JsonSkillTrainingInfo response;

    public PktClearSkillTraining(string ClassID, int UniqueID)
    {
        uri = "/skill/training/clear";
        param["ClassID"] = ClassID;
        param["UniqueID"] = UniqueID.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonSkillTrainingInfo>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

#endregion

#region EQUIPMENT_BREAKING

/// <summary>
/// Sends a single EquipmentKeyType key under EquipmentGUID to the break path.
/// </summary>
public class PktBreakEquipment : APIRequest
{
    public JsonBreakEquipment response;

    public PktBreakEquipment(EquipmentKeyType equipGUID)
    {
        uri = "/new/equipment/break";
        param["EquipmentGUID"] = equipGUID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonBreakEquipment>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

#endregion // EQUIPMENT_BREAKING
