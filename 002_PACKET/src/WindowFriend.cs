/*
 * Drives the friend window, which has four panels: friends, incoming requests, search and a block
 * list. Each time the window opens, OnEnterWindow starts a chain of FriendManager load calls, each
 * passing the next as its callback, and the chain ends in OnAllLoadComplete. SetListView turns
 * each FriendManager list into a new ListView of FriendListItem rows. Row buttons call
 * FriendManager, which later calls back with the refresh method matching the lists the action
 * affects. OnOrientationChanged moves the layout and sets the list heights for landscape or
 * portrait, and it runs on every enable.
 */
using UnityEngine;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowFriend)]
public class WindowFriend : BaseMainWindow
{
	private GameObject _searchBoxGameObject;
	private UIGrid _searchResultGrid;
	private UIScrollView _searchResultScrollView;
	private UILabel _searchIdLabel;

	private UI_CheckBoxGroup _categoryCheckBoxGroup;

	private GameObject _requestNevigatorParent;

	private UILabel _myFriendCode;
	private UILabel _myFriendCount;

	// NGUI OnEnable, OnDisable로 셋팅하는 코드가 긴 UI들
	private GameObject		_titleBoxObj;
	private UITexture		_backGroundTexture;
	private GameObject		_windowObj;
	private GameObject		_scrollBoxObj;
	private TweenPosition	_npcTweenPos;
	private UISprite		_windowBackGroundSprite;
	
	/// <summary>
	/// Exposes the search result grid that OnSearchFriend fills and OnClickSearch and
	/// ChangeCategory clear.
	/// </summary>
	public UIGrid searchResultGrid
	{
		get { return _searchResultGrid; }
	}

	public override E_MAIN_WINDOW_ID GetMainWindowID()
	{
		return E_MAIN_WINDOW_ID.MW_FRIEND;
	}

	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
	{
		return E_MAIN_WINDOW_GROUP.WG_FRIEND;
	}

	/// <summary>
	/// Row data for a ListView: the index is the row's position in the source list when it was
	/// built, and info is the entry shown by a FriendListItem.
	/// </summary>
	public class FriendListData : ListItemData
	{
		public FriendManager.FriendInfo info;

		public FriendListData(int _index, FriendManager.FriendInfo _info)
		{
			index = _index;
			info = _info;
		}
	}

	GameObject _myFriendGameObject;
	GameObject _myFriendListGameObject;
	ListView _myFriendListView;
	UIScrollBar _myFriendListScrollbar;

	GameObject _inboundGameObject;
	GameObject _inboundListGameObject;
	ListView _inboundListView;
	UIScrollBar _inboundListScrollbar;

	GameObject _blackListObject;
	GameObject _blackListGameObject;
	ListView _blackListView;
	UIScrollBar _blackListScrollbar;

	/// <summary>
	/// Maps each list panel to its empty-message object. It is built once in Awake and keyed by
	/// panel name, such as "ScrollFriendList".
	/// </summary>
	Dictionary<string, GameObject> _emptyMessageObjectDic = null;

