/// <summary>
/// Guild enums, then the Guild class that mirrors the player's guild from server replies. Each
/// OnRecv handler casts the request to its own packet type and returns without change on an error,
/// a missing response or an unsuccessful result. Successful replies update state through SetGuild,
/// ClearGuild, UpdateMember and RemoveMember. SetGuild and ClearGuild change isInGuild and
/// guildInfo together, and UpdateMemberCount copies the member list size into guildInfo. The relay
/// methods handle pushed notices, and SendGuildMember starts a fetch whose reply arrives in
/// OnRecvGuildMember.
/// </summary>
public enum GUILD_MEMBER_RANK
{
	/// <summary>
	/// MASTER has the lowest value, so an ascending rank comparison puts the master first, then
	/// vice masters, then members.
	/// </summary>
	MASTER = 0,
	VICE_MASTER = 10,
	MEMBER = 99
}

public enum GUILD_USER
{
	JOIN = 1,
	LEAVE = 2
}

public enum GuildBoardSortType
{
	time = 0,
	thumb = 1,
	my = 2
}

public enum Guild_ActivityHour
{
	Normal = 1,
	AM = 2,
	PM = 3,
	Night = 4,
	WeekDay = 5,
	HoliDay = 6
}

public enum Guild_ApproveType
{
	Auto = 0,
	Consent = 1
}

public enum Guild_Policy
{
	Normal = 1,
	Novice = 2,
	Taciturnity = 3,
	MyPace = 4,
	Community = 5
}

public enum Guild_SearchType
{
	id = 0,
	name = 1,
	option = 2
}

public enum MEMBERLIST_TYPE
{
	MANAGE = 0,
	CONTRIBUTE = 1,
	APPROVE = 2
}

/// <summary>
/// The player's guild: its summary, members, join requests both ways and the guild chest. The
/// windows send the /guild/* requests and hand the replies to the OnRecv* methods here.
/// </summary>
public class Guild
{
	/// <summary>
	/// Set to true only by SetGuild with non-null data, and back to false only by ClearGuild.
	/// </summary>
	public bool isInGuild;

	/// <summary>
	/// Null while the player is in no guild.
	/// </summary>
	public GuildData guildInfo;

	/// <summary>
	/// Rebuilt in full by the member list reply; other replies update entries in place.
	/// </summary>
	public System.Collections.Generic.List<GuildMemberData> guildMemberList = new System.Collections.Generic.List<GuildMemberData>();

	/// <summary>
	/// Players asking to join this guild (filled for the master).
	/// </summary>
	public System.Collections.Generic.List<GuildMemberData> guildJoinRequestList = new System.Collections.Generic.List<GuildMemberData>();

	/// <summary>
	/// ClearGuild does not reset this object.
	/// </summary>
	public GuildTreasureBox guildTreasureBox = new GuildTreasureBox();

	// 내가 가입 신청한 길드들
	private System.Collections.Generic.List<string> _outboundJoinRequestGuildIDs = new System.Collections.Generic.List<string>();

	#region Queries
	/// <summary>
	/// This player's own member entry; a plain member entry while the member list is not loaded.
	/// </summary>
	public GuildMemberData GetMyData()
	{
		// FindMember returns null for an empty GUID or when no entry matches, for example before
		// the member list arrives.
		GuildMemberData myData = FindMember(GameManager.instance.playerGUID);
		if (myData == null)
		{
			myData = new GuildMemberData();
			myData.playerId = GameManager.instance.playerGUID;
		}
		return myData;
	}

	public GUILD_MEMBER_RANK GetMyGuildRank()
	{
		return GetMyData().memberRank;
	}

	public bool GetIsOutboundJoinRequestGuild(string guildGUID)
	{
		// An empty or null ID returns false before the list is searched.
		return !string.IsNullOrEmpty(guildGUID) && _outboundJoinRequestGuildIDs.Contains(guildGUID);
	}

	public void SortMemberListByLevel()
	{
		// Higher level first; on equal levels the lower rank value wins. Example: two level 30
		// players, master (0) and member (99), sort master first.
		guildMemberList.Sort((x, y) =>
		{
			int result = y.level.CompareTo(x.level);
			return result != 0 ? result : x.memberRank.CompareTo(y.memberRank);
		});
	}

	public void SortMemberListByContributePoint()
	{
		guildMemberList.Sort((x, y) =>
		{
			// Higher donate points first; on equal points the higher level first. Example: both at
			// 500 points, level 40 sorts before level 35.
			int result = y.donatePoint.CompareTo(x.donatePoint);
			return result != 0 ? result : y.level.CompareTo(x.level);
		});
	}
	#endregion

