
/*
 * Runs the character hub screen: it shows the main character's illustration and name, and opens
 * the equip, skill, leader, inventory, salon, training and promote screens from its buttons.
 * Opening a sub-screen hides this window and stores a menu index, so that resuming can reopen the
 * same screen. The back button clears those sub-windows before the window stack is popped.
 * OnEnable subscribes to orientation changes and applies the current layout at once; OnDisable
 * unsubscribes and, when memory is low, frees the illustration prefab.
 */
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowCharacterMenu)]
public class WindowCharacterMenu : BaseMainWindow
{
	/// <summary>
	/// Identifies which sub-screen was opened last; OnResumeWindow reopens only EQUIP, SKILL,
	/// LEADER and CUSTOMIZE, and the item entries are just recorded.
	/// </summary>
	enum ECHARACTER_MENU_INDEX
	{
		NONE,

		EQUIP,
		SKILL,
		LEADER,
		CUSTOMIZE,
		EQUIP_ITEM,
		AVATAR_ITEM,
		ETC_ITEM,
	}

	UILabel _npcNameLabel;
	GameObject _characterIllustObj;
	GameObject _characterEquipButtonObj;
	GameObject _skillButtonObj;
	GameObject _promoteButtonObj;
	GameObject _inventoryButtonEtcObj;
	GameObject _trainingButtonObj;
	TweenPosition _npcTweenPos;
	GameObject _menuButtonListObj;
	GameObject _titleObj;
	UITexture _backGroundTexture;
	UISprite _buttonListBG;

	/// <summary>
	/// NONE means there is nothing to reopen on resume; entering, exiting and popping a util window
	/// with saveState all reset it to NONE.
	/// </summary>
	ECHARACTER_MENU_INDEX _lastCharacterMenuIndex;

	Transform _scrollViewTf;
	/// <summary>
	/// Local Y of the scroll view as laid out in the prefab, read once in Awake;
	/// ShowMenuButtonAtIndex measures every scroll offset from it.
	/// </summary>
	float _scrollViewBaseY;

	public override E_MAIN_WINDOW_ID GetMainWindowID()
	{
		return E_MAIN_WINDOW_ID.MW_CHARACTER_MENU;
	}

	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
	{
		return E_MAIN_WINDOW_GROUP.WG_CHARACTER;
	}

	/// <summary>
	/// Resolves every widget by a fixed hierarchy path. Renaming a child in the prefab makes Find
	/// return null, and the following .gameObject or GetComponent access then throws.
	/// </summary>
	void Awake()
	{
		_npcNameLabel = transform.Find("Npc/NameBox/LabelName").GetComponent<UILabel>();

		if (_characterIllustObj == null)
			_characterIllustObj = transform.Find("Npc/CharacterIllust").gameObject;

		if (_characterEquipButtonObj == null)
			_characterEquipButtonObj = transform.Find("MenuButtonList/Scroll View/Grid/ButtonCharacter").gameObject;

		if (_skillButtonObj == null)
			_skillButtonObj = transform.Find("MenuButtonList/Scroll View/Grid/ButtonSkill").gameObject;

		if (_promoteButtonObj == null)
			_promoteButtonObj = transform.Find("MenuButtonList/Scroll View/Grid/ButtionPromote").gameObject;

		if (_trainingButtonObj == null)
			_trainingButtonObj = transform.Find("MenuButtonList/Scroll View/Grid/ButtionTraining").gameObject;

		if (_inventoryButtonEtcObj == null)
			_inventoryButtonEtcObj = transform.Find("MenuButtonList/Scroll View/Grid/ButtonEtcInventory").gameObject;

		if (_npcTweenPos == null)
			_npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();

		if (_menuButtonListObj == null)
			_menuButtonListObj = transform.Find("MenuButtonList").gameObject;

		if (_titleObj == null)
			_titleObj = transform.Find("TitleBox").gameObject;

		if (_backGroundTexture == null)
			_backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();

		if (_buttonListBG == null)
			_buttonListBG = transform.Find("MenuButtonList/back").GetComponent<UISprite>();

		if (_scrollViewTf == null)
		{
			_scrollViewTf = _menuButtonListObj.transform.Find("Scroll View");
			// Read before anything scrolls the view, so it records the unscrolled origin.
			_scrollViewBaseY = _scrollViewTf.localPosition.y;
		}
	}