	/// <summary>
	/// Rebuilds one of the three list views from scratch. Any existing view for the type is emptied
	/// and destroyed, so each call adds a new ListView with fresh callbacks and properties, and the
	/// matching field is reassigned.
	/// </summary>
	private void SetListView(FriendManager.INFO_TYPE infoType)
	{
		UpdateNevigator();

		ListView listView = _myFriendListView;
		GameObject gameObject = _myFriendListGameObject;
		UIScrollBar scrollBar = _myFriendListScrollbar;
		List<FriendManager.FriendInfo> infoList = FriendManager.instance.ownedList;


		// Sorts the manager's owned list in place, newest timestamp first, because y is compared
		// to x. This runs for every info type, not only OWNED.
		infoList.Sort((x,y) => y.GetTimeStamp().CompareTo(x.GetTimeStamp()));
		
		// OWNED is the default set above; RECIVED and BLACKLIST swap in their own view, object,
		// scrollbar and data, where the block list comes back sorted by name.
		if (infoType == FriendManager.INFO_TYPE.RECIVED)
		{
			listView = _inboundListView;
			gameObject = _inboundListGameObject;
			scrollBar = _inboundListScrollbar;
			infoList = FriendManager.instance.recivedList;
		}
		else if (infoType == FriendManager.INFO_TYPE.BLACKLIST)
		{
			listView = _blackListView;
			gameObject = _blackListGameObject;
			scrollBar = _blackListScrollbar;
			infoList = FriendManager.instance.GetBlackListSortByName();
		}

		if (null != listView)
		{
			listView.RemoveAllChild();
			Destroy(listView);
			listView = null;
			// Resets the scrollbar to full size so a bar left from the old list does not stay
			// after the view is removed.
			if (scrollBar != null)
				scrollBar.barSize = 1f;
		}

		// The empty message is keyed by the scroll view's parent name. For the friend list,
		// "Window/ScrollBox/ScrollFriendList/Scroll View" gives the key "ScrollFriendList". On an
		// empty list the message is shown and no view is created, so the field stays as it was.
		StaticFunction.SetEmptyMessageObjectActive(_emptyMessageObjectDic, gameObject.transform.parent.name, false);
		if (0 >= infoList.Count)
		{
			StaticFunction.SetEmptyMessageObjectActive(_emptyMessageObjectDic, gameObject.transform.parent.name, true);
			return;
		}

		if (null != listView)
		{
			var peopleList = listView.GetItemDatas();
			peopleList.Clear();
			peopleList.Capacity = infoList.Count;
			for (int i = 0; i < infoList.Count; ++i)
			{
				FriendListData friendListData = new FriendListData(i, infoList[i]);
				peopleList.Add(friendListData);
			}
			listView.RefreshDatas(peopleList);
		}
		else
		{
			listView = gameObject.AddComponent<ListView>();

			// Stores the new view in the field for its type. OnListItemAdded and
			// OnOrientationChanged find the view through these fields.
			if (infoType == FriendManager.INFO_TYPE.RECIVED)
			{
				_inboundListView = listView;
			}
			else if (infoType == FriendManager.INFO_TYPE.OWNED)
			{
				_myFriendListView = listView;
			}
			else if (infoType == FriendManager.INFO_TYPE.BLACKLIST)
			{
				_blackListView = listView;
			}

			listView.onItemAdded = new ListView.ItemAddedListener(OnListItemAdded);
			listView.onItemUpdated = new ListView.ItemUpdateListener(OnListItemUpdated);
			listView.onMoveStart = new ListView.MoveStartListener(OnListMoveStart);
			listView.onItemPressed = new ListView.ItemPressedListener(OnListItemPressed);
			listView.onItemLongPressStart = new ListView.ItemLongPressStartListener(OnListItemLongPressStart);
			listView.onItemLongPressed = new ListView.ItemLongPressedListener(OnListItemLongPressed);
			listView.onItemClicked = new ListView.ItemClickedListener(OnListItemClicked);

			ListProperties listPops = new ListProperties();
			listPops.isVertical = true;
			listPops.max_lineCount = 6;
			listPops.listWidth = 640;
			// List height depends on orientation when the list is created: 529 in landscape and
			// 502 in portrait. OnOrientationChanged writes the same two values into views that
			// already exist.
			if( RotationManager.Instance.isLandscape )
				listPops.listHeight = 529;
			else
				listPops.listHeight = 502;
			listPops.itemWidth = 640;
			listPops.itemHeight = 124;
			listPops.itemPosZ = 0;
			// Top item position is 283 minus half the item height, so 283 - 124 * 0.5 = 221.
			listPops.itemTopPosition = 283 - listPops.itemHeight * 0.5f;

			// The template is removed from the loaded object itself, because allowDestroyingAssets
			// is true. This happens before the object goes to CreateList, so rows made from it
			// later have no UIDragScrollView.
			GameObject itemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/FriendListItem", "None");
			if (null != itemPrefab.GetComponent<UIDragScrollView>())
			{
				DestroyImmediate(itemPrefab.GetComponent<UIDragScrollView>(), true);
			}


			List<ListItemData> objList = new List<ListItemData>(infoList.Count);
			for (int i = 0; i < infoList.Count; ++i)
			{
				FriendListData friendListData = new FriendListData(i, infoList[i]);
				objList.Add(friendListData);
			}

			listView.CreateList<FriendListItem>(itemPrefab, listPops, objList, scrollBar);
		}
	}