	#region My guild
	public void OnRecvGetMyGuild(object req, ApiClient client)
	{
		// The cast expects the callback to be registered for this packet type; any other type
		// throws InvalidCastException.
		PktMyGuild packet = (PktMyGuild)req;
		if (packet.IsError() || packet.response == null)
		{
			return;
		}

		// A reply that claims membership but carries no guild data is treated the same as no
		// guild.
		if (packet.response.IsInGuild && packet.response.Guild != null)
		{
			SetGuild(packet.response.Guild);
		}
		else
		{
			ClearGuild();
		}
	}

	public void OnRecvGuildCreate(object req, ApiClient client)
	{
		PktGuildCreate packet = (PktGuildCreate)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		// Creating a guild can change gold, paid cash and free cash, so all three take the
		// server's values.
		GameManager.instance.playerData.UpdateGold(packet.response.Gold);
		GameManager.instance.playerData.UpdatePayCash(packet.response.Cash);
		GameManager.instance.playerData.UpdateFreeCash(packet.response.Free_cash);
		// The HUD shows what the guild cost.
		if (VillageHud.instance != null)
		{
			VillageHud.instance.UpdateAccountInfo();
		}

		// Lists from any earlier guild are cleared before the new guild is stored, so none of
		// their entries carry over.
		guildMemberList.Clear();
		guildJoinRequestList.Clear();
		_outboundJoinRequestGuildIDs.Clear();
		SetGuild(packet.response.Guild);
	}

	public void OnRecvGuildUpdate_Name_Emblem(object req, ApiClient client)
	{
		PktGuildUpdate_Name_Emblem packet = (PktGuildUpdate_Name_Emblem)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		GameManager.instance.playerData.UpdateGold(packet.response.Gold);
		GameManager.instance.playerData.UpdatePayCash(packet.response.Cash);
		GameManager.instance.playerData.UpdateFreeCash(packet.response.Free_cash);
		SetGuild(packet.response.Guild);
	}

	public void OnRecvGuildUpdate_Setting(object req, ApiClient client)
	{
		PktGuildUpdate_Setting packet = (PktGuildUpdate_Setting)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		SetGuild(packet.response.Guild);
	}

	public void OnRecvGuildDonate(object req, ApiClient client)
	{
		PktGuildDonate packet = (PktGuildDonate)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		// Guild totals are stored first, then the donor's own member entry.
		SetGuild(packet.response.Guild);
		UpdateMember(packet.response.GuildMember);

		// The donated item's count left in the inventory.
		JsonDonateItem item = packet.response.DonateItem;
		// A null item or one not found in the inventory is skipped; the count is set to the
		// server's value, not reduced locally.
		if (item != null)
		{
			ItemData itemData = GameManager.instance.playerData.GetEtcItemData(item.ItemID);
			if (itemData != null)
			{
				itemData.itemCount = item.ItemCount;
			}
		}
	}

	public void OnRecvGuildLeftGuild(object req, ApiClient client)
	{
		PktGuildLeftGuild packet = (PktGuildLeftGuild)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		ClearGuild();
	}

	public void OnRecvGuildDestroy(object req, ApiClient client)
	{
		PktGuildDestroy packet = (PktGuildDestroy)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		ClearGuild();
	}

	/// <summary>
	/// Relay GUILD_DESTROY: the master closed the guild while this player was in it.
	/// </summary>
	public void GuildDestroyMessage()
	{
		// A notice for a player who is in no guild is ignored, so no popup shows.
		if (!isInGuild)
		{
			return;
		}

		ClearGuild();
		// State is cleared before the popup, and the confirm callback leaves only the guild room
		// for the village.
		PopupManager.instance.ShowOnebuttonPopup(string.Empty,
			TableManager.instance.GetStringData("GameUI_Popup_Guild_Dismiss"),
			TableManager.instance.GetStringData("GameUI_Common_Yes"),
			delegate ()
			{
				if (GameManager.instance.currentGameMode == GameManager.GameMode.GUILD_ROOM)
				{
					GameManager.instance.ChangeMode(GameManager.GameMode.VILLAGE);
				}
			});
	}
	#endregion

