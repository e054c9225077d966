/*
 * Client request packets for friends, the blacklist, nest quest tickets, shops and in-app
 * payments, account authentication and limits, and the nest and guild message boards. Every class
 * follows one pattern: the constructor sets uri and writes each argument as a string into param.
 * Parse deserializes the reply JSON with Newtonsoft into that class's response field, and
 * HandleResponse is an empty coroutine. Because response stays null until Parse runs and no class
 * acts on the reply itself, the code that sends a packet must read response afterwards.
 */
using System.Collections;
using Newtonsoft.Json;

#region Friend
public class PktFriendLlist : APIRequest
{
	/// <summary>
	/// PktFriendStatusOne reuses this JsonFriendList type for a single-friend lookup, so both
	/// replies share one shape.
	/// </summary>
	public JsonFriendList response;

	public PktFriendLlist()
	{
		this.uri = "/friend/list";
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonFriendList>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktRecommandFriendLlist : APIRequest
{
	public JsonRecommandFriendList response;

	/// <summary>
	/// filteringIDs goes out as one string exactly as given; this constructor does not split, trim
	/// or check it, so the caller must already have joined the IDs.
	/// </summary>
	public PktRecommandFriendLlist(string filteringIDs)
	{
		this.uri = "/friend/recommendlist";
		this.param["FilteringList"] = filteringIDs;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonRecommandFriendList>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktInboundFriendRequest : APIRequest
{
	public JsonInboundFriendRequest response;

	public PktInboundFriendRequest()
	{
		this.uri = "/friend/waitingrequest/inbound";
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonInboundFriendRequest>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktOutboundFriendRequest : APIRequest
{
	public JsonOutboundFriendRequest response;

	/// <summary>
	/// The "CancelFriendID" key is always sent. Without an argument it carries "0", and a null
	/// argument is stored as given.
	/// </summary>
	public PktOutboundFriendRequest(string inFriendID = "0")
	{
		this.uri = "/friend/waitingrequest/outbound";
		this.param["CancelFriendID"] = inFriendID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonOutboundFriendRequest>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}


public class PktFriendRequestConfirm : APIRequest
{
	/// <summary>
	/// Confirm replies with a JsonMyFriendInfo, while reject replies with only a JsonFriendID.
	/// </summary>
	public JsonMyFriendInfo response;

	public PktFriendRequestConfirm(string inFriendID)
	{
		this.uri = "/friend/request/joinfriend/confirm";
		this.param["FriendID"] = inFriendID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonMyFriendInfo>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktFriendRequestReject : APIRequest
{
	public JsonFriendID response;

	public PktFriendRequestReject(string inFriendID)
	{
		this.uri = "/friend/request/joinfriend/reject";
		this.param["FriendID"] = inFriendID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonFriendID>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktFriendCancelRequest : APIRequest
{
	public JsonFriendCancel response;

	public PktFriendCancelRequest(string inFriendID)
	{
		this.uri = "/friend/request/cancelfriend";
		this.param["FriendID"] = inFriendID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonFriendCancel>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktFriendRequest : APIRequest
{
	/// <summary>
	/// PktRelayBroadcastFriends parses its reply into this same JsonFriendRequest type.
	/// </summary>
	public JsonFriendRequest response;

	public PktFriendRequest(string inFriendID)
	{
		this.uri = "/friend/request/joinfriend";
		this.param["FriendID"] = inFriendID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonFriendRequest>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktFellowUpdate : APIRequest
{
	public JsonFellowRecord response;

	/// <summary>
	/// This parameterless constructor sets neither uri nor FellowID. PktFellowRecord chains to it
	/// implicitly and then sets its own uri.
	/// </summary>
	public PktFellowUpdate()
	{
	}

	public PktFellowUpdate(string inFriendID)
	{
		this.uri = "/friend/fellowupdate";
		// The ID goes out under the key "FellowID", although the argument is named inFriendID.
		this.param["FellowID"] = inFriendID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonFellowRecord>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
	
}
/// <summary>
/// Inherits the response field from PktFellowUpdate. Because its constructor runs the empty base
/// constructor, the request carries only its endpoint and no FellowID.
/// </summary>
public class PktFellowRecord : PktFellowUpdate
{
	public PktFellowRecord()
	{
		this.uri = "/friend/fellowrecord";
	}
	
	public override void Parse(string json)
	{
		// This has the same body as the base Parse, so both packets fill the inherited
		// JsonFellowRecord field.
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonFellowRecord>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktRelayBroadcastFriends : APIRequest
{
	public JsonFriendRequest response;

	public PktRelayBroadcastFriends()
	{
		// Sends no parameters; only the endpoint differs from the friend packets.
		this.uri = "/relay/broadcastfriends";
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonFriendRequest>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
#endregion

#region BlackList
public class PktBlackListAdd : APIRequest
{
	public JsonBlackListAddedInfo response;

	public PktBlackListAdd(string inFriendID)
	{
		this.uri = "/blacklist/add";
		// The ID goes under "BlacklistID", the same key PktBlackListRemove uses.
		this.param["BlacklistID"] = inFriendID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonBlackListAddedInfo>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktBlackListRemove : APIRequest
{
	/// <summary>
	/// Uses the nested Response class below rather than a shared Json type.
	/// </summary>
	public Response response ;
	
	public PktBlackListRemove(string inFriendID)
	{
		this.uri = "/blacklist/del";
		this.param["BlacklistID"] = inFriendID;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
	
	/// <summary>
	/// By default Newtonsoft matches these field names to JSON keys without regard to case, so a
	/// key such as "blacklistid" still fills BlacklistID. Keys with no matching field are ignored,
	/// and a missing success key leaves it false.
	/// </summary>
	public class Response
	{
		public bool success;
		public string err ;
		public string BlacklistID ;
		public Response()
		{
		}
	}
}

public class PktLoadBlackList : APIRequest
{
	/// <summary>
	/// Takes no arguments; the reply holds the whole list in one JsonBlackListInfoList.
	/// </summary>
	public JsonBlackListInfoList response;

	public PktLoadBlackList()
	{
		this.uri = "/blacklist/list";
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonBlackListInfoList>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
#endregion

#region OTHER
public class PktFriendStatusOne : APIRequest
{
	public JsonFriendList response;

	public PktFriendStatusOne( string inFriendID)
	{
		// Asks about one friend, yet the reply is parsed into JsonFriendList, the same type used
		// for the full friend list.
		this.uri = "/friend/one";
		this.param["FriendID"] = inFriendID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonFriendList>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
#endregion
#region NestQuest

// 너스트 퀘스트 시작할때 필요한 티켓정보를 알려준다.
public class PktPlayNestQuest : APIRequest
{
	/// <summary>
	/// The nested Response holds a single NestTicket, read from the reply key of that name,
	/// ignoring case.
	/// </summary>
	public Response response;
	
	public PktPlayNestQuest()
	{
		this.uri = "/event/nestquest/play";
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
	
	public class Response
	{
		public JsonNestTicket NestTicket;
		
		public Response()
		{
		}
	}
}

// 너스트 퀘스트 티켓을 충전한다.
public class PktChargeNestQuest : APIRequest
{
	/// <summary>
	/// The charge reply carries the updated ticket plus Cash and FreeCash as separate ints. Either
	/// int stays 0 if the reply omits it.
	/// </summary>
	public Response response;

	public PktChargeNestQuest()
	{
		this.uri = "/event/nestquest/charge";
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<Response>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}

	public class Response
	{
		public JsonNestTicket NestTicket;
		public int Cash;
		public int FreeCash;

		public Response()
		{
		}
	}
}
#endregion NestQuest

#region Shop


public class PktShopVersion : APIRequest
{
	public JsonShopVersion response;
	
	public PktShopVersion(ShopTableType shopType)
	{
		this.uri = "/shop/shopversion";
		// The enum goes out by member name, not by number; for example
		// ShopTableType.CrystalShopTable becomes "CrystalShopTable".
		this.param["ShopType"] = shopType.ToString();
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonShopVersion>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktPackageShopInfo : APIRequest
{
	public JsonPackageShopInfo response;
	
	/// <summary>
	/// The package, dia, crystal, event, period and colosseum info packets send no parameters. They
	/// differ only in endpoint and response type.
	/// </summary>
	public PktPackageShopInfo()
	{
		this.uri = "/shop/packageshopinfo";
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonPackageShopInfo>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktDiaShopInfo : APIRequest
{
	public JsonDiaShopInfo response;
	
	public PktDiaShopInfo()
	{
		this.uri = "/shop/diashopinfo";
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonDiaShopInfo>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktCrystalShopInfo : APIRequest
{
	public JsonCrystalShopInfo response;
	
	public PktCrystalShopInfo()
	{
		this.uri = "/shop/crystalshopinfo";
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonCrystalShopInfo>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktEventShopInfo : APIRequest
{
	public JsonEventShopInfo response;
	
	public PktEventShopInfo()
	{
		this.uri = "/shop/eventshopinfo";
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonEventShopInfo>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktPeriodShopInfo : APIRequest
{
	public JsonPeriodShopInfo response;

	public PktPeriodShopInfo()
	{
		this.uri = "/shop/periodshopinfo";
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonPeriodShopInfo>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktBuyPeriodShopItem : APIRequest
{
	public JsonBuyPeriodShopItem response;

	public PktBuyPeriodShopItem(string shopID)
	{
		this.uri = "/shop/periodshop";
		// shopID is a string here and is sent as given, while PktBuyEventShop formats an int
		// ShopId.
		this.param["ShopId"] = shopID;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonBuyPeriodShopItem>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
public class PktColosseumShopInfo : APIRequest
{
	public JsonColosseumShopInfo response;
	
	public PktColosseumShopInfo()
	{
		this.uri = "/shop/colosseumshopinfo";
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonColosseumShopInfo>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktBuyColosseumShopItem : APIRequest
{
	public JsonBuyColosseumShopItem response;
	
	public PktBuyColosseumShopItem(string shopID)
	{
		this.uri = "/shop/colosseumshop";
		this.param["ShopId"] = shopID;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonBuyColosseumShopItem>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
public class PktGetPermanentItemList : APIRequest
{
	public JsonGetPermanentItem response;
	
	public PktGetPermanentItemList()
	{
		// Sends no parameters; the permanent item list comes back in one JsonGetPermanentItem.
		this.uri = "/shop/permanent";
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGetPermanentItem>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

//-----------------------------------------------------------------------------
// 로컬에서 인 앱 결재 사용할때 패킷
//-----------------------------------------------------------------------------

// 패키지 상점 구매  요청
public class PktBuyPackageShop : APIRequest
{
	/// <summary>
	/// Besides the parsed reply, the packet keeps the table row, orderId and orderCheck on itself.
	/// orderCheck is never put in param, so it reaches only code that reads it back from this
	/// object.
	/// </summary>
	public JsonBuyPackageShop response;
	public PackageShopTable packageTable;
	public int orderCheck;
	public string orderId;
	public PktBuyPackageShop(PackageShopTable table, string receiptInfo, string _orderId, string androidSignature, int checkValue)
	{
		this.uri = "/payment/packageshop";
		// ShopType is fixed to "PackageConfig" whatever table is passed. ShopId is read from
		// table, so a null table throws at table.ShopId.
		this.param["ShopType"] = ShopTableType.PackageConfig.ToString();
		this.param["ShopId"] = table.ShopId.ToString();
		this.param["ReceiptInfo"] = receiptInfo;
		// The receipt and signature strings go out unchanged under ReceiptInfo and Signature, next
		// to OrderId.
		this.param["Signature"] = androidSignature;
		this.param["OrderId"] = _orderId;
		orderCheck = checkValue;
		orderId = _orderId;
		packageTable = table;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonBuyPackageShop>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

// 다이아 상점 구매  요청
public class PktBuyDiaShop : APIRequest
{
	/// <summary>
	/// Same layout as PktBuyPackageShop, but with ShopType "DiaShopTable", the /payment/diashop
	/// endpoint, and the row kept in diaTable.
	/// </summary>
	public JsonBuyDiaShop response;
	public DiaShopTable diaTable;
	public int orderCheck;
	public string orderId;
	public PktBuyDiaShop(DiaShopTable table, string receiptInfo, string _orderId, string androidSignature, int checkValue)
	{
		this.uri = "/payment/diashop";
		this.param["ShopType"] = ShopTableType.DiaShopTable.ToString();
		this.param["ShopId"] = table.ShopId.ToString();
		this.param["ReceiptInfo"] = receiptInfo;
		this.param["Signature"] = androidSignature;
		this.param["OrderId"] = _orderId;
		orderCheck = checkValue;
		orderId = _orderId;
		diaTable = table;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonBuyDiaShop>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
//-----------------------------------------------------------------------------
// 크리스탈 상점
public class PktBuyCrystalShop : APIRequest
{
	public JsonBuyCrystalShop response;

	/// <summary>
	/// count goes out as "Amount" and itemId as "ItemInfo". For example, itemId 1001 and count 2
	/// send ItemInfo "1001" and Amount "2", with ShopId taken from the table.
	/// </summary>
	public PktBuyCrystalShop(CrystalShopTable table, int itemId, int count)
	{
		this.uri = "/shop/crystalshop";
		this.param["ShopType"] = ShopTableType.CrystalShopTable.ToString();
		this.param["ShopId"] = table.ShopId.ToString();
		this.param["Amount"] = count.ToString();
		this.param["ItemInfo"] = itemId.ToString() ;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonBuyCrystalShop>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

// 이벤트 상점
public class PktBuyEventShop : APIRequest
{
	public AchievementData response;

	public PktBuyEventShop( int ShopId )
	{
		this.uri = "/shop/eventshop";
		this.param["ShopId"] = ShopId.ToString();
	}

	public override void Parse(string json)
	{
		// The reply is deserialized as JsonStarRewardData and stored in the AchievementData field.
		// This compiles only because JsonStarRewardData converts to AchievementData, so callers
		// get the JsonStarRewardData instance through that field.
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonStarRewardData>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

// 키 상점
public class PktBuykeyShop : APIRequest
{
	public JsonBuykeyShop response;

	public PktBuykeyShop(bool ticketType)
	{
		this.uri = "/shop/keyshop";
		// The flag picks the "type" value: false sends "dia" and true sends "item", both
		// lowercase.
		this.param["type"] = !ticketType ? "dia" : "item";
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonBuykeyShop>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
// 레벨팩키지

public class PktLevelPackage : APIRequest
{
	public JsonLevelUpReward response;
	
	public PktLevelPackage(string id, int sequenceID)
	{
		this.uri = "/shop/levelpackagesend";
		this.param["ID"] = id;
		// sequenceID goes out as decimal text next to the string id; for example ("a", 2) sends ID
		// "a" and SequenceID "2".
		this.param["SequenceID"] = sequenceID.ToString();
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonLevelUpReward>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
#endregion

#region JP AUTH
// 회원인증 

public class PktGAuthUDID : APIRequest
{
	public JsonGAuthUDID response;

	public PktGAuthUDID(string idfv)
	{
		this.uri = "/gauth/udid";
		// The identifier goes out under the lowercase key "udid", although the argument is named
		// idfv.
		this.param["udid"] = idfv;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAuthUDID>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGAuthRegister : APIRequest
{
	public JsonGAuthRegister response;

	public PktGAuthRegister(string secret_key,  string idfv, string idfa )
	{
		this.uri = "/gauth/register";
		// Keys in the authentication packets are lowercase, some with underscores, unlike the
		// PascalCase keys used by the game endpoints. Renaming a key here changes what the server
		// receives.
		this.param["secret_key"] = secret_key;
		this.param["idfv"] = idfv ;
		this.param["idfa"] = idfa ;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAuthRegister>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGAuthAccessToken : APIRequest
{
	public JsonGAuthAccessToken response;
	
	public PktGAuthAccessToken(string secret_key, string device_id, string idfv,  string idfa )
	{
		// Adds device_id to the register fields; secret_key, idfv and idfa keep the keys
		// PktGAuthRegister uses.
		this.uri = "/gauth/access_token";
		this.param["secret_key"] = secret_key;
		this.param["device_id"] = device_id;
		this.param["idfv"] = idfv ;
		this.param["idfa"] = idfa ;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAuthAccessToken>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
public class PktGAuthPassCode : APIRequest
{
	public JsonGAuthPassCode response;
	
	public PktGAuthPassCode(string secret_key, string  device_id)
	{
		// PassCode sends only secret_key and device_id. PktGAuthMigrate sends those plus the
		// passcode, and PktGAuthDevice pairs idfv with passcode and sends no secret_key.
		this.uri = "/gauth/passcode";
		this.param["secret_key"] = secret_key;
		this.param["device_id"] = device_id ;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAuthPassCode>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGAuthMigrate : APIRequest
{
	public JsonGAuthMigrate response;
	
	public PktGAuthMigrate(string secret_key,  string device_id, string passcode)
	{
		this.uri = "/gauth/migrate";
		this.param["secret_key"] = secret_key;
		this.param["device_id"] = device_id;
		this.param["passcode"] = passcode;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAuthMigrate>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGAuthDevice : APIRequest
{
	public JsonGAuthDevice response;
	
	public PktGAuthDevice(string idfv, string passcode)
	{
		this.uri = "/gauth/device";
		this.param["idfv"] = idfv ;
		this.param["passcode"] = passcode;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAuthDevice>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktFakeAccessToken : APIRequest
{
	
	public JsonGAuthAccessToken response;
	
	// For deferred request
	public ApiClient.OnRecvHandler next_onReceive = null;
	/// <summary>
	/// These next_ values are only held on the packet; nothing in this class reads them, and they
	/// never go into param.
	/// </summary>
	public string next_id = null;
	public string next_pw = null;
	public bool next_loadingIndicator = false;
	
	public PktFakeAccessToken(string userId)
	{
		// This endpoint sits at the root rather than under /gauth. It sends only UserID and
		// replies in the same JsonGAuthAccessToken shape as PktGAuthAccessToken.
		this.uri = "/access_token";
		this.param["UserID"] = userId;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAuthAccessToken>(json);
	}
	
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}

}

public class PktGAuthEmailRegist : APIRequest
{
	public JsonGAuthEmailRegist response;
	
	/// <summary>
	/// The argument order is device_id then secret_key, the reverse of the non-email /gauth
	/// packets, so positional calls must follow this signature.
	/// </summary>
	public PktGAuthEmailRegist(string device_id, string secret_key, string email,   string password)
	{
		this.uri = "/gauth/email/register";
		this.param["device_id"] = device_id ;
		this.param["secret_key"] = secret_key ;
		this.param["email"] = email;
		this.param["password"] = password;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAuthEmailRegist>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGAuthEmailMigrate : APIRequest
{
	public JsonGAuthEmailMigrate response;
	
	public PktGAuthEmailMigrate(string device_id, string secret_key, string email, string password)
	{
		this.uri = "/gauth/email/migrate";
		this.param["device_id"] = device_id;
		this.param["secret_key"] = secret_key ;
		this.param["email"] = email;
		this.param["password"] = password;

	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAuthEmailMigrate>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGAuthEmailDevice : APIRequest
{
	public JsonGAuthEmailDevice response;
	
	public PktGAuthEmailDevice(  string idfv, string email ,string password)
	{
		// Sends idfv, email and password, with no device_id or secret_key.
		this.uri = "/gauth/email/device";
		this.param["idfv"] = idfv;
		this.param["email"] = email;
		this.param["password"] = password; 
		
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAuthEmailDevice>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGAuthEmailRegistered : APIRequest
{
	public JsonGAuthEmailRegistered response;
	
	public PktGAuthEmailRegistered(string device_id, string secret_key)
	{
		this.uri = "/gauth/email/registered_email";
		this.param["device_id"] = device_id;
		this.param["secret_key"] = secret_key;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAuthEmailRegistered>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGAcctSetAge : APIRequest
{
	public JsonGAcctSetAge response;
	
	/// <summary>
	/// Only year and month are asked for, and day is always "1". For example, (1995, 7) sends year
	/// "1995", month "7" and day "1", with no zero padding.
	/// </summary>
	public PktGAcctSetAge(int year, int mon)
	{
		this.uri = "/gacct/setage";
		this.param["year"] = year.ToString();
		this.param["month"] = mon.ToString();
		this.param["day"] = "1";
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAcctSetAge>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGAcctLimit : APIRequest
{
	public JsonGAcctLimit response;
	
	public PktGAcctLimit(string device_id, string currency , long price)
	{
		this.uri = "/gacct/limit";
		this.param["device_id"] = device_id;
		// currency is already a string, so ToString returns it as is. A null currency throws
		// NullReferenceException here instead of being sent.
		this.param["currency"] = currency.ToString();
		// price is a long, so large amounts go out in full as decimal text.
		this.param["price"] = price.ToString();
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGAcctLimit>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
#endregion JP AUTH

#region Nest Board
public class PktNestBoardList : APIRequest
{
	public JsonNestBoardList response;

	public PktNestBoardList(int questID, NestBoardSortType sortType)
	{
		this.uri = "/nestboard/list";
		this.param["QuestID"] = questID.ToString();
		// SortType goes out as the enum member name, not its numeric value.
		this.param["SortType"] = sortType.ToString();
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonNestBoardList>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktNestBoardWrite : APIRequest
{
	public JsonNestBoardWrite response;

	public PktNestBoardWrite(int questID, string messageText)
	{
		this.uri = "/nestboard/write";
		this.param["QuestID"] = questID.ToString();
		this.param["MessageText"] = messageText;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonNestBoardWrite>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktNestBoardThumb : APIRequest
{
	public JsonNestBoardThumb response;

	public PktNestBoardThumb(long questID, string messageID, int thumbUp, int thumbDn)
	{
		this.uri = "/nestboard/thumb";
		// questID is a long here but an int in PktNestBoardList and PktNestBoardWrite; both are
		// formatted as plain decimal text.
		this.param["QuestID"] = questID.ToString();
		this.param["MessageID"] = messageID;
		// thumbUp and thumbDn are sent as the integers given, with no check on range or sign.
		this.param["ThumbUp"] = thumbUp.ToString();
		this.param["ThumbDn"] = thumbDn.ToString();
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonNestBoardThumb>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktNestBoardDelete : APIRequest
{
	public JsonNestBoardDelect response;

	public PktNestBoardDelete(long questID, string messageID)
	{
		this.uri = "/nestboard/delete";
		this.param["QuestID"] = questID.ToString();
		// messageID is a string, sent without change, to identify the post to remove within the
		// quest's board.
		this.param["MessageID"] = messageID;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonNestBoardDelect>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGuildBoardList : APIRequest
{
	public JsonGuildBoardList response;

	/// <summary>
	/// The guild board packets mirror the nest board ones but are keyed by a string GuildID instead
	/// of a numeric QuestID.
	/// </summary>
	public PktGuildBoardList(string guildID)
	{
		this.uri = "/guild/board/list";
		this.param["GuildID"] = guildID;
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGuildBoardList>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGuildBoardWrite : APIRequest
{
	public JsonGuildBoardWrite response;

	public PktGuildBoardWrite(string guildID, string messageText)
	{
		this.uri = "/guild/board/write";
		this.param["GuildID"] = guildID;
		this.param["MessageText"] = messageText;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGuildBoardWrite>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}

public class PktGuildBoardDelete : APIRequest
{
	public JsonGuildBoardDelete response;

	public PktGuildBoardDelete(string guildID, string messageID)
	{
		this.uri = "/guild/board/delete";
		this.param["GuildID"] = guildID;
		this.param["MessageID"] = messageID;
	}
	
	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonGuildBoardDelete>(json);
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
#endregion
