using System;
using System.Globalization;

/// <summary>
/// A guild member (or a player asking to join), as the /guild/* replies describe them.
/// </summary>
public class GuildMemberData
{
	public string guid;						// 멤버십 GUID
	public PlayerKeyType playerId;
	public string userId;
	public string nickName;
	public int level;
	public CharacterClassType mainCharcterType;
	public int donatePoint;
	public GUILD_MEMBER_RANK memberRank = GUILD_MEMBER_RANK.MEMBER;
	public DateTime lastBoxDate = DateTime.MinValue;		// 마지막 길드 상자 수령
	public DateTime latestActiveTime = DateTime.MinValue;	// 마지막 접속

	public GuildMemberData()
	{
	}

	public GuildMemberData(JSonGuildMemberData json)
	{
		if (json == null)
		{
			return;
		}

		guid = json.GUID;
		playerId = json.PlayerID;
		userId = json.UserID;
		nickName = json.NickName;
		level = json.Level;
		mainCharcterType = ParseClass(json.MainCharacterType);
		donatePoint = json.DonatePoint;
		memberRank = ParseRank(json.Role);
		lastBoxDate = ParseTime(json.LastBoxDate);
		latestActiveTime = ParseTime(json.LatestActiveTime);
	}

	/// <summary>
	/// A join request: the applicant, not yet a member.
	/// </summary>
	public GuildMemberData(JsonGuildJoinRequestData json)
	{
		guid = json.GUID;
		playerId = json.PlayerID;
		nickName = json.NickName;
		level = json.Level;
		mainCharcterType = ParseClass(json.MainCharacterType);
	}

	/// <summary>
	/// Takes over every value of the newer data of the same member.
	/// </summary>
	public void RefreshData(GuildMemberData data)
	{
		if (data == null)
		{
			return;
		}

		guid = data.guid;
		playerId = data.playerId;
		if (!string.IsNullOrEmpty(data.userId))
		{
			userId = data.userId;
		}
		nickName = data.nickName;
		level = data.level;
		mainCharcterType = data.mainCharcterType;
		donatePoint = data.donatePoint;
		memberRank = data.memberRank;
		lastBoxDate = data.lastBoxDate;
		latestActiveTime = data.latestActiveTime;
	}

	/// <summary>
	/// Role comes as a rank name ("master", "vice_master", "member") or its number (0, 10, 99).
	/// </summary>
	static GUILD_MEMBER_RANK ParseRank(string role)
	{
		if (string.IsNullOrEmpty(role))
		{
			return GUILD_MEMBER_RANK.MEMBER;
		}

		int number;
		if (int.TryParse(role, out number))
		{
			if (number == (int)GUILD_MEMBER_RANK.MASTER) return GUILD_MEMBER_RANK.MASTER;
			if (number == (int)GUILD_MEMBER_RANK.VICE_MASTER) return GUILD_MEMBER_RANK.VICE_MASTER;
			return GUILD_MEMBER_RANK.MEMBER;
		}

		switch (role.Replace("_", string.Empty).ToLowerInvariant())
		{
			case "master":
			case "guildmaster":
				return GUILD_MEMBER_RANK.MASTER;
			case "vicemaster":
				return GUILD_MEMBER_RANK.VICE_MASTER;
		}
		return GUILD_MEMBER_RANK.MEMBER;
	}

	/// <summary>
	/// Class by name ("WARRIOR") or number ("101").
	/// </summary>
	static CharacterClassType ParseClass(string text)
	{
		CharacterClassType classType;
		if (!string.IsNullOrEmpty(text) && Enum.TryParse(text, true, out classType))
		{
			return classType;
		}
		return CharacterClassType.NONE;
	}

	static DateTime ParseTime(string text)
	{
		DateTime time;
		if (!string.IsNullOrEmpty(text) && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
		{
			return time;
		}
		return DateTime.MinValue;
	}
}