	/// <summary>
	/// Picks the view by the row's info type and sizes the row's BoxCollider to that view's item
	/// size, 640 by 124. It then fills the row through OnListItemUpdated.
	/// </summary>
	void OnListItemAdded(ListItem _item)
	{
		ListView listView = _myFriendListView;
		if ((_item.GetData() as FriendListData).info.infoType == FriendManager.INFO_TYPE.RECIVED)
		{
			listView = _inboundListView;
		}
		else if ((_item.GetData() as FriendListData).info.infoType == FriendManager.INFO_TYPE.BLACKLIST)
		{
			listView = _blackListView;
		}
		_item.GetComponent<BoxCollider>().size = new Vector3(listView.GetListProperty().itemWidth, listView.GetListProperty().itemHeight, 1);
		OnListItemUpdated(_item);
	}

	/// <summary>
	/// Called for new and recycled rows, so it rebinds both the shown info and every action handler
	/// each time.
	/// </summary>
	void OnListItemUpdated(ListItem _item)
	{
		FriendListItem item = _item as FriendListItem;
		item.SetItem((item.GetData() as FriendListData).info);
		item.OnConfirmHandler = new System.Action<FriendManager.FriendInfo>(OnConfirmHandler);
		item.OnRejectHandler = new System.Action<FriendManager.FriendInfo>(OnRejectHandler);
		item.OnDisownHandler = new System.Action<FriendManager.FriendInfo>(OnDisownHandler);
		item.OnDetailHandler = new System.Action<FriendManager.FriendInfo>(OnDetailHandler);
		item.OnProposalHandler = new System.Action<FriendManager.FriendInfo>(OnProposalHandler);
		item.OnChatHandler = new System.Action<FriendManager.FriendInfo>(OnChatHandler);
		item.OnBlackListHandler = new System.Action<FriendManager.FriendInfo>(OnConfirmBlackListHandler);
		item.OnRemoveBlackListHandler = new System.Action<FriendManager.FriendInfo>(OnRemoveBlackListHandler);
	}

	/// <summary>
	/// Each list movement, press release, long press or click hides the screen touch loader effect,
	/// if that effect exists.
	/// </summary>
	void OnListMoveStart(float _moveDistance)
	{
		if (null != ScreenTouchEffect.Instance)
			ScreenTouchEffect.Instance.HideLoaderEffect();
	}

	void OnListItemPressed(bool _isPress, ListItem _item)
	{
		if (!_isPress)
		{
			if (null != ScreenTouchEffect.Instance)
				ScreenTouchEffect.Instance.HideLoaderEffect();
		}
	}

	void OnListItemLongPressStart(ListItem _item)
	{
		if (null != ScreenTouchEffect.Instance)
			ScreenTouchEffect.Instance.HideLoaderEffect();
	}

	void OnListItemLongPressed(ListItem _item)
	{
		if (null != ScreenTouchEffect.Instance)
			ScreenTouchEffect.Instance.HideLoaderEffect();
	}

	void OnListItemClicked(ListItem _item)
	{
		if (null != ScreenTouchEffect.Instance)
			ScreenTouchEffect.Instance.HideLoaderEffect();
	}

