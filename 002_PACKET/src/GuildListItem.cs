/*
 * Displays one guild in a guild search list with its name, level text, member count, emblem, level
 * icon and one of three join buttons. SetItem stores the GuildData and calls Refresh, which looks
 * up level data in GuildTable and picks the button: cancel if the player already has an outbound
 * join request to this guild, otherwise free join for auto-approval guilds and request join for
 * the rest. Each click forwards the stored GuildData to the handler the owner assigned and does
 * nothing if none is set. Refresh can be called again to update the button after a request
 * changes.
 */
using System;
using UnityEngine;

public class GuildListItem : ListItem
{
	private UILabel			guildName;
	private UILabel			guildRank;
	private UILabel			guildMemberNum;
	private UISprite		guildEmblem;
	private UISprite		guildRankIcon;

	private GameObject		btnTypeFreeJoin;
	private GameObject		btnTypeRequestJoin;
	private GameObject		btnTypeCancelJoin;

	private GuildData		guildData;

	public Action<GuildData>	joinHandler;
	public Action<GuildData>	cancelHandler;
	public Action<GuildData>	showInfoHandler;

	/// <summary>
	/// Child objects are looked up by fixed paths on the prefab, so Awake must have run before
	/// SetItem or Refresh uses these fields.
	/// </summary>
	private void Awake()
	{
		guildName = transform.Find("GuildName").GetComponent<UILabel>();
		guildRank = transform.Find("GuildRank").GetComponent<UILabel>();
		guildMemberNum = transform.Find("GuildMemberCount").GetComponent<UILabel>();
		guildEmblem = transform.Find("GuildEmblem").GetComponent<UISprite>();
		guildRankIcon = transform.Find("GuildRankIcon").GetComponent<UISprite>();

		btnTypeFreeJoin = transform.Find("ButtonBox/ButtonJoin").gameObject;
		btnTypeRequestJoin = transform.Find("ButtonBox/ButtonRequest").gameObject;
		btnTypeCancelJoin = transform.Find("ButtonBox/ButtonCancel").gameObject;
	}

    public void SetItem(GuildData guildData)
	{
		this.guildData = guildData;
		Refresh();
	}

	public void Refresh()
	{
		// The guild's level drives the rank text, the level icon and the member cap used below.
		GuildExpData		guildExpData = TableManager.instance.GetTable<GuildTable>().GetExpData(this.guildData.guildLevel);

		guildName.text = guildData.guildName;
		guildRank.text = TableManager.instance.GetStringData(guildExpData.levelText);
		// Shows current over maximum members, e.g. 12 members in a guild whose level allows 30
		// shows "12/30".
		guildMemberNum.text = string.Format("{0}/{1}", guildData.guildMembers, guildExpData.memberMaxCount);
		guildEmblem.spriteName = TableManager.instance.GetTable<GuildTable>().GetEmblemIconName(guildData.guildEmblemIndex);
		guildRankIcon.spriteName = TableManager.instance.GetTable<GuildTable>().GetLevelIconName(guildData.guildLevel);

		// A pending request outranks the approve type: even an auto-approval guild shows the
		// cancel button while a request to it is outstanding.
		if (GameManager.instance.guild.GetIsOutboundJoinRequestGuild(guildData.guildGUID))
		{
			SetCancelJoin();
		}
		else
		{
			if (guildData.guildApproveType == Guild_ApproveType.Auto)
			{
				SetFreeJoin();
			}
			else
			{
				SetNormalJoin();
			}
		}
	}

	public bool GetIsOutboundJoinRequestGuild()
	{
		return GameManager.instance.guild.GetIsOutboundJoinRequestGuild(this.guildData.guildGUID);
	}

	/// <summary>
	/// Each of these three setters turns exactly one button on and the other two off, so only one
	/// join action is visible at a time.
	/// </summary>
	private void SetFreeJoin()
	{
		btnTypeFreeJoin.SetActive(true);
		btnTypeRequestJoin.SetActive(false);
		btnTypeCancelJoin.SetActive(false);
	}

	private void SetNormalJoin()
	{
		btnTypeFreeJoin.SetActive(false);
		btnTypeRequestJoin.SetActive(true);
		btnTypeCancelJoin.SetActive(false);
	}

	private void SetCancelJoin()
	{
		btnTypeFreeJoin.SetActive(false);
		btnTypeRequestJoin.SetActive(false);
		btnTypeCancelJoin.SetActive(true);
	}

	public void OnClickRequestJoin()
	{
		if (joinHandler != null)
		{
			joinHandler(this.guildData);
		}
	}

	public void OnClickCancelJoin()
	{
		if (cancelHandler != null)
		{
			cancelHandler(this.guildData);
		}
	}

	public void OnClickShowInfo()
	{
		if (showInfoHandler != null)
		{
			showInfoHandler(this.guildData);
		}
	}
}
