/// <summary>
/// A guild's summary: name, emblem, level, members, settings.
/// </summary>
public class GuildData
{
	public string guildGUID;
	public PlayerKeyType createrID;
	public string guildName;
	public string guildComment;
	public Guild_ApproveType guildApproveType = Guild_ApproveType.Auto;
	public Guild_Policy guildPolicy = Guild_Policy.Normal;
	public Guild_ActivityHour guildActiveTime = Guild_ActivityHour.Normal;
	public int guildEmblemIndex;
	public int guildLevel;
	public int guildExp;
	public int gulidMaxExp;			// 다음 레벨까지 필요한 경험치
	public int guildDonatePoint;
	public int guildMembers;		// 현재 길드원 수

	public void SetData(JsonGuildData json)
	{
		if (json == null)
		{
			return;
		}

		guildGUID = json.GUID;
		createrID = json.CreaterID;
		guildName = json.Name;
		guildComment = json.Comment;
		// AutoAccept is sent true for instant join (see WindowGuildLobby.DoCreateGuild).
		guildApproveType = json.AutoAccept ? Guild_ApproveType.Auto : Guild_ApproveType.Consent;
		guildPolicy = (Guild_Policy)json.Policy;
		guildActiveTime = (Guild_ActivityHour)json.Activity;
		guildEmblemIndex = json.Emblem;
		guildLevel = json.Level;
		guildExp = json.Exp;
		gulidMaxExp = json.MaxExp;
		guildDonatePoint = json.DonatePoint;
		guildMembers = json.MemberCount;
	}

	public int GetMaxGuildMembers()
	{
		return TableManager.instance.GetTable<GuildTable>().GetMemberMaxCount(guildLevel);
	}

	public string GetEmblemSpriteName()
	{
		return TableManager.instance.GetTable<GuildTable>().GetEmblemIconName(guildEmblemIndex);
	}

	/// <summary>
	/// String key of the guild's rank (level) name.
	/// </summary>
	public string GetGuildRankStringID()
	{
		return TableManager.instance.GetTable<GuildTable>().GetRankText(guildLevel);
	}

	public string GetGuildRankString()
	{
		return TableManager.instance.GetStringData(GetGuildRankStringID());
	}
}