	/// <summary>
	/// Caches every transform the window uses. The four panel roots are activated here, and
	/// OnEnterWindow and ChangeCategory later decide which one shows.
	/// </summary>
	void Awake()
	{
		// OnEnable, OnDisable로 UI셋팅할것들 최초에 캐싱
		_titleBoxObj		= transform.Find("TitleBox").gameObject;
		_backGroundTexture	= transform.Find("BackGround").GetComponent<UITexture>();
		_windowObj			= transform.Find("Window").gameObject;
		_scrollBoxObj		= transform.Find("Window/ScrollBox").gameObject;
		_windowBackGroundSprite = transform.Find("Window/BackGround").GetComponent<UISprite>();
		_npcTweenPos		= transform.Find("Npc").GetComponent<TweenPosition>();

		_myFriendGameObject = transform.Find("Window/ScrollBox/ScrollFriendList").gameObject;
		_myFriendGameObject.SetActive(true);
		_myFriendListGameObject = transform.Find("Window/ScrollBox/ScrollFriendList/Scroll View").gameObject;
		_myFriendListScrollbar = transform.Find("Window/ScrollBox/ScrollFriendList/Scrollbar").GetComponent<UIScrollBar>();
		_myFriendCount = transform.Find("Window/ScrollBox/ScrollFriendList/FriendCountBox/FriendCount").GetComponent<UILabel>();

		_inboundGameObject = transform.Find("Window/ScrollBox/ScrollFriendRequest").gameObject;
		_inboundGameObject.SetActive(true);
		_inboundListGameObject = transform.Find("Window/ScrollBox/ScrollFriendRequest/Scroll View").gameObject;
		_inboundListScrollbar = transform.Find("Window/ScrollBox/ScrollFriendRequest/Scrollbar").GetComponent<UIScrollBar>();

		_blackListObject = transform.Find("Window/ScrollBox/ScrollBlackList").gameObject;
		_blackListObject.SetActive(true);
		_blackListGameObject = transform.Find("Window/ScrollBox/ScrollBlackList/Scroll View").gameObject;
		_blackListScrollbar = transform.Find("Window/ScrollBox/ScrollBlackList/Scrollbar").GetComponent<UIScrollBar>();

		_searchBoxGameObject = transform.Find("Window/ScrollBox/ScrollFriendSearch").gameObject;
		_searchBoxGameObject.SetActive(true);
		_myFriendCode = transform.Find("Window/ScrollBox/ScrollFriendSearch/SearchBox/PlayerID").GetComponent<UILabel>();
		_searchResultScrollView = _searchBoxGameObject.transform.Find("Scroll View").GetComponent<UIScrollView>();
		_searchResultGrid = _searchBoxGameObject.transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
		_searchIdLabel = _searchBoxGameObject.transform.Find("SearchBox/InputBox/Label").GetComponent<UILabel>();

		_requestNevigatorParent = transform.Find("Window/CategoryBox/BtnFriendRequest").gameObject;
		_categoryCheckBoxGroup = transform.Find("Window/CategoryBox").GetComponent<UI_CheckBoxGroup>();
		_emptyMessageObjectDic = StaticFunction.GetEmptyMessageObjectForListView(this.gameObject);
	}

	/// <summary>
	/// The orientation listener is removed on disable and added on enable, so it is subscribed only
	/// while the window is active.
	/// </summary>
	void OnDisable()
	{
		RotationManager.Instance.OnOrientationChanged -= new RotationManager.OrientationChangedListener(OnOrientationChanged);
	}

	void OnEnable()
	{
		RotationManager.Instance.OnOrientationChanged += new RotationManager.OrientationChangedListener(OnOrientationChanged);
		// Applies the current orientation right away, because a rotation while the window was
		// disabled sends no event.
		OnOrientationChanged();
	}

	/// <summary>
	/// Accepting a request moves an entry from incoming to friends, so all three lists are rebuilt.
	/// </summary>
	void OnConfirmHandler(FriendManager.FriendInfo inFriendInfo)
	{
		FriendManager.instance.ConfirmRequest(inFriendInfo.userID, inFriendInfo.accountName, SetAllList);
	}

	/// <summary>
	/// Rejecting or sending a request affects only the request list, so only that list is rebuilt.
	/// </summary>
	void OnRejectHandler(FriendManager.FriendInfo inFriendInfo)
	{
		FriendManager.instance.RejectRequest(inFriendInfo.userID, inFriendInfo.accountName, SetInboundList);
	}

	void OnDisownHandler(FriendManager.FriendInfo inFriendInfo)
	{
		FriendManager.instance.Disown(inFriendInfo.userID, inFriendInfo.accountName, SetMyList);
	}