	void Start()
	{

	}

	void OnEnable()
	{
		// Loads the illustration before the layout pass below, so the newly added child is present
		// when the tween object is re-enabled.
		RefreshMainCharacterInfo();

		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		// Called directly once because the event only fires on later changes.
		OnOrientationChanged();
	}

	void OnDisable()
	{
		// Frees the illustration only when the platform reports low memory and the UI comes from
		// bundles; RefreshMainCharacterInfo rebuilds it from the same path on the next enable.
		if (PlatformManager.Instance.GetLowMemoryLevel() > 0 && GameManager.instance.useBundleUi)
		{
			CharacterData curPlayerData = GameManager.instance.playerData.GetCharacterData(GameManager.instance.playerData.mainCharacterGUID);
				
			NGUITools.DestroyChildren(_characterIllustObj.transform);
			
			// Must match the path format used in RefreshMainCharacterInfo, or the freed entry
			// would not be the one that was loaded.
			string path = string.Format("UI/M4_UI/CharacterUI/Npc_{0}", curPlayerData.className);
			
			jRes.FreeData(path, "UI");
		}


		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}

	public override void Close()
	{
	}

	public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
		// A fresh entry starts with no sub-screen to restore.
		_lastCharacterMenuIndex = ECHARACTER_MENU_INDEX.NONE;

