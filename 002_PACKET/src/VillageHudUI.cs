/*
 * Runs the village heads-up display. It finds child widgets by hierarchy path on first use and
 * caches them. Awake wires button clicks to handlers, which mostly open windows through
 * WindowManager or PopupManager after releasing held village input. Update runs timers for the
 * achievement notice, the rotating event banner, the event-buff button and the request-job mark.
 * The main button list slides open or shut through SetMainMenuOnOff, gated by mainMenuHideLock
 * (the player's own toggle) and activePopupWindow (set when listed windows and popups open or
 * close). OnOrientationChanged moves widgets for landscape or portrait and re-aims their slide
 * tweens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VillageHudUI : MonoBehaviour
{
	private GameObject _topUIObject;

	private GameObject _rightButtonObject;

	private GameObject _leftButtonObject;

	private GameObject _giftCountObject;

	private VillageDialog _villageDialog;

	private MainMenuScrollView _mainMenuScrollView;

	private UIScrollView _menuUIScrollView;

	private UIGrid _menuUIGrid;

	private GameObject _challengeButtonObj;

	private GameObject _achievementButtonObj;

	private GameObject _eventButtonObj;

	private TopButtonHud _topBtnHud;

	private BottomButtonHud _bottomBtnHud;

	private TweenPosition _mainButtonListTween;

	/// <summary>
	/// Last state sent to the main button list tween. OnBtnMenuOnOff reads it to decide which way
	/// to toggle.
	/// </summary>
	private bool _IsMainButtonOpen;

	private GameObject _achievementNoticeObj;

	private UILabel _achievementInfoLabel;

	private UISprite _achievementIconSprite;

	private GameObject _menuBtnObj;

	private GameObject _backBtnObj;

	private GameObject _optionBtnObj;

	private GameObject _homeBtnObj;

	private GameObject _bannerObj;

	private GameObject _rotationBtnObj;

	private GameObject _screenShotBtnObj;

	private GameObject _recodeBtnObj;

	private GameObject _socialBtnObj;

	private GameObject _eventBuffBtnObj;

	private GameObject _packageShopBtnObj;

	private UISprite _rotationSprite;

	private GameObject _buttonPeriodShopObj;

	private GameObject _buttonRequestJobObj;

	private GameObject _buttonChangeAccountNameObj;

	private GameObject _buttonLevelUpPackageObj;

	private GameObject _buttonLoginPackageObj;

	/// <summary>
	/// Slide tweens for the two social sub-buttons, built once in Awake. Each reports to
	/// OnSocialBtnTweenFinish with itself as the argument.
	/// </summary>
	private TweenPosition[] _socialTweenPos;

	private bool _isSocialBtnOpen;

	/// <summary>
	/// True from the moment a notice is shown until UpdateDisableAchievementNotice plays it back.
	/// OnFinishedAchievementNotice hides the notice object only once this is false again.
	/// </summary>
	private bool _isAchievementDisable;

	/// <summary>
	/// Achievement ID of the notice most recently shown. OnShowAchiementWindow uses it to pick the
	/// achievement category.
	/// </summary>
	private int _achievementID;

	/// <summary>
	/// Set when the player opens the list by hand, which stops SetMainMenuOnOff from closing it
	/// until the player closes it again.
	/// </summary>
	private bool mainMenuHideLock;

	/// <summary>
	/// True while a listed window or popup holds the main menu open. It blocks closes from other
	/// sources.
	/// </summary>
	private bool activePopupWindow;

	/// <summary>
	/// Guards OnQuestMenu against starting a second chapter jump while GotoChapter is still fading
	/// out.
	/// </summary>
	private bool m_bDoingGotoChapter;

	/// <summary>
	/// Transforms slid by HideMainMenu. The list is filled on its first call.
	/// </summary>
	private List<Transform> _hideTransformList;

	/// <summary>
	/// Cleared by UpdateHomeUI off the home screen, which pauses UpdateEventBuff.
	/// </summary>
	private bool _isUpdateEventBuffTime = true;

	/// <summary>
	/// Starts at 1 so the first UpdateEventBuff call, from Start, checks the buffs at once instead
	/// of waiting a second.
	/// </summary>
	private float _updateEventBuffTime = 1f;

	/// <summary>
	/// Countdown shared by the show and retract steps of the achievement notice. Starting at 1
	/// delays the first notice by about a second.
	/// </summary>
	private float _achievementNoticeTime = 1f;

	private Transform _bannerRootTransform;

	private UIGrid _bannerGrid;

	private UICenterOnChild _bannerCenterOnChild;

	/// <summary>
	/// Template banner item. RefreshBanner detaches it from the grid and hides it, then clones it
	/// for each active event.
	/// </summary>
	private GameObject _bannerGridItemObject;

	private UIGrid _bannerPageGrid;

	private GameObject _pageIconPrefab;

	/// <summary>
	/// Index of the banner page currently shown. It is the same as the position of both the banner
	/// and the page icon in their grids.
	/// </summary>
	private int _selectBannerPageIndex;

	/// <summary>
	/// Time.time of the last page change. UpdateBannerChange advances the page 5 seconds after it.
	/// </summary>
	private float _bannerLastTime;

	/// <summary>
	/// Time gathered since the last request-job mark refresh, reset every 0.5 s.
	/// </summary>
	private float _currTime;

	/// <summary>
	/// The getters below look a child up by path and cache it, searching again whenever the cached
	/// reference compares equal to null. Getters that read .gameObject straight from Find throw a
	/// NullReferenceException if the path is missing. The others return null.
	/// </summary>
	private GameObject topUIObject
	{
		get
		{
			if (_topUIObject == null)
			{
				_topUIObject = base.transform.Find("TopUi").gameObject;
			}
			return _topUIObject;
		}
	}

	private GameObject rightButtonObject
	{
		get
		{
			if (_rightButtonObject == null)
			{
				_rightButtonObject = base.transform.Find("RightButton").gameObject;
			}
			return _rightButtonObject;
		}
	}

	private GameObject leftButtonObject
	{
		get
		{
			if (_leftButtonObject == null)
			{
				_leftButtonObject = base.transform.Find("LeftButton").gameObject;
			}
			return _leftButtonObject;
		}
	}

	private GameObject giftCountObject
	{
		get
		{
			if (_giftCountObject == null)
			{
				_giftCountObject = base.transform.Find("TopButton/Home/ButtonGift/CountIcon").gameObject;
			}
			return _giftCountObject;
		}
	}

	private VillageDialog villageDialog
	{
		get
		{
			if (_villageDialog == null)
			{
				Transform transform = base.transform.Find("TopUi");
				if (transform != null)
				{
					_villageDialog = base.transform.Find("TopUi").GetComponent<VillageDialog>();
				}
			}
			return _villageDialog;
		}
	}

	/// <summary>
	/// mainMenuScrollView, menuUIScrollView and menuUIGrid all resolve from the same "Scroll View"
	/// node. The grid is taken from its first child.
	/// </summary>
	private MainMenuScrollView mainMenuScrollView
	{
		get
		{
			if (_mainMenuScrollView == null)
			{
				Transform transform = base.transform.Find("RightButton/MainbuttonList/Scroll View");
				if (transform != null)
				{
					_mainMenuScrollView = transform.GetComponent<MainMenuScrollView>();
				}
			}
			return _mainMenuScrollView;
		}
	}

	private UIScrollView menuUIScrollView
	{
		get
		{
			if (_menuUIScrollView == null)
			{
				Transform transform = base.transform.Find("RightButton/MainbuttonList/Scroll View");
				if (transform != null)
				{
					_menuUIScrollView = transform.GetComponent<UIScrollView>();
				}
			}
			return _menuUIScrollView;
		}
	}

	private UIGrid menuUIGrid
	{
		get
		{
			if (_menuUIGrid == null)
			{
				Transform transform = base.transform.Find("RightButton/MainbuttonList/Scroll View");
				if (transform != null)
				{
					_menuUIGrid = transform.GetChild(0).GetComponent<UIGrid>();
				}
			}
			return _menuUIGrid;
		}
	}

	private GameObject challengeButtonObj
	{
		get
		{
			if (_challengeButtonObj == null)
			{
				_challengeButtonObj = base.transform.Find("RightButton/Button_Challenge").gameObject;
			}
			return _challengeButtonObj;
		}
	}

	private GameObject achievementButtonObj
	{
		get
		{
			if (_achievementButtonObj == null)
			{
				_achievementButtonObj = base.transform.Find("TopButton/Home/ButtonAchieveMent").gameObject;
			}
			return _achievementButtonObj;
		}
	}

	private GameObject eventButtonObj
	{
		get
		{
			if (_eventButtonObj == null)
			{
				_eventButtonObj = base.transform.Find("TopButton/Home/ButtonEvent").gameObject;
			}
			return _eventButtonObj;
		}
	}

	private TopButtonHud topBtnHud
	{
		get
		{
			if (_topBtnHud == null)
			{
				Transform transform = base.transform.Find("TopButton");
				// TopButtonHud is added and initialised only when the object has none. If one
				// already exists it is used as it is.
				if (transform != null && transform.GetComponent<TopButtonHud>() == null)
				{
					_topBtnHud = transform.gameObject.AddComponent<TopButtonHud>();
					_topBtnHud.Init();
				}
				else if (transform != null)
				{
					_topBtnHud = transform.GetComponent<TopButtonHud>();
				}
			}
			return _topBtnHud;
		}
	}

	/// <summary>
	/// Unlike topBtnHud, a BottomButtonHud added here is not initialised.
	/// </summary>
	private BottomButtonHud bottomBtnHud
	{
		get
		{
			if (_bottomBtnHud == null)
			{
				Transform transform = base.transform.Find("BottomButton");
				if (transform != null)
				{
					_bottomBtnHud = transform.GetComponent<BottomButtonHud>();
				}
				if (_bottomBtnHud == null)
				{
					_bottomBtnHud = transform.gameObject.AddComponent<BottomButtonHud>();
				}
			}
			return _bottomBtnHud;
		}
	}

	/// <summary>
	/// Playing this tween forward opens the main button list and playing it in reverse closes it,
	/// driven by SetMainMenuOnOff.
	/// </summary>
	private TweenPosition mainButtonListTween
	{
		get
		{
			if (_mainButtonListTween == null)
			{
				Transform transform = base.transform.Find("RightButton/MainbuttonList/Scroll View/Grid");
				if (transform != null)
				{
					_mainButtonListTween = transform.GetComponent<TweenPosition>();
				}
			}
			return _mainButtonListTween;
		}
	}

	private GameObject achievementNoticeObj
	{
		get
		{
			if (_achievementNoticeObj == null)
			{
				Transform transform = base.transform.Find("AchievementNotice");
				if (transform != null)
				{
					_achievementNoticeObj = transform.gameObject;
				}
			}
			return _achievementNoticeObj;
		}
	}

	private UILabel achievementInfoLabel
	{
		get
		{
			if (_achievementInfoLabel == null)
			{
				Transform transform = base.transform.Find("AchievementNotice/LabelAchievementInfo");
				if (transform != null)
				{
					_achievementInfoLabel = transform.GetComponent<UILabel>();
				}
			}
			return _achievementInfoLabel;
		}
	}

	private UISprite achievementIconSprite
	{
		get
		{
			if (_achievementIconSprite == null)
			{
				Transform transform = base.transform.Find("AchievementNotice/Iconbox/Icon");
				if (transform != null)
				{
					_achievementIconSprite = transform.GetComponent<UISprite>();
				}
			}
			return _achievementIconSprite;
		}
	}

	private GameObject menuBtnObj
	{
		get
		{
			if (_menuBtnObj == null)
			{
				Transform transform = base.transform.Find("TopButton/Sub/ButtonMenu");
				if (transform != null)
				{
					_menuBtnObj = transform.gameObject;
				}
			}
			return _menuBtnObj;
		}
	}

	private GameObject backBtnObj
	{
		get
		{
			if (_backBtnObj == null)
			{
				Transform transform = base.transform.Find("TopButton/Sub/ButtonBack");
				if (transform != null)
				{
					_backBtnObj = transform.gameObject;
				}
			}
			return _backBtnObj;
		}
	}

	private GameObject optionBtnObj
	{
		get
		{
			if (_optionBtnObj == null)
			{
				Transform transform = base.transform.Find("LeftButton/ButtonOption");
				if (transform != null)
				{
					_optionBtnObj = transform.gameObject;
				}
			}
			return _optionBtnObj;
		}
	}

	private GameObject homeBtnObj
	{
		get
		{
			if (_homeBtnObj == null)
			{
				Transform transform = base.transform.Find("TopButton/Home");
				if (transform != null)
				{
					_homeBtnObj = transform.gameObject;
				}
			}
			return _homeBtnObj;
		}
	}

	private GameObject bannerObj
	{
		get
		{
			if (_bannerObj == null)
			{
				Transform transform = base.transform.Find("TopUi/Banner");
				if (transform != null)
				{
					_bannerObj = transform.gameObject;
				}
			}
			return _bannerObj;
		}
	}

	private GameObject rotationBtnObj
	{
		get
		{
			if (_rotationBtnObj == null)
			{
				Transform transform = base.transform.Find("LeftButton/BtnRotation");
				if (transform != null)
				{
					_rotationBtnObj = transform.gameObject;
				}
			}
			return _rotationBtnObj;
		}
	}

	private GameObject screenShotBtnObj
	{
		get
		{
			if (_screenShotBtnObj == null)
			{
				Transform transform = base.transform.Find("LeftButton/ButtonScreenShot");
				if (transform != null)
				{
					_screenShotBtnObj = transform.gameObject;
				}
			}
			return _screenShotBtnObj;
		}
	}

	private GameObject recodeBtnObj
	{
		get
		{
			if (_recodeBtnObj == null)
			{
				Transform transform = base.transform.Find("LeftButton/ButtonRecode");
				if (transform != null)
				{
					_recodeBtnObj = transform.gameObject;
				}
			}
			return _recodeBtnObj;
		}
	}

	private GameObject socialBtnObj
	{
		get
		{
			if (_socialBtnObj == null)
			{
				Transform transform = base.transform.Find("LeftButton/ButtonSocial");
				if (transform != null)
				{
					_socialBtnObj = transform.gameObject;
				}
			}
			return _socialBtnObj;
		}
	}

	private GameObject eventBuffBtnObj
	{
		get
		{
			if (_eventBuffBtnObj == null)
			{
				Transform transform = base.transform.Find("TopUi/ButtonEventBuff");
				if (transform != null)
				{
					_eventBuffBtnObj = transform.gameObject;
				}
			}
			return _eventBuffBtnObj;
		}
	}

	private GameObject packageShopBtnObj
	{
		get
		{
			if (_packageShopBtnObj == null)
			{
				Transform transform = base.transform.Find("LeftButton/ButtonPackageShop");
				if (transform != null)
				{
					_packageShopBtnObj = transform.gameObject;
				}
			}
			return _packageShopBtnObj;
		}
	}

	private UISprite rotationSprite
	{
		get
		{
			if (_rotationSprite == null)
			{
				Transform transform = base.transform.Find("LeftButton/BtnRotation/RotationIcon");
				if (transform != null)
				{
					_rotationSprite = transform.GetComponent<UISprite>();
				}
			}
			return _rotationSprite;
		}
	}

	public GameObject buttonPeriodShopObj
	{
		get
		{
			if (_buttonPeriodShopObj == null)
			{
				_buttonPeriodShopObj = base.transform.Find("LeftButton/ButtonPeriodShop").gameObject;
			}
			return _buttonPeriodShopObj;
		}
	}

	public GameObject buttonRequestJobObj
	{
		get
		{
			if (_buttonRequestJobObj == null)
			{
				_buttonRequestJobObj = base.transform.Find("TopButton/Home/ButtonRequestJob").gameObject;
			}
			return _buttonRequestJobObj;
		}
	}

	public GameObject buttonChangeAccountNameObj
	{
		get
		{
			if (_buttonChangeAccountNameObj == null)
			{
				_buttonChangeAccountNameObj = base.transform.Find("TopUi/AccountInfo/BtnChangeAccountName").gameObject;
			}
			return _buttonChangeAccountNameObj;
		}
	}

	public GameObject buttonLevelUpPackageObj
	{
		get
		{
			if (_buttonLevelUpPackageObj == null)
			{
				_buttonLevelUpPackageObj = base.transform.Find("LeftButton/ButtonLevelUp").gameObject;
			}
			return _buttonLevelUpPackageObj;
		}
	}

	public GameObject buttonLoginPackageObj
	{
		get
		{
			if (_buttonLoginPackageObj == null)
			{
				_buttonLoginPackageObj = base.transform.Find("LeftButton/ButtonLogin").gameObject;
			}
			return _buttonLoginPackageObj;
		}
	}

	/// <summary>
	/// Handlers are appended to existing onClick lists. Some are bound by method name with a
	/// target, which is needed where a parameter must be attached later. Some buttons get a new
	/// list when theirs is null. Others are wired only if their list already exists.
	/// </summary>
	private void Awake()
	{
		if (achievementNoticeObj != null)
		{
			UIButton component = achievementNoticeObj.GetComponent<UIButton>();
			component.onClick.Add(new EventDelegate(this, "OnShowAchiementWindow"));
		}
		Transform transform = base.transform.Find("TopButton/Home/BtnNestWaitingRoom");
		if (transform != null)
		{
			UIButton component2 = transform.GetComponent<UIButton>();
			component2.onClick.Add(new EventDelegate(this, "OnBtnNestWaitingRoomPopup"));
		}
		Transform transform2 = base.transform.Find("RightButton/MainbuttonList/MainButtonDeco");
		if (transform2 != null)
		{
			UIButton component3 = transform2.GetComponent<UIButton>();
			component3.onClick.Add(new EventDelegate(this, "OnBtnMenuOnOff"));
		}
		// The flag is cleared before the simulated click so the character button is pressed once.
		// That button is found by global name, not under this HUD.
		if (GameManager.instance.isCharacterSelectionMode)
		{
			GameManager.instance.isCharacterSelectionMode = false;
			GameObject gameObject = GameObject.Find("Button_Charactar");
			if (gameObject != null)
			{
				UIButton component4 = gameObject.GetComponent<UIButton>();
				component4.SendMessage("OnClick");
			}
		}
		UIButton component5 = base.transform.Find("TopButton/Home/ButtonGift").GetComponent<UIButton>();
		if (component5 != null)
		{
			EventDelegate item = new EventDelegate(OnGiftMenu);
			component5.onClick.Add(item);
		}
		UIButton component6 = base.transform.Find("TopButton/Home/ButtonDailyMission").GetComponent<UIButton>();
		if (component6 != null)
		{
			EventDelegate item2 = new EventDelegate(OnClickDailyMission);
			component6.onClick.Add(item2);
		}
		UIButton component7 = base.transform.Find("TopButton/Home/ButtonRanking").GetComponent<UIButton>();
		if (component7 != null)
		{
			EventDelegate item3 = new EventDelegate(OnShowRanking);
			component7.onClick.Add(item3);
		}
		if (achievementButtonObj != null)
		{
			UIButton component8 = achievementButtonObj.GetComponent<UIButton>();
			EventDelegate item4 = new EventDelegate(OnClickAchieveMent);
			component8.onClick.Add(item4);
		}
		if (eventButtonObj != null)
		{
			UIButton component9 = eventButtonObj.GetComponent<UIButton>();
			if (component9.onClick == null)
			{
				component9.onClick = new List<EventDelegate>();
			}
			component9.onClick.Add(new EventDelegate(OnClickEvent));
		}
		if (eventBuffBtnObj != null)
		{
			UIButton component10 = eventBuffBtnObj.GetComponent<UIButton>();
			if (component10.onClick == null)
			{
				component10.onClick = new List<EventDelegate>();
			}
			component10.onClick.Add(new EventDelegate(OnClickEventBuff));
		}
		UIButton component11 = base.transform.Find("TopButton/Home/ButtonAttendance").GetComponent<UIButton>();
		if ((bool)component11)
		{
			if (component11.onClick == null)
			{
				component11.onClick = new List<EventDelegate>();
			}
			component11.onClick.Add(new EventDelegate(this, "OnShowAttendance"));
		}
		UIButton component12 = base.transform.Find("LeftButton/ButtonPeriodShop").GetComponent<UIButton>();
		if ((bool)component12)
		{
			if (component12.onClick == null)
			{
				component12.onClick = new List<EventDelegate>();
			}
			component12.onClick.Add(new EventDelegate(this, "OnShowPeriodShop"));
		}
		UIButton component13 = base.transform.Find("TopButton/Home/ButtonRequestJob").GetComponent<UIButton>();
		if ((bool)component13)
		{
			if (component13.onClick == null)
			{
				component13.onClick = new List<EventDelegate>();
			}
			component13.onClick.Add(new EventDelegate(this, "OnShowRequestJob"));
		}
		// From here the rotation, option, record and name-change buttons are wired only when their
		// onClick list already exists. A null list leaves the button without a handler.
		UIButton component14 = rotationBtnObj.GetComponent<UIButton>();
		if ((bool)component14 && component14.onClick != null)
		{
			component14.onClick.Add(new EventDelegate(this, "ChangeRotationLock"));
		}
		UIButton component15 = optionBtnObj.GetComponent<UIButton>();
		if ((bool)component15 && component15.onClick != null)
		{
			component15.onClick.Add(new EventDelegate(this, "OnOption"));
		}
		UIButton component16 = recodeBtnObj.GetComponent<UIButton>();
		if ((bool)component16 && component16.onClick != null)
		{
			component16.onClick.Add(new EventDelegate(this, "OnShowSocialVideoCaptureOverlay"));
		}
		UIButton component17 = buttonChangeAccountNameObj.GetComponent<UIButton>();
		if ((bool)component17 && component17.onClick != null)
		{
			component17.onClick.Add(new EventDelegate(this, "OnShowChangeAccountName"));
		}
		Transform transform3 = base.transform.Find("LeftButton/ButtonSocial");
		if (transform3 != null)
		{
			UIButton component18 = transform3.GetComponent<UIButton>();
			if ((bool)component18 && component18.onClick != null)
			{
				component18.onClick.Add(new EventDelegate(this, "OnClickSocialBtn"));
			}
			UISprite component19 = transform3.GetComponent<UISprite>();
			component19.spriteName = "btn_socialAOS";
		}
		// Wires the achievement and leaderboard sub-buttons of the social button. Each finish
		// delegate passes its own tween as parameter 0, so OnSocialBtnTweenFinish knows which
		// object to hide.
		if (_socialTweenPos == null)
		{
			_socialTweenPos = new TweenPosition[2];
			Transform transform4 = base.transform.Find("LeftButton/ButtonSocial/ButtonBox/ButtonAchievement");
			Transform transform5 = base.transform.Find("LeftButton/ButtonSocial/ButtonBox/ButtonLeaderBorad");
			_socialTweenPos[0] = transform4.GetComponent<TweenPosition>();
			_socialTweenPos[1] = transform5.GetComponent<TweenPosition>();
			EventDelegate eventDelegate = new EventDelegate(this, "OnSocialBtnTweenFinish");
			eventDelegate.parameters[0] = new EventDelegate.Parameter(_socialTweenPos[0]);
			_socialTweenPos[0].AddOnFinished(eventDelegate);
			EventDelegate eventDelegate2 = new EventDelegate(this, "OnSocialBtnTweenFinish");
			eventDelegate2.parameters[0] = new EventDelegate.Parameter(_socialTweenPos[1]);
			_socialTweenPos[1].AddOnFinished(eventDelegate2);
			UIButton component20 = transform4.GetComponent<UIButton>();
			if (component20.onClick != null)
			{
				component20.onClick.Add(new EventDelegate(this, "OnShowSocialAchievementsUI"));
			}
			UIButton component21 = transform5.GetComponent<UIButton>();
			if (component21.onClick != null)
			{
				component21.onClick.Add(new EventDelegate(this, "OnShowSocialLeaderboardUI"));
			}
		}
		// The notice stays hidden until UpdateShowAchievementNotice finds a completed achievement
		// in the queue.
		achievementNoticeObj.SetActive(false);
		if (NavigatorManager.Instance != null)
		{
			NavigatorManager.Instance.CheckEtcItemList();
		}
		// Shows the main menu group and refreshes its marks. The rotation icon is also synced with
		// the current lock state.
		MainMenuButtonGroup window = WindowManager.instance.GetWindow<MainMenuButtonGroup>();
		window.gameObject.SetActive(true);
		window.UpdateNavigatorIcon();
		SetRotationLockButton();
		recodeBtnObj.SetActive(true);
	}

	public void OnOption()
	{
		if (GameManager.instance.villageController != null)
		{
			GameManager.instance.villageController.gameInputManager.ReleaseAll();
		}
		WindowOptionMenu window = WindowManager.instance.GetWindow<WindowOptionMenu>();
		window.InitOptionWindow();
		window.SetWindowActive(true);
	}

	public void SetRotationLockButton()
	{
		if (RotationManager.Instance.isLockRotation)
		{
			rotationSprite.spriteName = "icon_lock_rotation";
		}
		else
		{
			rotationSprite.spriteName = "icon_rotation";
		}
	}

	/// <summary>
	/// Toggles between auto-rotation and locking the current orientation, then updates the icon to
	/// match the new state.
	/// </summary>
	public void ChangeRotationLock()
	{
		if (RotationManager.Instance.isLockRotation)
		{
			RotationManager.Instance.SetAutoRotation();
		}
		else
		{
			RotationManager.Instance.LockCurrentRotationSavePref();
		}
		SetRotationLockButton();
	}

	/// <summary>
	/// Worked example: with the list open, the lock becomes false and the close request goes
	/// through, unless activePopupWindow is set. With it closed, the lock becomes true and the list
	/// opens, so popup closes cannot shut it.
	/// </summary>
	public void OnBtnMenuOnOff()
	{
		mainMenuHideLock = !_IsMainButtonOpen;
		SetMainMenuOnOff(!_IsMainButtonOpen);
	}

	/// <summary>
	/// Opening is never refused. A close is ignored while the player's lock or a popup flag is set,
	/// and _IsMainButtonOpen then keeps its old value.
	/// </summary>
	public void SetMainMenuOnOff(bool openState)
	{
		if (mainMenuHideLock && !openState)
		{
			return;
		}
		if (activePopupWindow && !openState)
		{
			return;
		}
		_IsMainButtonOpen = openState;
		mainButtonListTween.Play(_IsMainButtonOpen);
	}

	/// <summary>
	/// From here, most handlers skip the click while a tutorial widget is active. They then release
	/// input held by the village controller's gameInputManager before showing their window.
	/// </summary>
	public void OnBtnNestWaitingRoomPopup()
	{
		if (!GameManager.instance.IsTutorialWidgetActive())
		{
			if (GameManager.instance.villageController != null)
			{
				GameManager.instance.villageController.gameInputManager.ReleaseAll();
			}
			PopupManager.instance.windowMergedWaitingRoom.ShowAsMerged();
		}
	}

	/// <summary>
	/// Builds the banner, sets the period shop button, and runs a first event-buff check before the
	/// first Update.
	/// </summary>
	private void Start()
	{
		RefreshBanner();
		UpdatePeriodShop();
		UpdateEventBuff();
	}

	private void Update()
	{
		UpdateAchievementNotice();
		UpdateBannerChange();
		UpdateEventBuff();
		UpdateRequestJobNavi();
	}

	public void OnChallenge()
	{
		WindowManager.instance.PushWindow<WindowChallenge>();
	}

	/// <summary>
	/// Worked example: with needToOpenPrevQuest true and LastPlayQuest holding a parsable ID, the
	/// quest is looked up. If its chapter is found and not LOCKED, and no chapter-open effect data
	/// is pending, the jump to that chapter starts. Any other outcome opens the world map and
	/// deletes the key so it is not tried again. The direct world-map return above keeps the key.
	/// </summary>
	public void OnQuestMenu(bool ignorePreviousQuest, bool needToOpenPrevQuest)
	{
		if (m_bDoingGotoChapter)
		{
			return;
		}
		if (!needToOpenPrevQuest || ignorePreviousQuest)
		{
			WindowManager.instance.PushWindow<WindowWorldMap>();
			return;
		}
		string @string = PlayerPrefs.GetString("LastPlayQuest", string.Empty);
		if (!string.IsNullOrEmpty(@string))
		{
			int result = 0;
			if (int.TryParse(@string, out result))
			{
				QuestInfo questInfo = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(result);
				if (questInfo != null)
				{
					QuestTable.ChapterData currentChapterDataFromChapterID = QuestManager.instance.GetCurrentChapterDataFromChapterID(questInfo.chapterID);
					QuestTable.ChapterData questTable = TableManager.instance.GetTable<QuestTable>().LoadChapterOpenEffectData();
					if (questTable == null && currentChapterDataFromChapterID != null && currentChapterDataFromChapterID.chapterProcess != QuestProcess.LOCKED)
					{
						// StartCoroutine runs GotoChapter only up to its first yield, the fade.
						// The flag set on the next line is therefore cleared after the fade, not
						// before it is set.
						StartCoroutine(GotoChapter(result));
						m_bDoingGotoChapter = true;
						return;
					}
				}
			}
		}
		WindowManager.instance.PushWindow<WindowWorldMap>();
		PlayerPrefs.DeleteKey("LastPlayQuest");
	}

	/// <summary>
	/// The static WindowStage fields are written before GotoWindow, so the stage window opens on
	/// the stored quest's chapter and area. The guard flag is cleared even when the quest is no
	/// longer in the table.
	/// </summary>
	private IEnumerator GotoChapter(int questId)
	{
		yield return Overlay.instance.FadeOut(0.5f);
		QuestInfo qi = TableManager.instance.GetTable<QuestTable>().GetQuestInfo(questId);
		if (qi != null)
		{
			QuestManager.instance.currentQuestCategory = qi.category;
			WindowStage.IsFadeInEffect = true;
			WindowStage.SelectChapterID = qi.chapterID;
			WindowStage.OverrideFocusLastArea = qi.areaID;
			WindowStage window = WindowManager.instance.GotoWindow<WindowStage>();
		}
		m_bDoingGotoChapter = false;
	}

	public void OnGiftMenu()
	{
		if (!GameManager.instance.IsTutorialWidgetActive())
		{
			if (GameManager.instance.villageController != null)
			{
				GameManager.instance.villageController.gameInputManager.ReleaseAll();
			}
			WindowGift window = WindowManager.instance.GetWindow<WindowGift>();
			window.SetWindowActive(true);
		}
	}

	public void OnClickDailyMission()
	{
		if (!GameManager.instance.IsTutorialWidgetActive())
		{
			if (GameManager.instance.villageController != null)
			{
				GameManager.instance.villageController.gameInputManager.ReleaseAll();
			}
			WindowDailyMission window = WindowManager.instance.GetWindow<WindowDailyMission>();
			window.InitDailyMissions();
			window.SetWindowActive(true);
		}
	}

	public void OnClickAchieveMent()
	{
		if (!GameManager.instance.IsTutorialWidgetActive())
		{
			WindowManager.instance.PushWindow<WindowAchievement>();
		}
	}

	public void OnClickEvent()
	{
		if (!GameManager.instance.IsTutorialWidgetActive())
		{
			if (GameManager.instance.villageController != null)
			{
				GameManager.instance.villageController.gameInputManager.ReleaseAll();
			}
			WindowEvent window = WindowManager.instance.GetWindow<WindowEvent>();
			window.SetWindowActive(true);
			// The window is activated before InitEvent, the reverse of the daily mission handler,
			// which initialises first.
			window.InitEvent();
		}
	}

	public void MainMenuUpdateButtonState()
	{
		if (mainMenuScrollView != null)
		{
			mainMenuScrollView.UpdateButtonState();
		}
	}

	public void OnShowRanking()
	{
		WindowRanking windowRanking = WindowManager.instance.PushWindow<WindowRanking>();
		windowRanking.ShowCharacterRanking();
	}

	public void OnCashShop()
	{
		if (GameManager.instance.villageController != null)
		{
			GameManager.instance.villageController.gameInputManager.ReleaseAll();
		}
		WindowCashShop window = WindowManager.instance.GetWindow<WindowCashShop>();
		window.ShowDiaPopup();
	}

	public void OnShowAttendance()
	{
		if (!GameManager.instance.IsTutorialWidgetActive())
		{
			if (GameManager.instance.villageController != null)
			{
				GameManager.instance.villageController.gameInputManager.ReleaseAll();
			}
			WindowAttendance window = WindowManager.instance.GetWindow<WindowAttendance>();
			window.Show();
		}
	}

	/// <summary>
	/// Without a login reward record, the cash shop opens at the login package page, chosen through
	/// the static ReservedPageTypeString. Otherwise the login package window opens. This handler
	/// has no tutorial check, unlike the level-up variant.
	/// </summary>
	public void OnShowLoginPackage()
	{
		if (GameManager.instance.villageController != null)
		{
			GameManager.instance.villageController.gameInputManager.ReleaseAll();
		}
		if (GameManager.instance.playerData.packageReward.LoginReward == null)
		{
			PackageShop.ReservedPageTypeString = PACKAGE_TYPE.LoginPackage.ToString();
			WindowCashShop window = WindowManager.instance.GetWindow<WindowCashShop>();
			window.ShowPackagePopup();
		}
		else
		{
			WindowLoginPackage window2 = WindowManager.instance.GetWindow<WindowLoginPackage>();
			window2.SetWindowActive(true);
		}
	}

	public void OnShowLevelUpPackage()
	{
		if (!GameManager.instance.IsTutorialWidgetActive())
		{
			if (GameManager.instance.villageController != null)
			{
				GameManager.instance.villageController.gameInputManager.ReleaseAll();
			}
			if (GameManager.instance.playerData.packageReward.LevelReward == null)
			{
				PackageShop.ReservedPageTypeString = PACKAGE_TYPE.LevelupPackage.ToString();
				WindowCashShop window = WindowManager.instance.GetWindow<WindowCashShop>();
				window.ShowPackagePopup();
			}
			else
			{
				WindowLevelUpPackage window2 = WindowManager.instance.GetWindow<WindowLevelUpPackage>();
				window2.SetWindowActive(true);
			}
		}
	}

	/// <summary>
	/// The click is also ignored while the period shop button is hidden, which UpdatePeriodShop
	/// does outside the sale period.
	/// </summary>
	public void OnShowPeriodShop()
	{
		if (GameManager.instance.IsTutorialWidgetActive() || !buttonPeriodShopObj.activeSelf)
		{
			return;
		}
		if (GameManager.instance.villageController != null)
		{
			GameManager.instance.villageController.gameInputManager.ReleaseAll();
		}
		WindowManager.instance.PushWindow<WindowPeriodShop>();
	}

	public void OnShowRequestJob()
	{
		if (!GameManager.instance.IsTutorialWidgetActive())
		{
			if (GameManager.instance.villageController != null)
			{
				GameManager.instance.villageController.gameInputManager.ReleaseAll();
			}
			WindowRequestJob windowRequestJob = WindowManager.instance.PushWindow<WindowRequestJob>();
			windowRequestJob.Init();
		}
	}

	/// <summary>
	/// Opening activates both sub-buttons before they play forward. Closing plays them in reverse
	/// and leaves them active until OnSocialBtnTweenFinish hides them.
	/// </summary>
	public void OnClickSocialBtn()
	{
		_isSocialBtnOpen = !_isSocialBtnOpen;
		for (int i = 0; i < _socialTweenPos.Length; i++)
		{
			if (_isSocialBtnOpen)
			{
				_socialTweenPos[i].gameObject.SetActive(true);
			}
			_socialTweenPos[i].Play(_isSocialBtnOpen);
		}
	}

	/// <summary>
	/// An empty page string clears any page reserved by the package handlers, so the package popup
	/// opens at its default page.
	/// </summary>
	public void OnShowPackageShop()
	{
		WindowCashShop window = WindowManager.instance.GetWindow<WindowCashShop>();
		PackageShop.ReservedPageTypeString = string.Empty;
		window.ShowPackagePopup();
	}

	public void OnShowSocialAchievementsUI()
	{
		SocialApiManager.Instance.ShowAchievementsUI();
	}

	public void OnShowSocialLeaderboardUI()
	{
		SocialApiManager.Instance.ShowLeaderboardUI();
	}

	public void OnShowSocialVideoCaptureOverlay()
	{
		SocialApiManager.Instance.ShowVideoCaptureOverlay();
	}

	/// <summary>
	/// Runs after either direction finishes. Hiding happens only if the social group ended closed,
	/// so a forward finish leaves the buttons visible.
	/// </summary>
	public void OnSocialBtnTweenFinish(TweenPosition tweenPos)
	{
		if (!_isSocialBtnOpen)
		{
			tweenPos.gameObject.SetActive(false);
		}
	}

	public void OnShowChangeAccountName()
	{
		if (!GameManager.instance.IsTutorialWidgetActive())
		{
			if (GameManager.instance.villageController != null)
			{
				GameManager.instance.villageController.gameInputManager.ReleaseAll();
			}
			WindowChangeAccountName window = WindowManager.instance.GetWindow<WindowChangeAccountName>();
			window.SetWindowActive(true);
		}
	}

	public void RefreshNewItemCountOnButtonsAll()
	{
		RefreshNewItemCountOnButton_DailyMission();
		RefreshNewItemCountOnButton_Gift();
	}

	/// <summary>
	/// The badge shows normal plus final daily mission rewards. Example: 2 + 1 gives "3".
	/// </summary>
	public void RefreshNewItemCountOnButton_DailyMission()
	{
		int playerActiveDailyMissionRewardCount = GameManager.instance.playerData.GetPlayerActiveDailyMissionRewardCount();
		playerActiveDailyMissionRewardCount += GameManager.instance.playerData.GetPlayerActiveDailyFinalMissionRewardCount();
		Transform transform = base.transform.Find("TopButton/Home/ButtonDailyMission/CountIcon");
		SetNewItemCountLabel(transform.gameObject, playerActiveDailyMissionRewardCount);
	}

	public void RefreshNewItemCountOnButton_AchievementMission()
	{
		GameObject gameObject = _achievementButtonObj.transform.Find("CountIcon").gameObject;
		gameObject.SetActive(NavigatorManager.Instance.CheckNavigator(NavigatorManager.NAVIGATOR_TYPE.ACHIEVEMENT));
	}

	public void RefreshNewItemCountOnButton_Gift()
	{
		// The gift badge shows how many mails the player holds.
		int count = GameManager.instance.playerData.mailDataList.Count;
		Transform transform = base.transform.Find("TopButton/Home/ButtonGift/CountIcon");
		SetNewItemCountLabel(transform.gameObject, count);
	}

	/// <summary>
	/// The label is searched among inactive children too, because the badge object may be hidden
	/// when this runs. Counts of 0 or below hide the badge and leave the old text in place.
	/// </summary>
	private void SetNewItemCountLabel(GameObject countObj, int cnt)
	{
		UILabel componentInChildren = countObj.transform.GetComponentInChildren<UILabel>(true);
		if (cnt > 0)
		{
			if (componentInChildren != null)
			{
				componentInChildren.text = cnt.ToString();
			}
			if (!countObj.activeSelf)
			{
				countObj.SetActive(true);
			}
		}
		else
		{
			countObj.SetActive(false);
		}
	}

	public void SetNavigatorGift(bool isActive)
	{
		giftCountObject.gameObject.SetActive(isActive);
	}

	/// <summary>
	/// Moves the scroll view by the difference from its current local position to (-200, 90 ×
	/// itemIndex). Example: at (-200, 30) with index 2, the offset is (0, 150), ending at (-200,
	/// 180).
	/// </summary>
	public void ShowMenuScrollViewItem(int itemIndex)
	{
		Vector3 vector = new Vector3(-200f, 0f, 0f) - menuUIScrollView.transform.localPosition;
		vector += new Vector3(0f, 90f * (float)itemIndex);
		menuUIScrollView.MoveRelative(vector);
	}

	/// <summary>
	/// Retraction is checked before showing. Because each step returns early on the opposite queue
	/// state, only one of them counts the timer down in a frame.
	/// </summary>
	private void UpdateAchievementNotice()
	{
		UpdateDisableAchievementNotice();
		UpdateShowAchievementNotice();
	}

	/// <summary>
	/// The queue is read from its end, so the newest completed achievement is shown first. While
	/// IDs remain, one is popped every 1.5 s. If either table lookup fails, the ID is still
	/// consumed and the 1.5 s wait restarted, and the label keeps its previous text.
	/// </summary>
	private void UpdateShowAchievementNotice()
	{
		if (GameManager.instance.playerData == null || GameManager.instance.playerData.complateAchievementIDList.Count == 0)
		{
			return;
		}
		if (_achievementNoticeTime <= 0f)
		{
			_isAchievementDisable = true;
			achievementNoticeObj.SetActive(true);
			_achievementNoticeTime = 1.5f;
			int index = GameManager.instance.playerData.complateAchievementIDList.Count - 1;
			_achievementID = GameManager.instance.playerData.complateAchievementIDList[index];
			GameManager.instance.playerData.complateAchievementIDList.RemoveAt(index);
			AchievementDataInfo achievementData = TableManager.instance.GetTable<AchievementTable>().GetAchievementData(_achievementID);
			if (achievementData == null)
			{
				return;
			}
			AchievementIconInfo achievementIconInfo = TableManager.instance.GetTable<AchievementTable>().GetAchievementIconInfo(achievementData.achievementGroupType, achievementData.groupId);
			if (achievementIconInfo == null)
			{
				return;
			}
			// The phase text is the formatted GameUI_Common_Phase string filled with the grade. It
			// is appended after the achievement name with a space.
			string wideText = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Phase"), achievementData.grade);
			achievementInfoLabel.text = string.Format("{0} {1}", TableManager.instance.GetStringData(achievementIconInfo.achievementNameId), wideText);
			achievementIconSprite.spriteName = achievementIconInfo.iconName;
			TweenPosition component = achievementNoticeObj.GetComponent<TweenPosition>();
			TweenAlpha component2 = achievementNoticeObj.GetComponent<TweenAlpha>();
			// A positive amountPerDelta means the tween last ran forward, so it is rewound to
			// replay from the start. After a reverse, PlayForward turns around from where it is.
			if (component.amountPerDelta > 0f)
			{
				component.ResetToBeginning();
			}
			if (component2.amountPerDelta > 0f)
			{
				component2.ResetToBeginning();
			}
			component.PlayForward();
			component2.PlayForward();
		}
		_achievementNoticeTime -= Time.deltaTime;
	}

	/// <summary>
	/// Once the queue is empty, this waits for the rest of the 1.5 s countdown left by the last
	/// notice, then plays both tweens in reverse. Example: the last notice is shown, and 1.5 s
	/// later it slides back.
	/// </summary>
	private void UpdateDisableAchievementNotice()
	{
		if (GameManager.instance.playerData == null || GameManager.instance.playerData.complateAchievementIDList.Count != 0 || !_isAchievementDisable)
		{
			return;
		}
		if (_achievementNoticeTime <= 0f)
		{
			TweenPosition component = achievementNoticeObj.GetComponent<TweenPosition>();
			TweenAlpha component2 = achievementNoticeObj.GetComponent<TweenAlpha>();
			component.PlayReverse();
			component2.PlayReverse();
			_isAchievementDisable = false;
		}
		_achievementNoticeTime -= Time.deltaTime;
	}

	/// <summary>
	/// Hides the notice only after a retract has cleared _isAchievementDisable. A finish while a
	/// notice is showing leaves it visible.
	/// </summary>
	public void OnFinishedAchievementNotice()
	{
		if (!_isAchievementDisable)
		{
			achievementNoticeObj.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Does nothing during directing. If no achievement window is in the stack, its category is set
	/// from the last shown achievement and the window is pushed. If one exists but is inactive,
	/// only its category is set. If it is already active, nothing changes.
	/// </summary>
	public void OnShowAchiementWindow()
	{
		if (UIHelper.instance.isPlayingDirecting)
		{
			return;
		}
		WindowAchievement windowAchievement = WindowManager.instance.PeekWindow<WindowAchievement>();
		AchievementDataInfo achievementData;
		if (windowAchievement == null)
		{
			windowAchievement = WindowManager.instance.GetWindow<WindowAchievement>();
			achievementData = TableManager.instance.GetTable<AchievementTable>().GetAchievementData(_achievementID);
			if (achievementData != null)
			{
				windowAchievement.SetCategory(achievementData.achievementGroupType);
			}
			WindowManager.instance.PushWindow<WindowAchievement>();
		}
		else
		{
			if (windowAchievement.IsWindowActive())
			{
				return;
			}
			achievementData = TableManager.instance.GetTable<AchievementTable>().GetAchievementData(_achievementID);
			if (achievementData != null)
			{
				windowAchievement.SetCategory(achievementData.achievementGroupType);
			}
		}
	}

	/// <summary>
	/// topBtnHud creates and initialises the TopButtonHud on first access if the node lacks one.
	/// </summary>
	public void SetVisibleBackButton(bool isActive)
	{
		topBtnHud.SetVisibleBackButton(isActive);
	}

	/// <summary>
	/// Needs _bannerRootTransform, which RefreshBanner fills in Start. Off the home screen, event
	/// buff polling stops and its button is hidden. Returning home resumes polling from the timer
	/// value it had.
	/// </summary>
	public void UpdateHomeUI(bool isHome)
	{
		if (isHome)
		{
			topBtnHud.SetHomeButtonGroup();
		}
		else
		{
			topBtnHud.SetSubButtonGroup();
		}
		_bannerRootTransform.gameObject.SetActive(isHome);
		villageDialog.UpdateTopObj(isHome);
		rightButtonObject.SetActive(isHome);
		leftButtonObject.SetActive(isHome);
		_isUpdateEventBuffTime = isHome;
		if (!isHome)
		{
			eventBuffBtnObj.SetActive(false);
		}
		WindowChat windowChat = WindowManager.instance.PeekWindow<WindowChat>();
		if (windowChat != null)
		{
			windowChat.UpdateTalkWindowPosition();
		}
	}

	/// <summary>
	/// Hides every direct child of WindowList. Their own contents are left as they are.
	/// </summary>
	public void OnHome()
	{
		Transform transform = base.transform.Find("WindowList");
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			child.gameObject.SetActive(false);
		}
	}

	public void UpdateAccountInfo()
	{
		if (villageDialog == null)
		{
			return;
		}
		villageDialog.UpdateInfo();
	}

	public void UpdateAccountName()
	{
		if (villageDialog == null)
		{
			return;
		}
		villageDialog.UpdateAccountName();
	}

	/// <summary>
	/// Only acts on the home screen. A transform without a TweenPosition gets a 0.2 s one-shot
	/// tween from local zero to 952 units right. A transform that already has one keeps its own
	/// from/to, such as those set in OnOrientationChanged. Forward hides, reverse brings the
	/// element back, and chat is hidden while the menu is.
	/// </summary>
	public void HideMainMenu(bool hide)
	{
		if (!WindowManager.instance.IsHome())
		{
			return;
		}
		if (_hideTransformList == null)
		{
			_hideTransformList = new List<Transform>();
			_hideTransformList.Add(WindowManager.instance.GetWindow<MainMenuButtonGroup>().transform);
			_hideTransformList.Add(base.transform.Find("TopUi"));
			_hideTransformList.Add(base.transform.Find("TopButton"));
			_hideTransformList.Add(base.transform.Find("LeftButton"));
			_hideTransformList.Add(base.transform.Find("RightButton"));
		}
		int i = 0;
		TweenPosition tweenPosition;
		for (; i < _hideTransformList.Count; i++)
		{
			tweenPosition = _hideTransformList[i].GetComponent<TweenPosition>();
			if (tweenPosition == null)
			{
				tweenPosition = _hideTransformList[i].gameObject.AddComponent<TweenPosition>();
				tweenPosition.style = UITweener.Style.Once;
				tweenPosition.duration = 0.2f;
				tweenPosition.from = Vector3.zero;
				tweenPosition.to = new Vector3(952f, 0f);
			}
			tweenPosition.enabled = true;
			if (hide)
			{
				tweenPosition.PlayForward();
			}
			else
			{
				tweenPosition.PlayReverse();
			}
		}
		WindowChat window = WindowManager.instance.GetWindow<WindowChat>();
		if (window != null)
		{
			window.SetActiveChattingWindow(!hide);
		}
	}

	public void ShowUI(bool show)
	{
		base.gameObject.SetActive(show);
		MainMenuButtonGroup window = WindowManager.instance.GetWindow<MainMenuButtonGroup>();
		if (window != null)
		{
			window.SetWindowActive(show);
		}
	}

	/// <summary>
	/// With show true, every child except the notice and the banner template is activated, and the
	/// left and right groups stay visible only on the home screen. With show false, the root stays
	/// active and only TopUi and the TopButton node remain. This depends on _topBtnHud having
	/// already been filled through topBtnHud.
	/// </summary>
	public void ShowUIWithoutTopAndBottomMenu(bool show)
	{
		base.gameObject.SetActive(show);
		if (show)
		{
			for (int i = 0; i < base.transform.childCount; i++)
			{
				if (!(base.transform.GetChild(i).gameObject == achievementNoticeObj) && !(base.transform.GetChild(i).gameObject == _bannerGridItemObject))
				{
					base.transform.GetChild(i).gameObject.SetActive(true);
					if (base.transform.GetChild(i).gameObject == rightButtonObject.gameObject)
					{
						base.transform.GetChild(i).gameObject.SetActive(WindowManager.instance.IsHome());
					}
					if (base.transform.GetChild(i).gameObject == leftButtonObject.gameObject)
					{
						base.transform.GetChild(i).gameObject.SetActive(WindowManager.instance.IsHome());
					}
				}
			}
			return;
		}
		// The root is turned back on here so the top elements stay visible even though show is
		// false.
		base.gameObject.SetActive(true);
		for (int j = 0; j < base.transform.childCount; j++)
		{
			if (base.transform.GetChild(j).gameObject == topUIObject)
			{
				base.transform.GetChild(j).gameObject.SetActive(true);
			}
			else if (base.transform.GetChild(j).gameObject == _topBtnHud.gameObject)
			{
				base.transform.GetChild(j).gameObject.SetActive(true);
			}
			else
			{
				base.transform.GetChild(j).gameObject.SetActive(false);
			}
		}
	}

	public void ShowUIWithoutTop(bool show)
	{
		ShowUIWithoutTopAndBottomMenu(show);
		MainMenuButtonGroup window = WindowManager.instance.GetWindow<MainMenuButtonGroup>();
		if (window != null)
		{
			window.SetWindowActive(show);
		}
	}

	public void SetActiveVillageUIObject(bool active)
	{
		if (topUIObject != null)
		{
			topUIObject.SetActive(active);
		}
	}

	public void UpdateNavigatorIcon()
	{
		NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.CHALLENGE, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, challengeButtonObj);
		NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.ACHIEVEMENT, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, achievementButtonObj);
		NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.EVENT, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, eventButtonObj);
		NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.REQUEST_JOB, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, buttonRequestJobObj);
	}

	public void SetCloseBtn()
	{
		if (packageShopBtnObj.activeSelf)
		{
			packageShopBtnObj.SetActive(false);
		}
		if (buttonLoginPackageObj.activeSelf)
		{
			buttonLoginPackageObj.SetActive(false);
		}
		if (buttonLevelUpPackageObj.activeSelf)
		{
			buttonLevelUpPackageObj.SetActive(false);
		}
	}

	/// <summary>
	/// Lays the left buttons out 70 units apart: option at 0, rotation at 70, screenshot at 140 and
	/// record at 210. Social follows at 280 when record is active, otherwise it takes 210. The
	/// period shop sits below at (20, -85).
	/// </summary>
	private void SetLeftButtonPosition()
	{
		optionBtnObj.transform.localPosition = new Vector3(0f, 0f);
		rotationBtnObj.transform.localPosition = new Vector3(70f, 0f);
		screenShotBtnObj.transform.localPosition = new Vector3(140f, 0f);
		int num = 210;
		recodeBtnObj.transform.localPosition = new Vector3(num, 0f);
		if (recodeBtnObj.activeSelf)
		{
			num += 70;
		}
		socialBtnObj.transform.localPosition = new Vector3(num, 0f);
		buttonPeriodShopObj.transform.localPosition = new Vector3(20f, -85f);
	}

	/// <summary>
	/// Each slide tween gets its current position as "from" and an off-screen offset as "to", so
	/// HideMainMenu and similar tweens slide elements out from wherever they now sit. Landscape
	/// moves the top parts up 300 and the left group 700 left. Portrait uses 800 and 600. The right
	/// group moves 600 right and the notice 120 up in both.
	/// </summary>
	public void OnOrientationChanged()
	{
		if (RotationManager.Instance.isLandscape)
		{
			topUIObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			TweenPosition component = topUIObject.GetComponent<TweenPosition>();
			component.from = new Vector3(0f, topUIObject.transform.localPosition.y, 0f);
			component.to = new Vector3(0f, topUIObject.transform.localPosition.y + 300f, 0f);
			topBtnHud.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			TweenPosition component2 = topBtnHud.GetComponent<TweenPosition>();
			component2.from = new Vector3(0f, topBtnHud.transform.localPosition.y, 0f);
			component2.to = new Vector3(0f, topBtnHud.transform.localPosition.y + 300f, 0f);
			rightButtonObject.transform.localScale = Vector3.one;
			rightButtonObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(600f, -85f);
			TweenPosition component3 = rightButtonObject.GetComponent<TweenPosition>();
			component3.from = new Vector3(rightButtonObject.transform.localPosition.x, rightButtonObject.transform.localPosition.y, 0f);
			component3.to = new Vector3(rightButtonObject.transform.localPosition.x + 600f, rightButtonObject.transform.localPosition.y, 0f);
			leftButtonObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-604f, 178f);
			TweenPosition component4 = leftButtonObject.GetComponent<TweenPosition>();
			component4.from = new Vector3(leftButtonObject.transform.localPosition.x, leftButtonObject.transform.localPosition.y, 0f);
			component4.to = new Vector3(leftButtonObject.transform.localPosition.x - 700f, leftButtonObject.transform.localPosition.y, 0f);
			SetLeftButtonPosition();
			bannerObj.transform.localScale = new Vector3(0.8f, 0.8f);
			bannerObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(464f, 165f);
			eventBuffBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 260f);
			backBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-587f, 330f);
			menuBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(587f, 330f);
			homeBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(435f, 326f);
			bottomBtnHud.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			achievementNoticeObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -425f);
			TweenPosition component5 = achievementNoticeObj.GetComponent<TweenPosition>();
			component5.from = new Vector3(0f, achievementNoticeObj.transform.localPosition.y, 0f);
			component5.to = new Vector3(0f, achievementNoticeObj.transform.localPosition.y + 120f, 0f);
		}
		else
		{
			// Portrait forces the main button list open. Opening is never refused by
			// SetMainMenuOnOff.
			SetMainMenuOnOff(true);
			topUIObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			TweenPosition component6 = topUIObject.GetComponent<TweenPosition>();
			component6.from = new Vector3(topUIObject.transform.localPosition.x, topUIObject.transform.localPosition.y, 0f);
			component6.to = new Vector3(topUIObject.transform.localPosition.x, topUIObject.transform.localPosition.y + 800f, 0f);
			topBtnHud.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			TweenPosition component7 = topBtnHud.GetComponent<TweenPosition>();
			component7.from = new Vector3(topBtnHud.transform.localPosition.x, topBtnHud.transform.localPosition.y, 0f);
			component7.to = new Vector3(topBtnHud.transform.localPosition.x, topBtnHud.transform.localPosition.y + 800f, 0f);
			rightButtonObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
			rightButtonObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(322f, -400f);
			TweenPosition component8 = rightButtonObject.GetComponent<TweenPosition>();
			component8.from = new Vector3(rightButtonObject.transform.localPosition.x, rightButtonObject.transform.localPosition.y, 0f);
			component8.to = new Vector3(rightButtonObject.transform.localPosition.x + 600f, rightButtonObject.transform.localPosition.y, 0f);
			leftButtonObject.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-317f, 300f);
			TweenPosition component9 = leftButtonObject.GetComponent<TweenPosition>();
			component9.from = new Vector3(leftButtonObject.transform.localPosition.x, leftButtonObject.transform.localPosition.y, 0f);
			component9.to = new Vector3(leftButtonObject.transform.localPosition.x - 600f, leftButtonObject.transform.localPosition.y, 0f);
			SetLeftButtonPosition();
			bannerObj.transform.localScale = Vector3.one;
			bannerObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 398f);
			eventBuffBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-260f, 112f);
			backBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-306f, 608f);
			menuBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(306f, 608f);
			homeBtnObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(165f, 609f);
			bottomBtnHud.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-317f, 598f);
			achievementNoticeObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -600f);
			TweenPosition component10 = achievementNoticeObj.GetComponent<TweenPosition>();
			component10.from = new Vector3(0f, achievementNoticeObj.transform.localPosition.y, 0f);
			component10.to = new Vector3(0f, achievementNoticeObj.transform.localPosition.y + 120f, 0f);
		}
		villageDialog.OnOrientationChanged();
	}

	/// <summary>
	/// Ignored while the HUD is inactive. Opening a listed window opens the list and sets
	/// activePopupWindow, so other sources cannot close it. On close, if another window in the
	/// checks below is still active, nothing changes and the list stays held open. Otherwise the
	/// flag clears and the list closes, unless the player's lock holds it.
	/// </summary>
	public void SetMainMenuButtonGroupState(WindowPrefabPath prefabPath, bool IsOpen)
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		switch (prefabPath)
		{
		case WindowPrefabPath.M4_UI__WindowUI__WindowGift:
		case WindowPrefabPath.M4_UI__WindowUI__WindowEvent:
		case WindowPrefabPath.M4_UI__WindowUI__WindowCashShop:
		case WindowPrefabPath.M4_UI__WindowUI__WindowDailyMission:
		case WindowPrefabPath.M4_UI__WindowUI__WindowAttendanceR:
		case WindowPrefabPath.M4_UI__WindowUI__WindowOption:
		case WindowPrefabPath.M4_UI__WINDOWUI__WindowReward_EA:
		case WindowPrefabPath.M4_UI__WindowUI__WindowLoginPackage:
		case WindowPrefabPath.M4_UI__WindowUI__WindowLevelUpPackage:
		case WindowPrefabPath.M4_UI__WindowUI__WindowScreenShotR:
		case WindowPrefabPath.M4_UI__WindowUI__WindowDownload:
		case WindowPrefabPath.M4_UI__WindowUI__WindowPeriodShop:
		case WindowPrefabPath.M4_UI__WindowUI__WindowEventBuff:
		case WindowPrefabPath.M4_UI__WindowUI__WindowAdvertisement:
		case WindowPrefabPath.M4_UI__WindowUI__WindowRequestJob:
		case WindowPrefabPath.M4_UI__WindowUI__WindowLoginBonus:
		case WindowPrefabPath.M4_UI__WindowUI__WindowChangeAccountName:
			if (!IsOpen)
			{
				BaseWindow baseWindow = WindowManager.instance.PeekWindow<WindowAttendance>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowGift>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowOptionMenu>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowLoginPackage>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowLevelUpPackage>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowScreenShot>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				WindowChat windowChat = WindowManager.instance.PeekWindow<WindowChat>();
				if (null != windowChat && windowChat.IsWindowActive())
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowEventBuff>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowRequestJob>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				if (WindowManager.instance.IsActiveWindow<WindowFullScreenAd>())
				{
					return;
				}
				if (WindowManager.instance.IsActiveWindow<WindowChangeAccountName>())
				{
					return;
				}
				if (PopupManager.instance != null && PopupManager.instance.IsMsgPopupActive())
				{
					return;
				}
			}
			activePopupWindow = IsOpen;
			SetMainMenuOnOff(IsOpen);
			break;
		// Chat closing is held back only by an active attendance window.
		case WindowPrefabPath.M4_UI__WindowUI__WindowChating:
			if (!IsOpen)
			{
				BaseWindow baseWindow2 = WindowManager.instance.PeekWindow<WindowAttendance>();
				if (null != baseWindow2 && baseWindow2.gameObject.activeSelf)
				{
					return;
				}
			}
			activePopupWindow = IsOpen;
			SetMainMenuOnOff(IsOpen);
			break;
		}
	}

	/// <summary>
	/// Same hold-and-release rule for the listed popups, checked against a different set of windows
	/// that keep the menu open. It also checks the merged waiting room.
	/// </summary>
	public void SetMainMenuButtonGroupState(PopupPrefabPath prefabPath, bool IsOpen)
	{
		if (base.gameObject.activeSelf && (prefabPath == PopupPrefabPath.M4_UI__PopupUI__PopupWindow0 || prefabPath == PopupPrefabPath.M4_UI__PopupUI__PopupYesNo || prefabPath == PopupPrefabPath.M4_UI__PopupUI__PopupBuyInventory || prefabPath == PopupPrefabPath.M4_UI__PopupUI__PopupCheat4QA || prefabPath == PopupPrefabPath.M4_UI__PopupUI__PopupEndOk || prefabPath == PopupPrefabPath.M4_UI__PopupUI__PopupMissionFailedRecommend))
		{
			if (!IsOpen)
			{
				BaseWindow baseWindow = WindowManager.instance.PeekWindow<WindowDailyMission>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowOptionMenu>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowDownload>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowCashShop>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowLoginPackage>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowLevelUpPackage>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				baseWindow = WindowManager.instance.PeekWindow<WindowScreenShot>();
				if (null != baseWindow && baseWindow.gameObject.activeSelf)
				{
					return;
				}
				WindowChat windowChat = WindowManager.instance.PeekWindow<WindowChat>();
				if (null != windowChat && windowChat.IsWindowActive())
				{
					return;
				}
				if (WindowManager.instance.IsActiveWindow<WindowChangeAccountName>())
				{
					return;
				}
				if (PopupManager.instance.IsActiveWindowMergedWaitingRoom())
				{
					return;
				}
			}
			activePopupWindow = IsOpen;
			SetMainMenuOnOff(IsOpen);
		}
	}

	public void OnClickScreenShot()
	{
		if (GameManager.instance.villageController != null)
		{
			GameManager.instance.villageController.gameInputManager.ReleaseAll();
		}
		WindowScreenShot window = WindowManager.instance.GetWindow<WindowScreenShot>();
		window.InitWindowScreenShot();
		window.SetWindowActive(true);
	}

	/// <summary>
	/// Opens the same video capture overlay as OnShowSocialVideoCaptureOverlay.
	/// </summary>
	public void OnClickEveryplay()
	{
		SocialApiManager.Instance.ShowVideoCaptureOverlay();
	}

	public void OnClickEventBuff()
	{
		if (!GameManager.instance.IsTutorialWidgetActive())
		{
			if (GameManager.instance.villageController != null)
			{
				GameManager.instance.villageController.gameInputManager.ReleaseAll();
			}
			WindowEventBuff window = WindowManager.instance.GetWindow<WindowEventBuff>();
			window.SetWindowActive(true);
		}
	}

	/// <summary>
	/// The first call caches the banner parts and moves the template item out of the grid to the
	/// HUD root. This keeps it safe from DeleteAllChild, which clears both grids on every call. If
	/// there is no event data, the grids are left empty.
	/// </summary>
	public void RefreshBanner()
	{
		if (_bannerRootTransform == null)
		{
			_bannerRootTransform = base.transform.Find("TopUi/Banner");
		}
		if (_bannerGrid == null)
		{
			_bannerGrid = _bannerRootTransform.Find("Scroll View/Grid").GetComponent<UIGrid>();
		}
		if (_bannerCenterOnChild == null)
		{
			_bannerCenterOnChild = _bannerGrid.GetComponent<UICenterOnChild>();
			_bannerCenterOnChild.onFinished = BannerCenterOn;
		}
		if (_bannerGridItemObject == null)
		{
			_bannerGridItemObject = _bannerGrid.GetChild(0).gameObject;
			_bannerGridItemObject.transform.parent = base.transform;
			_bannerGridItemObject.SetActive(false);
		}
		if (_bannerPageGrid == null)
		{
			_bannerPageGrid = _bannerRootTransform.Find("PageBox/Grid").GetComponent<UIGrid>();
		}
		if (_pageIconPrefab == null)
		{
			_pageIconPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/PageIcon");
		}
		_bannerGrid.DeleteAllChild();
		_bannerPageGrid.DeleteAllChild();
		List<JsonEventData> eventDataList = GameManager.instance.playerData.eventDataList;
		if (eventDataList == null)
		{
			return;
		}
		if (eventDataList.Count == 0)
		{
			return;
		}
		DateTime serverTime = TimerManager.instance.GetServerTime();
		bool flag = false;
		int num = 0;
		for (int i = 0; i < eventDataList.Count; i++)
		{
			JsonEventData jsonEventData = eventDataList[i];
			// DateTime.Parse throws FormatException on unparsable Start or End strings. Both ends
			// of the period count as active.
			DateTime dateTime = DateTime.Parse(jsonEventData.Start);
			DateTime dateTime2 = DateTime.Parse(jsonEventData.End);
			if (serverTime >= dateTime && serverTime <= dateTime2)
			{
				GameObject gameObject = NGUITools.AddChild(_bannerGrid.gameObject, _bannerGridItemObject);
				// Clones are named 0, 1, 2 in display order, so BannerCenterOn can turn a centred
				// object's name back into a page index. Example: events A (expired), B and C give
				// clones "0" and "1".
				gameObject.name = num.ToString();
				num++;
				gameObject.SetActive(true);
				// Off the home screen the banner root is hidden (UpdateHomeUI), so its texture is looked up among
				// inactive children too; a rebuild there (e.g. after an exp book is used) would otherwise find none.
				gameObject.GetComponentInChildren<UITexture>(true).mainTexture = jRes.LoadData_UI<Texture>($"Textures/M4_Textures/UITextures/EventImg/{jsonEventData.BannerImg}");
				UIButton uIButton = gameObject.AddComponent<UIButton>();
				EventDelegate eventDelegate = new EventDelegate(this, "OnClickEventItem");
				// Parameters 0 and 1 bind to OnClickEventItem's eventData and eventObject, so each
				// banner opens its own event.
				eventDelegate.parameters[0] = new EventDelegate.Parameter(jsonEventData);
				eventDelegate.parameters[1] = new EventDelegate.Parameter(gameObject);
				uIButton.onClick.Clear();
				uIButton.onClick.Add(eventDelegate);
				bool active = WindowEvent.GetNavigatorIconState(jsonEventData);
				gameObject.transform.Find("CountIcon").gameObject.SetActive(active);
				// One page icon is added per banner in the same loop, keeping page icon i matched
				// to banner i.
				NGUITools.AddChild(_bannerPageGrid.gameObject, _pageIconPrefab);
				flag = true;
			}
		}
		// With no active events, the page index and timer are left unchanged. UpdateBannerChange
		// then only wraps the index to 0.
		if (!flag)
		{
			return;
		}
		_bannerGrid.Reposition();
		_bannerPageGrid.Reposition();
		_selectBannerPageIndex = 0;
		RefreshBannerPage();
	}

	/// <summary>
	/// Switches each page icon's On or Off child by comparing its position with
	/// _selectBannerPageIndex. It can also centre the matching banner. Resetting _bannerLastTime
	/// makes the next auto-advance wait a full 5 s after any change.
	/// </summary>
	private void RefreshBannerPage(bool centerOnImg = true)
	{
		int i = 0;
		for (int childCount = _bannerPageGrid.transform.childCount; i < childCount; i++)
		{
			Transform child = _bannerPageGrid.GetChild(i);
			child.Find("On").gameObject.SetActive(i == _selectBannerPageIndex);
			child.Find("Off").gameObject.SetActive(i != _selectBannerPageIndex);
			if (centerOnImg && i == _selectBannerPageIndex)
			{
				_bannerCenterOnChild.CenterOn(_bannerGrid.GetChild(i));
			}
		}
		_bannerLastTime = Time.time;
	}

	/// <summary>
	/// Called when centring finishes, including after the player drags. The page index is read from
	/// the clone's name. The refresh skips centring, so only the indicators follow.
	/// </summary>
	public void BannerCenterOn()
	{
		_selectBannerPageIndex = int.Parse(_bannerCenterOnChild.centeredObject.name);
		RefreshBannerPage(false);
	}

	public void OnClickEventItem(JsonEventData eventData, GameObject eventObject)
	{
		WindowEvent window = WindowManager.instance.GetWindow<WindowEvent>();
		window.SetWindowActive(true);
		window.InitEvent(eventData.UniqueID);
	}

	/// <summary>
	/// Example with 3 pages: after 5 s each, the index goes 0, 1, 2, 0. With no pages, it goes 1
	/// and wraps at once to 0, and only the timer resets.
	/// </summary>
	public void UpdateBannerChange()
	{
		if (Time.time - _bannerLastTime > 5f)
		{
			_selectBannerPageIndex++;
			int childCount = _bannerPageGrid.transform.childCount;
			if (_selectBannerPageIndex >= childCount)
			{
				_selectBannerPageIndex = 0;
			}
			RefreshBannerPage();
		}
	}

	/// <summary>
	/// The button shows only while server time lies strictly between StartTime and EndTime. This is
	/// exclusive, unlike the inclusive banner check. DateTime.Parse throws on malformed times.
	/// </summary>
	public void UpdatePeriodShop()
	{
		bool active = false;
		DateTime serverTime = TimerManager.instance.GetServerTime();
		DateTime d = DateTime.Parse(GameManager.instance.playerData.periodShopInfo.StartTime);
		DateTime d2 = DateTime.Parse(GameManager.instance.playerData.periodShopInfo.EndTime);
		if (serverTime.Ticks > d.Ticks && serverTime.Ticks < d2.Ticks)
		{
			active = true;
		}
		buttonPeriodShopObj.SetActive(active);
	}

	/// <summary>
	/// The left row is laid out again after the level-up package button is hidden.
	/// </summary>
	public void DisableLevelUpPackageBtnObj()
	{
		buttonLevelUpPackageObj.SetActive(false);
		SetLeftButtonPosition();
	}

	/// <summary>
	/// Throttled to one check per second of accumulated frame time. The button is shown if any buff
	/// in eventBuffList is open at server time. The timer resets after each check, including when
	/// eventBuffBtnObj is missing.
	/// </summary>
	public void UpdateEventBuff()
	{
		if (!_isUpdateEventBuffTime)
		{
			return;
		}
		_updateEventBuffTime += Time.deltaTime;
		if (_updateEventBuffTime < 1f)
		{
			return;
		}
		bool flag = false;
		DateTime serverTime = TimerManager.instance.GetServerTime();
		if (GameManager.instance.playerData != null && GameManager.instance.playerData.eventBuffList != null)
		{
			for (int i = 0; i < GameManager.instance.playerData.eventBuffList.Count; i++)
			{
				if (EventQuestOpenTime.IsEventBuffOpen(serverTime, GameManager.instance.playerData.eventBuffList[i]))
				{
					flag = true;
				}
			}
		}
		if (eventBuffBtnObj != null)
		{
			eventBuffBtnObj.SetActive(flag);
		}
		_updateEventBuffTime = 0f;
	}

	/// <summary>
	/// Refreshes the request-job mark every 0.5 s, and only while WindowManager reports the home
	/// screen. The time counter resets even when it is not home.
	/// </summary>
	private void UpdateRequestJobNavi()
	{
		_currTime += Time.deltaTime;
		if (_currTime < 0.5f)
		{
			return;
		}
		_currTime = 0f;
		if (WindowManager.instance.IsHome())
		{
			NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.REQUEST_JOB, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, buttonRequestJobObj);
		}
	}
}