	void OnProposalHandler(FriendManager.FriendInfo inFriendInfo)
	{
		FriendManager.instance.SendRequest(inFriendInfo.userID, inFriendInfo.accountName, SetInboundList);
	}

	/// <summary>
	/// ShowDetail loads the player and then calls OnDetail, which reads searchedPlayerActor from
	/// FriendManager.
	/// </summary>
	void OnDetailHandler(FriendManager.FriendInfo inFriendInfo)
	{
		FriendManager.instance.ShowDetail(inFriendInfo.userID, OnDetail);
	}

	void OnChatHandler(FriendManager.FriendInfo inFriendInfo)
	{
		WindowChat chatWindow = WindowManager.instance.GetWindow<WindowChat>();
		chatWindow.ShowChattingWindow();
		chatWindow.ChangeChatTypeToFriend(inFriendInfo.accountName, inFriendInfo.guid);
	}

	/// <summary>
	/// Adding to or removing from the block list can change the friend list too, so all lists are
	/// rebuilt.
	/// </summary>
	void OnConfirmBlackListHandler(FriendManager.FriendInfo inFriendInfo)
	{
		FriendManager.instance.ConfirmBlackList(inFriendInfo.userID, inFriendInfo.accountName, SetAllList);
	}

	void OnRemoveBlackListHandler(FriendManager.FriendInfo inFriendInfo)
	{
		FriendManager.instance.RemoveBlackList(inFriendInfo.userID, inFriendInfo.accountName, SetAllList);
	}

	/// <summary>
	/// Clears old results first. An empty code or the player's own code shows the same "not found"
	/// popup and sends no search.
	/// </summary>
	public void OnClickSearch()
	{
		_searchResultGrid.DeleteAllChild();
		// Strips NGUI markup symbols from the typed text before it is compared or sent.
		string submitCode = NGUIText.StripSymbols(_searchIdLabel.text);

		if (string.IsNullOrEmpty(submitCode))
		{
			PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Ok_Friend_NotSerch"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
			return;
		}

		if (submitCode == GameManager.instance.playerData.UserCode)
		{
			PopupManager.instance.ShowOnebuttonPopup(string.Empty, TableManager.instance.GetStringData("GameUI_Popup_Ok_Friend_NotSerch"), TableManager.instance.GetStringData("GameUI_Common_Ok"));
			return;
		}

		FriendManager.instance.Search(submitCode, OnSearchFriend);
	}