		UpdateNavigatorIcon();
	}

	public override void OnExitWindow()
	{
		HideUtilWindowsForExit();
		_lastCharacterMenuIndex = ECHARACTER_MENU_INDEX.NONE;
	}

	public override void OnPauseWindow()
	{
		HideUtilWindowsForPause();

		UpdateNavigatorIcon();
	}

	public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
		// Reopens the remembered sub-screen, and that call again hides this window and records the
		// same index.
		if (_lastCharacterMenuIndex != ECHARACTER_MENU_INDEX.NONE)
		{
			switch (_lastCharacterMenuIndex)
			{
				case ECHARACTER_MENU_INDEX.EQUIP:
					OnCharacterEquip();
					break;
				case ECHARACTER_MENU_INDEX.SKILL:
					OnSkill();
					break;
				case ECHARACTER_MENU_INDEX.LEADER:
					OnChangeLeader();
					break;
				case ECHARACTER_MENU_INDEX.CUSTOMIZE:
					OnClickCustomize();
					break;
			}
		}

		UpdateNavigatorIcon();
	}

	/// <summary>
	/// Checks the three util windows in a fixed order: character select, then inventory, then etc
	/// inventory. With hideOnlyFirst it hides only the first active one, re-shows this menu and
	/// returns true; otherwise it hides every active one and returns whether any was hidden.
	/// </summary>
	public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
	{
		// Character 관련으로 이동된 윈도우들을 모두 Window 스택에서 Pop
		bool isPopWindow = false;

		if (IsActiveWindow<WindowCharacterSelect>())
		{
			HideActiveWindow<WindowCharacterSelect>();
			isPopWindow = true;

			if (saveState)
				_lastCharacterMenuIndex = ECHARACTER_MENU_INDEX.NONE;

			if (hideOnlyFirst)
			{
				ReactiveOnBack();
				return true;
			}
		}

		if (IsActiveWindow<WindowInventory>())
		{
			HideActiveWindow<WindowInventory>();
			isPopWindow = true;

			if (saveState)
				_lastCharacterMenuIndex = ECHARACTER_MENU_INDEX.NONE;

			if (hideOnlyFirst)
			{
				ReactiveOnBack();
				return true;
			}
		}

		if (IsActiveWindow<WindowEtcInventory>())
		{
			WindowEtcInventory inventory = WindowManager.instance.PeekWindow<WindowEtcInventory>();

			// An open popup inside the etc inventory keeps the window on the stack, yet true is
			// returned, so the back press counts as handled and goes no further.
			if (inventory.IsActivePopupWindow())
			{
				// 윈도우 팝 안하고 무시
				return true;
			}

			HideActiveWindow<WindowEtcInventory>();
			isPopWindow = true;

			if (saveState)
				_lastCharacterMenuIndex = ECHARACTER_MENU_INDEX.NONE;

			if (hideOnlyFirst)
			{
				ReactiveOnBack();
				return true;
			}
		}

		return isPopWindow;
	}

	/// <summary>
	/// The sub-screen openers deactivated this gameObject, so it must be turned back on once their
	/// window is gone.
	/// </summary>
	void ReactiveOnBack()
	{
		gameObject.SetActive(true);
	}

	public override void OnClickBackButton()
	{
		// Back goes in three stages: close one util window, else pop the window stack, else go
		// home.
		if (HideUtilWindows(true, true))
		{
			// UI 정리 후 네비게이터 업데이트
			UpdateNavigatorIcon();
			return;
		}

		if (TryToPopWindow())
		{
			return;
		}

		WindowManager.instance.GotoHome();
	}

	/// <summary>
	/// Character select is shared by equip, skill and leader; the type passed to Init picks which
	/// screen it leads to.
	/// </summary>
	public void OnCharacterEquip()
	{
		WindowCharacterSelect characterSelect = WindowManager.instance.GetWindow<WindowCharacterSelect>();
		characterSelect.SetWindowActive(true);
		characterSelect.Init(typeof(WindowCharacterEquip_New));

		gameObject.SetActive(false);

		_lastCharacterMenuIndex = ECHARACTER_MENU_INDEX.EQUIP;
	}

	public void OnSkill()
	{
		WindowCharacterSelect characterSelect = WindowManager.instance.GetWindow<WindowCharacterSelect>();
		characterSelect.SetWindowActive(true);
		characterSelect.Init(typeof(WindowCharacterSkill_New));

		gameObject.SetActive(false);

		_lastCharacterMenuIndex = ECHARACTER_MENU_INDEX.SKILL;
	}

	public void OnClickCreateCharacter()
	{
		GameManager.instance.ChangeMode(GameManager.GameMode.CREATE_CHARACTER);
	}

	public void OnClickPromoteCharacter()
	{
		WindowManager.instance.PushWindow<PromoteQuestDialog>();
	}

	public void OnChangeLeader()
	{
		WindowCharacterSelect characterSelect = WindowManager.instance.GetWindow<WindowCharacterSelect>();
		characterSelect.SetWindowActive(true);
		characterSelect.Init(typeof(WindowCharacterSelect));

		gameObject.SetActive(false);

		_lastCharacterMenuIndex = ECHARACTER_MENU_INDEX.LEADER;
	}

	public void OnClickCustomize()
	{
		MetaNetworkManager.SendGetMyShowRoom(OnRecvShowRoom);
	}

	/// <summary>
	/// Clears the loading indicator first, so it is gone even when the request fails and the method
	/// returns early.
	/// </summary>
	void OnRecvShowRoom(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);

		PktMyShowRoom pkt = (PktMyShowRoom)req;
		if (pkt.response.success == false)
		{
			GLog.Debug.LogError(pkt.response.err);
			return;
		}

		// Stores the equipment and avatar ID lists from the response in the player data before the
		// mode change.
		GameManager.instance.playerData.SetEquipGainFlag(pkt.response.EquipmentIDList, pkt.response.AvatarIDList);

		// 화장대 진조하기 전에 메인으로 마킹한다.
		GameManager.instance.playerData.selectedCharacterGuid = GameManager.instance.playerData.mainCharacterGUID;

		// Records this window ID before the mode switch.
		WindowManager.instance.SaveLastMainWindowID(E_MAIN_WINDOW_ID.MW_CHARACTER_MENU);

		GameManager.instance.ChangeMode(GameManager.GameMode.SALON);

	}


	public void OnClickTraining()
	{
		QuestManager.instance.MoveToTrainingArea();
	}

	public void OnEquipSell()
	{
		ActiveEquipInventory(ItemMenuType.EQUIP_SELL);
	}

	public void OnAvatarSell()
	{
		ActiveAvatarInventory(ItemMenuType.AVATAR_SELL);
	}

	public void OnEtcSell()
	{
		ActiveEtcInventory(ItemMenuType.ETC);
	}

	/// <summary>
	/// Updates the name label, swaps the illustration prefab for the main character's class, and
	/// refreshes the village HUD leader info.
	/// </summary>
	public void RefreshMainCharacterInfo()
	{
		// check main hero
		CharacterData mainCharData = GameManager.instance.playerData.GetCharacterData(GameManager.instance.playerData.mainCharacterGUID);

		// set view name
		_npcNameLabel.text = TableManager.instance.GetTable<String2Table>().GetStringData(((CharacterClassType)mainCharData.classType).ToString().ToLower());
		// load npc
		// clear
		for (int i = 0; i < _characterIllustObj.transform.childCount; ++i)
		{
			Transform childTf = _characterIllustObj.transform.GetChild(i);

			NGUITools.Destroy(childTf.gameObject);
		}

		string path = string.Format("UI/M4_UI/CharacterUI/Npc_{0}", mainCharData.className);
		NGUITools.AddChild(_characterIllustObj, jRes.LoadData_UI<GameObject>(path));


		// villageDialog 업데이트
		if (transform.parent != null && transform.parent.parent != null)
		{
			VillageDialog villageDialog = transform.parent.parent.Find("VillageHud/TopUi").GetComponent<VillageDialog>();
			if (villageDialog != null)
			{
				villageDialog.RefreshLeaderCharacterInfo();
			}
		}
	}

	/// <summary>
	/// Configures the shared inventory window for the given menu type, shows it and hides this
	/// menu. The icon display comes from the switch; EQUIP_SELL and any unlisted type fall back to
	/// RARITY, the same as RARITYUP.
	/// </summary>
	private void ActiveEquipInventory(ItemMenuType type)
	{
		WindowInventory inventory = WindowManager.instance.GetWindow<WindowInventory>();

		// Set before SetInventory and SetInventoryItem so the cap is already in place when the
		// items load.
		inventory.GetInventoryBox().selectMaxCount = 8;

		inventory.SetInventory(type);

		switch (type)
		{
			case ItemMenuType.RARITYUP:
				inventory.GetInventoryBox().SetInventoryItem(null, CharacterEquipParts.None, CharacterClassType.NONE, IconDisplayType.RARITY, ElementalType.NONE, true);
				break;

			case ItemMenuType.GRADEUP:
				inventory.GetInventoryBox().SetInventoryItem(null, CharacterEquipParts.None, CharacterClassType.NONE, IconDisplayType.GRADE, ElementalType.NONE, true);
				break;

			case ItemMenuType.LEVELUP:
				inventory.GetInventoryBox().SetInventoryItem(null, CharacterEquipParts.None, CharacterClassType.NONE, IconDisplayType.LEVEL, ElementalType.NONE, true);
				break;

			case ItemMenuType.SOCKET:
				inventory.GetInventoryBox().SetInventoryItem(null, CharacterEquipParts.None, CharacterClassType.NONE, IconDisplayType.SOCKET, ElementalType.NONE, true);
				break;

			case ItemMenuType.EQUIP_SELL:
			default:
				inventory.GetInventoryBox().SetInventoryItem(null, CharacterEquipParts.None, CharacterClassType.NONE, IconDisplayType.RARITY, ElementalType.NONE, true);
				break;
		}
		
		inventory.SetWindowActive(true);

		_lastCharacterMenuIndex = ECHARACTER_MENU_INDEX.EQUIP_ITEM;

		SetWindowActive(false);
	}

	private void ActiveAvatarInventory(ItemMenuType type)
	{
		WindowInventory inventory = WindowManager.instance.GetWindow<WindowInventory>();

		inventory.GetInventoryBox().selectMaxCount = 8;

		inventory.SetInventory(type);
		// The fifth argument is false only for AVATAR_SELL; any other type passes true.
		inventory.GetInventoryBox().SetAvatarInventoryItem(null, CharacterAvatarParts.None, CharacterClassType.NONE, IconDisplayType.RARITY, type != ItemMenuType.AVATAR_SELL, true);

		inventory.SetWindowActive(true);

		_lastCharacterMenuIndex = ECHARACTER_MENU_INDEX.AVATAR_ITEM;

		SetWindowActive(false);
	}

	private void ActiveEtcInventory(ItemMenuType type)
	{
		WindowEtcInventory inventory = WindowManager.instance.GetWindow<WindowEtcInventory>();

		// Opens the etc inventory with every use type (EtcItemUseType.ALL).
		inventory.SetInventory(type, EtcItemUseType.ALL, false);

		inventory.SetWindowActive(true);

		_lastCharacterMenuIndex = ECHARACTER_MENU_INDEX.ETC_ITEM;

		SetWindowActive(false);
	}

	/// <summary>
	/// Sets the mark on each menu button from its navigator type. The equip button is driven by
	/// CHARACTER_SKILL, the skill button by SKILL. It then refreshes the top tab group if that
	/// window is on the stack.
	/// </summary>
	private void UpdateNavigatorIcon()
	{
		NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.CHARACTER_SKILL, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _characterEquipButtonObj);
		NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.SKILL, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _skillButtonObj);
		NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.PROMOTE, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _promoteButtonObj);
		NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.ETC_ITEM, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _inventoryButtonEtcObj);
		NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.TRAINING, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, _trainingButtonObj);

		// 상단 탭 메뉴 버튼 출력 갱신
		MainMenuButtonGroup group = WindowManager.instance.PeekWindow<MainMenuButtonGroup>();
		if (group != null)
		{
			group.UpdateNavigatorIcon();
		}
	}

	/// <summary>
	/// Landscape stretches the background to the UI root and puts the button list on the right.
	/// Portrait uses a fixed background size, shows the portrait background stretched to the root
	/// width, and shrinks the NPC to 0.8. Every position goes through CalcPosScreenRatio.
	/// </summary>
	public void OnOrientationChanged()
	{
		if (RotationManager.Instance.isLandscape == true)
		{
			_backGroundTexture.width = RotationManager.Instance.uirootWidth;
			_backGroundTexture.height = RotationManager.Instance.uirootHeight;
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405, 327);
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 0);
			_menuButtonListObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(183, 0);
			_npcTweenPos.transform.localScale = new Vector3(1, 1, 1);
			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000, 0);
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400, 0);

			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            // 버튼 리스트 높이
            _buttonListBG.height = 600;
		}
		else 
		{
			_backGroundTexture.width = 1280;
			_backGroundTexture.height = 720;
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112, 605);
			_backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 278);
			_menuButtonListObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -215);
			_npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1);
			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580, 341);
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-182, 341);

			_backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
			_backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            // 버튼 리스트 높이
            _buttonListBG.height = 614;

        }

		// Turning these objects off and on again re-runs their enable logic, so the tween and the
		// list pick up the new from, to and position values.
		_npcTweenPos.gameObject.SetActive(false);
		_npcTweenPos.gameObject.SetActive(true);

		_menuButtonListObj.gameObject.SetActive(false);
		_menuButtonListObj.gameObject.SetActive(true);
	}

	/// <summary>
	/// Scrolls the menu so the button at index sits at the top, at most as far as the last full
	/// page allows. With 7 buttons the range is (7-5)*110 = 220. Index 1 moves the view to
	/// base+110; index 3 asks for base+330, which is clamped to base+220.
	/// </summary>
	public void ShowMenuButtonAtIndex(int index)
	{
		float scrollViewMinPosY = _scrollViewBaseY;

		float cellSize = 110.0f;		// 셀하나 길이(높이)
		float itemCount = _scrollViewTf.Find("Grid").childCount;
		// With five or fewer buttons the clamp gives 0, so the view stays at its base position.
		float maxScrollRange = Mathf.Clamp(itemCount - 5, 0, itemCount - 5) * cellSize;

		float posY = scrollViewMinPosY + (index * cellSize);

		posY = Mathf.Clamp(posY, scrollViewMinPosY, scrollViewMinPosY + maxScrollRange);
	
		// MoveRelative takes an offset, so the target is turned into a delta from the current
		// position.
		var delta = posY - _scrollViewTf.localPosition.y;
		var scroll_view = _scrollViewTf.GetComponent<UIScrollView>();
		scroll_view.MoveRelative(new Vector3(0, delta, 0));
	}
}
