/*
 * Shows the attendance calendar. Show reads the player's attendance group and day, rebuilds the
 * day grid when the day has changed and opens the window; when the window is opened at login, it
 * also pops up today's reward. Static flags shared across instances decide whether the window
 * still needs showing. Update hides the window and marks it as pending again while a tutorial, a
 * notice web view, a single-reward window or a scenario is active. Orientation changes, subscribed
 * only while enabled, re-lay out the background and panels, and closing a login-opened window
 * hands off to the login bonus window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowAttendanceR)]
public class WindowAttendance : BaseSubWindow 
{
	public enum CurrencyType
	{
		CASH = 0,
		GOLD,	
		KEY,
		ACCOUNT_EXP,
	};

	private int _dailyRewardGroup = 1;
	private int _dailyRewardDay = 0;
	private bool _isChecked = false;
	private TweenPosition _npcTweenPos = null;

	private GameObject _titleObj = null;
	private GameObject _bottomBoxObj = null;
	private GameObject _btnCloseObj = null;

	private GameObject _lastDayObj = null;
	private UIDailyRewardInfo _lastDailyRewardInfo = null;
	private GameObject _attendanceItemObj = null;
	private UITexture _backGroundTexture = null;

	private UIGrid _dailyRewardGrid = null;

	private GameObject _dailyRewardItemPerfab = null;

	private Popup_AttendanceReward _attendanceReward = null;

	[HideInInspector]public GameObject _todayCheckMark = null;

	public int dailyRewardGroup { get { return _dailyRewardGroup; } }
	public int dailyRewardDay { get { return _dailyRewardDay; } }
	
	public bool isChecked { get { return _isChecked; } }

	private bool _openedOnLogin = false; // UI 진입시 열렸는지
	/// <summary>
	/// This is false once Show has run and becomes true again when Update hides the window, so
	/// needShowAttendance is true only while a requested window has not been shown yet or has been
	/// hidden again.
	/// </summary>
	private static bool _showedState = true;
	private static bool _needShowAttendance = false;
	public static bool needShowAttendance
	{
		get { return _showedState && _needShowAttendance; }
		set { _needShowAttendance = value; }
	}

	void Awake()
	{
		if (_dailyRewardItemPerfab == null)
		{
			_dailyRewardItemPerfab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/DailyRewardItem", "None");
		}

		if (_dailyRewardGrid == null)
		{
			_dailyRewardGrid = transform.Find("Window/AttendanceItem/Grid").GetComponent<UIGrid>();
		}

		if (_titleObj == null)
		{
			_titleObj = transform.Find("Window/TitleBox").gameObject;
		}

		if (_bottomBoxObj == null)
		{
			_bottomBoxObj = transform.Find("Window/BottomBox").gameObject;
		}

		if (_npcTweenPos == null)
		{
			_npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();
		}

		if (_lastDayObj == null)
		{
			_lastDayObj = transform.Find("Window/LastDay").gameObject;
		}

		if (_lastDailyRewardInfo == null)
		{
			_lastDailyRewardInfo = transform.Find("Window/LastDay/ItemBox").GetComponent<UIDailyRewardInfo>();
		}

		if(_btnCloseObj == null)
		{
			_btnCloseObj = transform.Find("Window/BtnClose").gameObject;

			UIButton closeButton = _btnCloseObj.GetComponent<UIButton>();
			EventDelegate.Set(closeButton.onClick, OnClickClose);
		}

		if (_attendanceItemObj == null)
		{
			_attendanceItemObj = transform.Find("Window/AttendanceItem").gameObject;
		}

		if(_backGroundTexture == null)
		{
			_backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
		}

		if (_attendanceReward == null)
		{
			// If the child lacks the popup component, it is added at runtime.
			_attendanceReward = transform.Find("PopUpReward_Attendance").GetComponent<Popup_AttendanceReward>();
			if (_attendanceReward == null)
			{
				_attendanceReward = transform.Find("PopUpReward_Attendance").gameObject.AddComponent<Popup_AttendanceReward>();
			}
		}
	}

	void Start() 
	{
	}

	void OnEnable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
		{
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowAttendanceR, true);
		}

		// Subscribed here and removed in OnDisable, so the layout only reacts to rotation while
		// the window is enabled.
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
	}

	void OnDisable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
		{
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowAttendanceR, false);
		}

		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}

	void UpdateInfo(int dailyRewardGroup, int dailyRewardDay)
	{
		// Cleared first, so after UpdateInfo the check-mark coroutine in Show starts only if this
		// field was assigned again during the rebuild.
		_todayCheckMark = null;
		// The grid is rebuilt only when the day number changes; because _dailyRewardDay starts at
		// 0, a day of 0 on the first call builds nothing, and a new group with the same day number
		// keeps the old grid.
		if(_dailyRewardDay != dailyRewardDay)
		{
			// 정보 갱신
			_dailyRewardGroup = dailyRewardGroup;
			_dailyRewardDay = dailyRewardDay;
			// Today counts as already checked when no attendance display is pending.
			_isChecked = !needShowAttendance;

			int dataNum = TableManager.instance.GetTable<DailyRewardTable>().GetDailyRewardInfoList(dailyRewardGroup).Count;
			
			_dailyRewardGrid.DeleteAllChild();
			// Days are numbered from 1 to the group's entry count, and every seventh day uses the
			// alternate background, e.g. with 28 entries that is days 7, 14, 21 and 28.
			for (int n = 1; n < dataNum + 1; ++n)
			{
				GameObject childObj = NGUITools.AddChild(_dailyRewardGrid.gameObject, _dailyRewardItemPerfab);
				UIDailyRewardInfo info = childObj.GetComponent<UIDailyRewardInfo>();
				info.dayNum = n;
				info.SetInfo(this);
				childObj.transform.Find("BackGround").gameObject.SetActive(!(n % 7 == 0));
				childObj.transform.Find("BackGround_7Day").gameObject.SetActive((n % 7 == 0));
			}

			_dailyRewardGrid.Reposition();

			// The last-day box shows the total number of table entries for the group as its day
			// number.
			transform.Find("Window/LastDay/ItemBox/LabelDay").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_Attendance_Day", dataNum);
			if (_lastDailyRewardInfo != null)
			{
				_lastDailyRewardInfo.SetInfo(this);
				_lastDailyRewardInfo.SetLastRewardInfo();
			}
		}
	}

	//* 외부 호출 함수
	public void Show(bool isLogin = false)
	{
		_openedOnLogin = isLogin;
		// int.Parse throws a FormatException if attendanceType is not an integer string.
		UpdateInfo(int.Parse(GameManager.instance.playerData.attendanceType), GameManager.instance.playerData.attendanceCount);

		SetWindowActive(true);

		// AttendanceShow is 0 while shown or closed and 1 only after Update hides the window; it
		// is saved to disk only when a login-opened window closes.
		PlayerPrefs.SetInt("AttendanceShow", 0);
		_showedState = false;

		if (_todayCheckMark != null)
		{
			StartCoroutine(CoMarkToday());
		}

		if (_openedOnLogin)
		{
			// If today's entry is missing, returning here also skips the OnOrientationChanged
			// layout at the end of Show.
			DailyRewardInfo info = TableManager.instance.GetTable<DailyRewardTable>().GetDailyRewardInfo(dailyRewardGroup, dailyRewardDay);
			if(info == null)
			{
				return;
			}

			_attendanceReward.Show(info);
		}
		OnOrientationChanged();
	}

    public override void Close()
	{
		SetWindowActive(false);

		PlayerPrefs.SetInt("AttendanceShow", 0);

		if (_openedOnLogin)
		{
			// The flag is reset before the login bonus window opens, so the hand-off happens once
			// per login-opened Show.
			PlayerPrefs.Save();
			_openedOnLogin = false;

			//매일 접속 보상 창 보여주기
			WindowLoginBonus loginBonus = WindowManager.instance.GetWindow<WindowLoginBonus>();
			loginBonus.Show();
		}
	}

	System.Collections.IEnumerator CoMarkToday()
	{
		// The check mark appears one second after Show.
		yield return new WaitForSeconds(1.0f);
		_todayCheckMark.SetActive(true);
	}

	public static bool CanShowAttendanceWindow()
    {
        return !GameManager.instance.IsTutorialWidgetActive(false) && // 튜토리얼
			!Overlay.instance.IsOpenDailyNoticeWebView() &&
			!WindowManager.instance.IsActiveWindow<WindowRewardOne>() &&
            !(ScenarioUIMgr.Instance != null && ScenarioUIMgr.Instance.IsActiveScenario()); // 시나리오
	}

	void Update()
	{
		// 튜토리얼 중 출석부가 보이면 숨김. 끝났을 때 다시 보여줌
		if (_needShowAttendance && !CanShowAttendanceWindow())
		{
			// The raw request flag is tested rather than needShowAttendance, so the window is
			// hidden whenever a request exists and a blocking UI is up, even after it has already
			// been shown.
			SetWindowActive(false);
			PlayerPrefs.SetInt("AttendanceShow", 1);
			// Setting this back to true makes needShowAttendance true again, so the window can be
			// shown once the blocker ends.
			_showedState = true;
			return;
		}
	}

	public void OnOrientationChanged()
	{
		// The background is anchored by its top-left corner, e.g. a 1280x720 root places it at
		// (-640, 360).
		_backGroundTexture.transform.localPosition = new Vector3(-RotationManager.Instance.uirootWidth / 2, RotationManager.Instance.uirootHeight / 2, 0);

		if(RotationManager.Instance.isLandscape)
		{
			_backGroundTexture.width = RotationManager.Instance.uirootWidth;
			_backGroundTexture.height = RotationManager.Instance.uirootHeight;
			transform.Find("BackGroundPortrait").gameObject.SetActive(false);
			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-900.0f, 0.0f);
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400.0f, 0.0f);
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 320.0f);
			_bottomBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, -350.0f);
			_btnCloseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(605.0f, 316.0f);
			_lastDayObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(468.0f, -74.0f);
			_attendanceItemObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-14.0f, -110.0f);
		}
		else
		{
			// In portrait the main background keeps a fixed 1280x720 size, and a separate portrait
			// background is stretched to the root width.
			_backGroundTexture.width = 1280;
			_backGroundTexture.height = 720;
			transform.Find("BackGroundPortrait").gameObject.SetActive(true);
			transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-400f, 178.0f);
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-70.0f, 178.0f);
			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 600.0f);
			_bottomBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, -625.0f);
			_btnCloseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(323.0f, 595.0f);
			_lastDayObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(145.0f, 170.0f);
			_attendanceItemObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-17.0f, -345.0f);
		}
		// Toggling the NPC object off and on makes its components run OnDisable and OnEnable after
		// the from and to positions have changed.
		_npcTweenPos.gameObject.SetActive(false);
		_npcTweenPos.gameObject.SetActive(true);
	}

	public override void OnClickBackButton()
	{
		// The back button first closes the reward popup if it is open, and only a later press
		// closes the window itself.
		if (_attendanceReward.gameObject.activeSelf)
		{
			_attendanceReward.Close();
			return;
		}

		Close();
	}

	public void OnClickClose()
	{
		Close();
	}

	public override void SetWindowActive(bool _active)
	{
		base.SetWindowActive(_active);
	}
}
