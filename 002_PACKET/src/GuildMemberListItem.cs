/*
 * Two list-row components for guild members. GuildMemberInfoItem binds the shared fields from a
 * GuildMemberData: class portrait, rank, nickname, master badge and rank label, last-active time
 * and blacklist marker. GuildMemberListItem adds contribution ranking, action buttons and click
 * callbacks, and its SetData hides every extra widget, so one of SetAsContributeList,
 * SetAsMemberList or SetAsJoinRequestList must be called after SetData to choose the row's mode.
 * Each click handler passes the stored data to a callback set by the owning window and does
 * nothing if none is set.
 */
using System;
using UnityEngine;

public class GuildMemberInfoItem : MonoBehaviour
{
	protected UISprite          portrait;
	protected UILabel           rank;
	protected UILabel           lastActionTime;
	protected UILabel           nickName;
	protected UILabel           memberRank;
	protected GameObject        guildMasterObj;
	protected GameObject        blackListObj;

	public	GuildMemberData		data;

    private void Awake()
    {
        // Initialize is virtual, so the subclass's extra lookups run from this same Awake after
        // the base ones.
        this.Initialize();
    }

	protected virtual void Initialize()
	{
		portrait = transform.Find("Portrait").GetComponent<UISprite>();
		rank = transform.Find("Portrait/AccountLevel").GetComponent<UILabel>();
		lastActionTime = transform.Find("Time").GetComponent<UILabel>();
		nickName = transform.Find("NameBox/NameLabel").GetComponent<UILabel>();
		guildMasterObj = transform.Find("MemberClass").gameObject;
		memberRank = transform.Find("MemberClass/MemberClassLabel").GetComponent<UILabel>();
		blackListObj = transform.Find("BlackListUser").gameObject;
	}

	public virtual void SetData(GuildMemberData data)
	{
		this.data = data;

		// The sprite name is built from the lowercased name of the member's main character type.
		portrait.spriteName = UIProperty.GetClassSpriteName(data.mainCharcterType.ToString().ToLower());
		rank.text = string.Format("RANK : {0}", data.level);
		nickName.text = data.nickName;

        // NOTE : 부마스터도 Master로 표시해줌. 기획팀 요청
		guildMasterObj.SetActive(data.memberRank == GUILD_MEMBER_RANK.MASTER || data.memberRank == GUILD_MEMBER_RANK.VICE_MASTER);
		SetMemberRank();

		lastActionTime.text = GetTime(data.latestActiveTime);

		blackListObj.SetActive(FriendManager.instance.GetIsBlackList(data.playerId));
	}

	/// <summary>
	/// Only MASTER and VICE_MASTER write the label; for any other rank the label is left as it is,
	/// and SetData hides its parent MemberClass object in that case.
	/// </summary>
	protected void SetMemberRank()
	{
		switch (data.memberRank)
		{
			case GUILD_MEMBER_RANK.MASTER:
			memberRank.SetTextByLocalizedString("GameUI_Guild_Master");
			break;
			case GUILD_MEMBER_RANK.VICE_MASTER:
			memberRank.SetTextByLocalizedString("GameUI_Guild_ViceMaster");
			break;
		}
	}

	/// <summary>
	/// Uses greater-or-equal for days and hours, so exactly 1 day shows 1 day and exactly 1 hour
	/// shows 1 hour. Under 2 minutes always shows 1 minute. Example: 1 day 5 hours shows 1 day.
	/// </summary>
	protected string GetTime(DateTime pTime)
	{
		// Days is the whole-day total, but Hours and Minutes are the leftover parts of the span,
		// e.g. 3 hours 40 minutes shows 3 hours. A time in the future gives a negative span, fails
		// every test and shows 1 minute.
		TimeSpan dateSpan = TimerManager.instance.GetServerTime() - pTime;

		if (dateSpan.Days >= 1 )
		{
			return string.Format(TableManager.instance.GetStringData("GameUI_WindowFriend_Day"), dateSpan.Days);
		}
		else if (dateSpan.Hours >= 1)
		{
			return string.Format(TableManager.instance.GetStringData("GameUI_WindowFriend_Hour"), dateSpan.Hours);
		}
		else if (dateSpan.Minutes > 1)
		{
			return string.Format(TableManager.instance.GetStringData("GameUI_WindowFriend_Min"), dateSpan.Minutes);
		}
		else
		{
			return string.Format(TableManager.instance.GetStringData("GameUI_WindowFriend_Min"), 1);
		}
	}
}

