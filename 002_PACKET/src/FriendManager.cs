/*
 * Keeps the player's friend lists, the requests sent and received, recommended players and the
 * black list. It also tracks which friend will accompany the player into a stage. It is a lazily
 * created singleton whose lists fill from server replies. Each Load method replaces its list only
 * when the reply succeeds, and calls its callback in every case. The action methods update the
 * local lists only after CheckReply accepts the server's answer. All lookups go through Find,
 * which matches a player by user ID or guid. For accompanying, LoadFriendCharacter keeps the raw
 * reply text, and CreateAccompanyFriend parses it again only if the same user is still chosen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's friends, friend requests (both ways), recommended friends and black list, as the
/// server's /friend/* and /blacklist/* replies fill them, and the friend chosen to accompany the
/// player into a stage.
/// </summary>
public class FriendManager
{
	/// <summary>
	/// Which list a FriendInfo came from.
	/// </summary>
	public enum INFO_TYPE
	{
		OWNED,			// 내 친구
		RECIVED,		// 받은 친구 신청
		SENT,			// 보낸 친구 신청
		RECOMMANDED,	// 추천 친구
		BLACKLIST,		// 차단 목록
		SEARCHED		// 검색 결과 (아무 관계 없음)
	}

	/// <summary>
	/// One player in one of the lists.
	/// </summary>
	public class FriendInfo : ITeamListData
	{
		/// <summary>
		/// Set by the constructor; Search may overwrite it with the relationship already known from
		/// the local lists.
		/// </summary>
		public INFO_TYPE infoType;
		/// <summary>
		/// Filled from UserID, or from FriendID or BlacklistID when UserID is empty; IsPlayer tests
		/// it first.
		/// </summary>
		public string userID;
		public PlayerKeyType guid;
		public string accountName;
		public CharacterClassType classType;
		public int characterLevel;
		public int promotionLevel;
		/// <summary>
		/// Equipment table ID; only JsonMyFriendInfo and black-list replies carry it, so other
		/// entries keep 0 and elementalType gives NONE.
		/// </summary>
		public int mainWeapon;
		public string userCode;
		/// <summary>
		/// Kept as the raw server string and parsed only when GetTimeStamp is called.
		/// </summary>
		public string timeStamp;

		public int level
		{
			get { return characterLevel; }
		}

		/// <summary>
		/// Element of the friend's main weapon.
		/// </summary>
		public ElementalType elementalType
		{
			get
			{
				// Returns NONE without any table lookup when there is no weapon or no table
				// manager yet.
				if (mainWeapon == 0 || TableManager.instance == null)
				{
					return ElementalType.NONE;
				}

				EquipBaseTable equipBase = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(mainWeapon);
				return equipBase != null ? equipBase.elementalType : ElementalType.NONE;
			}
		}

		/// <summary>
		/// Request time or last active time, in ticks; 0 when unknown.
		/// </summary>
		public long GetTimeStamp()
		{
			// A missing or unreadable string gives DateTime.MinValue, whose Ticks is 0.
			return ParseTime(timeStamp).Ticks;
		}

		/// <summary>
		/// Used for placeholder entries when a reply carries no player data; callers fill the
		/// fields themselves.
		/// </summary>
		public FriendInfo()
		{
		}

		public FriendInfo(JsonFriendInfo json, INFO_TYPE type)
		{
			infoType = type;
			userID = string.IsNullOrEmpty(json.UserID) ? json.FriendID : json.UserID;
			guid = json.FriendGUID;
			accountName = json.AccountName;
			classType = (CharacterClassType)json.CharacterClass;
			characterLevel = json.CharacterLevel;
			promotionLevel = json.PromotionLevel;
			timeStamp = json.RequestTime;

			// Only this derived reply type carries the main weapon and user code; for other
			// replies mainWeapon stays 0 and userCode stays null.
			JsonMyFriendInfo myFriend = json as JsonMyFriendInfo;
			if (myFriend != null)
			{
				mainWeapon = myFriend.MainWeapon;
				userCode = myFriend.UserCode;
			}
		}

		/// <summary>
		/// Black-list entries use the last active time as their time stamp, and their type is
		/// always BLACKLIST.
		/// </summary>
		public FriendInfo(JsonBlackListInfo json)
		{
			infoType = INFO_TYPE.BLACKLIST;
			userID = string.IsNullOrEmpty(json.UserID) ? json.BlacklistID : json.UserID;
			guid = json.BlacklistGUID;
			accountName = json.AccountName;
			classType = (CharacterClassType)json.CharacterClass;
			characterLevel = json.CharacterLevel;
			promotionLevel = json.PromotionLevel;
			mainWeapon = json.MainWeapon;
			timeStamp = json.LatestActiveTime;
		}

		/// <summary>
		/// Search results and recommendations have no weapon or time stamp. If CharacterData is
		/// null, class and levels keep their default values.
		/// </summary>
		public FriendInfo(JsonNeighbor json, INFO_TYPE type)
		{
			infoType = type;
			userID = json.PlayerData.userId;
			guid = json.PlayerData.guid;
			accountName = json.PlayerData.accountName;
			if (json.CharacterData != null)
			{
				classType = (CharacterClassType)json.CharacterData.Class;
				characterLevel = json.CharacterData.Level;
				promotionLevel = json.CharacterData.PromotionLevel;
			}
		}

		public bool IsPlayer(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return false;
			}

			// Matches either key, so the same method serves callers that hold a user ID and
			// callers that hold a guid string. An empty id never matches.
			return userID == id || (string)guid == id;
		}
	}

	/// <summary>
	/// A fellow (accompanying friend) costs nothing again once this many minutes have passed.
	/// </summary>
	private const int FELLOW_COOLTIME_MINUTES = 12 * 60;

	private static FriendManager _instance;

	/// <summary>
	/// Created on first access and never reset here, so the lists outlive any window that shows
	/// them.
	/// </summary>
	public static FriendManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FriendManager();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The owned, received and recommended lists are public and can be changed by callers. The sent
	/// list and the black list are reached only through the query methods.
	/// </summary>
	public List<FriendInfo> ownedList = new List<FriendInfo>();
	public List<FriendInfo> recivedList = new List<FriendInfo>();
	private List<FriendInfo> _sentList = new List<FriendInfo>();
	public List<FriendInfo> recommandedList = new List<FriendInfo>();
	private List<FriendInfo> _blackList = new List<FriendInfo>();

	/// <summary>
	/// Last result of Search; null when nobody matched.
	/// </summary>
	public FriendInfo searchResult;

	/// <summary>
	/// Actor built by ShowDetail / LoadFriendCharacter.
	/// </summary>
	public PlayerActor searchedPlayerActor;

	/// <summary>
	/// The friend chosen to come along, and the actor made for them in the stage.
	/// </summary>
	public FriendInfo accompanyFriendInfo;
	public string accompanyFriendID = string.Empty;
	public PlayerActor accompanyFriend;

	private string _accompanyCharacterJson;
	private string _accompanyCharacterUserID;

	/// <summary>
	/// Maps a fellow's ID to the last time they came along. It is rebuilt in full from every
	/// fellow-record reply.
	/// </summary>
	private Dictionary<string, DateTime> _fellowRecord = new Dictionary<string, DateTime>();

	#region Load
	public void LoadFrinedInfo(Action onLoaded)
	{
		ApiClient.instance.SendPacket(new PktFriendLlist(), (req, client) => OnRecvFriendList(req, client, onLoaded), true);
	}

	/// <summary>
	/// Refreshes the friend list (their levels, classes and last active times).
	/// </summary>
	public void LoadFrinedStatus(Action onLoaded)
	{
		LoadFrinedInfo(onLoaded);
	}

	void OnRecvFriendList(object req, ApiClient client, Action onLoaded)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktFriendLlist pkt = (PktFriendLlist)req;
		// On an error or an empty reply the previous list is kept as it was.
		if (!pkt.IsError() && pkt.response != null && pkt.response.FriendList != null)
		{
			ownedList.Clear();
			for (int i = 0; i < pkt.response.FriendList.Count; ++i)
			{
				ownedList.Add(new FriendInfo(pkt.response.FriendList[i], INFO_TYPE.OWNED));
			}
		}

		// Runs whether or not the list was refreshed, so callers must not take it as a sign of
		// success.
		Call(onLoaded);
	}

	public void LoadInBoundRequest(Action onLoaded)
	{
		ApiClient.instance.SendPacket(new PktInboundFriendRequest(), (req, client) =>
		{
			MetaNetworkManager.Log(client.debugLogString);
			Overlay.instance.DeactivateLoadingIndicatorReq(req);

			PktInboundFriendRequest pkt = (PktInboundFriendRequest)req;
			if (!pkt.IsError() && pkt.response != null && pkt.response.InboundRequestList != null)
			{
				recivedList.Clear();
				for (int i = 0; i < pkt.response.InboundRequestList.Count; ++i)
				{
					recivedList.Add(new FriendInfo(pkt.response.InboundRequestList[i], INFO_TYPE.RECIVED));
				}
			}

			Call(onLoaded);
		}, true);
	}

	public void LoadOutBoundRequest(Action onLoaded)
	{
		ApiClient.instance.SendPacket(new PktOutboundFriendRequest(), (req, client) =>
		{
			MetaNetworkManager.Log(client.debugLogString);
			Overlay.instance.DeactivateLoadingIndicatorReq(req);

			PktOutboundFriendRequest pkt = (PktOutboundFriendRequest)req;
			if (!pkt.IsError() && pkt.response != null && pkt.response.OutboundRequestList != null)
			{
				_sentList.Clear();
				for (int i = 0; i < pkt.response.OutboundRequestList.Count; ++i)
				{
					_sentList.Add(new FriendInfo(pkt.response.OutboundRequestList[i], INFO_TYPE.SENT));
				}
			}

			Call(onLoaded);
		}, true);
	}

	public void LoadBlackList(Action onLoaded)
	{
		ApiClient.instance.SendPacket(new PktLoadBlackList(), (req, client) =>
		{
			MetaNetworkManager.Log(client.debugLogString);
			Overlay.instance.DeactivateLoadingIndicatorReq(req);

			PktLoadBlackList pkt = (PktLoadBlackList)req;
			if (!pkt.IsError() && pkt.response != null && pkt.response.Blacklist != null)
			{
				_blackList.Clear();
				for (int i = 0; i < pkt.response.Blacklist.Count; ++i)
				{
					_blackList.Add(new FriendInfo(pkt.response.Blacklist[i]));
				}
			}

			Call(onLoaded);
		}, true);
	}

	/// <summary>
	/// Recommended players; friends, requests and blocked players are filtered out by the server.
	/// </summary>
	public void LoadRecommandFrinedInfo(Action onLoaded)
	{
		// Collects the IDs of every known player, without duplicates. A player found in both the
		// friend list and the black list is sent once. The IDs are joined with commas.
		List<string> filter = new List<string>();
		AddUserIDs(filter, ownedList);
		AddUserIDs(filter, recivedList);
		AddUserIDs(filter, _sentList);
		AddUserIDs(filter, _blackList);

		ApiClient.instance.SendPacket(new PktRecommandFriendLlist(string.Join(",", filter.ToArray())), (req, client) =>
		{
			MetaNetworkManager.Log(client.debugLogString);
			Overlay.instance.DeactivateLoadingIndicatorReq(req);

			PktRecommandFriendLlist pkt = (PktRecommandFriendLlist)req;
			if (!pkt.IsError() && pkt.response != null && pkt.response.RecommendList != null)
			{
				recommandedList.Clear();
				for (int i = 0; i < pkt.response.RecommendList.Count; ++i)
				{
					FriendInfo info = new FriendInfo(pkt.response.RecommendList[i], INFO_TYPE.RECOMMANDED);
					// Friends and blocked players in the reply are dropped locally too. Players
					// with open requests are kept here.
					if (Find(ownedList, info.userID) != null || Find(_blackList, info.userID) != null)
					{
						continue;
					}
					recommandedList.Add(info);
				}
			}

			Call(onLoaded);
		}, true);
	}

	public void LoadFellowRecord(Action onLoaded)
	{
		ApiClient.instance.SendPacket(new PktFellowRecord(), (req, client) => OnRecvFellowRecord(req, client, onLoaded), true);
	}

	/// <summary>
	/// Records that this friend came along now; the reply is the updated fellow record.
	/// </summary>
	public void SendFellowUpdate(string friendID, Action onDone)
	{
		ApiClient.instance.SendPacket(new PktFellowUpdate(friendID), (req, client) => OnRecvFellowRecord(req, client, onDone), true);
	}

	void OnRecvFellowRecord(object req, ApiClient client, Action onDone)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktFellowUpdate pkt = (PktFellowUpdate)req;
		if (!pkt.IsError() && pkt.response != null && pkt.response.FellowRecord != null)
		{
			_fellowRecord.Clear();
			for (int i = 0; i < pkt.response.FellowRecord.Count; ++i)
			{
				JsonFellowFriend fellow = pkt.response.FellowRecord[i];
				// Entries without an ID are skipped. A repeated ID keeps the later date.
				if (!string.IsNullOrEmpty(fellow.FellowID))
				{
					// An unreadable date becomes DateTime.MinValue, so the minutes passed are huge
					// and the cool time reads 0.
					_fellowRecord[fellow.FellowID] = ParseTime(fellow.LastFellowDate);
				}
			}
		}

		Call(onDone);
	}

	/// <summary>
	/// Minutes until this friend can come along for free again; 0 when free now.
	/// </summary>
	public int GetFellowCoolTimeLeft(string userID)
	{
		DateTime last;
		if (string.IsNullOrEmpty(userID) || !_fellowRecord.TryGetValue(userID, out last))
		{
			return 0;
		}

		// Example: a last fellow date 300 minutes ago leaves 720 - 300 = 420 minutes. A date 719.5
		// minutes ago leaves 0.5, which rounds up to 1, so the friend is not yet free.
		double passed = (TimerManager.instance.GetServerTime() - last).TotalMinutes;
		double left = FELLOW_COOLTIME_MINUTES - passed;
		return left > 0 ? (int)Math.Ceiling(left) : 0;
	}

	/// <summary>
	/// Relay FRIEND_ADD: the reply holds the new friend.
	/// </summary>
	public void OnFriendStatusOne(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktFriendStatusOne pkt = (PktFriendStatusOne)req;
		// On failure no list changes and no window is refreshed.
		if (pkt.IsError() || pkt.response == null || pkt.response.FriendList == null)
		{
			return;
		}

		for (int i = 0; i < pkt.response.FriendList.Count; ++i)
		{
			FriendInfo info = new FriendInfo(pkt.response.FriendList[i], INFO_TYPE.OWNED);
			// AddFriend also takes the player out of the request and recommendation lists, and
			// replaces any existing friend entry.
			AddFriend(info);
		}

		RefreshFriendWindow();
	}

	/// <summary>
	/// Relay FRIEND_REMOVE: this player is no longer a friend.
	/// </summary>
	public void RemoveFriendStatusOne(string friendID)
	{
		// Removes every entry whose user ID or guid equals friendID.
		Remove(ownedList, friendID);
		RefreshFriendWindow();
	}
	#endregion

	#region Actions
	/// <summary>
	/// Accepts the player's request.
	/// </summary>
	public void ConfirmRequest(string userID, string accountName, Action onDone)
	{
		ApiClient.instance.SendPacket(new PktFriendRequestConfirm(userID), (req, client) =>
		{
			// CheckReply lowers the loading indicator and shows the error toast itself. On an
			// error, onDone is not called.
			if (!CheckReply(req, client))
			{
				return;
			}

			PktFriendRequestConfirm pkt = (PktFriendRequestConfirm)req;
			// Prefers a FriendInfo built from the reply when it names an account. Next it reuses
			// the received-request entry object, and last it builds a bare entry from the
			// arguments.
			FriendInfo received = Find(recivedList, userID);
			FriendInfo info = pkt.response != null && !string.IsNullOrEmpty(pkt.response.AccountName)
				? new FriendInfo(pkt.response, INFO_TYPE.OWNED)
				: received;
			if (info == null)
			{
				info = new FriendInfo();
				info.userID = userID;
				info.accountName = accountName;
			}
			// Needed because a reused received-request entry still says RECIVED.
			info.infoType = INFO_TYPE.OWNED;
			AddFriend(info);

			// The toast uses the accountName argument, not the name in the reply.
			ShowToast("GameUI_Popup_Toast_Friend_Accept", accountName);
			Call(onDone);
		});
	}

	public void RejectRequest(string userID, string accountName, Action onDone)
	{
		ApiClient.instance.SendPacket(new PktFriendRequestReject(userID), (req, client) =>
		{
			if (!CheckReply(req, client))
			{
				return;
			}

			Remove(recivedList, userID);
			ShowToast("GameUI_Popup_Toast_Friend_Reject", accountName);
			Call(onDone);
		});
	}

	/// <summary>
	/// Asks first, then ends the friendship.
	/// </summary>
	public void Disown(string userID, string accountName, Action onDone)
	{
		// Nothing is sent when the player answers No.
		PopupManager.instance.ShowTwobuttonPopup(
			string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Friend_Delete"), accountName),
			TableManager.instance.GetStringData("GameUI_Common_Yes"),
			() =>
			{
				ApiClient.instance.SendPacket(new PktFriendCancelRequest(userID), (req, client) =>
				{
					if (!CheckReply(req, client))
					{
						return;
					}

					Remove(ownedList, userID);
					ShowToast("GameUI_Popup_Toast_Friend_Delete", accountName);
					Call(onDone);
				});
			},
			TableManager.instance.GetStringData("GameUI_Common_No"));
	}

	/// <summary>
	/// Sends a friend request. onDone runs after a successful request (with the sent list
	/// reloaded); onEnd runs when the request is over, whatever the result.
	/// </summary>
	public void SendRequest(string userID, string accountName, Action onDone, Action onEnd = null)
	{
		ApiClient.instance.SendPacket(new PktFriendRequest(userID), (req, client) =>
		{
			if (!CheckReply(req, client))
			{
				Call(onEnd);
				return;
			}

			PktFriendRequest pkt = (PktFriendRequest)req;
			// Status 1: the request stands; 0: it was withdrawn.
			if (pkt.response != null && pkt.response.Status == 0)
			{
				// A withdrawn request drops the local entry and finishes at once, with no toast
				// and no reload.
				Remove(_sentList, userID);
				Call(onDone);
				Call(onEnd);
				return;
			}

			// A placeholder entry makes GetIsSentRequest true at once. The reload below replaces
			// it when that reply succeeds.
			if (Find(_sentList, userID) == null)
			{
				FriendInfo sent = new FriendInfo();
				sent.infoType = INFO_TYPE.SENT;
				sent.userID = userID;
				sent.accountName = accountName;
				_sentList.Add(sent);
			}
			ShowToast("GameUI_Popup_Toast_Friend_Request", accountName);

			// The callbacks run after the reload whether or not the reload succeeded, since
			// LoadOutBoundRequest always calls back.
			LoadOutBoundRequest(() =>
			{
				Call(onDone);
				Call(onEnd);
			});
		});
	}

	/// <summary>
	/// Asks first, then blocks the player; a friend or request with them ends.
	/// </summary>
	public void ConfirmBlackList(string userID, string accountName, Action onDone)
	{
		PopupManager.instance.ShowTwobuttonPopup(
			string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Friend_BlackList"), accountName),
			TableManager.instance.GetStringData("GameUI_Common_Yes"),
			() =>
			{
				ApiClient.instance.SendPacket(new PktBlackListAdd(userID), (req, client) =>
				{
					if (!CheckReply(req, client))
					{
						return;
					}

					PktBlackListAdd pkt = (PktBlackListAdd)req;
					FriendInfo info = null;
					if (pkt.response != null && pkt.response.BlacklistPlayer != null)
					{
						info = new FriendInfo(pkt.response.BlacklistPlayer);
					}
					else
					{
						info = new FriendInfo();
						info.infoType = INFO_TYPE.BLACKLIST;
						info.userID = userID;
						info.accountName = accountName;
						FriendInfo known = FindAny(userID);
						if (known != null)
						{
							info.guid = known.guid;
							info.classType = known.classType;
							info.characterLevel = known.characterLevel;
							info.promotionLevel = known.promotionLevel;
						}
					}

					// Removing the player from every list, including any older black-list entry,
					// leaves exactly one black-list entry for them.
					Remove(ownedList, userID);
					Remove(recivedList, userID);
					Remove(_sentList, userID);
					Remove(recommandedList, userID);
					Remove(_blackList, userID);
					_blackList.Add(info);

					ShowToast("GameUI_Popup_Toast_BlackList_Add", accountName);
					Call(onDone);
				});
			},
			TableManager.instance.GetStringData("GameUI_Common_No"));
	}

	public void RemoveBlackList(string userID, string accountName, Action onDone)
	{
		ApiClient.instance.SendPacket(new PktBlackListRemove(userID), (req, client) =>
		{
			if (!CheckReply(req, client))
			{
				return;
			}

			Remove(_blackList, userID);
			ShowToast("GameUI_Popup_Toast_BlackList_Remove", accountName);
			Call(onDone);
		});
	}

	/// <summary>
	/// Looks a player up by friend code; searchResult is null when nobody matched.
	/// </summary>
	public void Search(string friendCode, Action onDone)
	{
		// Cleared before sending, so it reads null while the request runs and after a failed
		// search.
		searchResult = null;
		ApiClient.instance.SendPacket(new PktFriendSearchDistributed(friendCode), (req, client) =>
		{
			MetaNetworkManager.Log(client.debugLogString);
			Overlay.instance.DeactivateLoadingIndicatorReq(req);

			PktFriendSearchDistributed pkt = (PktFriendSearchDistributed)req;
			// Only the first player in the reply is used.
			if (pkt.IsError() || pkt.response == null || pkt.response.NeighborDataList == null || pkt.response.NeighborDataList.Count == 0
				|| pkt.response.NeighborDataList[0].PlayerData == null)
			{
				PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Ok_Friend_NotSerch"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
				Call(onDone);
				return;
			}

			FriendInfo info = new FriendInfo(pkt.response.NeighborDataList[0], INFO_TYPE.SEARCHED);
			FriendInfo known = FindAny(info.userID);
			// A recommendation is not a relationship, so a recommended player keeps the SEARCHED
			// type.
			if (known != null && known.infoType != INFO_TYPE.RECOMMANDED)
			{
				info.infoType = known.infoType;
			}
			searchResult = info;

			Call(onDone);
		}, true);
	}
	#endregion

	#region Detail and accompany
	/// <summary>
	/// Builds searchedPlayerActor from the player's main character, then calls onDone.
	/// </summary>
	public void ShowDetail(string userID, Action onDone)
	{
		LoadCharacter(userID, false, onDone);
	}

	/// <summary>
	/// As ShowDetail, and keeps the character so CreateAccompanyFriend can bring it into the stage.
	/// </summary>
	public void LoadFriendCharacter(string userID, Action onDone)
	{
		LoadCharacter(userID, true, onDone);
	}

	void LoadCharacter(string userID, bool forAccompany, Action onDone)
	{
		ApiClient.instance.SendPacket(new PktMainCharacterSearchDistributed(userID), (req, client) =>
		{
			MetaNetworkManager.Log(client.debugLogString);
			Overlay.instance.DeactivateLoadingIndicatorReq(req);

			PktMainCharacterSearchDistributed pkt = (PktMainCharacterSearchDistributed)req;
			if (pkt.IsError() || pkt.response == null || pkt.response.NeighborDataList == null || pkt.response.NeighborDataList.Count == 0)
			{
				GLog.Debug.LogError("FriendManager: no character for " + userID);
				// A failure clears the preview actor but leaves any kept accompany character as it
				// was.
				searchedPlayerActor = null;
				Call(onDone);
				return;
			}

			if (forAccompany)
			{
				// The raw reply text is kept so CreateAccompanyFriend can build a separate actor
				// from it later.
				_accompanyCharacterJson = pkt.responseText;
				_accompanyCharacterUserID = userID;
			}

			searchedPlayerActor = StaticFunction.CreateActorByNeighborData(pkt.response.NeighborDataList[0], true);

			// The preview callback puts the previous friend's actor back, which also drops the
			// choice; the friend chosen for this character stays chosen.
			FriendInfo chosen = accompanyFriendInfo;
			string chosenID = accompanyFriendID;
			Call(onDone);
			// Example: with friend "A" chosen, loading A's character calls onDone, which empties
			// accompanyFriendID. The choice is then restored. If another friend was chosen
			// meanwhile, or the ID was not cleared, nothing is restored.
			if (forAccompany && chosenID == userID && string.IsNullOrEmpty(accompanyFriendID))
			{
				accompanyFriendID = chosenID;
				accompanyFriendInfo = chosen;
			}
		}, true);
	}

	/// <summary>
	/// Friends and recommended players who can come along, those of the stage's element first,
	/// then those without cool time, then by level.
	/// </summary>
	public List<FriendInfo> GetAccompanyList(ElementalType elementalType)
	{
		// Friends come first, then recommended players who are neither friends nor blocked.
		List<FriendInfo> list = new List<FriendInfo>();
		for (int i = 0; i < ownedList.Count; ++i)
		{
			list.Add(ownedList[i]);
		}
		for (int i = 0; i < recommandedList.Count; ++i)
		{
			FriendInfo info = recommandedList[i];
			if (Find(ownedList, info.userID) == null && Find(_blackList, info.userID) == null)
			{
				list.Add(info);
			}
		}

		// Orders players matching the stage element first, then players with no cool time left,
		// then by level descending. For example, two matching free friends of levels 40 and 35
		// come out 40 first. List.Sort is unstable, so equal entries can change order. Cool time
		// is read from the server time on every comparison.
		list.Sort((x, y) =>
		{
			bool xElement = x.elementalType == elementalType;
			bool yElement = y.elementalType == elementalType;
			if (xElement != yElement)
			{
				return xElement ? -1 : 1;
			}

			bool xFree = GetFellowCoolTimeLeft(x.userID) == 0;
			bool yFree = GetFellowCoolTimeLeft(y.userID) == 0;
			if (xFree != yFree)
			{
				return xFree ? -1 : 1;
			}

			return y.characterLevel.CompareTo(x.characterLevel);
		});
		return list;
	}

	/// <summary>
	/// Makes the actor of the chosen friend for the stage. False when no friend was chosen.
	/// </summary>
	public bool CreateAccompanyFriend()
	{
		// Cleared first, so after a false result the accompany actor is null.
		accompanyFriend = null;
		// The kept JSON must belong to the chosen friend. If LoadFriendCharacter last loaded B
		// while A is chosen, no actor is made.
		if (accompanyFriendInfo == null || string.IsNullOrEmpty(accompanyFriendID)
			|| accompanyFriendID != _accompanyCharacterUserID || string.IsNullOrEmpty(_accompanyCharacterJson))
		{
			return false;
		}

		// Parsed afresh so the stage actor gets its own character data.
		PktMainCharacterSearchDistributed pkt = new PktMainCharacterSearchDistributed(accompanyFriendID);
		pkt.Parse(_accompanyCharacterJson);
		if (pkt.response == null || pkt.response.NeighborDataList == null || pkt.response.NeighborDataList.Count == 0)
		{
			return false;
		}

		accompanyFriend = StaticFunction.CreateActorByNeighborData(pkt.response.NeighborDataList[0], false);
		return accompanyFriend != null;
	}

	/// <summary>
	/// No friend comes along.
	/// </summary>
	public void InitAccompanyFriend()
	{
		// Also drops the kept character reply, so a later CreateAccompanyFriend returns false
		// until LoadFriendCharacter runs again.
		accompanyFriend = null;
		accompanyFriendID = string.Empty;
		accompanyFriendInfo = null;
		_accompanyCharacterJson = null;
		_accompanyCharacterUserID = null;
	}
	#endregion

	#region Queries
	public bool GetIsMyFriend(string id)
	{
		return Find(ownedList, id) != null;
	}

	public bool GetIsFriendList(string id)
	{
		return Find(ownedList, id) != null;
	}

	public FriendInfo GetMyFriend(string id)
	{
		return Find(ownedList, id);
	}

	public bool GetIsRecivedFriend(string id)
	{
		return Find(recivedList, id) != null;
	}

	public bool GetIsSentRequest(string id)
	{
		return Find(_sentList, id) != null;
	}

	public bool GetIsBlackList(string id)
	{
		return Find(_blackList, id) != null;
	}

	/// <summary>
	/// Guids are returned in black-list order, one per entry.
	/// </summary>
	public List<PlayerKeyType> GetBlackListGUIDList()
	{
		List<PlayerKeyType> list = new List<PlayerKeyType>(_blackList.Count);
		for (int i = 0; i < _blackList.Count; ++i)
		{
			list.Add(_blackList[i].guid);
		}
		return list;
	}

	public List<FriendInfo> GetBlackListSortByName()
	{
		List<FriendInfo> list = new List<FriendInfo>(_blackList);
		// Uses an ordinal comparison of account names, with a null name sorting before any string.
		// Only the copy is sorted; the black list itself keeps its order.
		list.Sort((x, y) => string.Compare(x.accountName, y.accountName, StringComparison.Ordinal));
		return list;
	}
	#endregion

	#region Helpers
	/// <summary>
	/// A linear scan that returns the first entry matching by user ID or guid, or null.
	/// </summary>
	static FriendInfo Find(List<FriendInfo> list, string id)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i].IsPlayer(id))
			{
				return list[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The search order decides which entry wins when a player is in several lists: friends first
	/// and recommendations last.
	/// </summary>
	FriendInfo FindAny(string id)
	{
		FriendInfo info = Find(ownedList, id);
		if (info == null) info = Find(recivedList, id);
		if (info == null) info = Find(_sentList, id);
		if (info == null) info = Find(_blackList, id);
		if (info == null) info = Find(recommandedList, id);
		return info;
	}

	static void Remove(List<FriendInfo> list, string id)
	{
		// Removes every matching entry, so duplicates go too.
		list.RemoveAll(x => x.IsPlayer(id));
	}

	static void AddUserIDs(List<string> ids, List<FriendInfo> list)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			// Empty IDs and IDs already collected are skipped.
			if (!string.IsNullOrEmpty(list[i].userID) && !ids.Contains(list[i].userID))
			{
				ids.Add(list[i].userID);
			}
		}
	}

	void AddFriend(FriendInfo info)
	{
		// Clearing the request and recommendation lists, and any old friend entry, keeps the
		// player in exactly one list. The new entry is then appended at the end.
		Remove(recivedList, info.userID);
		Remove(_sentList, info.userID);
		Remove(recommandedList, info.userID);
		Remove(ownedList, info.userID);
		ownedList.Add(info);
	}

	/// <summary>
	/// Lowers the indicator; on a server error shows its message and returns false.
	/// </summary>
	static bool CheckReply(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		APIRequest pkt = (APIRequest)req;
		if (!pkt.IsError())
		{
			return true;
		}

		// err is null when the reply has no base data; that null is still handed to the error-code
		// table for the toast text.
		string err = pkt.baseRecvData != null ? pkt.baseRecvData.err : null;
		Overlay.instance.ActivateToastMessageLocalized(TableManager.instance.GetTable<ErrorCodeTable>().GetErrorCodeUIStringKey(err));
		return false;
	}

	static void ShowToast(string stringID, string accountName)
	{
		// The account name fills the {0} slot of the localized string.
		Overlay.instance.ActivateToastMessage(string.Format(TableManager.instance.GetStringData(stringID), accountName));
	}

	static void Call(Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	/// <summary>
	/// An open friend window shows the lists again.
	/// </summary>
	static void RefreshFriendWindow()
	{
		if (WindowManager.instance == null)
		{
			return;
		}

		WindowFriend window = WindowManager.instance.PeekWindow<WindowFriend>();
		// Only an active friend window is redrawn; a hidden or closed one is left alone.
		if (window != null && window.IsWindowActive())
		{
			window.SetMyList();
		}
	}

	/// <summary>
	/// Server times; DateTime.MinValue when missing or unreadable.
	/// </summary>
	static DateTime ParseTime(string text)
	{
		DateTime time;
		// Parsed with the invariant culture and no style flags, so the text is read as written,
		// without time-zone conversion.
		if (!string.IsNullOrEmpty(text) && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
		{
			return time;
		}
		return DateTime.MinValue;
	}
	#endregion
}