	#region Members
	public void OnRecvGuildMemberList(object req, ApiClient client)
	{
		PktGuildMemberList packet = (PktGuildMemberList)req;
		// A reply without a list keeps the current members.
		if (packet.IsError() || packet.response == null || !packet.response.success || packet.response.GuildMemberData == null)
		{
			return;
		}

		// New objects replace every entry, so references to old entries taken elsewhere no longer
		// point into the list.
		guildMemberList.Clear();
		for (int i = 0; i < packet.response.GuildMemberData.Count; i++)
		{
			guildMemberList.Add(new GuildMemberData(packet.response.GuildMemberData[i]));
		}
		UpdateMemberCount();
	}

	/// <summary>
	/// Relay GUILD_USER_STATUS join: fetches the new member.
	/// </summary>
	public void SendGuildMember(string memberGUID)
	{
		// isInGuild is true only while guildInfo is set, so this check keeps the next line from
		// reading a null guildInfo.
		if (!isInGuild)
		{
			return;
		}

		MetaNetworkManager.SendGuildMember(OnRecvGuildMember, guildInfo.guildGUID, memberGUID);
	}

	void OnRecvGuildMember(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		// Done before any check, so the loading indicator closes even when the reply is an error.
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktGuildMember packet = (PktGuildMember)req;
		// A reply that arrives after the player has left the guild is dropped.
		if (packet.IsError() || packet.response == null || !packet.response.success || !isInGuild)
		{
			return;
		}

		UpdateMember(packet.response.GuildMemberData);

		// The HUD is refreshed only in the guild room, where it shows the guild.
		if (GameManager.instance.currentGameMode == GameManager.GameMode.GUILD_ROOM && null != GuildRoomHud.instance)
		{
			GuildRoomHud.instance.SetGuildInfo();
		}
	}

	/// <summary>
	/// Relay GUILD_USER_STATUS leave.
	/// </summary>
	public void OnDelectMember(CharacterKeyType memberID)
	{
		RemoveMember((string)memberID);
	}

	public void OnRecvGuildKickMember(object req, ApiClient client)
	{
		PktGuildKickMember packet = (PktGuildKickMember)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		RemoveMember(packet.response.KickPlayerID);
	}

	public void OnRecvGuildChangeMaster(object req, ApiClient client)
	{
		PktGuildChangeMaster packet = (PktGuildChangeMaster)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		// Each entry is matched by player ID, so the old and new master are updated independently.
		UpdateMember(packet.response.OldMaster);
		UpdateMember(packet.response.NewMaster);
	}

	public void OnRecvGuildChangeViceMaster(object req, ApiClient client)
	{
		PktGuildChangeViceMaster packet = (PktGuildChangeViceMaster)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		UpdateMember(packet.response.GuildMember);
	}

	public void OnRecvGuildDismissViceMaster(object req, ApiClient client)
	{
		PktGuildDismissViceMaster packet = (PktGuildDismissViceMaster)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		UpdateMember(packet.response.GuildMember);
	}
	#endregion

	#region Join requests
	/// <summary>
	/// Guilds this player has asked to join.
	/// </summary>
	public void OnRecvGuildJoinRequestList_Player(object req, ApiClient client)
	{
		PktGuildJoinRequestList_Player packet = (PktGuildJoinRequestList_Player)req;
		if (packet.IsError() || packet.response == null || !packet.response.success || packet.response.GuildData == null)
		{
			return;
		}

		// The reply replaces the whole outbound list.
		_outboundJoinRequestGuildIDs.Clear();
		for (int i = 0; i < packet.response.GuildData.Count; i++)
		{
			_outboundJoinRequestGuildIDs.Add(packet.response.GuildData[i].GUID);
		}
	}

	/// <summary>
	/// "accepted": joined at once (the caller then asks for the guild); otherwise the request waits.
	/// </summary>
	public void OnRecvGuildJoinRequest(object req, ApiClient client)
	{
		PktGuildJoinRequest packet = (PktGuildJoinRequest)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		// Falls back to the GuildID sent in the request when the response has none.
		string guildID = GetGuildID(packet, packet.response.GuildID);
		// On "accepted" the player has joined, so every pending outbound request is dropped.
		if (packet.response.Status == "accepted")
		{
			_outboundJoinRequestGuildIDs.Clear();
		}
		else if (!string.IsNullOrEmpty(guildID) && !_outboundJoinRequestGuildIDs.Contains(guildID))
		{
			_outboundJoinRequestGuildIDs.Add(guildID);
		}
	}

	public void OnRecvGuildJoinCancel(object req, ApiClient client)
	{
		PktGuildJoinRequestCancel packet = (PktGuildJoinRequestCancel)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		// List.Remove does nothing when the ID is null or not held.
		_outboundJoinRequestGuildIDs.Remove(GetGuildID(packet, packet.response.GuildID));
	}

