/*
 * Wraps the game's server requests in static methods. Most of them log a name, build one request
 * packet from their arguments and pass it to the shared ApiClient.instance with a receive handler,
 * an optional error handler and a loading-indicator flag. The only state the class owns is the Log
 * delegate, which does nothing until InitLogFunction points it at UnityEngine.Debug.Log. Login
 * takes two steps: when PlatformManager holds no access token, SendStartLogin first requests one
 * with PktFakeAccessToken, carrying the login arguments on that packet, and sends the Login packet
 * from a coroutine once the token arrives. Quest clear and quit calls first flush request-job
 * progress through the mission-clear-quest controller, and leaving or destroying a guild also
 * leaves the guild chat channel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Diagnostics;

/// <summary>
/// Every member is static, including the nested enums' container use, so the class is used through
/// its type name and never needs an instance; its only mutable state is the Log field.
/// </summary>
public class MetaNetworkManager
{
	/// <summary>
	/// Logger used by most methods here to record which request is being sent and the debug text of
	/// responses. It is public and assignable, starts as the no-op delegate installed by the static
	/// constructor, and becomes Debug.Log only after InitLogFunction runs.
	/// </summary>
	public static GameLogHandler.LogFunction Log;
	/// <summary>
	/// No-op logger, private and assigned only in the static constructor, so it is built once and
	/// then installed as Log; it never writes anything.
	/// </summary>
	private static GameLogHandler.LogFunction emptyLogFunction;
	
	/// <summary>
	/// Account kind, in the order of PlatformManager.EAuthType: a device (guest) account or a publisher account.
	/// </summary>
	public enum E_AuthType
	{
		GUEST,
		GALNOVO
	}

	/// <summary>
	/// Member names double as wire values: SendQuestRevival sends reviveType.ToString(), so
	/// E_REVIVE_TYPE.nest goes out as the text "nest". Renaming or recasing a member changes what
	/// the server receives, while reordering members does not.
	/// </summary>
	public enum E_REVIVE_TYPE
	{
		party,
		one,
		nest
	}

	/// <summary>
	/// Runs once, before the first use of any member. emptyLogFunction is private and nothing else
	/// assigns it, so the null check always passes here; the constructor builds the no-op delegate
	/// and installs it as Log, so Log is already non-null on first access even if InitLogFunction
	/// is never called.
	/// </summary>
	static MetaNetworkManager()
	{
		if (MetaNetworkManager.emptyLogFunction == null)
		{
			MetaNetworkManager.emptyLogFunction = delegate (string message)
			{
				return;
			};
		}
		MetaNetworkManager.Log = MetaNetworkManager.emptyLogFunction;
	}

	/// <summary>
	/// Turns logging on by binding Log to UnityEngine.Debug.Log. Until this is called, every Log
	/// call in this class is silently discarded; nothing here turns it back off, though any code
	/// may overwrite the public field.
	/// </summary>
	public static void InitLogFunction()
	{
		MetaNetworkManager.Log = new GameLogHandler.LogFunction(UnityEngine.Debug.Log);
	}

	/// <summary>
	/// onReceive is passed as both the success and the error handler, so that one handler must
	/// check the packet's error state itself to tell the two outcomes apart. The loading indicator
	/// is turned on.
	/// </summary>
	public static void SendVersionInfo(string hostURL, string servertype, ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendVersionInfo");
		PktVersionInfo req = new PktVersionInfo(hostURL, servertype);
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	/// <summary>
	/// Device authentication whose only payload is idfv. loadingIndicator defaults to true and is
	/// forwarded unchanged, so a caller can run this check without the indicator by passing false.
	/// </summary>
	public static void Send_gAuthUDID(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string idfv, bool loadingIndicator = true)
	{
		MetaNetworkManager.Log("Send_gAuthUDID");
		PktGAuthUDID req = new PktGAuthUDID(idfv);
		ApiClient.instance.SendPacket(req, onReceive, onError, loadingIndicator, false);
	}

	/// <summary>
	/// Unlike the other gAuth requests here, this one takes no separate error handler and uses the
	/// three-argument SendPacket overload; it carries secret_key, idfv and idfa.
	/// </summary>
	public static void Send_gAuthRegister(ApiClient.OnRecvHandler onReceive, string secret_key, string idfv, string idfa, bool loadingIndicator = true)
	{
		MetaNetworkManager.Log("Send_gAuthRegister");
		PktGAuthRegister req = new PktGAuthRegister(secret_key, idfv, idfa);
		ApiClient.instance.SendPacket(req, onReceive, loadingIndicator);
	}

	/// <summary>
	/// Argument order is secret_key, device_id, idfv, idfa, and the packet constructor receives
	/// them in that same order; errors go to onError, success to onReceive.
	/// </summary>
	public static void Send_gAuthAccessToken(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string secret_key, string device_id, string idfv, string idfa, bool loadingIndicator = true)
	{
		MetaNetworkManager.Log("Send_gAuthAccessToken");
		PktGAuthAccessToken req = new PktGAuthAccessToken(secret_key, device_id, idfv, idfa);
		ApiClient.instance.SendPacket(req, onReceive, onError, loadingIndicator, false);
	}

	/// <summary>
	/// Indicator is hard-coded on; the payload is the secret key and device id only, with no idfv
	/// or idfa.
	/// </summary>
	public static void Send_gAuthPassCode(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string secret_key, string device_id)
	{
		MetaNetworkManager.Log("Send_gAuthPassCode");
		PktGAuthPassCode req = new PktGAuthPassCode(secret_key, device_id);
		ApiClient.instance.SendPacket(req, onReceive, onError, true, false);
	}

	/// <summary>
	/// passcode is forwarded as given, after secret_key and device_id; no format or emptiness check
	/// is made here.
	/// </summary>
	public static void Send_gAuthMigrate(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string secret_key, string device_id, string passcode)
	{
		MetaNetworkManager.Log("Send_gAuthMigrate");
		PktGAuthMigrate req = new PktGAuthMigrate(secret_key, device_id, passcode);
		ApiClient.instance.SendPacket(req, onReceive, onError, true, false);
	}

	/// <summary>
	/// Takes idfv together with a passcode rather than a secret key; the indicator is hard-coded
	/// on.
	/// </summary>
	public static void Send_gAuthDevice(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string idfv, string passcode)
	{
		MetaNetworkManager.Log("Send_gAuthDevice");
		PktGAuthDevice req = new PktGAuthDevice(idfv, passcode);
		ApiClient.instance.SendPacket(req, onReceive, onError, true, false);
	}

	/// <summary>
	/// Parameter order here is device_id before secret_key, the reverse of Send_gAuthAccessToken
	/// and Send_gAuthPassCode, so positional calls must be checked against each signature.
	/// </summary>
	public static void Send_gAuthEmailRegist(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string device_id, string secret_key, string email, string password)
	{
		MetaNetworkManager.Log("Send_gAuthEmailRegist");
		PktGAuthEmailRegist req = new PktGAuthEmailRegist(device_id, secret_key, email, password);
		ApiClient.instance.SendPacket(req, onReceive, onError, true, false);
	}

	/// <summary>
	/// Same four arguments in the same order as Send_gAuthEmailRegist, but builds
	/// PktGAuthEmailMigrate, so the two must not be swapped at call sites.
	/// </summary>
	public static void Send_gAuthEmailMigrate(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string device_id, string secret_key, string email, string password)
	{
		MetaNetworkManager.Log("Send_gAuthEmailMigrate");
		PktGAuthEmailMigrate req = new PktGAuthEmailMigrate(device_id, secret_key, email, password);
		ApiClient.instance.SendPacket(req, onReceive, onError, true, false);
	}

	/// <summary>
	/// Identifies the device by idfv plus the email and password, with no device_id or secret key.
	/// </summary>
	public static void Send_gAuthEmailDevice(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string idfv, string email, string password)
	{
		MetaNetworkManager.Log("Send_gAuthEmailDevice");
		PktGAuthEmailDevice req = new PktGAuthEmailDevice(idfv, email, password);
		ApiClient.instance.SendPacket(req, onReceive, onError, true, false);
	}

	/// <summary>
	/// Asks about email registration for the given device_id and secret_key.
	/// </summary>
	public static void Send_gAuthEmailRegistered(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string device_id, string secret_key)
	{
		MetaNetworkManager.Log("Send_gAuthEmailRegistered");
		PktGAuthEmailRegistered req = new PktGAuthEmailRegistered(device_id, secret_key);
		// The last SendPacket flag is true here, unlike the other auth requests in this class;
		// SendQuestStart is the only other call that sets it.
		ApiClient.instance.SendPacket(req, onReceive, onError, true, true);
	}

	/// <summary>
	/// year and mon are forwarded as plain ints with no range check here, so any validation of the
	/// birth date is left to the caller or the server.
	/// </summary>
	public static void Send_gAcctSetAge(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, int year, int mon)
	{
		MetaNetworkManager.Log("Send_gAcctSetAge");
		PktGAcctSetAge req = new PktGAcctSetAge(year, mon);
		ApiClient.instance.SendPacket(req, onReceive, onError, true, false);
	}

	/// <summary>
	/// price is a long and currency a free string; both pass through unchanged with the device_id.
	/// </summary>
	public static void Send_gAcctLimit(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string device_id, string currency, long price)
	{
		MetaNetworkManager.Log("Send_gAcctLimit");
		PktGAcctLimit req = new PktGAcctLimit(device_id, currency, price);
		ApiClient.instance.SendPacket(req, onReceive, onError, true, false);
	}

	/// <summary>
	/// Maps the OS reported by GameManager to the device-type text sent by login and player
	/// creation: android gives "android", ios gives "ios", and any other OSType value yields
	/// string.Empty, which is then sent as-is.
	/// </summary>
	private static string GetLoginDeviceType()
	{
		string result = string.Empty;
		// GetOSType is queried again in the else-if branch, so it may be called twice per lookup;
		// it must return the same value on both calls for the mapping to hold.
		if (GameManager.instance.GetOSType() == OSType.android)
		{
			result = "android";
		}
		else if (GameManager.instance.GetOSType() == OSType.ios)
		{
			result = "ios";
		}
		return result;
	}

	//패킷 전송 메소드호출 전에 AccessToken 이 비정상이면 FakeAccessToken 요청으로 바꿉니다
	public static void SendStartLogin(ApiClient.OnRecvHandler onReceive, string id, string pw, bool loadingIndicator = true)
	{
		MetaNetworkManager.Log("SendStartLogin");
		// Only a null or empty token counts as missing here. Any non-empty token, whatever its
		// state, skips the token request and goes straight to the login coroutine.
		string accessToken = PlatformManager.Instance.GetAccessToken();

		if (string.IsNullOrEmpty(accessToken)) {
			// The token request is sent with the login id as its only argument.
			PktFakeAccessToken pkt = new PktFakeAccessToken( id );

			// The login arguments travel on the token packet itself because the static callback
			// has no other way to reach them; OnRecvFakeAccessToken reads these next_ fields back
			// to continue the login.
			pkt.next_onReceive		= onReceive;
			pkt.next_id				= id;
			pkt.next_pw				= pw;
			pkt.next_loadingIndicator	= loadingIndicator;

			// Uses the caller's indicator flag, so the indicator covers the token round trip too;
			// the callback clears it explicitly before the login request raises its own.
			ApiClient.instance.SendPacket(pkt, OnRecvFakeAccessToken, loadingIndicator);
		} else {
			// The login is started as a coroutine on PlatformManager's MonoBehaviour, so no Login
			// packet is sent before this method returns.
			PlatformManager.Instance.StartCoroutine(Login_Coroutine(onReceive, id, pw, loadingIndicator));
		}
	}

	/// <summary>
	/// Second step of the token path. req is the PktFakeAccessToken created in SendStartLogin,
	/// which is why the cast below holds; this handler is registered for that packet only.
	/// </summary>
	private static void OnRecvFakeAccessToken(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		// Clears the indicator raised for the token request before branching, so it is removed on
		// both success and failure; the login request shows its own if next_loadingIndicator is
		// true.
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktFakeAccessToken pkt = (PktFakeAccessToken)req;

		if (pkt.IsError() == false) {
			var json = pkt.response;

			string accessToken = json.access_token;
			// The token is stored before the login starts, so later SendStartLogin calls find a
			// non-empty token and skip the token request.
			PlatformManager.Instance.SetAccessToken( accessToken );

			string deviceAccountId = PlatformManager.Instance.GetDeviceAccountID();
			// Resumes the login with the handler, id, password and indicator flag saved on the
			// token packet, as if SendStartLogin had taken its direct path.
			PlatformManager.Instance.StartCoroutine( MetaNetworkManager.Login_Coroutine(pkt.next_onReceive, pkt.next_id, pkt.next_pw, pkt.next_loadingIndicator) );
			
		} else {
			// On failure the login stops here: the error text is logged and shown in a one-button
			// popup, and the caller's onReceive is not invoked on this path.
			MetaNetworkManager.Log( pkt.responseErrorText );
			PopupManager.instance.ShowOnebuttonPopup("error", pkt.responseErrorText, "ok", null);
		}

	}

	/// <summary>
	/// Builds and sends the Login packet. Both login paths end here, so the device fields are
	/// filled in the same way whether or not a token had to be fetched first.
	/// </summary>
	private static IEnumerator Login_Coroutine(ApiClient.OnRecvHandler onReceive, string id, string pw, bool loadingIndicator)
	{
		// Waits one frame, so the Login packet is sent on a later frame than the call that started
		// the coroutine; on the token path that is after the token response handler has returned.
		yield return null;

		// Empty on any OS other than android or ios, as GetLoginDeviceType returns string.Empty
		// there.
		string DeviceType = GetLoginDeviceType();
		string DeviceID = PlatformManager.Instance.GetMobileDeviceToken();	// 기기 고유 ID
		// DeviceInfo is sent as an empty string on every login.
		string DeviceInfo = string.Empty;

		Login pkt = new Login(id, pw, DeviceType, DeviceID, DeviceInfo);
		ApiClient.instance.SendPacket(pkt, onReceive, loadingIndicator);
	}

	/// <summary>
	/// Requests the player's data; the indicator is on and success and error share the
	/// three-argument overload.
	/// </summary>
	public static void SendLoadPlayer(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendLoadPlayer");
		LoadPlayer req = new LoadPlayer();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	/// <summary>
	/// Sends the same device-type text as login, so player creation on an OS other than android or
	/// ios carries an empty device type.
	/// </summary>
	public static void SendCreatePlayer(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendCreatePlayer");
		string deviceType = GetLoginDeviceType();
		CreatePlayer req = new CreatePlayer(deviceType);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}
	//닉네임 수정
	public static void SendUpdateNickname(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string nick, bool useItem = false)
	{
		MetaNetworkManager.Log("SendUpdateNickname");
		// useItem defaults to false and is passed through, so a plain call asks for the change
		// without using an item.
		UpdateNickname req = new UpdateNickname(nick, useItem);
		ApiClient.instance.SendPacket(req, onReceive, onError, true, false);
	}

	// 계정 닉네임 변경 요청
	public static void SendChangeAccountName(ApiClient.OnRecvHandler onReceive, ApiClient.OnRecvHandler onError, string nick)
	{
		MetaNetworkManager.Log("SendChangeAccountName");
		// Builds a ChangeNickname packet, a separate request from the UpdateNickname used by
		// SendUpdateNickname, although both take a nickname string.
		ChangeNickname req = new ChangeNickname(nick);
		ApiClient.instance.SendPacket(req, onReceive, onError, true, false);
	}

	//친구 상태를 Meta로 보냄
	public static void SendRelayBroadcastFriends(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendRelayBroadcastFriends");
		PktRelayBroadcastFriends req = new PktRelayBroadcastFriends();
		// Sent with the indicator off, so the broadcast runs without blocking the screen.
		ApiClient.instance.SendPacket(req, onReceive, false);
	}

	//유저의 액션포인트를 RequestJobAP에 설정시켜준다
	public static void SendPlayerAP(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendPlayerAP");
		PktPlayerAP req = new PktPlayerAP();
		// The indicator is on for this request.
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 미니게임 현황 조회 요청
	public static void SendGetMiniGameState(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendGetMiniGameState");
		PktGetMiniGameState req = new PktGetMiniGameState();
		// Indicator off and the same handler for success and error, so the state query stays in
		// the background and its handler must check for failure itself.
		ApiClient.instance.SendPacket(req, onReceive, onReceive, false, false);
	}

	// 미니게임 단게 완료 요청
	public static void SendCompleteMiniGame(ApiClient.OnRecvHandler onReceive, int completeStep, bool success)
	{
		MetaNetworkManager.Log("SendCompleteMiniGame");
		PktCompleteMiniGame req = new PktCompleteMiniGame(completeStep, success);
		// completeStep and success are forwarded unchanged; onReceive also receives the error
		// case.
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//재료 아이템 생성 요청
	public static void SendMakeStorageItem(ApiClient.OnRecvHandler onReceive, int itemID)
	{
		MetaNetworkManager.Log("SendMakeStorageItem");
		// Sends only the item ID; no count is given.
		PktMakeStorageItem req = new PktMakeStorageItem(itemID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendMultiSellEquipItem(ApiClient.OnRecvHandler onReceive, List<string> itemIdList)
	{
		MetaNetworkManager.Log("SendMultiSellEquipItem");
		// Equipment is identified by string ids in a list; an empty list is forwarded as-is, since
		// no check is made here.
		PktSellEquipments req = new PktSellEquipments(itemIdList);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//아바타 판매
	public static void SendMultiSellAvatarItem(ApiClient.OnRecvHandler onReceive, List<string> itemIdList)
	{
		MetaNetworkManager.Log("SendMultiSellAvatarItem");
		// Same shape as the equipment sale but builds PktSellAvatars for avatar items.
		PktSellAvatars req = new PktSellAvatars(itemIdList);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendMultiSellStorageItem(ApiClient.OnRecvHandler onReceive, List<ItemKeyType> itemIdList, List<int> countList)
	{
		MetaNetworkManager.Log("SendMultiSellStorageItem");
		// Items and their counts arrive as two separate lists and are forwarded with no length or
		// pairing check here, so the caller keeps entry i of countList for entry i of itemIdList.
		PktMultiSellStorageItem req = new PktMultiSellStorageItem(itemIdList, countList);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//스킬 구매
	public static void SendBuySkill(ApiClient.OnRecvHandler onReceive, int skillID)
	{
		MetaNetworkManager.Log("SendBuySkill");
		// The skill is bought for whichever character is currently selected in playerData; the
		// caller passes only the skill ID, so changing the selection before this call changes
		// which character is affected.
		CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
		PktBuySkill req = new PktBuySkill(characterData.guid, skillID);
		// triggerEvent is set on this and most other state-changing packets in this class; the
		// auth, shop, board and guild requests leave it unset.
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//레벨업
	public static void SendLevelUp(ApiClient.OnRecvHandler onReceive, EquipmentKeyType baseCard, List<EquipmentKeyType> expCardList)
	{
		MetaNetworkManager.Log("SendLevelUp");
		// baseCard is the card being levelled and expCardList the cards fed into it, both as
		// EquipmentKeyType values.
		LevelUP req = new LevelUP(baseCard, expCardList);
		req.triggerEvent = true;
		// onReceive doubles as the error handler, as in the other upgrade requests here, so it
		// must check the packet's error state.
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//각성
	public static void SendRarityUp(ApiClient.OnRecvHandler onReceive, EquipmentKeyType baseCard, List<int> ingredientList, int Protect = 0)
	{
		MetaNetworkManager.Log("SendRarityUp");
		// Protect defaults to 0 and is passed straight into the RarityUP packet along with the
		// ingredient IDs.
		RarityUP req = new RarityUP(baseCard, ingredientList, Protect);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//등급 상승
	public static void SendGradeUp(ApiClient.OnRecvHandler onReceive, EquipmentKeyType baseCard, int useJelly)
	{
		MetaNetworkManager.Log("SendGradeUp");
		// useJelly is an int forwarded unchanged with the base card.
		GradeUP req = new GradeUP(baseCard, useJelly);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//티어 상승
	public static void SendTierUp(ApiClient.OnRecvHandler onReceive, long baseCard)
	{
		MetaNetworkManager.Log("SendTierUp");
		// Takes the card as a raw long rather than an EquipmentKeyType, unlike the other upgrade
		// requests.
		TierUP req = new TierUP(baseCard);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//각인 상승
	public static void SendEquipPromotionUp(ApiClient.OnRecvHandler onReceive, EquipmentKeyType baseCard)
	{
		MetaNetworkManager.Log("SendEquipPromotionUp");
		// Only the base card is sent; there are no materials or counts.
		PktEquipPromotionUP req = new PktEquipPromotionUP(baseCard);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 장비 착용
	public static void SendEquipItem(ApiClient.OnRecvHandler onReceive, long GUID, int equipId)
	{
		MetaNetworkManager.Log("SendEquipItem");
	}

	// 장비 해제
	public static void SendUnEquipItem(ApiClient.OnRecvHandler onReceive, long GUID, int equipId)
	{
		MetaNetworkManager.Log("SendUnEquipItem");
	}
	//대표로 설정
	public static void SendMainCharacterSelect(ApiClient.OnRecvHandler onReceive, CharacterKeyType GUID)
	{
		// Sent without a Log call, unlike its neighbours.
		PktMainCharacterSelect req = new PktMainCharacterSelect(GUID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 퀘스트 정보
	public static void SendQuestClearData(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendQuestClearData");
		// Requests quest clear data; the indicator is on.
		PktQuestClearData req = new PktQuestClearData();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendQuestStart(int chapterID, int questID, List<CharacterKeyType> characterData = null, GameObject curDlg = null, List<ItemKeyType> boostItemData = null, bool isParticipant = false)
	{
		MetaNetworkManager.Log("SendQuestStart");
		// Reset on every quest start, before any table lookup or request.
		UILoadingBase.ignoreAskDownloadOnce = false;
		// The quest manager records the quest id and the calling dialog before the request goes
		// out; its OnRecvQuestStart handles the reply, both success and error, below.
		GameManager.instance.questManager.SetQuestStartInfo(questID, curDlg);

		// Looks up the quest's row in QuestTable to read its category and type before deciding on
		// hard-mode effects.
		var questInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(questID);

		// Stays null unless the hard-mode branch runs, so normal quests and chapter nests send no
		// effect list at all rather than an empty one.
		List<string> hardEffect = null;

		// Hard-mode effects are gathered only for HARD quests whose type is not CHAPTERNEST; the
		// chapter data is read from the hard chapter table by chapterID.
		if (questInfo.category == QuestCategory.HARD && questInfo.questType != QuestType.CHAPTERNEST)
		{
			var chapterData = TableManager.instance.GetTable<QuestTable>().GetHardChapterData(chapterID);
			var chapData = chapterData.GetQuestInfoFromQuestID(questID);

			hardEffect = new List<string>();

			// Keeps, in list order, the type of each effect whose select is non-zero. For example,
			// entries (typeA, select 0), (typeB, select 1), (typeC, select 2) give ["typeB",
			// "typeC"], and if every select is 0 an empty list is sent.
			for (int i = 0; i < chapData.hardModeEffectTypeList.Count; ++i)
			{
				if (chapData.hardModeEffectTypeList[i].select == 0)
					continue;

				hardEffect.Add(chapData.hardModeEffectTypeList[i].type);
			}
		}

		PktQuestStart req = new PktQuestStart(chapterID, questID, characterData, boostItemData, hardEffect, isParticipant);
		// triggerEvent is set, as for other state-changing requests.
		req.triggerEvent = true;
		// Both outcomes go to questManager.OnRecvQuestStart, not to a caller handler, and the last
		// SendPacket flag is true, as in Send_gAuthEmailRegistered.
		ApiClient.instance.SendPacket(req, GameManager.instance.questManager.OnRecvQuestStart, GameManager.instance.questManager.OnRecvQuestStart, true, true);
	}

	public static void SendQuestClear(ApiClient.OnRecvHandler onReceive, int chapterID, int questID, List<int> questClearRankList, string questKey, List<MissionTypeDataNormal> missionKillList
									, List<MissionTypeDataGetItem> itemList, List<KillMonsterInfo> killList, List<KillRandomMonsterInfo> randomKillList, List<KillBossPartsInfo> bossPartsList, List<KillEventMonsterInfo> eventMonsterList
									, List<CharacterKeyType> dieCharacterList, bool isFailed = false)
	{
		MetaNetworkManager.Log("SendQuestClear");

		// Flushes request-job progress before the clear packet is built, passing isFailed and
		// darklair=false; the flush does nothing unless the current game mode is
		// MISSION_CLEAR_QUEST.
		SendRequestJobUpdate(questID, isFailed, false);

		// The clear packet carries the kill, item, boss-part, event-monster and dead-character
		// lists as given, with isFailed last.
		PktQuestClear req = new PktQuestClear(chapterID, questID, questClearRankList, questKey, missionKillList
						, itemList, killList, randomKillList, bossPartsList, eventMonsterList, dieCharacterList, isFailed);
		// onReceive also takes the error case here.
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	public static void SendQuestQuit(ApiClient.OnRecvHandler onReceive, int chapterID, int questID, List<int> questClearRankList, string questKey, List<MissionTypeDataNormal> missionKillList
									, List<MissionTypeDataGetItem> itemList, List<KillMonsterInfo> killList, List<KillRandomMonsterInfo> randomKillList, List<KillBossPartsInfo> bossPartsList, List<KillEventMonsterInfo> eventMonsterList, List<CharacterKeyType> dieCharacterList)
	{
		// A quit reports the quest as failed both to the request-job flush and in the packet.
		MetaNetworkManager.Log("SendQuestQuit");

		// failed is fixed to true here, whatever the state of the quest.
		SendRequestJobUpdate(questID, true, false);

		// A quit is sent as the same PktQuestClear packet with isFailed fixed to true.
		PktQuestClear req = new PktQuestClear(chapterID, questID, questClearRankList, questKey, missionKillList
						, itemList, killList, randomKillList, bossPartsList, eventMonsterList, dieCharacterList, true);
		// Unlike SendQuestClear, this uses the overload without a separate error handler.
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendQuestRevival(ApiClient.OnRecvHandler onReceive, int chapterID, int questID, string questKey, E_REVIVE_TYPE reviveType, bool useItem)
	{
		MetaNetworkManager.Log("SendQuestRevival");
		// The revive type goes out as its enum name text, for example E_REVIVE_TYPE.one becomes
		// "one"; useItem is forwarded as-is.
		PktQuestRevival req = new PktQuestRevival(chapterID, questID, questKey, reviveType.ToString(), useItem);
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	public static void SendHardModeEffectList(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendHardModeEffectList");

		// Takes no arguments; the handler receives the result.
		PktHardModeEffectList req = new PktHardModeEffectList();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendUseItem(ApiClient.OnRecvHandler onReceive, int chapterID, int questID, string questKey, int itemID, int count)
	{
		MetaNetworkManager.Log("SendUseItem");

		// Item use inside a running quest is tied to the chapter, quest, questKey, item ID and
		// count.
		PktUseItem req = new PktUseItem(chapterID, questID, questKey, itemID, count);
		// Sent with the indicator off, so using an item during play does not put up the loading
		// indicator.
		ApiClient.instance.SendPacket(req, onReceive, false);
	}

	// 일일 미션 클리어
	public static void SendDailyMissionClear(ApiClient.OnRecvHandler onReceive, string missionId)
	{
		MetaNetworkManager.Log("SendDailyMissionClear");
		// missionId is a string, while the final-clear request below takes a list of int IDs.
		PktDailyMissionClear req = new PktDailyMissionClear(missionId);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 일일 미션 클리어 전부
	public static void SendDailyFinalMissionClear(ApiClient.OnRecvHandler onReceive, List<int> listMissionID)
	{
		MetaNetworkManager.Log("SendDailyFinalMissionClear");
		// Sends the whole list of daily mission IDs in one request.
		PktDailyFinalMissionClear req = new PktDailyFinalMissionClear(listMissionID);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendAchievementClear(ApiClient.OnRecvHandler onReceive, List<int> achievementId)
	{
		MetaNetworkManager.Log("SendAchievementClear");
		// Several achievement IDs can be cleared in one request.
		PktAchievementClear req = new PktAchievementClear(achievementId);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendAchievementClear_GetTutorialReward(ApiClient.OnRecvHandler onReceive, List<int> achievementId, string itemDesc)
	{
		MetaNetworkManager.Log("SendAchievementClear_GetTutorialReward");
		PktAchievementClear req = new PktAchievementClear(achievementId);
		req.triggerEvent = true;
		// Marks the packet as a tutorial reward and attaches the item description text; the
		// packet's handler can read both back from req. onReceive also receives errors.
		req.isTutorialReward = true;
		req.rewardItemDesc = itemDesc;
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	public static void SendAchievementClear_GetTutorialRewardMail(ApiClient.OnRecvHandler onReceive, int achievementId, string itemDesc)
	{
		MetaNetworkManager.Log("SendAchievementClear_GetTutorialRewardMail");
		// Mail variant takes a single achievement ID rather than a list and uses
		// PktAchievementClearMail; the item description is attached the same way.
		PktAchievementClearMail req = new PktAchievementClearMail(achievementId);
		req.rewardItemDesc = itemDesc;
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}
	
	public static void SendDarkLairOpen(int DarkLairID, ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendDarkLairOpen");

		// DarkLairID comes first in this method's parameters, before the handler, unlike most
		// methods here.
		PktDarkLairOpen req = new PktDarkLairOpen(DarkLairID);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendDarkLairReset(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendDarkLairReset");
		// Reset takes no lair ID.
		PktDarkLairReset req = new PktDarkLairReset();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendDarkLairSaveFloor(int darkLairID, int floorIndex, ApiClient.OnRecvHandler onReceive)
	{
		// Logs the lair and floor; for example darkLairID 3 and floorIndex 5 log
		// "SendDarkLairSaveFloor id=3, floor=5".
		MetaNetworkManager.Log(string.Format("SendDarkLairSaveFloor id={0}, floor={1}", darkLairID, floorIndex));
		PktDarkLairSaveFloor req = new PktDarkLairSaveFloor(darkLairID, floorIndex);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 던전 시작(다크 레어) 이전 RequestJobUpdate 포함안함
	public static void SendQuestStart_DarkLair(int chapterID, long questID, List<CharacterKeyType> characterData, ApiClient.OnRecvHandler onRecvHandler)
	{
		// For example chapterID 2 and questID 10005 log "SendQuestStart_DarkLair : chapterID=2,
		// questID=10005".
		MetaNetworkManager.Log( string.Format("SendQuestStart_DarkLair : chapterID={0}, questID={1}", chapterID, questID) );

		// Uses QuestManager.instance with a null dialog, where SendQuestStart uses
		// GameManager.instance.questManager with the calling dialog.
		QuestManager.instance.SetQuestStartInfo( questID, null );
        // Boost items and hard-mode effects are sent as null and isParticipant as false,
        // triggerEvent is left unset, and the reply goes to the caller's handler.
        PktQuestStart req = new PktQuestStart(chapterID, questID, characterData, null, null, false);
		ApiClient.instance.SendPacket(req, onRecvHandler, true);
	}

	// 던전 클리어(다크 레어) 이전 RequestJobUpdate 포함함
	public static void SendQuestClear_DarkLair(ApiClient.OnRecvHandler onReceive, int chapterID, long questID, List<int> questClearRankList, string questKey, List<MissionTypeDataNormal> missionKillList
									, List<MissionTypeDataGetItem> itemList, List<KillMonsterInfo> killList, List<KillRandomMonsterInfo> randomKillList, List<KillBossPartsInfo> bossPartsList, List<KillEventMonsterInfo> eventMonsterList
									, List<CharacterKeyType> dieCharacterList)
	{
		MetaNetworkManager.Log("SendQuestClear_DarkLair");

		// The long quest id is narrowed to int for the flush call, while the clear packet below
		// keeps the long value; the flush is told the run succeeded and belongs to the dark lair.
		SendRequestJobUpdate( (int)questID, false, true );

		// isFailed is fixed to false; there is no failure path in this variant.
		PktQuestClear req = new PktQuestClear(chapterID, questID, questClearRankList, questKey, missionKillList
						, itemList, killList, randomKillList, bossPartsList, eventMonsterList, dieCharacterList, false);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//클리어 업적 보상 받기
	public static void SendDarkLairReceiveClearReward(int darkLairID, ApiClient.OnRecvHandler onRecvHandler)
	{
		MetaNetworkManager.Log("SendReceiveClearReward_DarkLair");
		// The log text differs from the method name, so search for
		// "SendReceiveClearReward_DarkLair" when tracing it in logs.
		PktDarkLairReceiveClearReward req = new PktDarkLairReceiveClearReward(darkLairID);
		ApiClient.instance.SendPacket(req, onRecvHandler, true);
	}

	// state buffer json
	public static void SendDarkLairState(string saveText)
	{
		MetaNetworkManager.Log("SendDarkLairState");
		// saveText is sent as the packet payload unchanged.
		PktDarkLairState req = new PktDarkLairState(saveText);
		// Saving is fire-and-forget: the indicator is off and OnDarkLairState handles both
		// outcomes, so callers get no callback.
		ApiClient.instance.SendPacket(req, OnDarkLairState, OnDarkLairState, false, false);
	}

	/// <summary>
	/// Logs the response debug text, then the saved DarkLairState on success; on error nothing
	/// beyond that debug text is reported.
	/// </summary>
	public static void OnDarkLairState(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		PktDarkLairState pkt = (PktDarkLairState)req;
        if (pkt.IsError() == false)
        {
			MetaNetworkManager.Log( "SAVE DarkLair: " + pkt.response.DarkLairState );
        }		
	}

	// 캐쉬프리미엄 가챠
	public static void SendCashGacha(ApiClient.OnRecvHandler onReceive, int gachaID, int count)
	{
		MetaNetworkManager.Log("SendCashGacha");
		// gachaID and count are forwarded unchanged with triggerEvent set.
		PktCashGacha req = new PktCashGacha(gachaID, count);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//티켓 가챠
	public static void SendTicketGacha(ApiClient.OnRecvHandler onReceive, int ticketID, int count)
	{
		MetaNetworkManager.Log("SendTicketGacha");

		// Same shape as the cash gacha, with a ticket ID in place of the gacha ID.
		PktTicketGacha req = new PktTicketGacha(ticketID, count);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//교환기회 가챠
	public static void SendExchangeTicketGacha(ApiClient.OnRecvHandler onReceive, int ticketID, int count)
	{
		MetaNetworkManager.Log("SendExchangeTicketGacha");

		// Builds PktExchangeTicketGacha with the ticket ID and count.
		PktExchangeTicketGacha req = new PktExchangeTicketGacha(ticketID, count);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//  스킬 초기화
	public static void SendSkillReset(ApiClient.OnRecvHandler onReceive, CharacterKeyType GUID)
	{
		MetaNetworkManager.Log("SendSkillReset");
		// Resets the skills of the character given by GUID, not the selected character as in
		// SendBuySkill.
		PktSkillReset req = new PktSkillReset(GUID);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendGetGachaInfo(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendGetGachaInfo");
		PktGetGachaInfo req = new PktGetGachaInfo();
		// triggerEvent is set even though this request only fetches gacha information.
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 아이템 장비에 보석 끼워넣기
	public static void SendSetStone(ApiClient.OnRecvHandler onReceive, EquipmentKeyType baseCard, ItemKeyType meterCore1, ItemKeyType meterCore2, ItemKeyType meterCore3, ItemKeyType meterCore4)
	{
		MetaNetworkManager.Log("SendSetStone");
		// The four cores go into the packet in parameter order, one per position.
		PktSetStone req = new PktSetStone(baseCard, meterCore1, meterCore2, meterCore3, meterCore4);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 장비 아이템에 박힌 보석 제거
	public static void SendRemoveStone(ApiClient.OnRecvHandler onReceive, EquipmentKeyType baseCard, int index)
	{
		MetaNetworkManager.Log("SendRemoveStone");
		// index selects which set stone to remove from the base card.
		PktRemoveStone req = new PktRemoveStone(baseCard, index);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 보석 세공
	public static void SendJewelMix(ApiClient.OnRecvHandler onReceive, int jewelType)
	{
		MetaNetworkManager.Log("SendJewelMix");
		// Only the jewel type is sent; there is no count.
		PktJewelComposite req = new PktJewelComposite(jewelType);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 기타 아이템 합성
	public static void SendComposeItem(ApiClient.OnRecvHandler onReceive, int itemID, int count)
	{
		MetaNetworkManager.Log("SendComposeItem");
		// itemID and count are forwarded unchanged.
		PktComposeItem req = new PktComposeItem(itemID, count);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 장비 세트 등록 요청
	public static void SendEquipSet(ApiClient.OnRecvHandler onReceive, CharacterKeyType characterGUID, int equipSetIndex, EquipmentKeyType equipItemID, int equipPartIndex)
	{
		MetaNetworkManager.Log("SendEquipSet");
		// Registers one item into one part slot of the character's given equipment set.
		PktEquipSet req = new PktEquipSet(characterGUID, equipSetIndex, equipItemID, equipPartIndex);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 장비 세트 일괄 등록 요청
	public static void SendEquipSetAll(ApiClient.OnRecvHandler onReceive, CharacterKeyType characterGUID, int equipSetIndex, List<EquipmentKeyType> equipItemSet)
	{
		MetaNetworkManager.Log("SendEquipSetAll");
		// Fills the set from equipItemSet in one request rather than one call per part.
		PktEquipSetAll req = new PktEquipSetAll(characterGUID, equipSetIndex, equipItemSet);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 장비 세트 해제 요청
	public static void SendUnEquipSet(ApiClient.OnRecvHandler onReceive, long characterGUID, long equipItemID)
	{
		MetaNetworkManager.Log("SendUnEquipSet");
		// Takes raw long ids for the character and the item, where the set calls above take key
		// types.
		PktUnEquipSet req = new PktUnEquipSet(characterGUID, equipItemID);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 장비 세트 선택 요청
	public static void SendSelectEquipSet(ApiClient.OnRecvHandler onReceive, CharacterKeyType characterGUID, int equipSetIndex)
	{
		MetaNetworkManager.Log("SendSelectEquipSet");
		// Chooses which equipment set index the character uses.
		PktSelectEquipSet req = new PktSelectEquipSet(characterGUID, equipSetIndex);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 장비, 아바타세트 인덱스 갱신 요청
	public static void SendSelectSetIndex(ApiClient.OnRecvHandler onReceive, CharacterKeyType characterGUID, int equipmentSetIndex, int avatarSetIndex)
	{
		MetaNetworkManager.Log("SendSelectSetIndex");
		// Updates the equipment and avatar set indices together in one request.
		PktSelectSetIndex req = new PktSelectSetIndex(characterGUID, equipmentSetIndex, avatarSetIndex);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//장비 합성 획득
	public static void SendEquipMake(ApiClient.OnRecvHandler onReceive, EquipMakeCategory category, int groupID, int makeId, List<EquipmentKeyType> materialEquipmentID)
	{
		MetaNetworkManager.Log("SendEquipMake");
		// materialEquipmentID lists the equipment consumed by the make.
		PktEquipMake req = new PktEquipMake(category, groupID, makeId, materialEquipmentID);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}	

	// 장비 표시 ON/OFF 설정
	public static void SendEquipShowFlags(ApiClient.OnRecvHandler onReceive, CharacterKeyType characterGUID, int equipSetIndex, AvatarShowFlagSet equipShowFlagSet)
	{
		MetaNetworkManager.Log("SendAvatarShowFlags");
		// Only flagList is read from the flag set, so a null equipShowFlagSet throws a
		// NullReferenceException before any packet is built.
		PktEquipShowFlags req = new PktEquipShowFlags(characterGUID, equipSetIndex, equipShowFlagSet.flagList);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}
	// 아바타 세트 등록 요청
	public static void SendAvatarSet(ApiClient.OnRecvHandler onReceive, CharacterKeyType characterGUID, int avatarSetIndex, AvatarKeyType avatarID, int avatarPartIndex)
	{
		MetaNetworkManager.Log("SendAvatarSet");
		// Registers one avatar into one part slot of the given avatar set.
		PktAvatarSet req = new PktAvatarSet(characterGUID, avatarSetIndex, avatarID, avatarPartIndex);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 아바타 착용 해제 요청
	public static void SendUnAvatarSet(ApiClient.OnRecvHandler onReceive, long characterGUID, long avatarItemID)
	{
		MetaNetworkManager.Log("SendUnAvatarSet");
		// Takes raw long ids, like SendUnEquipSet.
		PktUnAvatar req = new PktUnAvatar(characterGUID, avatarItemID);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 아바타 세트 선택 요청
	public static void SendSelectAvatarSet(ApiClient.OnRecvHandler onReceive, long characterGUID, int avatarSetIndex)
	{
		MetaNetworkManager.Log("SendSelectAvatarSet");
		// Character id is a long here, not a CharacterKeyType as in SendSelectEquipSet.
		PktSelectAvatarSet req = new PktSelectAvatarSet(characterGUID, avatarSetIndex);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 아바타 표시 ON/OFF 설정
	public static void SendAvatarShowFlags(ApiClient.OnRecvHandler onReceive, CharacterKeyType characterGUID, int avatarSetIndex, AvatarShowFlagSet avatarShowFlagSet)
	{
		MetaNetworkManager.Log("SendAvatarShowFlags");
		// As with equipment flags, only flagList is read, so the flag set must not be null.
		PktAvatarShowFlags req = new PktAvatarShowFlags(characterGUID, avatarSetIndex, avatarShowFlagSet.flagList);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 메일 목록 조회
	public static void SendMailList(ApiClient.OnRecvHandler onReceive, bool showIndicator = true)
	{
		MetaNetworkManager.Log("SendMailList");
		PktMailList req = new PktMailList();
		// showIndicator defaults to true and is passed straight to SendPacket, so background
		// refreshes can pass false.
		ApiClient.instance.SendPacket(req, onReceive, showIndicator);
	}

	// 메일 아이템 받기
	public static void SendMailReceive(ApiClient.OnRecvHandler onReceive, string mailID)
	{
		MetaNetworkManager.Log("SendMailReceive");
		// mailID is a string key; the reward comes in the handler's response.
		PktMailReceive req = new PktMailReceive(mailID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 메일 전체 보상 받기
	public static void SendMailAllReceive(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendMailAllReceive");
		// Receives all mail rewards in one request.
		PktMailAllReceive req = new PktMailAllReceive();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendOpenWeeklyQuest(ApiClient.OnRecvHandler onReceive, string chapterID)
	{
		// Sent without a Log call; chapterID is a string here, unlike the int chapter IDs used for
		// quests.
		PktOpenWeeklyQuest req = new PktOpenWeeklyQuest(chapterID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//상품상점 버전 확인 요청
	public static void SendShopVersion(ApiClient.OnRecvHandler onReceive, ShopTableType shopType)
	{
		MetaNetworkManager.Log("SendShopVersion");
		// shopType picks the shop whose version is requested.
		PktShopVersion req = new PktShopVersion(shopType);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//패키지 상점 리스트 요청
	public static void SendPackageShopInfo(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendPackageShopInfo");
		// The shop list requests below all follow this shape: no arguments and the indicator on.
		PktPackageShopInfo req = new PktPackageShopInfo();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//다이아 상점 리스트 요청
	public static void SendDiaShopInfo(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendDiaShopInfo");
		PktDiaShopInfo req = new PktDiaShopInfo();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//크리스탈 상점 리스트 요청
	public static void SendCrystalShopInfo(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendCrystalShopInfo");
		PktCrystalShopInfo req = new PktCrystalShopInfo();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//이벤트 상점 리스트 요청
	public static void SendEventShopInfo(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendEventShopInfo");
		PktEventShopInfo req = new PktEventShopInfo();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 기간제 상점 리스트 요청
	public static void SendPeriodShopInfo(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendPeriodShopInfo");
		PktPeriodShopInfo req = new PktPeriodShopInfo();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 기간제 상품 구매 요청
	public static void SendBuyPeriodShopItem(ApiClient.OnRecvHandler onReceive, string shopID)
	{
		MetaNetworkManager.Log("SendBuyPeriodShopItem");
		// shopID is a string for period shop items, while SendBuyEventShop takes an int.
		PktBuyPeriodShopItem req = new PktBuyPeriodShopItem(shopID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}
	
	// 콜로세움 상점 요청
	public static void SendColosseumShopInfo(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendColosseumShopInfo");
		PktColosseumShopInfo req = new PktColosseumShopInfo();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 콜로세움 상품 구매 요청
	public static void SendBuyColosseumShopItem(ApiClient.OnRecvHandler onReceive, string shopID)
	{
		MetaNetworkManager.Log("SendBuyColosseumShopItem");
		// Same string shop ID as the period shop, with PktBuyColosseumShopItem.
		PktBuyColosseumShopItem req = new PktBuyColosseumShopItem(shopID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 영구 구매 아이템 리스트 갱신
	public static void SendGetPermanentItemList(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendGetPermanentItemList");
		// Refreshes the permanent purchase item list.
		PktGetPermanentItemList req = new PktGetPermanentItemList();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 패키지 상점
	public static void SendBuyPackageShop(ApiClient.OnRecvHandler onReceive, PackageShopTable table, string receiptInfo, string orderId, string androidSignature, int checkValue)
	{
		// Logs the shop id, order id, signature and receipt together; for example shop id "A" and
		// order "B" with empty signature and receipt log "SendBuyPackageShop, shopId=A, orderId=B,
		// signature=, receipt=".
		MetaNetworkManager.Log(string.Format("SendBuyPackageShop, shopId={0}, orderId={1}, signature={2}, receipt={3}", table.ShopId, orderId, androidSignature, receiptInfo));
		// The whole table row is passed to the packet with the receipt data and checkValue;
		// nothing is validated here.
		PktBuyPackageShop req = new PktBuyPackageShop(table, receiptInfo, orderId, androidSignature, checkValue);
		// onReceive also receives the error case, so the purchase handler must check the packet's
		// error state itself.
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//다이아상점
	public static void SendBuyDiaShop(ApiClient.OnRecvHandler onReceive, DiaShopTable table, string receiptInfo, string orderId, string androidSignature, int checkValue)
	{
		// Same log shape as the package purchase, with the table row's OsType added after the shop
		// id.
		MetaNetworkManager.Log(string.Format("SendBuyDiaShop, shopId={0}, osType={1}, orderId={2}, signature={3}, receipt={4}", table.ShopId, table.OsType, orderId, androidSignature, receiptInfo));
		PktBuyDiaShop req = new PktBuyDiaShop(table, receiptInfo, orderId, androidSignature, checkValue);
		// As with package purchases, one handler covers success and failure.
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//크리스탈상점
	public static void SendBuyCrystalShop(ApiClient.OnRecvHandler onReceive, CrystalShopTable table, int itemId, int count)
	{
		MetaNetworkManager.Log("SendBuyCrystalShop");
		// Crystal purchases carry the table row, the item ID and a count instead of receipt data.
		PktBuyCrystalShop req = new PktBuyCrystalShop(table, itemId, count);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//이벤트 상점
	public static void SendBuyEventShop(ApiClient.OnRecvHandler onReceive, int shopID)
	{
		MetaNetworkManager.Log("SendBuyEventShop");
		// Only the int shop ID is sent.
		PktBuyEventShop req = new PktBuyEventShop(shopID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//키 구매
	public static void SendBuykeyShop(ApiClient.OnRecvHandler onReceive, bool type)
	{
		MetaNetworkManager.Log("SendBuykeyShop");
		// The single bool type is the whole payload.
		PktBuykeyShop req = new PktBuykeyShop(type);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//패키지 구매 레벨 확인
	public static void SendLevelUpPackage(ApiClient.OnRecvHandler onReceive, string id, int sequenceID)
	{
		MetaNetworkManager.Log("SendLevelPackage");
		// The log text differs from the method name, so trace it as "SendLevelPackage".
		PktLevelPackage req = new PktLevelPackage(id, sequenceID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendNestQuestList(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendNestQuestList");
		// Nest list, play and charge requests take no arguments and show the indicator.
		PktNestQuestList req = new PktNestQuestList();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 이벤트 퀘스트 목록
	public static void SendEventQuestList(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendEventQuestList");
		// Requests the event quest list; the indicator is on.
		PktEventQuestList req = new PktEventQuestList();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendPlayNestQuest(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendPlayNestQuest");
		PktPlayNestQuest req = new PktPlayNestQuest();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendChargeNestQuest(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendChargeNestQuest");
		PktChargeNestQuest req = new PktChargeNestQuest();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//네스트 초대 처리
	public static void SendNestInviteFriend()
	{
	}

	// 별보상 클리어
	public static void SendStarRewardClear(ApiClient.OnRecvHandler onReceive, string starRewardId)
	{
		MetaNetworkManager.Log("SendStarRewardClear");
		// triggerEvent is set, as for other reward-claiming requests.
		PktStarRewardClear req = new PktStarRewardClear(starRewardId);
		req.triggerEvent = true;		
		ApiClient.instance.SendPacket(req, onReceive, true);
	}
	//네스트 게시판 리스트
	public static void SendNestBoardList(ApiClient.OnRecvHandler onReceive, int questId, NestBoardSortType sortType)
	{
		MetaNetworkManager.Log("SendNestBoardList");
		// sortType is forwarded as the enum value with the quest ID.
		PktNestBoardList req = new PktNestBoardList(questId, sortType);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}
	//네스트 게시판 쓰기
	public static void SendNestBoardWrite(ApiClient.OnRecvHandler onReceive, int questId, string message)
	{
		MetaNetworkManager.Log("SendNestBoardWrite");
		// message is forwarded unchanged; any length or content check is left to the caller or
		// server.
		PktNestBoardWrite req = new PktNestBoardWrite(questId, message);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}
	//네스트 게시판 좋아요
	public static void SendNestBoardThumb(ApiClient.OnRecvHandler onReceive, long questID, string messageID, int thumbUp, int thumbDn)
	{
		MetaNetworkManager.Log("SendNestBoardThumb");
		// Up and down votes are sent as two separate ints, so one call can carry either or both.
		PktNestBoardThumb req = new PktNestBoardThumb(questID, messageID, thumbUp, thumbDn);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}
	//네스트 게시판 삭제
	public static void SendNestBoardDelect(ApiClient.OnRecvHandler onReceive, long questID, string messageID)
	{
		MetaNetworkManager.Log("SendNestBoardDelect");
		// Identifies the post by quest ID and message ID.
		PktNestBoardDelete req = new PktNestBoardDelete(questID, messageID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 게시판 리스트
	public static void SendGuildBoardList(ApiClient.OnRecvHandler onReceive, string guildID)
	{
		MetaNetworkManager.Log("SendGuildBoardList");
		// Guild board calls identify the guild by a string ID.
		PktGuildBoardList req = new PktGuildBoardList(guildID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 게시판 쓰기
	public static void SendGuildBoardWrite(ApiClient.OnRecvHandler onReceive, string guildID, string message)
	{
		MetaNetworkManager.Log("SendGuildBoardWrite");
		// Posts a message to the given guild's board.
		PktGuildBoardWrite req = new PktGuildBoardWrite(guildID, message);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 게시판 삭제
	public static void SendGuildBoardDelect(ApiClient.OnRecvHandler onReceive, string guildID, string messageID)
	{
		MetaNetworkManager.Log("SendGuildBoardDelect");
		// Deletes the post given by guild ID and message ID.
		PktGuildBoardDelete req = new PktGuildBoardDelete(guildID, messageID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 게시판 공지 글 쓰기
	public static void SendGuildBoardNoticeWrite(ApiClient.OnRecvHandler onReceive, string guildID, string message)
	{
		MetaNetworkManager.Log("SendGuildBoardNoticeWrite");
		// Writes a notice to the given guild's board.
		PktGuildBoardNoticeWrite req = new PktGuildBoardNoticeWrite(guildID, message);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 게시판 말머리에 출력된 공지 글을 공지 글 리스트로 복사
	public static void SendGuildBoardNoticeCopy(ApiClient.OnRecvHandler onReceive, string guildID, string messageID)
	{
		MetaNetworkManager.Log("SendGuildBoardNoticeCopy");
		// Copies the notice given by messageID within the guild's board.
		PktGuildBoardNoticeCopy req = new PktGuildBoardNoticeCopy(guildID, messageID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// meta에게 튜토리얼 진행 상황을 보낸다
	public static void SendSaveTutorialState(string saveText)
	{
		// The name is logged even when the offline check below ends the call.
		MetaNetworkManager.Log("SendSaveTutorialState");

		// ignore request while offline (local database)
		if (!ApiClient.instance.loggedIn)
			return;

		// saveText is forwarded as-is as the tutorial save payload.
		PktSaveTutorial req = new PktSaveTutorial(saveText);
		// Fire-and-forget like the dark lair save: indicator off and OnSaveTutorialState handles
		// both outcomes.
		ApiClient.instance.SendPacket(req, OnSaveTutorialState, OnSaveTutorialState, false, false);
	}

	/// <summary>
	/// Logs the debug text of every response, and on success also the TutorialSteps value the
	/// server returned; errors get no other handling.
	/// </summary>
	public static void OnSaveTutorialState(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		PktSaveTutorial pkt = (PktSaveTutorial)req;
		if(pkt.IsError() == false)
		{
			MetaNetworkManager.Log("SAVE TUTORIAL: " + pkt.response.TutorialSteps);
		}		
	}
	//내길드
	public static void SendGetMyGuild(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendGetMyGuild");
		// Takes no guild ID.
		PktMyGuild req = new PktMyGuild();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드정보
	public static void SendGuildList(ApiClient.OnRecvHandler onReceive, Guild_SearchType searchType, string guildID, string guildName, int activityHour, int policy, bool autoApprove)
	{
		MetaNetworkManager.Log("SendGuildList");
		// All search fields are sent together; searchType decides how the server uses them.
		PktGuildList req = new PktGuildList(searchType, guildID, guildName, activityHour, policy, autoApprove);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드만들기
	public static void SendGuildCreate(ApiClient.OnRecvHandler onReceive, string guildName, string comment, int emblem, int activityHour, int policy, bool autoApprove)
	{
		MetaNetworkManager.Log("SendGuildCreate");
		// Create takes the same activityHour, policy and autoApprove settings as the list search,
		// plus name, comment and emblem.
		PktGuildCreate req = new PktGuildCreate(guildName, comment, emblem, activityHour, policy, autoApprove);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드이름/엠블럼 업데이트
	public static void SendGuildUpdate_Name_Emblem(ApiClient.OnRecvHandler onReceive, string guildID, string guildName, int emblem)
	{
		MetaNetworkManager.Log("SendGuildUpdate_Name_Emblem");
		// Name and emblem are updated together.
		PktGuildUpdate_Name_Emblem req = new PktGuildUpdate_Name_Emblem(guildID, guildName, emblem);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 설정 업데이트
	public static void SendGuildUpdate_Setting(ApiClient.OnRecvHandler onReceive, string guildID, string comment, int activityHour, int policy, bool autoApprove)
	{
		MetaNetworkManager.Log("SendGuildUpdate_Setting");
		// Updates the comment and the three guild settings without touching the name or emblem.
		PktGuildUpdate_Setting req = new PktGuildUpdate_Setting(guildID, comment, activityHour, policy, autoApprove);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 제거
	public static void SendGuildDestroy(ApiClient.OnRecvHandler onReceive, string guildID)
	{
		MetaNetworkManager.Log("SendGuildDestroy");
		PktGuildDestroy req = new PktGuildDestroy(guildID);
		ApiClient.instance.SendPacket(req, onReceive, true);

		// Leaves the guild chat channel as soon as the request is queued, inside this method
		// rather than in a response handler, so it does not wait for the server's answer.
		ChatManager.instance.LeaveGuildChannel();
	}

	//길드원리스트가져오기
	public static void SendGuildMemberList(ApiClient.OnRecvHandler onReceive, string guildID)
	{
		MetaNetworkManager.Log("SendGuildMemberList");
		// Fetches the member list for the given guild.
		PktGuildMemberList req = new PktGuildMemberList(guildID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드원 개인 정보 가져오기
	public static void SendGuildMember(ApiClient.OnRecvHandler onReceive, string guildID, string memberGUID)
	{
		MetaNetworkManager.Log("SendGuildMember");
		// memberGUID is a string here, while the join, kick and master calls take PlayerKeyType.
		PktGuildMember req = new PktGuildMember(guildID, memberGUID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드가입요청자 리스트 가져오기(길마,부길마)
	public static void SendGuildJoinRequestList_Master(ApiClient.OnRecvHandler onReceive, string guildID)
	{
		MetaNetworkManager.Log("SendGuildJoinRequestList_Master");
		// Lists the join requests received by the given guild.
		PktGuildJoinRequestList_Master req = new PktGuildJoinRequestList_Master(guildID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//내가 길드가입요청을 보낸 길드가져오기
	public static void SendGuildJoinRequestList_Player(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendGuildJoinRequestList_Player");
		// Takes no guild ID.
		PktGuildJoinRequestList_Player req = new PktGuildJoinRequestList_Player();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 가임 요청
	public static void SendGuildJoinRequest(ApiClient.OnRecvHandler onReceive, string guildID)
	{
		MetaNetworkManager.Log("SendGuildJoinRequest");
		// Sends a join request to the given guild.
		PktGuildJoinRequest req = new PktGuildJoinRequest(guildID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 승인(수락)
	public static void SendGuildJoinAccept(ApiClient.OnRecvHandler onReceive, string guildID, PlayerKeyType playerID)
	{
		MetaNetworkManager.Log("SendGuildJoinAccept");
		// Accept and reject take the same guild ID and player key.
		PktGuildJoinAccept req = new PktGuildJoinAccept(guildID, playerID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 가입요청 취소(요청자가 가입요청을 취소함)
	public static void SendGuildJoinRequestCancel(ApiClient.OnRecvHandler onReceive, string guildID)
	{
		MetaNetworkManager.Log("SendGuildJoinRequestCancel");
		// Cancels the player's own join request to the given guild.
		PktGuildJoinRequestCancel req = new PktGuildJoinRequestCancel(guildID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 승인(거절)
	public static void SendGuildJoinReject(ApiClient.OnRecvHandler onReceive, string guildID, PlayerKeyType playerID)
	{
		MetaNetworkManager.Log("SendGuildJoinReject");
		// Rejects the given player's join request.
		PktGuildJoinReject req = new PktGuildJoinReject(guildID, playerID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드원 추방
	public static void SendGuildKickMember(ApiClient.OnRecvHandler onReceive, string guildID, PlayerKeyType kickPlayerID)
	{
		MetaNetworkManager.Log("SendGuildKickMember");
		// Kicks the given player from the guild.
		PktGuildKickMember req = new PktGuildKickMember(guildID, kickPlayerID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드 탈퇴
	public static void SendGuildLeftGuild(ApiClient.OnRecvHandler onReceive, string guildID)
	{
		MetaNetworkManager.Log("SendGuildLeftGuild");
		// Leaves the given guild.
		PktGuildLeftGuild req = new PktGuildLeftGuild(guildID);
		ApiClient.instance.SendPacket(req, onReceive, true);

		// As in SendGuildDestroy, the chat channel is left right after the request is queued,
		// without waiting for the response.
		ChatManager.instance.LeaveGuildChannel();
	}

	//길마 변경
	public static void SendGuildChangeMaster(ApiClient.OnRecvHandler onReceive, string guildID, PlayerKeyType newMasterID)
	{
		MetaNetworkManager.Log("SendGuildChangeMaster");
		PktGuildChangeMaster req = new PktGuildChangeMaster(guildID, newMasterID);
		// Sets newMasterID as the guild master.
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//부길마 설정
	public static void SendGuildChangeViceMaster(ApiClient.OnRecvHandler onReceive, string guildID, PlayerKeyType newViceMasterID)
	{
		MetaNetworkManager.Log("SendGuildChangeViceMaster");
		PktGuildChangeViceMaster req = new PktGuildChangeViceMaster(guildID, newViceMasterID);
		// Sets newViceMasterID as vice master.
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//부길마 제거
	public static void SendGuildDismissViceMaster(ApiClient.OnRecvHandler onReceive, string guildID, PlayerKeyType viceMasterID)
	{
		MetaNetworkManager.Log("SendGuildDismissViceMaster");
		PktGuildDismissViceMaster req = new PktGuildDismissViceMaster(guildID, viceMasterID);
		// Removes viceMasterID from the vice master role.
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//기부하기
	public static void SendGuildDonate(ApiClient.OnRecvHandler onReceive, string guildID, int count)
	{
		MetaNetworkManager.Log("SendGuildDonate");
		// count is the amount donated, forwarded unchanged.
		PktGuildDonate req = new PktGuildDonate(guildID, count);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드박스 업데이트
	public static void SendGuildBox(ApiClient.OnRecvHandler onReceive, string guildID)
	{
		MetaNetworkManager.Log("SendGuildBox");
		PktGuildBox req = new PktGuildBox(guildID);
		// Requests the guild box for the given guild.
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드상점 리스트 업데이트
	public static void SendGetGuildShopList(ApiClient.OnRecvHandler onReceive, string guildID)
	{
		MetaNetworkManager.Log("SendGetGuildShopList");
		// Fetches the current guild shop list.
		PktGetGuildShopList req = new PktGetGuildShopList(guildID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드상점 리스트 요청
	public static void SendRenewGuildShopList(ApiClient.OnRecvHandler onReceive, string guildID)
	{
		MetaNetworkManager.Log("SendRenewGuildShopList");
		// Requests a renewed guild shop list.
		PktRenewGuildShopList req = new PktRenewGuildShopList(guildID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//길드상점 아이템 구매
	public static void SendBuyGuildShopItem(ApiClient.OnRecvHandler onReceive, string guildID, int uniqueID)
	{
		MetaNetworkManager.Log("SendBuyGuildShopItem");
		// uniqueID picks the guild shop entry to buy.
		PktBuyGuildShopItem req = new PktBuyGuildShopItem(guildID, uniqueID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 무기 인벤토리 상점 가져오기
	public static void SendInventoryShopInfo(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendInventoryShopInfo");
		// Fetches the inventory shop info; takes no arguments.
		PktInventoryShopInfo req = new PktInventoryShopInfo();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//무기 인벤토리 구매
	public static void SendBuyInventory(ApiClient.OnRecvHandler onReceive, string shopType, int shopID, bool ticketType)
	{
		MetaNetworkManager.Log("SendBuyInventory");
		// shopType is a string, shopID an int and ticketType a bool, passed in that order.
		PktInventoryShop req = new PktInventoryShop(shopType, shopID, ticketType);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//디바이스 토큰을 보냄
	public static void SendRegisterMobileDeviceToken(string token)
	{
		MetaNetworkManager.Log("SendRegisterMobileDeviceToken");
	}

	private static void OnRecvRegisterMobileDeviceToken(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
	}

	//전서버 현황
	public static void SendRelayStatus(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendRelayStatus");
		// Requests relay status; the indicator is on.
		PktRelayStatus req = new PktRelayStatus();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//각 채널 상태
	public static void SendChannelStatus(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendChannelStatus");
		PktChannelStatus req = new PktChannelStatus();
		// Polled with the indicator off, so channel status checks do not block the screen.
		ApiClient.instance.SendPacket(req, onReceive, false);
	}

	//lobby에 있는 탑랭커 정보
	public static void SendRankingTopClass(ApiClient.OnRecvHandler onReceive, string classType)
	{
		MetaNetworkManager.Log("SendRankingTopClass");
		// classType is a string naming the class to query.
		PktRankingTopClass req = new PktRankingTopClass(classType);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//lobby에 있는 탑랭커 리스트
	public static void SendRankingTopClasses(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendRankingTopClasses");
		// Requests the top-class ranker list.
		PktRankingTopClasses req = new PktRankingTopClasses();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//랭킹 점수 업데이트(탑10에 들면)
	public static void SendRankingUpdateClasses(ApiClient.OnRecvHandler onReceive, List<RankingCharacterData> rankingData)
	{
		MetaNetworkManager.Log("SendRankingUpdateClasses");
		// Sent with the indicator off; the ranking data list is forwarded unchanged.
		PktRankingUpdateClasses req = new PktRankingUpdateClasses(rankingData);
		ApiClient.instance.SendPacket(req, onReceive, false);
	}

	//콜로세움 랭킹
	public static void SendPvpRankingTop100(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendPvpRankingTop100");
		// Requests the PvP top-100 ranking.
		PktPvpRankingTop100 req = new PktPvpRankingTop100();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//이벤트 참여 보상 및 업적 보상
	public static void SendEventReward(ApiClient.OnRecvHandler onReceive, int eventUniqueId, int eventAchievementUniqueId)
	{
		MetaNetworkManager.Log("SendEventReward");
		// Both unique IDs go into one request.
		PktEventInfoClear req = new PktEventInfoClear(eventUniqueId, eventAchievementUniqueId);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//리퀘스트조브 의뢰 요청
	public static void SendRequestJobList(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendRequestJobList");
		PktRequestJobList req = new PktRequestJobList();
		req.triggerEvent = true;
		// Request-job list and renew requests take no arguments and set triggerEvent.
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//리퀘스트조브 리프레쉬 요청
	public static void SendRequestJobListRenew(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendRequestJobListRenew");
		PktRequestJobListRenew req = new PktRequestJobListRenew();
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//리퀘스트조브 시작
	public static void SendRequestJobStart(ApiClient.OnRecvHandler onReceive, string ID)
	{
		MetaNetworkManager.Log("SendRequestJobStart");
		// ID is the request job's string identifier, shared by start, cancel and clear.
		PktRequestJobStart req = new PktRequestJobStart(ID);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//리퀘스트조브 취소
	public static void SendRequestJobCancel(ApiClient.OnRecvHandler onReceive, string ID)
	{
		MetaNetworkManager.Log("SendRequestJobCancel");
		PktRequestJobCancel req = new PktRequestJobCancel(ID);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//리퀘스트조브 완료
	public static void SendRequestJobClear(ApiClient.OnRecvHandler onReceive, string ID)
	{
		MetaNetworkManager.Log("SendRequestJobClear");
		PktRequestJobClear req = new PktRequestJobClear(ID);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//리퀘스트조브 업데이트
	public static void SendRequestJobUpdate(ApiClient.OnRecvHandler onReceive, List<JsonRequestJobUpdate> listUpdate)
	{
		MetaNetworkManager.Log("SendRequestJobUpdate");
		PktRequestJobUpdate req = new PktRequestJobUpdate(listUpdate);
		// triggerEvent is set and the indicator is off, so progress updates are sent in the
		// background.
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, false);
	}

	/// <summary>
	/// Overload used by the quest clear and quit paths; it builds no packet itself and leaves the
	/// work to the mode controller.
	/// </summary>
	public static void SendRequestJobUpdate(int questId, bool failed, bool darklair)
	{
		// Outside MISSION_CLEAR_QUEST mode there is nothing to flush, so the call returns without
		// effect.
		if (GameManager.instance.currentGameMode != GameManager.GameMode.MISSION_CLEAR_QUEST)
			return;
		
		// The as-cast gives null if the current controller is not a
		// MissionClearQuestModeController, and then nothing is flushed.
		MissionClearQuestModeController ctlr = GameManager.instance.currentGameModeController as MissionClearQuestModeController;
		// Hands quest id, failure and dark-lair flags to the controller's action analysis manager,
		// which holds the pending request-job data.
		if( ctlr != null )
			ctlr.actionAnalysisManager.FlushRequestJopUpdate( questId, failed, darklair );
	}

	//1:1 문의
	public static void SendInquiry(ApiClient.OnRecvHandler onReceive, string email, string userId, string accountName, string Category, int Replytype, string Content)
	{
		MetaNetworkManager.Log("SendInquiry");
		// All inquiry fields, including the reply type int, are forwarded unchanged.
		PktCustomerSupport req = new PktCustomerSupport(email, userId, accountName, Category, Replytype, Content);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//친구 상태 보내기
	public static void LoadFriendStatusOne(ApiClient.OnRecvHandler onReceive, string friend)
	{
		MetaNetworkManager.Log("LoadFriendStatusOne");
		// Despite the Load name, this sends a request; the status arrives in onReceive.
		PktFriendStatusOne req = new PktFriendStatusOne(friend);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//메타 치트 보상
	public static void SendCheatReward(ApiClient.OnRecvHandler onReceive, string type, int amount)
	{
		MetaNetworkManager.Log("SendCheatReward");
		// type and amount are forwarded unchanged.
		PktCheatReward req = new PktCheatReward(type, amount);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//메타 치트 렙업
	public static void SendCheatLevelupPlayer(ApiClient.OnRecvHandler onReceive, int amount)
	{
		MetaNetworkManager.Log("SendCheatLevelupPlayer");
		// Only the amount is sent.
		PktCheatLevelupPlayer req = new PktCheatLevelupPlayer(amount);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//메타 치트 캐릭터 렙업
	public static void SendCheatLevelupCharacter(ApiClient.OnRecvHandler onReceive, CharacterKeyType characterGUID, int amount)
	{
		MetaNetworkManager.Log("SendCheatLevelupCharacter");
		// Targets the character given by characterGUID.
		PktCheatLevelupCharacter req = new PktCheatLevelupCharacter(characterGUID, amount);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//메타 치트 스킬포인트
	public static void SendCheatSkillPoint(ApiClient.OnRecvHandler onReceive, CharacterKeyType characterGUID, int amount)
	{
		MetaNetworkManager.Log("SendCheatSkillPoint");
		// Targets the character given by characterGUID.
		PktCheatSkillPoint req = new PktCheatSkillPoint(characterGUID, amount);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//대형확성기
	public static void SendLoudSpeaker(ApiClient.OnRecvHandler onReceive, string message)
	{
		MetaNetworkManager.Log("SendLoudSpeaker");
		// message is forwarded unchanged.
		PktLoudSpeaker req = new PktLoudSpeaker(message);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//콜로세움 Status
	public static void SendPvpStatus(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendPvpStatus");
		PktPvpStatus req = new PktPvpStatus();
		// The PvP requests from here on pass onReceive as both handlers, so each PvP handler must
		// check for errors itself.
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//콜로세움 내정보
	public static void SendPvpGetMyInfo(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendPvpGetMyInfo");
		// Requests the player's own PvP info.
		PktPvpGetMyInfo req = new PktPvpGetMyInfo();
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//콜로세움 새로운 상대 받아옴
	public static void SendPvpTargetRenew(ApiClient.OnRecvHandler onReceive, bool useCash)
	{
		MetaNetworkManager.Log("SendPvpTargetRenew");
		// useCash is forwarded as the packet's only value.
		PktPvpTargetRenew req = new PktPvpTargetRenew(useCash);
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//콜로세움 시작
	public static void SendPvpStart(ApiClient.OnRecvHandler onReceive, string userID, List<CharacterKeyType> characterData)	// 입장 캐릭터
	{
		MetaNetworkManager.Log("SendPvpStart");
		// userID names the opponent and characterData the entering characters.
		PktPvpStart req = new PktPvpStart(userID, characterData);
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//콜로세움 종료
	public static void SendPvpEnd(ApiClient.OnRecvHandler onReceive, string userID, string pvpKey, bool isWin, int playTime)
	{
		MetaNetworkManager.Log("SendPvpEnd");
		// pvpKey ties the end report to a match; the result and play time in playTime's unit are
		// forwarded unchanged.
		PktPvpEnd req = new PktPvpEnd(userID, pvpKey, isWin, playTime);
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//콜로세움 승급전 받아옴
	public static void SendPvpTierTestInfo(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendPvpTierTestInfo");
		// Requests the tier test info.
		PktPvpTierTestInfo req = new PktPvpTierTestInfo();
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//콜로세움 승급전 시작
	public static void SendPvpTierTestStart(ApiClient.OnRecvHandler onReceive, List<CharacterKeyType> characterData)	// 입장 캐릭터
	{
		MetaNetworkManager.Log("SendPvpTierTestStart");
		// characterData lists the entering characters.
		PktPvpTierTestStart req = new PktPvpTierTestStart(characterData);
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

	//콜로세움 승급전 종료
	public static void SendPvpTierTestClear(ApiClient.OnRecvHandler onReceive, bool isWin)
	{
		MetaNetworkManager.Log("SendPvpTierTestClear");
		// Only the win flag is reported for a tier test, with no key or play time.
		PktPvpTierTestClear req = new PktPvpTierTestClear(isWin);
		ApiClient.instance.SendPacket(req, onReceive, onReceive, true, false);
	}

    //랭킹 리스트 요청
    public static void SendRankingList(ApiClient.OnRecvHandler onReceive, int ranking, bool isJPNRealServer)
    {
        MetaNetworkManager.Log("SendRankingList");
        // isJPNRealServer is forwarded as a plain flag with the ranking value.
        PktRankingList req = new PktRankingList(ranking, isJPNRealServer);
        ApiClient.instance.SendPacket(req, onReceive, true);
    }

	// 캐시 프리미엄 가챠 시뮬레이션
	public static void SendCashGachaSimuation(ApiClient.OnRecvHandler onReceive, int gachaID, int count)
	{
		// The simulation requests send without a Log call but set triggerEvent like the real gacha
		// requests.
		PktCashGachaSimulation req = new PktCashGachaSimulation(gachaID, count);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	public static void SendTicketGachaSimulation(ApiClient.OnRecvHandler onReceive, int ticketID, int count)
	{
		// Same shape as SendTicketGacha but builds PktTicketGachaSimulation.
		PktTicketGachaSimulation req = new PktTicketGachaSimulation(ticketID, count);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// PC 일괄 장비/아바타 잠금 - 상점 판매등급 설정
	public static void SendPlayerEquipmentLock(ApiClient.OnRecvHandler onReceive, int lockRank)
	{
		MetaNetworkManager.Log("SendPlayerEquipmentLock");
		// lockRank is forwarded unchanged; the request is sent with the indicator off.
		PktSetPlayerEquipmentLock req = new PktSetPlayerEquipmentLock(lockRank);
		ApiClient.instance.SendPacket(req, onReceive, false);
	}

	// PC 장비 잠금
	public static void SendEquipmentLock(ApiClient.OnRecvHandler onReceive, EquipmentKeyType guid, bool isLock)
	{
		MetaNetworkManager.Log("SendEquipmentLock");
		// Sets the lock state of one equipment item.
		PktSetEquipmentLock req = new PktSetEquipmentLock(guid, isLock);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// PC 아바타 잠금
	public static void SendAvatarLock(ApiClient.OnRecvHandler onReceive, AvatarKeyType guid, bool isLock)
	{
		MetaNetworkManager.Log("SendAvatarLock");
		// Sets the lock state of one avatar item.
		PktSetAvatarLock req = new PktSetAvatarLock(guid, isLock);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 이캔 아이템 사용

	public static void SendUseTicket(ApiClient.OnRecvHandler onReceive, int etcItemId, int count, int uniqueID = 0)
	{
		MetaNetworkManager.Log("SendUseTicket");
		// uniqueID defaults to 0 when the caller gives none, and triggerEvent is set.
		PktUseTicket req = new PktUseTicket(etcItemId, count, uniqueID);
		req.triggerEvent = true;
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//무기고-스킬수련
	public static void SendGetSkillTrainingList(ApiClient.OnRecvHandler onReceive, bool showIndicator = true)
	{
		MetaNetworkManager.Log("SendGetSkillTrainingList");
		PktSkillTrainingList req = new PktSkillTrainingList();
		// showIndicator is passed straight through, as in SendMailList.
		ApiClient.instance.SendPacket(req, onReceive, showIndicator);
	}

	//무기고-스킬수련-업데이트
	public static void SendUpdateSkillTraining(ApiClient.OnRecvHandler onReceive, string ClassID, int UniqueID)
	{
		MetaNetworkManager.Log("SendUpdateSkillTraining");
		// ClassID and UniqueID go in that order; update and clear share the same arguments.
		PktUpdateSkillTraining req = new PktUpdateSkillTraining(ClassID, UniqueID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//무기고-스킬수련-클리어
	public static void SendClearSkillTraining(ApiClient.OnRecvHandler onReceive, string ClassID, int UniqueID)
	{
		MetaNetworkManager.Log("SendClearSkillTraining");
		// Sends ClassID and UniqueID as in the update request.
		PktClearSkillTraining req = new PktClearSkillTraining(ClassID, UniqueID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	// 파괴
	public static void SendBreakEquipment(ApiClient.OnRecvHandler onReceive, EquipmentKeyType equipGUID)
	{
		MetaNetworkManager.Log("SendBreakEquipment");
		// Sends the equipment key to be broken.
		PktBreakEquipment req = new PktBreakEquipment(equipGUID);
		ApiClient.instance.SendPacket(req, onReceive, true);
	}

	//전시장
	public static void SendGetMyShowRoom(ApiClient.OnRecvHandler onReceive)
	{
		MetaNetworkManager.Log("SendGetMyShowRoom");
		// Requests the player's own show room; takes no arguments.
		PktMyShowRoom req = new PktMyShowRoom();
		ApiClient.instance.SendPacket(req, onReceive, true);
	}
}