public class GuildMemberListItem : GuildMemberInfoItem
{
	private UISprite				contributeRankingIcon;
	private UILabel					contributeRankingLabel;
	private UILabel					contributeTotalPointLabel;
	private GameObject				showMemberInfoObj;
	private GameObject				leaveGuildObj;
	private GameObject				acceptObj;
	private GameObject				rejectObj;

	public Action<GuildMemberData>	onClickShowMemberInfoHandler;
	public Action<GuildMemberData>	onClickleaveGuildHandler;
	public Action<GuildMemberData>	onClickAcceptJoinHandler;
	public Action<GuildMemberData>	onClickRejectJoinHandler;

    protected override void Initialize()
	{
		// The base lookups must run first because SetData in both classes relies on every field
		// being resolved.
		base.Initialize();

		contributeRankingIcon = transform.Find("ContributionRank").GetComponent<UISprite>();
		contributeRankingLabel = transform.Find("ContributionRank/Label").GetComponent<UILabel>();
		contributeTotalPointLabel = transform.Find("UserContribution").GetComponent<UILabel>();
		showMemberInfoObj = transform.Find("ButtonBox/ButtonInfo").gameObject;
		leaveGuildObj = transform.Find("ButtonBox/ButtonLeave").gameObject;
		acceptObj = transform.Find("ButtonBox/ButtonAcceptance").gameObject;
		rejectObj = transform.Find("ButtonBox/ButtonRefusal").gameObject;
	}

	public override void SetData(GuildMemberData data)
	{
		// The base fills the shared fields, then every mode-specific widget is hidden so a
		// recycled row carries no buttons or ranking from its previous mode.
		base.SetData(data);

		contributeRankingIcon.gameObject.SetActive(false);
		contributeRankingLabel.gameObject.SetActive(false);
		contributeTotalPointLabel.gameObject.SetActive(false);
		showMemberInfoObj.SetActive(false);
		leaveGuildObj.SetActive(false);
		acceptObj.SetActive(false);
		rejectObj.SetActive(false);
	}

	/// <summary>
	/// Contribution mode swaps the last-active time for the ranking icon, rank number and total
	/// donated points, shown with thousands separators through the "N0" format, e.g. 12345 becomes
	/// "12,345" in cultures that use commas.
	/// </summary>
	public void SetAsContributeList(int ranking)
	{
		lastActionTime.gameObject.SetActive(false);

		contributeRankingIcon.gameObject.SetActive(true);
		contributeRankingLabel.gameObject.SetActive(true);
		contributeTotalPointLabel.gameObject.SetActive(true);

		contributeRankingIcon.spriteName = GetRankingIconName(ranking);
		contributeRankingLabel.text = ranking.ToString();
		contributeTotalPointLabel.SetTextByLocalizedString("GameUI_Guild_ContributeTotalPoint", data.donatePoint.ToString("N0"));
	}
	
	public void SetAsMemberList()
	{
        // The info button shows on every row except the local player's own; the leave button shows
        // only on the player's own row and never for the master.
        bool isShowableInfoButton   = (GameManager.instance.playerGUID != data.playerId);
        bool isLeaveButton          = (   GameManager.instance.playerGUID == data.playerId
                                       && data.memberRank != GUILD_MEMBER_RANK.MASTER);

		showMemberInfoObj.SetActive(isShowableInfoButton);
        leaveGuildObj.SetActive(isLeaveButton);
	}

	public void SetAsJoinRequestList()
	{
		// Join request rows drop the rank badge and last-active time and show only accept and
		// reject.
		guildMasterObj.SetActive(false);
		lastActionTime.gameObject.SetActive(false);

		acceptObj.SetActive(true);
		rejectObj.SetActive(true);
	}

	private string GetRankingIconName(int ranking)
	{
		// Ranks 1 to 3 get their own two-digit icons, while 4 and above share one, e.g. 2 gives
		// icon_rank02 and 7 gives icon_rank04.
		return string.Format("icon_rank{0:00}", ranking >= 4 ? 4 : ranking);
	}

	public void OnClickShowMemberInfo()
	{
		if (onClickShowMemberInfoHandler != null)
		{
			onClickShowMemberInfoHandler(data);
		}
	}

	public void OnClickLeaveGuild()
	{
		if (onClickleaveGuildHandler != null)
		{
			onClickleaveGuildHandler(data);
		}
	}

	public void OnClickAcceptJoin()
	{
		if (onClickAcceptJoinHandler != null)
		{
			onClickAcceptJoinHandler(data);
		}
	}

	public void OnClickRejectJoin()
	{
		if (onClickRejectJoinHandler != null)
		{
			onClickRejectJoinHandler(data);
		}
	}
}