	/// <summary>
	/// Players asking to join this guild.
	/// </summary>
	public void OnRecvGuildJoinRequestList_Master(object req, ApiClient client)
	{
		PktGuildJoinRequestList_Master packet = (PktGuildJoinRequestList_Master)req;
		if (packet.IsError() || packet.response == null || !packet.response.success || packet.response.RequestData == null)
		{
			return;
		}

		// Rebuilt in full from the reply.
		guildJoinRequestList.Clear();
		for (int i = 0; i < packet.response.RequestData.Count; i++)
		{
			guildJoinRequestList.Add(new GuildMemberData(packet.response.RequestData[i]));
		}
	}

	public void OnRecvGuildJoinAccept(object req, ApiClient client)
	{
		PktGuildJoinAccept packet = (PktGuildJoinAccept)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		// A PlayerID of 0 counts as absent and the request's PlayerID parameter is used. Example:
		// 1234 gives "1234"; 0 with no parameter gives null.
		string playerID = packet.response.PlayerID != 0 ? packet.response.PlayerID.ToString() : GetParam(packet, "PlayerID");
		guildJoinRequestList.RemoveAll(x => (string)x.playerId == playerID);
		// The accepted player is added to the member list.
		UpdateMember(packet.response.GuildMember);
	}

	public void OnRecvGuildJoinReject(object req, ApiClient client)
	{
		PktGuildJoinReject packet = (PktGuildJoinReject)req;
		if (packet.IsError() || packet.response == null || !packet.response.success)
		{
			return;
		}

		// Same fallback as the accept reply, here chosen by IsValid on the response ID.
		string playerID = packet.response.PlayerID.IsValid() ? (string)packet.response.PlayerID : GetParam(packet, "PlayerID");
		guildJoinRequestList.RemoveAll(x => (string)x.playerId == playerID);
	}
	#endregion

	#region Helpers
	void SetGuild(JsonGuildData json)
	{
		// Null data changes nothing, so isInGuild keeps its value.
		if (json == null)
		{
			return;
		}

		// An existing GuildData is reused, so references to it stay current after SetData.
		if (guildInfo == null)
		{
			guildInfo = new GuildData();
		}
		guildInfo.SetData(json);
		isInGuild = true;
	}

	void ClearGuild()
	{
		isInGuild = false;
		guildInfo = null;
		guildMemberList.Clear();
		guildJoinRequestList.Clear();
		// The outbound request list and treasure box are left as they are here.
		if (GameManager.instance.playerData != null)
		{
			// The shop list belonged to the old guild.
			GameManager.instance.playerData.guildShopList = null;
		}
	}

	GuildMemberData FindMember(string playerID)
	{
		if (string.IsNullOrEmpty(playerID))
		{
			return null;
		}
		// Returns the first entry whose ID matches, or null.
		return guildMemberList.Find(x => (string)x.playerId == playerID);
	}

	/// <summary>
	/// Adds the member, or refreshes the entry already held (callers keep references to it).
	/// </summary>
	void UpdateMember(JSonGuildMemberData json)
	{
		if (json == null)
		{
			return;
		}

		// The reply is converted first so its player ID can be matched; an existing entry is
		// refreshed in place and the count changes only when an entry is added.
		GuildMemberData data = new GuildMemberData(json);
		GuildMemberData member = FindMember(data.playerId);
		if (member != null)
		{
			member.RefreshData(data);
		}
		else
		{
			guildMemberList.Add(data);
			UpdateMemberCount();
		}
	}

	void RemoveMember(string playerID)
	{
		if (string.IsNullOrEmpty(playerID))
		{
			return;
		}

		// RemoveAll returns how many entries it removed; the count is refreshed only when that is
		// more than zero.
		if (guildMemberList.RemoveAll(x => (string)x.playerId == playerID) > 0)
		{
			UpdateMemberCount();
		}
	}

	void UpdateMemberCount()
	{
		// While no guild is held there is nowhere to store the count, so it is skipped.
		if (guildInfo != null)
		{
			guildInfo.guildMembers = guildMemberList.Count;
		}
	}

	static string GetGuildID(APIRequest packet, string responseGuildID)
	{
		// An empty response ID falls back to the request parameter, which may itself be null.
		return !string.IsNullOrEmpty(responseGuildID) ? responseGuildID : GetParam(packet, "GuildID");
	}

	static string GetParam(APIRequest packet, string key)
	{
		string value;
		// A missing key gives null.
		return packet.param.TryGetValue(key, out value) ? value : null;
	}
	#endregion
}
