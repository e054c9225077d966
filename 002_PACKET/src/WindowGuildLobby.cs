/*
 * Runs a guild lobby window with three tabs chosen by one checkbox group: searching guilds,
 * listing the player's outgoing join requests, and creating a guild. Awake caches every UI
 * reference by hierarchy path and loads the row prefabs, and entering the window calls Initialize,
 * which selects tab 0 so ChangeCategory sends the first search. Each tab sends a server packet and
 * rebuilds its grid in the response callback, and every list shares guildList.
 * selectedGuildInfoData ties list rows, the guild info popup and the join or cancel confirmations
 * together. Join and cancel responses refresh existing rows in place, and orientation changes move
 * the background, title, NPC tween and window.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowGuildLobby)]
public class WindowGuildLobby : BaseMainWindow
{
	/// <summary>
	/// Indices 0, 1 and 2 of this group pick the search, request and create tabs in ChangeCategory.
	/// CloseGuildInfo and RefreshGuildListItem test for index 1 to know whether the request tab is
	/// on screen.
	/// </summary>
	UI_CheckBoxGroup guildContentsGroup;				// 길드 컨텐츠 선택: 검색 / 신청목록 / 길드 생성

	GameObject searchGuildPanel;						// 이곳에서 기본적으로 길드 조회는 타입 or 검색으로 한다.
	GameObject joinGuildPanel;							// 길드 내 가입신청 리스트
	GameObject createGuildPanel;						// 길드 생성 패널

	/// <summary>
	/// One row prefab serves both the search result grid and the join request grid, so a change to
	/// GuildListItem affects both lists.
	/// </summary>
	GameObject guildListPrefab;							// 길드 기본 아이템
	GameObject guildEmblemPrefab;
	GameObject guildMemberPrefab;

	/// <summary>
	/// Holds the rows of whichever list was built last. OnRecvGuildList and
	/// OnRecvGuildJoinRequestList each clear and refill it, so it holds one tab's rows at a time,
	/// and RefreshGuildListItem walks it after join or cancel responses.
	/// </summary>
	List<GuildListItem> guildList = new List<GuildListItem>();

	/// <summary>
	/// Written by ShowGuildInfo, OnClickJoin and OnClickCancelJoin, and not cleared when the popup
	/// closes, so a later join or cancel called with a null argument acts on this guild.
	/// </summary>
	GuildData selectedGuildInfoData;					// 정보를 보려는 길드 정보 => 정보 팝업에서 가입 신청 시 사용
	/// <summary>
	/// Assigned only when a parsed member has MASTER rank, then read by
	/// GetGuildMasterInfoFromServer for the follow-up character lookup.
	/// </summary>
	GuildMemberData selectedGuildMasterData;			// 정보를 보려는 길드의 길드장 정보
	Transform selectedGuildMasterModelTransform;		// 정보를 보려는 길드의 길드장 모델 정보

	#region CategorySearchGuild
	UIInput searchGuildNameInput;						// 검색하려는 길드 이름
	UI_CheckBoxGroup searchGuildPolicyGroup;			// 검색 정책
	UI_CheckBoxGroup searchGuildActivityHourGroup;		// 검색 활동 시간
	UIGrid searchGuildListGrid;							// 검색 결과
	UIScrollView searchGuildListScrollView;
	GameObject[] searchGuildObj = new GameObject[2];	// 0: 검색 / 1 : 검색 결과
	/// <summary>
	/// SetGuildApproveButton shows element 0 (the BtnOn object) when the type is Auto and element 1
	/// (BtnOff) for any other type.
	/// </summary>
	GameObject[] searchGuildApproveObj = new GameObject[2];	// 가입 승인 필요 여부 => 언제든지 가입 가능
	Guild_ApproveType searchGuildApproveType;			// 가입 승인 여부
	/// <summary>
	/// Stays null until the first search is sent, which SearchRefresh checks. Every search replaces
	/// it, and a refresh resends this same object unchanged.
	/// </summary>
	PktGuildList lastSearchPacket;						// 마지막으로 검색 정보 보내봐서 스와이프 시 갱신하기 위함.
	#endregion


	#region CategoryJoinGuild
	UIGrid joinGuildRequestGrid;						// 가입 요청한 리스트
	UIScrollView joinGuildRequestScrollView;
	#endregion


	#region CategoryMakeGuild
	UIInput createGuildNameInput;							// 생성할 길드 이름
	UIInput createGuildCommentInput;						// 생성할 길드 소개
	UIScrollView createGuildEmblemScrollView;
	UIGrid createGuildEmblemGrid;							// 생성할 길드 엠블럼 리스트
	List<GuildEmblemItem> createGuildEmblemList 
		= new List<GuildEmblemItem>();						// 생성할 길드 엠블럼 리스트 관리
	UI_CheckBoxGroup createGuildPolicyGroup;				// 생성할 길드 정책
	UI_CheckBoxGroup createGuildActivityHourGroup;			// 생성할 길드 활동 시간
	GameObject[] createGuildApproveObj 
		= new GameObject[2];								// 가입 승인 필요 여부 => 언제든지 가입 가능
	Guild_ApproveType createGuildApproveType;				// 가입 승인 여부
	/// <summary>
	/// Changed only through SetSelectEmblem. It is sent in PktGuildCreate and also used to pick the
	/// sprite shown in the create confirmation popup.
	/// </summary>
	int createGuildEmblemSelectIndex;						// 생성할 길드 엠블럼 인덱스
	#endregion

	#region PopupCreateGuild
	GameObject popupGuildCreateObj;							// 길드 생성 정보 팝업 루트
	UILabel popupGuildName;									// 생성할 길드 이름
	UILabel popupGuildPolicy;								// 생성할 길드 정책
	UILabel popupGuildActivityHour;							// 생성할 길드 활동 시간
	UILabel popupGuildApproveType;							// 가입 승인 필요 여부 => 언제든지 가입 가능
	UISprite popupGuildEmblem;								// 생성할 길드 마크
	#endregion

	#region PopupGuildInfo
	GameObject infoGuildObj;								// 길드 정보 루트
	UILabel infoGuildComment;								// 길드 소개
	UILabel infoGuildName;									// 길드 이름
	UILabel infoGuildMemberCount;							// 가입 인원 수 / 최대 인원
	UILabel infoGuildRank;									// 길드 레벨
	UILabel infoGuildDonatePoint;							// 누적 기부 포인트
	UILabel infoGuildPolicy;								// 길드 정책
	UILabel infoGuildActivityHour;							// 활동 시간
	UILabel infoGuildApproveType;							// 가입 승인 필요 여부 => 언제든지 가입 가능
	UISprite infoGuildEmblem;								// 길드 마크
	UISprite infoGuildRankIcon;								// 길드 레벨 아이콘
	GameObject infoGuildShowMemberObj;
	GameObject infoGuildShowInfoObj;

	GameObject infoGuildFreeJoinBtnObj;
	GameObject infoGuildRequestJoinBtnObj;
	GameObject infoGuildCancelJoinBtnObj;

	GameObject infoGuildInfoPanel;
	GameObject infoGuildMemberPanel;

	UIGrid infoGuildMemberGrid;								// 가입 인원 리스트
	UIScrollView infoGuildMemberScrollView;

	#endregion

	/// <summary>
	/// Set true when a join is confirmed and false when a cancel is confirmed. CloseGuildInfo reads
	/// it to decide whether to reload the request tab.
	/// </summary>
	bool isLastActionRequstJoin;

	/// <summary>
	/// Maps names to empty-list message objects. Lists look up their entry by the name of their
	/// scroll view's parent object.
	/// </summary>
	private Dictionary<string, GameObject> _emptyMessageObjectDic = null;

	/// <summary>
	/// Its from and to points and scale are rewritten on every orientation change.
	/// </summary>
	TweenPosition _npcTweenPos = null;

	GameObject _windowObj = null;
	GameObject _titleObj = null;
	UITexture _backGroundTexture = null;

	// Inited Setting

	bool _needToShowRecommend;					// 08.19 / 진입 후 최초 검색 기능에서만 사용

	/// <summary>
	/// Every reference is resolved by a fixed child path, so renaming or moving any object in the
	/// prefab hierarchy makes its Find return null and fails here or at first use. The four guarded
	/// lookups at the top run only while their field is still unset.
	/// </summary>
	void Awake() 
	{
		if( _titleObj == null )
			_titleObj = transform.Find("TitleBox").gameObject;

		if( _windowObj == null )
			_windowObj = transform.Find("Window").gameObject;

		if( _backGroundTexture == null )
			_backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();

		if( _npcTweenPos == null )
			_npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();
		// Category
		guildContentsGroup = transform.Find("Window/CategoryBox").GetComponent<UI_CheckBoxGroup>();
		// Exactly one of these three panels is active at a time. ChangeCategory switches them for
		// tabs 0 and 2, and OnRecvGuildJoinRequestList switches them for tab 1.
		searchGuildPanel = transform.Find("Window/CategoryItem/ScrollGuildSearch").gameObject;
		joinGuildPanel = transform.Find("Window/CategoryItem/ScrollGuildApplication").gameObject;
		createGuildPanel = transform.Find("Window/CategoryItem/ScrollGuildMake").gameObject;

		// Search Guild
		searchGuildObj[0] = transform.Find("Window/CategoryItem/ScrollGuildSearch/SearchBox").gameObject;
		searchGuildObj[1] = transform.Find("Window/CategoryItem/ScrollGuildSearch/SearchList").gameObject;
		searchGuildNameInput = transform.Find("Window/CategoryItem/ScrollGuildSearch/SearchBox/NameSearchBox/GuildName/InputBox").GetComponent<UIInput>();
		// The placeholder text comes from the string table, so it follows the current language
		// rather than the prefab.
		searchGuildNameInput.defaultText = TableManager.instance.GetStringData("GameUI_GuildLobby_EnterGuildName");
		searchGuildPolicyGroup = transform.Find("Window/CategoryItem/ScrollGuildSearch/SearchBox/PolicySearchBox/PolicyBox/List").GetComponent<UI_CheckBoxGroup>();
		searchGuildActivityHourGroup = transform.Find("Window/CategoryItem/ScrollGuildSearch/SearchBox/PolicySearchBox/ActivityBox/List").GetComponent<UI_CheckBoxGroup>();
		searchGuildListGrid = transform.Find("Window/CategoryItem/ScrollGuildSearch/SearchList/Scroll View/Grid").GetComponent<UIGrid>();
		searchGuildListScrollView = transform.Find("Window/CategoryItem/ScrollGuildSearch/SearchList/Scroll View").GetComponent<UIScrollView>();
		searchGuildApproveObj[0] = transform.Find("Window/CategoryItem/ScrollGuildSearch/SearchBox/PolicySearchBox/ApprobationBox/Button/BtnOn").gameObject;
		searchGuildApproveObj[1] = transform.Find("Window/CategoryItem/ScrollGuildSearch/SearchBox/PolicySearchBox/ApprobationBox/Button/BtnOff").gameObject;

		// Join Guild
		joinGuildRequestGrid = transform.Find("Window/CategoryItem/ScrollGuildApplication/Scroll View/Grid").GetComponent<UIGrid>();
		joinGuildRequestScrollView = transform.Find("Window/CategoryItem/ScrollGuildApplication/Scroll View").GetComponent<UIScrollView>();

		// Make Guild
		createGuildNameInput = transform.Find("Window/CategoryItem/ScrollGuildMake/Scroll View/List/GuildNameBox/GuildName/InputBox").GetComponent<UIInput>();
		createGuildNameInput.defaultText = TableManager.instance.GetStringData("GameUI_GuildLobby_EnterGuildName");
		createGuildCommentInput = transform.Find("Window/CategoryItem/ScrollGuildMake/Scroll View/List/GuildNameBox/GuildComment/InputBox").GetComponent<UIInput>();
		createGuildCommentInput.defaultText = TableManager.instance.GetStringData("GameUI_GuildLobby_EnterComment");
		createGuildEmblemScrollView = transform.Find("Window/CategoryItem/ScrollGuildMake/Scroll View/List/GuildEmblemBox/GuildEmblem").GetComponent<UIScrollView>();
		createGuildEmblemGrid = transform.Find("Window/CategoryItem/ScrollGuildMake/Scroll View/List/GuildEmblemBox/GuildEmblem/Grid").GetComponent<UIGrid>();
		createGuildPolicyGroup = transform.Find("Window/CategoryItem/ScrollGuildMake/Scroll View/List/GuildPolicyBox/PolicyBox/List").GetComponent<UI_CheckBoxGroup>();
		createGuildActivityHourGroup = transform.Find("Window/CategoryItem/ScrollGuildMake/Scroll View/List/GuildPolicyBox/ActivityBox/List").GetComponent<UI_CheckBoxGroup>();
		createGuildApproveObj[0] = transform.Find("Window/CategoryItem/ScrollGuildMake/Scroll View/List/GuildPolicyBox/ApprobationBox/Button/BtnOn").gameObject;
		createGuildApproveObj[1] = transform.Find("Window/CategoryItem/ScrollGuildMake/Scroll View/List/GuildPolicyBox/ApprobationBox/Button/BtnOff").gameObject;

		// Popup Create
		popupGuildCreateObj = transform.Find("PopGuildMakeInfo").gameObject;
		// Both popups are hidden as soon as they are found, so the window always opens with no
		// popup showing.
		popupGuildCreateObj.SetActive(false);
		popupGuildName = transform.Find("PopGuildMakeInfo/Window/InfoBox/Info/GuildName").GetComponent<UILabel>();
		popupGuildPolicy = transform.Find("PopGuildMakeInfo/Window/InfoBox/Info/GuildPolicy").GetComponent<UILabel>();
		popupGuildActivityHour = transform.Find("PopGuildMakeInfo/Window/InfoBox/Info/GuildActivityHour").GetComponent<UILabel>();
		popupGuildApproveType = transform.Find("PopGuildMakeInfo/Window/InfoBox/Info/GuildApproveType").GetComponent<UILabel>();
		popupGuildEmblem = transform.Find("PopGuildMakeInfo/Window/InfoBox/GuildEmblem").GetComponent<UISprite>();

		// Popup Info
		infoGuildObj = transform.Find("PopGuildInfo").gameObject;
		infoGuildObj.SetActive(false);
		infoGuildComment = transform.Find("PopGuildInfo/Window/RightBox/GuildInfoBox/GuildCommentBox/Text").GetComponent<UILabel>();
		infoGuildName = transform.Find("PopGuildInfo/Window/RightBox/GuildNameBox/GuildName").GetComponent<UILabel>();
		infoGuildMemberCount = transform.Find("PopGuildInfo/Window/RightBox/GuildNameBox/MemberCountbox/GuildMemberCount").GetComponent<UILabel>();
		infoGuildRank = transform.Find("PopGuildInfo/Window/RightBox/GuildInfoBox/GuildRankBox/GuildRank").GetComponent<UILabel>();
		infoGuildDonatePoint = transform.Find("PopGuildInfo/Window/RightBox/GuildInfoBox/GuildRankBox/GuildPointBox/PointCount").GetComponent<UILabel>();
		infoGuildPolicy = transform.Find("PopGuildInfo/Window/RightBox/GuildInfoBox/GuildSetInfoBox/GuildPolicyBox/GuildPolicy").GetComponent<UILabel>();
		infoGuildActivityHour = transform.Find("PopGuildInfo/Window/RightBox/GuildInfoBox/GuildSetInfoBox/GuildActivityBox/GuildPolicy").GetComponent<UILabel>();
		infoGuildApproveType = transform.Find("PopGuildInfo/Window/RightBox/GuildInfoBox/GuildSetInfoBox/GuildApprobationBox/GuildPolicy").GetComponent<UILabel>();
		infoGuildEmblem = transform.Find("PopGuildInfo/Window/RightBox/GuildNameBox/GuildEmblem").GetComponent<UISprite>();
		infoGuildRankIcon = transform.Find("PopGuildInfo/Window/RightBox/GuildInfoBox/GuildRankBox/GuildRankIcon").GetComponent<UISprite>();

		infoGuildShowMemberObj = transform.Find("PopGuildInfo/Window/RightBox/GuildNameBox/BtnGuildMember").gameObject;
		infoGuildShowInfoObj = transform.Find("PopGuildInfo/Window/RightBox/GuildNameBox/BtnGuildInfo").gameObject;

		infoGuildFreeJoinBtnObj = transform.Find("PopGuildInfo/Window/RightBox/GuildInfoBox/GuildSetInfoBox/ButtonBox/ButtonJoin").gameObject;
		infoGuildRequestJoinBtnObj = transform.Find("PopGuildInfo/Window/RightBox/GuildInfoBox/GuildSetInfoBox/ButtonBox/ButtonRequest").gameObject;
		infoGuildCancelJoinBtnObj = transform.Find("PopGuildInfo/Window/RightBox/GuildInfoBox/GuildSetInfoBox/ButtonBox/ButtonCancel").gameObject;

		infoGuildInfoPanel = transform.Find("PopGuildInfo/Window/RightBox/GuildInfoBox").gameObject;
		infoGuildMemberPanel = transform.Find("PopGuildInfo/Window/RightBox/GuildMemberBox").gameObject;

		infoGuildMemberGrid = transform.Find("PopGuildInfo/Window/RightBox/GuildMemberBox/ScrollView/Grid").GetComponent<UIGrid>();
		infoGuildMemberScrollView = transform.Find("PopGuildInfo/Window/RightBox/GuildMemberBox/ScrollView").GetComponent<UIScrollView>();
		selectedGuildMasterModelTransform = base.transform.Find("PopGuildInfo/ModelPosition");


		// The prefabs are loaded once here and instantiated for every row each time a list is
		// rebuilt.
		guildListPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/GuildListItem");
		guildEmblemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/GuildEmblemList");
		guildMemberPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/GuildMemberInfoList");
		{
			// All empty-list message objects are collected once and hidden, so none appears until
			// a list response turns its own one on.
			_emptyMessageObjectDic = StaticFunction.GetEmptyMessageObjectForListView( gameObject );
			var iter = _emptyMessageObjectDic.GetEnumerator();
			while( iter.MoveNext() )
			{
				if( iter.Current.Value != null )
					iter.Current.Value.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Rebuilds the emblem picker from the emblem table and keeps only the emblems whose start and
	/// end times surround the current server time. Old items are destroyed and the tracking list is
	/// cleared first, so createGuildEmblemList always matches the grid.
	/// </summary>
	void UpdateGuildEmblemList()
	{
		createGuildEmblemGrid.DeleteAllChild();
		createGuildEmblemList.Clear();

		List<GuildEmblemData> emblemList = TableManager.instance.GetTable<GuildTable>().GetEmbleDataList();
		System.DateTime serverDateTime = TimerManager.instance.GetServerTime();
		for( int i = 0; i < emblemList.Count; ++i )
		{
			var emblemData = emblemList[i];
			// Both bounds are exclusive. With a server time of 12:00, a start of 11:00 and an end
			// of 13:00 pass, but a start of exactly 12:00 gives 0 elapsed seconds and the emblem
			// is skipped. DateTime.Parse throws on a malformed table string.
			var startTime = System.DateTime.Parse(emblemData.startTime);
			var passTime = serverDateTime - startTime;
			if( passTime.TotalSeconds <= 0 )
				continue;

			var endTime = System.DateTime.Parse(emblemData.endTime);
			passTime = endTime - serverDateTime;
			if( passTime.TotalSeconds <= 0 )
				continue;

			// Each new item starts unselected and reports clicks to SetSelectEmblem, which then
			// updates every item's highlight.
			var emblemItem = NGUITools.AddChild(createGuildEmblemGrid.gameObject, guildEmblemPrefab).GetComponent<GuildEmblemItem>();
			emblemItem.SetGuildEmblemData( emblemData );
			emblemItem.SetSelect(false);
			emblemItem.clickHandler = SetSelectEmblem;

			createGuildEmblemList.Add( emblemItem );
		}

		// Reposition runs once after all items are added, then the scroll view returns to its
		// start.
		createGuildEmblemGrid.Reposition();
		createGuildEmblemScrollView.ResetPosition();
	}

	/// <summary>
	/// Subscribes and then applies the layout at once, so the window matches the current
	/// orientation even if it changed while the window was disabled.
	/// </summary>
	void OnEnable()
	{
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		OnOrientationChanged();
	}

	void OnDisable()
	{
		// Unsubscribes so the rotation manager does not call into this window while it is
		// disabled.
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}

	/// <summary>
	/// Runs on every entry to the window. Setting _needToShowRecommend first makes ChangeCategory
	/// reset the search tab and send the default search instead of keeping old results.
	/// </summary>
	void Initialize()
	{
		_needToShowRecommend = true;
		// The checkbox state must be set before ChangeCategory, because ChangeCategory reads the
		// selected index from this group.
		guildContentsGroup.SetCheckBoxState(0, true);
		ChangeCategory();
	}

	/// <summary>
	/// approveObj needs at least two elements, and exactly one of the first two ends up active.
	/// </summary>
	void SetGuildApproveButton(GameObject[] approveObj, Guild_ApproveType approveType)
	{
		approveObj[0].SetActive((approveType == Guild_ApproveType.Auto) ? true : false);
		approveObj[1].SetActive((approveType == Guild_ApproveType.Auto) ? false : true);
	}


	// 최초 길드 정보 보기 상태에서는 길드 조회 정보 받아오지 않음.
	// 기본 길드 리스트는 길드 조회로 진입시 받아온다.
	#region CategoryChange 
	public void ChangeCategory()
	{
		// Any index other than 0, 1 or 2 changes nothing. Case 1 does not switch panels here: the
		// previous tab stays visible until OnRecvGuildJoinRequestList switches them.
		int categoryIndex = guildContentsGroup.GetSelectCheckBoxIndex();

		switch (categoryIndex)
		{
			case 0:
			{
				searchGuildPanel.SetActive(true);
				joinGuildPanel.SetActive(false);
				createGuildPanel.SetActive(false);

				// Search state is reset only while the flag is set. After results are shown the
				// flag is false, so coming back to tab 0 keeps the earlier results.
				if ( _needToShowRecommend )
				{
					ResetSearchGuild();
				}
			}
			break;
			case 1:
			{
				SendGuildJoinRequestList();
			}
			break;
			case 2:
			{
				searchGuildPanel.SetActive(false);
				joinGuildPanel.SetActive(false);
				createGuildPanel.SetActive(true);
				// The emblem items are rebuilt before ResetCreateGuild, because ResetCreateGuild
				// marks the default emblem on whatever items exist.
				UpdateGuildEmblemList();
				ResetCreateGuild();
			}
			break;
		}
	}
	#endregion

	#region SearchGuild

	/// <summary>
	/// Hides both search subpanels, restores the default filters and sends an option search.
	/// OnRecvGuildList makes the result list visible when rows arrive.
	/// </summary>
	void ResetSearchGuild()
	{
		HideSearchGuildAll();
		searchGuildNameInput.value = string.Empty;
		searchGuildApproveType = Guild_ApproveType.Auto;
		SetGuildApproveButton(searchGuildApproveObj, searchGuildApproveType);
		searchGuildPolicyGroup.SetCheckBoxState(0, true);
		searchGuildActivityHourGroup.SetCheckBoxState(0, true);
		// The arguments match the filters set above, in the order SearchByGuildOption uses:
		// activity 1 and policy 1 are checkbox 0 plus one, and true stands for Auto approval.
		lastSearchPacket = new PktGuildList(Guild_SearchType.option, "0", string.Empty, 1, 1, true);
		ApiClient.instance.SendPacket(lastSearchPacket, OnRecvGuildList);        
	}

	/// <summary>
	/// Setting the flag here means the next visit to tab 0 resets the search and sends a fresh
	/// default search.
	/// </summary>
	void ShowSearchGuildMenu()
	{
		searchGuildObj[0].SetActive(true);
		searchGuildObj[1].SetActive(false);
		_needToShowRecommend = true;
	}

	/// <summary>
	/// Clearing the flag keeps these results when the player switches tabs and comes back.
	/// </summary>
	void ShowSearchGuildList()
	{
		searchGuildObj[0].SetActive(false);
		searchGuildObj[1].SetActive(true);
		_needToShowRecommend = false;
	}

	void HideSearchGuildAll()
	{
		searchGuildObj[0].SetActive(false);
		searchGuildObj[1].SetActive(false);
	}

	/// <summary>
	/// Switches between Auto and Consent and updates the on and off button objects to match.
	/// </summary>
	public void ToggleSearchGuildApproveButton()
	{
		if( searchGuildApproveType == Guild_ApproveType.Auto )
		{
			searchGuildApproveType = Guild_ApproveType.Consent;
		}
		else
		{
			searchGuildApproveType = Guild_ApproveType.Auto;
		}
		
		SetGuildApproveButton(searchGuildApproveObj, searchGuildApproveType);
	}
	#endregion

	#region Search Guild By Guild Name
	public void SearchByGuildName()
	{  
		// Checkbox indices are sent plus one, so the first policy box goes out as 1. The last
		// argument is true only when Auto approval is selected.
		lastSearchPacket = new PktGuildList(Guild_SearchType.name, "0", searchGuildNameInput.value, searchGuildActivityHourGroup.GetSelectCheckBoxIndex() + 1, searchGuildPolicyGroup.GetSelectCheckBoxIndex() + 1, (searchGuildApproveType == Guild_ApproveType.Auto) ? true : false);
		ApiClient.instance.SendPacket(lastSearchPacket, OnRecvGuildList);

	}
	#endregion

	#region Search Guild By Guild Option
	/// <summary>
	/// Sends the same fields as the name search, including the typed name, and differs only in the
	/// search type.
	/// </summary>
	public void SearchByGuildOption()
	{
		lastSearchPacket = new PktGuildList(Guild_SearchType.option, "0", searchGuildNameInput.value, searchGuildActivityHourGroup.GetSelectCheckBoxIndex() + 1, searchGuildPolicyGroup.GetSelectCheckBoxIndex() + 1, (searchGuildApproveType == Guild_ApproveType.Auto) ? true : false);
		ApiClient.instance.SendPacket(lastSearchPacket, OnRecvGuildList);
	}

	/// <summary>
	/// Repeats the last search with identical parameters. It does nothing before any search has
	/// been sent.
	/// </summary>
	public void SearchRefresh()
	{
		if( lastSearchPacket != null )
			ApiClient.instance.SendPacket(lastSearchPacket, OnRecvGuildList);
	}
	#endregion

	#region OnClickEvent
	public void OnClickCloseSearchList()
	{
		ShowSearchGuildMenu();
	}
	#endregion
	#region ScrollViewPacket
	/// <summary>
	/// The loading indicator is cleared before any check, so it closes even when the request fails.
	/// On failure or an empty result the method returns before touching the grid, so earlier rows
	/// and panel states stay as they were.
	/// </summary>
	private void OnRecvGuildList(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		var packet = (PktGuildList)req;
		if (!packet.response.success)
		{
			GLog.Debug.LogError(packet.response.err);
			return;
		}

		if (packet.response.GuildData.Count == 0)	// 없음 팝업 띄워줄것.
		{
			PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Ok_GuildNotFound", "GameUI_Common_Ok");
			return;
		}

		// Old rows are destroyed and guildList is cleared together, so the list never refers to
		// destroyed items.
		searchGuildListGrid.DeleteAllChild();
		guildList.Clear();

		for (int i = 0; i < packet.response.GuildData.Count; i++)
		{
			// Each response entry is copied into a new GuildData, and each row gets the join,
			// cancel and info handlers that all lead back into this window.
			GuildData guildData = new GuildData();
			guildData.SetData(packet.response.GuildData[i]);

			var listItem = NGUITools.AddChild(searchGuildListGrid.gameObject, guildListPrefab).GetComponent<GuildListItem>();
			listItem.SetItem(guildData);
			listItem.joinHandler = OnClickJoin;
			listItem.cancelHandler = OnClickCancelJoin;
			listItem.showInfoHandler = ShowGuildInfo;

			guildList.Add(listItem);
		}

		StaticFunction.SetEmptyMessageObjectActive(_emptyMessageObjectDic, searchGuildListScrollView.transform.parent.name, packet.response.GuildData.Count == 0);

		// The list panel is shown before repositioning, and the scroll view is reset so new
		// results start at the top.
		ShowSearchGuildList();
		searchGuildListGrid.Reposition();
		searchGuildListScrollView.ResetPosition();
	}
	#endregion

	private void SendGuildJoinRequestList()
	{
		MetaNetworkManager.SendGuildJoinRequestList_Player(OnRecvGuildJoinRequestList);
	}

	#region JoinGuild


	/// <summary>
	/// Passes the response to the guild manager before the rows are built, so the manager has the
	/// new join request data by the time the rows are filled.
	/// </summary>
	private void OnRecvGuildJoinRequestList(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		GameManager.instance.guild.OnRecvGuildJoinRequestList_Player(req, client);

		var packet = (PktGuildJoinRequestList_Player)req;

		joinGuildRequestGrid.DeleteAllChild();
		guildList.Clear();

		for (int i = 0; i < packet.response.GuildData.Count; i++)
		{
			GuildData guildData = new GuildData();
			guildData.SetData(packet.response.GuildData[i]);

			var listItem = NGUITools.AddChild(joinGuildRequestGrid.gameObject, guildListPrefab).GetComponent<GuildListItem>();
			listItem.SetItem(guildData);
			listItem.joinHandler = OnClickJoin;
			listItem.cancelHandler = OnClickCancelJoin;
			listItem.showInfoHandler = ShowGuildInfo;

			guildList.Add(listItem);
		}

		// The empty-message object under the request list's parent is shown only when the player
		// has no outgoing requests.
		StaticFunction.SetEmptyMessageObjectActive(_emptyMessageObjectDic, joinGuildRequestScrollView.transform.parent.name, packet.response.GuildData.Count == 0);

		// The request panel becomes visible here, after the data arrives, rather than when the tab
		// is clicked.
		searchGuildPanel.SetActive(false);
		joinGuildPanel.SetActive(true);
		createGuildPanel.SetActive(false);
		joinGuildRequestGrid.Reposition();
		joinGuildRequestScrollView.ResetPosition();
	}
	#endregion

	#region CreateGuild


	/// <summary>
	/// Restores the create form defaults: empty name and comment, Auto approval, and the first
	/// policy and activity boxes.
	/// </summary>
	void ResetCreateGuild()
	{
		createGuildNameInput.value = string.Empty;
		createGuildCommentInput.value = string.Empty;
		createGuildApproveType = Guild_ApproveType.Auto;
		SetGuildApproveButton(createGuildApproveObj, createGuildApproveType);
		createGuildPolicyGroup.SetCheckBoxState(0, true);
		createGuildActivityHourGroup.SetCheckBoxState(0, true);
		SetSelectEmblem(1); // 0일 경우 못 만드므로 설정 1로..
	}
	#region SetEmblem
	/// <summary>
	/// Every emblem item receives the chosen index and sets its own highlight from it, then the
	/// index is stored for the confirmation popup and the create packet.
	/// </summary>
	void SetSelectEmblem(int index)
	{
		foreach(var emblemData in createGuildEmblemList)
		{
			emblemData.SetSelectByIndex(index);
		}

		createGuildEmblemSelectIndex = index;       
	}
	#endregion
	
	/// <summary>
	/// Switches between Auto and Consent for the create form only. The search form keeps its own
	/// setting.
	/// </summary>
	public void ToggleCreateGuildApproveButton()
	{
		if (createGuildApproveType == Guild_ApproveType.Auto)
		{
			createGuildApproveType = Guild_ApproveType.Consent;
		}
		else
		{
			createGuildApproveType = Guild_ApproveType.Auto;
		}

		SetGuildApproveButton(createGuildApproveObj, createGuildApproveType);
	}

	/// <summary>
	/// Validates the name and fills the confirmation popup but sends nothing, because DoCreateGuild
	/// sends the packet. The name has NGUI symbol markup stripped, then each literal backslash
	/// followed by n is removed: typing My\nGuild gives MyGuild. A name that is empty after this
	/// shows an error popup instead.
	/// </summary>
	public void OnClickCreateGuild()
	{
		string strippedGuildName = NGUIText.StripSymbols(createGuildNameInput.value);
		string escapeGuildName = strippedGuildName.Replace("\\n", string.Empty);

		if( string.IsNullOrEmpty(escapeGuildName) )
		{
			PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Error_NoGuildName", "GameUI_Common_Yes");
			return;
		}

		popupGuildCreateObj.SetActive(true);
		popupGuildName.text = string.Format(TableManager.instance.GetStringData( "GameUI_Guild_Name"), escapeGuildName);
		// Label keys are built from index plus one: the third policy box gives
		// GameUI_WindowGuildLobby_Policy_Type3, the same numbering MakeSearchResult uses with the
		// stored enum value.
		popupGuildPolicy.text = string.Format(TableManager.instance.GetStringData( "GameUI_Guild_PolicyKind"), TableManager.instance.GetStringData(string.Format("GameUI_WindowGuildLobby_Policy_Type{0}", createGuildPolicyGroup.GetSelectCheckBoxIndex() + 1)));
		popupGuildActivityHour.text = string.Format(TableManager.instance.GetStringData( "GameUI_Guild_ActiveHourKind"), TableManager.instance.GetStringData(string.Format("GameUI_WindowGuildLobby_Activity_Type{0}", createGuildActivityHourGroup.GetSelectCheckBoxIndex() + 1)));
		// OFF is shown for Auto approval and ON for any type that needs approval, as in the info
		// popup.
		popupGuildApproveType.text = string.Format(TableManager.instance.GetStringData( "GameUI_Guild_ApproveTypeKind"), (createGuildApproveType == Guild_ApproveType.Auto) ? "OFF" : "ON");
		popupGuildEmblem.spriteName = TableManager.instance.GetTable<GuildTable>().GetEmblemIconName(createGuildEmblemSelectIndex);
	}

	/// <summary>
	/// Checks the creation cost before sending. Cash is checked first, and the gold cost is checked
	/// only when the cash cost is 0. For example, with cash cost 0 and gold cost 10000, a player
	/// with 9000 gold gets the not-enough-gold popup and nothing is sent. Not enough cash offers a
	/// Yes button that opens the cash shop's dia popup.
	/// </summary>
	public void DoCreateGuild()
	{
		if ( TableManager.instance.GetTable<GeneralSetting>().guild_create_cash != 0 )
		{
			if (GameManager.instance.playerData.cash < TableManager.instance.GetTable<GeneralSetting>().guild_create_cash)
			{
				PopupManager.instance.ShowTwobuttonPopup(
					TableManager.instance.GetStringData("GameUI_Popup_YesNo_Gacha_BuyDia"),
					TableManager.instance.GetStringData("GameUI_Common_Yes"),
					delegate { WindowCashShop cashShop = WindowManager.instance.GetWindow<WindowCashShop>(); cashShop.ShowDiaPopup(); }, TableManager.instance.GetStringData("GameUI_Common_No"));
				return;
			}
		}
		else if ( TableManager.instance.GetTable<GeneralSetting>().guild_create_gold != 0 )
		{
			if( GameManager.instance.playerData.gold < TableManager.instance.GetTable<GeneralSetting>().guild_create_gold )
			{
				PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Toast_NotEnoughGold"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
				return;
			}
		}

		// The name goes through the same stripping as in OnClickCreateGuild, so the server
		// receives the name the confirmation popup showed. The comment is sent as typed.
		string strippedGuildName = NGUIText.StripSymbols(createGuildNameInput.value);
		string escapeGuildName = strippedGuildName.Replace("\\n", string.Empty);

		// The argument order is name, comment, emblem index, activity, policy and Auto flag.
		// Activity and policy are again checkbox index plus one.
		PktGuildCreate packet = new PktGuildCreate(escapeGuildName, createGuildCommentInput.value, createGuildEmblemSelectIndex, createGuildActivityHourGroup.GetSelectCheckBoxIndex() + 1, createGuildPolicyGroup.GetSelectCheckBoxIndex() + 1, (createGuildApproveType == Guild_ApproveType.Auto) ? true : false);
		ApiClient.instance.SendPacket(packet, OnRecvCreateGuild);
		// The popup closes right after sending, without waiting for the response.
		OnClickClosePopup();
	}

	/// <summary>
	/// The guild manager handles the create response first, then on success the shop list is
	/// requested with the GUID the manager now holds, so that call relies on the manager having
	/// stored the new guild.
	/// </summary>
	private void OnRecvCreateGuild(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		GameManager.instance.guild.OnRecvGuildCreate(req, client);

		var packet = (PktGuildCreate)req;

		if (!packet.response.success)
		{
			return;
		}

		MetaNetworkManager.SendGetGuildShopList(OnRecvGetGuildShopList, GameManager.instance.guild.guildInfo.guildGUID);

	}
	/// <summary>
	/// The response object is stored on the player data only on success. On failure the previous
	/// shop list stays.
	/// </summary>
	public void OnRecvGetGuildShopList(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);

		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		var packet = (PktGetGuildShopList)req;
		if (packet.response.success)
		{
			GameManager.instance.playerData.guildShopList = packet.response;
		}
	}


	public void OnClickClosePopup()
	{
		popupGuildCreateObj.SetActive(false);
	}
	#endregion

	#region JoinGuild

	private void SendJoinRequest(string guild_guid)
	{
		MetaNetworkManager.SendGuildJoinRequest(OnRecvSendJoinRequest, guild_guid);
	}

	/// <summary>
	/// The manager processes the response first. Any failure shows the ban-time message popup,
	/// whatever the error was.
	/// </summary>
	private void OnRecvSendJoinRequest(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		GameManager.instance.guild.OnRecvGuildJoinRequest(req, client);

		var packet = (PktGuildJoinRequest)req;

		if (!packet.response.success)
		{
			System.DateTime banTime;
			System.DateTime.TryParse(packet.response.ban_time, out banTime);
			PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Guild_BanTime"), TableManager.instance.GetStringData("GameUI_Common_Yes"));

			return;
		}

		// The status accepted means the player joined at once. Any other status means the request
		// is pending, and the rows and popup buttons are refreshed to show the new request state.
		if (packet.response.Status == "accepted")     // 가입 완료
		{
			MetaNetworkManager.SendGetMyGuild(OnRecvGetMyGuildData);
		}
		else
		{
			// 리스트 갱신하면 하트 사라짐.       
			RefreshGuildListItem();
		}
	}
	/// <summary>
	/// Continues the join chain after an accepted join: the manager stores the new guild, then the
	/// shop list is fetched with that guild's GUID.
	/// </summary>
	private void OnRecvGetMyGuildData(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		GameManager.instance.guild.OnRecvGetMyGuild(req, client);
		MetaNetworkManager.SendGetGuildShopList(OnRecvGetGuildShopList, GameManager.instance.guild.guildInfo.guildGUID);
	}

	// 우선은 이 패킷이 길드 정보 받아오는 것...
	private void OnRecvGetMyGuild(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		GameManager.instance.guild.OnRecvGetMyGuild(req, client);

		GameManager.instance.ChangeMode(GameManager.GameMode.GUILD_ROOM);
	}
	#endregion

	#region CancelJoin
	private void SendCancelJoin(string guild_guid)
	{
		MetaNetworkManager.SendGuildJoinRequestCancel(OnRecvSendCancelJoin, guild_guid);
	}
	/// <summary>
	/// The manager updates its request state first, so RefreshGuildListItem sees the cancelled
	/// request when it updates rows and buttons.
	/// </summary>
	private void OnRecvSendCancelJoin(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		GameManager.instance.guild.OnRecvGuildJoinCancel(req, client);

		RefreshGuildListItem();
	}
	#endregion

	#region SelectedGuildInfo
	/// <summary>
	/// Does not open the popup itself. It opens only after the member list and the master character
	/// lookup both return, in MakeSearchResult.
	/// </summary>
	private void ShowGuildInfo(GuildData data)
	{
		selectedGuildInfoData = data;
		GetGuildMemberList();
	}

	/// <summary>
	/// After a join sent from the request tab, closing the popup reloads that tab through
	/// ChangeCategory, so the list is rebuilt from the server.
	/// </summary>
	public void CloseGuildInfo()
	{
		infoGuildObj.SetActive(false);		

		if (isLastActionRequstJoin && guildContentsGroup.GetSelectCheckBoxIndex() == 1)
			ChangeCategory();
	}
	#endregion
	#region LogicFunction


	/// <summary>
	/// Updates the popup buttons if the popup is open, then refreshes every row. On the request
	/// tab, rows whose guild no longer has an outgoing request are collected first and removed
	/// afterward, because guildList cannot be changed while foreach is walking it.
	/// </summary>
	private void RefreshGuildListItem()
	{
		if (infoGuildObj.activeSelf)
		{
			SetJoinButton();
		}

		bool isNeedToResortList = false;
		List<GuildListItem> willDeleteList = new List<GuildListItem>();
		foreach (var item in guildList)
		{
			item.Refresh();
			if (guildContentsGroup.GetSelectCheckBoxIndex() == 1 && (!item.GetIsOutboundJoinRequestGuild()))
			{
				isNeedToResortList = true;
				willDeleteList.Add(item);
			}
		}

		foreach (var item in willDeleteList)
		{
			guildList.Remove(item);
			// DestroyImmediate removes the rows at once, so the Reposition below lays out only the
			// remaining rows.
			GameObject.DestroyImmediate(item.gameObject);
		}

		if (isNeedToResortList)
		{
			joinGuildRequestGrid.Reposition();
			joinGuildRequestScrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Shows exactly one of three buttons: cancel when a request to this guild is already pending,
	/// otherwise free join for Auto guilds and request join for all others. It does nothing before
	/// any guild has been selected.
	/// </summary>
	private void SetJoinButton()
	{
		if (selectedGuildInfoData == null)
			return;

		if (GameManager.instance.guild.GetIsOutboundJoinRequestGuild(selectedGuildInfoData.guildGUID))
		{
			infoGuildFreeJoinBtnObj.SetActive(false);
			infoGuildRequestJoinBtnObj.SetActive(false);
			infoGuildCancelJoinBtnObj.SetActive(true);
		}
		else
		{
			if (selectedGuildInfoData.guildApproveType == Guild_ApproveType.Auto)
			{
				infoGuildFreeJoinBtnObj.SetActive(true);
				infoGuildRequestJoinBtnObj.SetActive(false);
				infoGuildCancelJoinBtnObj.SetActive(false);
			}
			else
			{
				infoGuildFreeJoinBtnObj.SetActive(false);
				infoGuildRequestJoinBtnObj.SetActive(true);
				infoGuildCancelJoinBtnObj.SetActive(false);
			}
		}

	}

	/// <summary>
	/// A null argument keeps the current selection, so the confirmation text and the later join
	/// request both use selectedGuildInfoData.
	/// </summary>
	private void OnClickJoin(GuildData guildData)
	{
		if (guildData != null)
		{
			selectedGuildInfoData = guildData;
		}
		PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_RequestJoin"), selectedGuildInfoData.guildName), TableManager.instance.GetStringData("GameUI_Common_Yes"), HandlerClickJoin, TableManager.instance.GetStringData("GameUI_Common_No"));
	}

	/// <summary>
	/// Runs only when the player answers Yes. The flag is set before sending so CloseGuildInfo
	/// knows a join happened.
	/// </summary>
	private void HandlerClickJoin()
	{
		isLastActionRequstJoin = true;
		SendJoinRequest(selectedGuildInfoData.guildGUID);
	}

	/// <summary>
	/// Same pattern as OnClickJoin: a null argument keeps the guild already selected.
	/// </summary>
	private void OnClickCancelJoin(GuildData guildData)
	{
		if (guildData != null)
		{
			selectedGuildInfoData = guildData;
		}
		PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Guild_RequestCancel"), selectedGuildInfoData.guildName), TableManager.instance.GetStringData("GameUI_Common_Yes"), HandlerClickCancel, TableManager.instance.GetStringData("GameUI_Common_No"));
	}

	private void HandlerClickCancel()
	{
		// Clearing the flag stops CloseGuildInfo from reloading the request tab after a cancel.
		isLastActionRequstJoin = false;
		SendCancelJoin(selectedGuildInfoData.guildGUID);
	}
	#endregion

	#region ShowMemberInfo
	public void OnClickShowMember()
	{
		// Switches the popup to the member page and swaps the toggle buttons, so the visible
		// button always leads to the other page.
		infoGuildInfoPanel.SetActive(false);
		infoGuildMemberPanel.SetActive(true);
		infoGuildShowInfoObj.SetActive(true);
		infoGuildShowMemberObj.SetActive(false);
	}

	public void OnClickShowInfo()
	{
		// Also called by MakeSearchResult, so the popup always opens on the info page.
		infoGuildInfoPanel.SetActive(true);
		infoGuildMemberPanel.SetActive(false);
		infoGuildShowInfoObj.SetActive(false);
		infoGuildShowMemberObj.SetActive(true);
	}
	#endregion
	#region Packet

	private void GetGuildMemberList()
	{
		// First step of opening the info popup: member list, then the master character lookup,
		// then the popup is filled.
		MetaNetworkManager.SendGuildMemberList(OnRecvGuildMemberList, selectedGuildInfoData.guildGUID);
	}

	/// <summary>
	/// Rebuilds the member grid sorted by rank in enum order, then by level from highest to lowest.
	/// For two members of the same rank with levels 30 and 45, the level 45 member comes first.
	/// </summary>
	private void OnRecvGuildMemberList(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		var packet = (PktGuildMemberList)req;
		if (!packet.response.success)
		{
			GLog.Debug.LogError(packet.response.err);
			return;
		}

		infoGuildMemberGrid.DeleteAllChild();
		List<GuildMemberData> guildMemberList = new List<GuildMemberData>();
		for (int i = 0; i < packet.response.GuildMemberData.Count; i++)
		{
			GuildMemberData memberData = new GuildMemberData(packet.response.GuildMemberData[i]);

			if (memberData.memberRank == GUILD_MEMBER_RANK.MASTER)
			{
				selectedGuildMasterData = memberData;
			}
			guildMemberList.Add(memberData);
		}

		guildMemberList.Sort((x, y) =>
		{
			int result = x.memberRank.CompareTo(y.memberRank);
			if (result == 0)
			{
				return y.level.CompareTo(x.level);
			}
			else
			{
				return result;
			}
		});

		for (int i = 0; i < guildMemberList.Count; i++)
		{
			var memberListItem = NGUITools.AddChild(infoGuildMemberGrid.gameObject, guildMemberPrefab).GetComponent<GuildMemberInfoItem>();
			memberListItem.SetData(guildMemberList[i]);
		}

		infoGuildMemberGrid.Reposition();
		// Scrolls the member list back to its starting position after the rebuild.
		infoGuildMemberScrollView.SetDragAmount(0, 0, false);


		// 길드장 정보 받아옴
		GetGuildMasterInfoFromServer();
	}

	private void GetGuildMasterInfoFromServer()
	{
		// Looks up the master found in the member list by user id. The popup opens only after this
		// response.
		PktMainCharacterSearchDistributed packet = new PktMainCharacterSearchDistributed(selectedGuildMasterData.userId);
		ApiClient.instance.SendPacket(packet, OnRecvGuildMasterInfo);
	}

	private void OnRecvGuildMasterInfo(object req, ApiClient client)
	{
		// Only the first result is used. If the list is empty, MakeSearchResult never runs and the
		// popup stays closed.
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		var packet = req as PktMainCharacterSearchDistributed;

		if (packet.response.NeighborDataList.Count > 0)
		{
			MakeSearchResult(packet.response.NeighborDataList[0]);
		}
	}
	#endregion
	#region GuildInfoSetting
	/// <summary>
	/// Fills every popup label from selectedGuildInfoData, then opens the popup on its info page
	/// and picks the join button. Policy and activity keys use the stored enum value directly, so
	/// policy value 2 reads GameUI_WindowGuildLobby_Policy_Type2.
	/// </summary>
	void MakeSearchResult(JsonNeighbor inJsonNeighbor, bool isForVillage = true)
	{
		infoGuildComment.text = selectedGuildInfoData.guildComment;
		infoGuildName.text = selectedGuildInfoData.guildName;
		infoGuildMemberCount.text = string.Format( TableManager.instance.GetStringData("GameUI_Guild_MemberCount"), selectedGuildInfoData.guildMembers, selectedGuildInfoData.GetMaxGuildMembers() );
		infoGuildRank.text = selectedGuildInfoData.GetGuildRankString();
		// The N0 format adds the current culture's digit grouping and drops decimals, so 1234567
		// shows as 1,234,567 in most cultures.
		infoGuildDonatePoint.text = selectedGuildInfoData.guildDonatePoint.ToString("N0");
		infoGuildPolicy.text = TableManager.instance.GetStringData( string.Format("GameUI_WindowGuildLobby_Policy_Type{0}", (int)selectedGuildInfoData.guildPolicy) );
		infoGuildActivityHour.text = TableManager.instance.GetStringData( string.Format("GameUI_WindowGuildLobby_Activity_Type{0}", (int)selectedGuildInfoData.guildActiveTime) );
		infoGuildApproveType.text = (selectedGuildInfoData.guildApproveType == Guild_ApproveType.Auto) ? "OFF" : "ON";
		infoGuildEmblem.spriteName = selectedGuildInfoData.GetEmblemSpriteName();
		infoGuildRankIcon.spriteName = TableManager.instance.GetTable<GuildTable>().GetLevelIconName(selectedGuildInfoData.guildLevel);

		infoGuildObj.SetActive(true);
		OnClickShowInfo();
		SetJoinButton();
	}
	#endregion

	#region MainWindow
	/// -----------------------------------------------------------------------------------------
	/// <summary>
	/// 메인 윈도우 인터페이스
	/// </summary>
	/// <returns></returns>
	public override E_MAIN_WINDOW_ID GetMainWindowID()
	{
		// Tells the window manager that this is the guild lobby in the guild window group.
		return E_MAIN_WINDOW_ID.MW_GUILD_LOBBY;
	}

	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
	{
		return E_MAIN_WINDOW_GROUP.WG_GUILD;
	}

	public override void Close()
	{
	}



	public override void ResetUtilWindowOpenState()
	{
	}

	public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
	{
		// Returning false tells the caller that this window hid no utility windows.
		return false;
	}

	public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
		// Every entry, whatever the previous window, goes through Initialize, so the search tab
		// and default search are reset each time.
		Initialize();
	}

	public override void OnExitWindow()
	{
		// 하위 구조 외 다른 윈도우가 호출 시
		HideUtilWindowsForExit();
	}

	public override void OnPauseWindow()
	{
		// 하위 구조 외 다른 윈도우가 호출 시
		HideUtilWindowsForPause();
	}

	public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
		// 하위 구조에서 하위 구조로 올 시
	}

	/// <summary>
	/// Back closes the topmost layer first: the info popup, then the create popup, then a popped
	/// child window, and only after that does it go home.
	/// </summary>
	public override void OnClickBackButton()
	{
		if( infoGuildObj.activeInHierarchy )
		{
			CloseGuildInfo();
			return;
		}

		if( popupGuildCreateObj.activeInHierarchy )
		{
			OnClickClosePopup();
			return;
		}

		if (TryToPopWindow())
			return;        

		WindowManager.instance.GotoHome();
	}
	#endregion

	/// <summary>
	/// In landscape the background fills the UI root and the portrait background is hidden. In
	/// portrait the background is fixed at 1280 by 720, and the portrait strip is stretched to the
	/// root width. All positions go through CalcPosScreenRatio, so the constants below are design
	/// coordinates, not final positions.
	/// </summary>
	public void OnOrientationChanged()
	{
		if( RotationManager.Instance.isLandscape )
		{
			/// ------------------------------------------------------------
			_backGroundTexture.width = RotationManager.Instance.uirootWidth;
			_backGroundTexture.height = RotationManager.Instance.uirootHeight;
			//---------------------------------------------------------------
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( -405f , 327f );
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( 0f, 0f );
			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive( false );
			_npcTweenPos.transform.localScale = new Vector3( 1.2f , 1.2f , 1f );
			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio( -1000f, 0f );
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio( -350f , 0f );
			_windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( 184f , 0f );
		}
		else
		{
			_backGroundTexture.width = 1280;
			_backGroundTexture.height = 720;
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( -112f, 605f );
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( 0f , 278f );
			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive( true );
			_backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
			_npcTweenPos.transform.localScale = new Vector3( 1f , 1f , 1f );
			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio( -580f , 336f );
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio( -143f , 336f );
			_windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio( 0f , -170f );
		}

		// The NPC object is switched off and back on so its components receive disable and enable
		// calls after the new tween points are set.
		_npcTweenPos.gameObject.SetActive( false );
		_npcTweenPos.gameObject.SetActive( true );
	}
}