	/// <summary>
	/// Adds at most one result row. If searchResult is null, the grid stays empty after being
	/// cleared in OnClickSearch.
	/// </summary>
	void OnSearchFriend()
	{
		if (FriendManager.instance.searchResult != null)
		{
			GameObject itemPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/FriendListItem", "None");
			GameObject listItem = _searchResultGrid.gameObject.AddChild(itemPrefab);
			// The BoxCollider and UIButton are removed from this instance only; the row's other
			// handlers are wired the same way as list rows.
			if (null != listItem.GetComponent<BoxCollider>())
			{
				DestroyImmediate(listItem.GetComponent<BoxCollider>(), true);
			}
			if (null != listItem.GetComponent<UIButton>())
			{
				DestroyImmediate(listItem.GetComponent<UIButton>(), true);
			}

			FriendListItem friendListItem = listItem.GetComponent<FriendListItem>();

			friendListItem.SetItem(FriendManager.instance.searchResult);
			friendListItem.OnConfirmHandler = new System.Action<FriendManager.FriendInfo>(OnConfirmHandler);
			friendListItem.OnRejectHandler = new System.Action<FriendManager.FriendInfo>(OnRejectHandler);
			friendListItem.OnDisownHandler = new System.Action<FriendManager.FriendInfo>(OnDisownHandler);
			friendListItem.OnDetailHandler = new System.Action<FriendManager.FriendInfo>(OnDetailHandler);
			friendListItem.OnProposalHandler = new System.Action<FriendManager.FriendInfo>(OnProposalHandler);
			friendListItem.OnChatHandler = new System.Action<FriendManager.FriendInfo>(OnChatHandler);
			friendListItem.OnBlackListHandler = new System.Action<FriendManager.FriendInfo>(OnConfirmBlackListHandler);
			friendListItem.OnRemoveBlackListHandler = new System.Action<FriendManager.FriendInfo>(OnRemoveBlackListHandler);

			_searchResultGrid.Reposition();
			_searchResultScrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Shows a searched player's profile. The actor joins team 0 at the position and rotation of
	/// the local player's selected character on team 1, runs the village AI at idle, and other
	/// users and the HUD are hidden. This window is then deactivated until OnCloseUserInfoWindow
	/// runs.
	/// </summary>
	void OnDetail()
	{
		if (FriendManager.instance.searchedPlayerActor != null)
		{
			PlayerActor playerActor = FriendManager.instance.searchedPlayerActor;
			GameManager.instance.currentGameModeController.teamManager.AddActor(0, playerActor);
			playerActor.transform.gameObject.SetActive(true);

			PlayerActor thisPlayer = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, GameManager.instance.playerData.selectedCharacterGuid);
			playerActor.transform.position = thisPlayer.transform.position;
			playerActor.transform.rotation = thisPlayer.transform.rotation;

			playerActor.actorAi.SetAI(playerActor, "AI_Village");
			playerActor.actorAi.ActiveAI();
			playerActor.actorController.SetAnimation(ActionKind.IDLE, 0, 0f, 0f, 0f, null, null, true, true);

			WindowUserInfo windowUserInfo = WindowManager.instance.GetWindow<WindowUserInfo>();
			// Overrides the user info window's back action, so closing it returns here and not
			// through its default path.
			windowUserInfo.OnBackOvrrideHandler = OnCloseUserInfoWindow;
			windowUserInfo.SetUserInfo(playerActor.actorController);
			windowUserInfo.gameObject.SetActive(true);

			(GameManager.instance.currentGameModeController as VillageModeController).HideOtherUser(true, playerActor.actorController);
			CameraController.camera3d.SetUserInfoOn(playerActor.actorController);

			VillageHud.instance.Hide3dCamera(false);
			VillageHud.instance.ShowUI(false);

			this.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Undoes OnDetail: it shows this window and the 3D camera again, then hides the actor and
	/// removes it from its team. searchedPlayerActor must still be set when this runs.
	/// </summary>
	void OnCloseUserInfoWindow()
	{
		this.gameObject.SetActive(true);
		VillageHud.instance.Hide3dCamera(true);
		FriendManager.instance.searchedPlayerActor.transform.gameObject.SetActive(false);
		GameManager.instance.currentGameModeController.teamManager.RemoveActor(FriendManager.instance.searchedPlayerActor.actorController.actor);
	}

	/// <summary>
	/// Resets the window to the friend tab. The count label stays hidden until the load chain ends
	/// and ChangeCategory fills it.
	/// </summary>
	public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
		_categoryCheckBoxGroup.SetCheckBoxState(0);
		_myFriendCount.gameObject.SetActive(false);
		_myFriendGameObject.SetActive(true);
		_inboundGameObject.SetActive(false);
		_searchBoxGameObject.SetActive(false);
		_blackListObject.SetActive(false);

		MetaNetworkManager.SendRelayBroadcastFriends(null);
		// Starts the sequential load: friend status, then incoming requests, then outgoing
		// requests, then the block list, then OnAllLoadComplete. Each step begins only after the
		// previous callback.
		SendLoadFriendList();
	}

	public override void OnExitWindow()
	{
	}

	/// <summary>
	/// An open user info window swallows the back button, and an open chat window is closed first.
	/// Only after that does the window pop or go home.
	/// </summary>
	public override void OnClickBackButton()
	{
		WindowUserInfo userInfo = WindowManager.instance.PeekWindow<WindowUserInfo>();
		if (null != userInfo && userInfo.IsWindowActive())
		{
			return;
		}
		else
		{
			WindowChat chatWindow = WindowManager.instance.PeekWindow<WindowChat>();
			if (null != chatWindow && chatWindow.IsWindowActive())
			{
				chatWindow.SetWindowActive(false);
				return;
			}
		}

		if (TryToPopWindow())
			return;
		WindowManager.instance.GotoHome();
	}

	void SendLoadFriendList()
	{
		FriendManager.instance.LoadFrinedStatus(SendLoadInBoundList);
	}

	void SendLoadInBoundList()
	{
		FriendManager.instance.LoadInBoundRequest(SendLoadOutBoundList);
	}

	void SendLoadOutBoundList()
	{
		FriendManager.instance.LoadOutBoundRequest(SendLoadBlackList);
	}

	void SendLoadBlackList()
	{
		FriendManager.instance.LoadBlackList(OnAllLoadComplete);
	}

	/// <summary>
	/// The lists are rebuilt before ChangeCategory, so the friend count it shows uses the freshly
	/// loaded owned list.
	/// </summary>
	private void OnAllLoadComplete()
	{
		SetAllList();
		ChangeCategory();
	}

	public void SetMyList()
	{
		SetListView(FriendManager.INFO_TYPE.OWNED);
	}

	private void SetInboundList()
	{
		SetListView(FriendManager.INFO_TYPE.RECIVED);
	}

	/// <summary>
	/// Rebuilds in a fixed order: friends, then incoming, then the block list. Each call also
	/// refreshes the request navigator mark.
	/// </summary>
	private void SetAllList()
	{
		SetListView(FriendManager.INFO_TYPE.OWNED);
		SetListView(FriendManager.INFO_TYPE.RECIVED);
		SetListView(FriendManager.INFO_TYPE.BLACKLIST);
	}

	/// <summary>
	/// Shows the panel for the selected tab. Index 4 only clears search results, and any other
	/// index changes nothing.
	/// </summary>
	public void ChangeCategory()
	{
		switch (_categoryCheckBoxGroup.GetSelectCheckBoxIndex())
		{
			case 0: // 내친구
			{
				_myFriendGameObject.SetActive(true);
				_inboundGameObject.SetActive(false);
				_searchBoxGameObject.SetActive(false);
				_blackListObject.SetActive(false);

				// The friend count label shows the current number of friends against maxFriend for
				// the player's account level, taken from the account level table.
				var accountLvInfo = TableManager.instance.GetTable<AccountLvTable>().GetAccountLvInfo(GameManager.instance.playerData.accountLevel);
				_myFriendCount.SetTextByLocalizedString("GameUI_WindowFriend_FriendCount", FriendManager.instance.ownedList.Count, accountLvInfo.maxFriend);
				_myFriendCount.gameObject.SetActive(true);
			}
			break;
			case 1: // 신청목록
			{
				_myFriendGameObject.SetActive(false);
				_inboundGameObject.SetActive(true);
				_searchBoxGameObject.SetActive(false);
				_blackListObject.SetActive(false);
				
			}
			break;
			case 2: // 검색
			{
				_searchResultGrid.DeleteAllChild();
				_myFriendGameObject.SetActive(false);
				_inboundGameObject.SetActive(false);
				_searchBoxGameObject.SetActive(true);
				_blackListObject.SetActive(false);

				// The search tab shows the player's own user code, formatted into the localized
				// string.
				_myFriendCode.text = string.Format(TableManager.instance.GetStringData("GameUI_WindowFriend_MyCode"), GameManager.instance.playerData.UserCode);
			}
			break;
			case 3: // 차단목록
			{
				_myFriendGameObject.SetActive(false);
				_inboundGameObject.SetActive(false);
				_searchBoxGameObject.SetActive(false);
				_blackListObject.SetActive(true);
			}
			break;
			case 4:
			{
				_searchResultGrid.DeleteAllChild();
			}
			break;
		}
	}

	/// <summary>
	/// Refreshes the friend request mark on the request tab button and the main menu icon, if the
	/// main menu group exists.
	/// </summary>
	void UpdateNevigator()
	{
		NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.FRIEND_REQUEST, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _requestNevigatorParent);
		MainMenuButtonGroup mainWindow = WindowManager.instance.PeekWindow<MainMenuButtonGroup>();
		if (mainWindow != null)
			mainWindow.UpdateNavigatorIcon();
	}

	/// <summary>
	/// Reruns the full load chain, so all lists and the current tab are rebuilt from server data.
	/// </summary>
	public void AlreadyFriendException()
	{
		// 이미 친구인데 강제요청 보냄
		SendLoadFriendList();
	}

	/// <summary>
	/// Landscape fits the background to the UI root and places the window to the right. Portrait
	/// uses a fixed 1280 by 720 background with a portrait overlay, moves the window down and
	/// scales the NPC to 0.8. Both branches pass positions through CalcPosScreenRatio.
	/// </summary>
	public void OnOrientationChanged() 
	{
		if (RotationManager.Instance.isLandscape)
		{
			// 가로형 UI
			_backGroundTexture.width		= RotationManager.Instance.uirootWidth;
			_backGroundTexture.height		= RotationManager.Instance.uirootHeight;
			_titleBoxObj.transform.localPosition	= RotationManager.Instance.CalcPosScreenRatio(-405, 327.0f);
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

			_npcTweenPos.transform.localScale	= new Vector3(1, 1, 1);
			_npcTweenPos.from					= RotationManager.Instance.CalcPosScreenRatio(-1000f, 0f);
			_npcTweenPos.to						= RotationManager.Instance.CalcPosScreenRatio(-400f, 0f);
			_windowObj.transform.localPosition		= RotationManager.Instance.CalcPosScreenRatio(183, 0);
			_windowBackGroundSprite.height		= 600;

			// Only views that already exist are resized; views created later take their height
			// from SetListView.
			if( null != _myFriendListView )
			{
				ListProperties listPops = _myFriendListView.GetListProperty();
				listPops.listHeight = 529;
				_myFriendListView.Redraw();
			}
			if( null != _blackListView )
			{
				ListProperties listPops = _blackListView.GetListProperty();
				listPops.listHeight = 529;
				_blackListView.Redraw();
			}
			if( null != _inboundListView )
			{
				ListProperties listPops = _inboundListView.GetListProperty();
				listPops.listHeight = 529;
				_inboundListView.Redraw();
			}
		}
		else
		{
			// 세로형 UI
			_backGroundTexture.width		= 1280;
			_backGroundTexture.height		= 720;
			_titleBoxObj.transform.localPosition	= RotationManager.Instance.CalcPosScreenRatio(-112, 605.0f);
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 278.0f);
			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
			_backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

			_npcTweenPos.transform.localScale	= new Vector3(0.8f, 0.8f, 1);
			_npcTweenPos.from					= RotationManager.Instance.CalcPosScreenRatio(-580f, 341f);
			_npcTweenPos.to						= RotationManager.Instance.CalcPosScreenRatio(-182f, 341f);
			_windowObj.transform.localPosition		= RotationManager.Instance.CalcPosScreenRatio(0, -195);
			_windowBackGroundSprite.height		= 569;

			if( null != _myFriendListView )
			{
				ListProperties listPops = _myFriendListView.GetListProperty();
				listPops.listHeight = 502;
				_myFriendListView.Redraw();
			}
			if( null != _blackListView )
			{
				ListProperties listPops = _blackListView.GetListProperty();
				listPops.listHeight = 502;
				_blackListView.Redraw();
			}
			if( null != _inboundListView )
			{
				ListProperties listPops = _inboundListView.GetListProperty();
				listPops.listHeight = 502;
				_inboundListView.Redraw();
			}
		}

		// Turning the objects off and on restarts the NPC tween with the new from and to values,
		// and it fires OnEnable under the window so the list views lay out again.
		_npcTweenPos.gameObject.SetActive(false);				// TweenPosition 오브젝트 강제로 동작시키기.
		_npcTweenPos.gameObject.SetActive(true);
		_windowObj.SetActive(false);							// 리스트뷰 수정을 위한 강제로 OnEnable 동작시키기.
		_windowObj.SetActive(true);
	}
}
