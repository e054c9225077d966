/*
 * Shows countdown attendance events one at a time. For each, it builds the day grid, shows a
 * reward popup and lays out the screen for the current orientation. Each Close looks for the next
 * event that is valid now and has a higher UniqueID than the one shown. Only when none is left
 * does the window hide and hand on to the login package reward and then the advertisement.
 */
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowLoginBonus)]
public class WindowLoginBonus : BaseSubWindow
{
	UIGrid _dailyRewardGrid;
	GameObject _dailyRewardItemPrefab;
	
	UITexture _backGroundTexture;
	TweenPosition _npcTweenPos;
	
	UISprite _titleSprite;
	GameObject _titleObj;
	GameObject _bottomBoxObj;
	GameObject _btnCloseObj;
	
	UILabel _periodLabel;
	Popup_AttendanceReward _attendanceReward;

	int _showUniqueID;

	void Awake()
	{
		if (_dailyRewardItemPrefab == null)
			_dailyRewardItemPrefab = jRes.LoadData_UI<GameObject>("UI/M4_UI/ItemUI/LoginBonusRewardItem");

		if (_dailyRewardGrid == null)
			_dailyRewardGrid = transform.Find("Window/AttendanceItem/Grid").GetComponent<UIGrid>();

		if (_backGroundTexture == null)
			_backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();

		if (_npcTweenPos == null)
			_npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();

		if (_titleSprite == null)
			_titleSprite = transform.Find("Window/TitleBox/Title").GetComponent<UISprite>();
		
		if (_titleObj == null)
			_titleObj = transform.Find("Window/TitleBox").gameObject;
		
		if (_bottomBoxObj == null)
			_bottomBoxObj = transform.Find("Window/BottomBox").gameObject;
		
		if (_btnCloseObj == null)
		{
			_btnCloseObj = transform.Find("Window/BtnClose").gameObject;
			UIButton btn = _btnCloseObj.GetComponent<UIButton>();
			EventDelegate.Set(btn.onClick, OnClickClose);
		}
			
		if (_attendanceReward == null)
		{
			// Adds the popup component at runtime if the prefab object lacks one.
			_attendanceReward = transform.Find("PopUpReward_Attendance").GetComponent<Popup_AttendanceReward>();
			if (_attendanceReward == null)
			{
				_attendanceReward = transform.Find("PopUpReward_Attendance").gameObject.AddComponent<Popup_AttendanceReward>();
			}
		}

		if (_periodLabel == null)
			_periodLabel = transform.Find("EventTimebox/Label").GetComponent<UILabel>();

		
		// Set only here, so events already shown stay skipped for the rest of this object's
		// lifetime.
		_showUniqueID = 0;
	}

	void OnEnable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowLoginBonus, true);


		// Subscribing here and unsubscribing in OnDisable keeps layout callbacks limited to while
		// the window is active.
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
	}

	void OnDisable()
	{
		if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowLoginBonus, false);

		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}

	public void Show()
	{
		// Save - 다음 출석부 팝업 확인
		if(CheckNextLoginBonusWindow() == false)
		{
			// With no eligible event, Close hides the window and runs the follow-up chain.
			Close();
			return;
		}

		OnOrientationChanged();
	}

	/// <summary>
	/// Shows the first attendance entry whose reward info exists, whose period contains the server
	/// time, and whose UniqueID is above the last one shown. It returns whether an entry was found.
	/// </summary>
	private bool CheckNextLoginBonusWindow()
	{
		bool bExistWindow = false;
		var jsonAttendanceData = GameManager.instance.playerData.countdownAttendance;
		for(int i=0; i<jsonAttendanceData.Count; i++)
		{
			CountdownRewardInfo rewardInfo = TableManager.instance.GetTable<CountdownRewardTable>().GetCountdownRewardInfo(jsonAttendanceData[i].UniqueID);
			if(rewardInfo == null)
				continue;

			// Check TimeInvalid
			var serverTime = TimerManager.instance.GetServerTime();
			if(rewardInfo.StartTime > serverTime || rewardInfo.EndTime < serverTime)
				continue;

			// The comparison is against the last shown UniqueID, not the list position, so a later
			// entry with a lower UniqueID is skipped.
			if(_showUniqueID != 0 && _showUniqueID >= rewardInfo.UniqueID)
				continue;

			SetLoginBonusWindow(rewardInfo, jsonAttendanceData[i].AttendanceCount);
			bExistWindow = true;
			break;
		}

		return bExistWindow;
	}

	private void SetLoginBonusWindow(CountdownRewardInfo rewardInfo, int attendanceCount)
	{
		// Set background image
		_showUniqueID = rewardInfo.UniqueID;
		// Records the shown event's UniqueID first, so the next check moves past it. The
		// background texture is loaded by name from the event data.
		_backGroundTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/BackGround/{0}", rewardInfo.BackgroundImage));
		// Title image
		_titleSprite.spriteName = rewardInfo.TitleImage;
		// Period
		_periodLabel.SetText("{0}.{1:00}.{2}～{3}.{4:00}.{5}", rewardInfo.StartTime.Year, rewardInfo.StartTime.Month, rewardInfo.StartTime.Day, rewardInfo.EndTime.Year, rewardInfo.EndTime.Month, rewardInfo.EndTime.Day);
		// Item
		_dailyRewardGrid.DeleteAllChild();
		for (int i = 0; i < rewardInfo.RewardDataList.Count; i++)
		{
			GameObject item = NGUITools.AddChild(_dailyRewardGrid.gameObject, _dailyRewardItemPrefab);
			UILoginBonusRewardItem comp = item.GetComponent<UILoginBonusRewardItem>();
			// Day numbers start at 1. Days before attendanceCount are marked as received, and the
			// day at attendanceCount is flagged as the next one. Example: a count of 3 marks days
			// 1 to 3 and flags day 4.
			comp.SetInfo(i+1, rewardInfo.RewardDataList[i], i < attendanceCount, i == attendanceCount);
		}
		_dailyRewardGrid.Reposition();

		// Show the pop-up window
		if (attendanceCount > 0 && rewardInfo.RewardDataList.Count > attendanceCount - 1)
		{
			// Shows the reward for the most recent attended day, which is index 2 for a count of
			// 3. A count of 0 or one beyond the list length shows the first reward instead.
			_attendanceReward.Show(rewardInfo.RewardDataList[attendanceCount - 1]);
		}
		else
		{
			_attendanceReward.Show(rewardInfo.RewardDataList[0]);
		}
	}

	/// <summary>
	/// If another event is pending, it is shown and the window stays open.
	/// </summary>
	public override void Close()
	{
		// Save - 다음 출석부 팝업 확인
		if (CheckNextLoginBonusWindow())
			return;

		// After hiding, it tries the login package reward and then the advertisement, stopping at
		// the first that reports it was shown.
		SetWindowActive(false);

		// 아이템 선물 상자 출력
		if (GameManager.instance.villageController.FirstLogin_TryToShowLoginPackageReward())
			return;

		// 광고 출력
		if (GameManager.instance.villageController.FirstLogin_TryToShowAdvertisement())
			return;		
	}

	public void OnClickClose()
	{
		Close();
	}

	/// <summary>
	/// The back button closes an open reward popup first, and only a second press runs Close.
	/// </summary>
	public override void OnClickBackButton()
	{
		if (_attendanceReward.gameObject.activeSelf)
		{
			_attendanceReward.Close();
			return;
		}

		Close();
	}

	/// <summary>
	/// Anchors the background at the top-left of the UI root. Landscape stretches it to the root
	/// size and hides the portrait background. Portrait fixes it at 1280×720 and stretches the
	/// portrait background to the root width. NPC, title, bottom box and close button positions are
	/// scaled through CalcPosScreenRatio.
	/// </summary>
	public void OnOrientationChanged()
	{
		_backGroundTexture.transform.localPosition = new Vector3(-RotationManager.Instance.uirootWidth / 2, RotationManager.Instance.uirootHeight / 2, 0);
		if (RotationManager.Instance.isLandscape)	// 가로
		{
			_backGroundTexture.width = RotationManager.Instance.uirootWidth;
			_backGroundTexture.height = RotationManager.Instance.uirootHeight;
			transform.Find("BackGroundPortrait").gameObject.SetActive(false);

			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-900, 0);
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400, 0);

			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 320);
			_bottomBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -350);
			_btnCloseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(605, 316);
		}
		else	// 세로
		{
			_backGroundTexture.width = 1280;
			_backGroundTexture.height = 720;
			transform.Find("BackGroundPortrait").gameObject.SetActive(true);
			transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

			_npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-400, 178);
			_npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-70, 178);;

			_titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 600);
			_bottomBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -625);
			_btnCloseObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(323, 595);
		}

		// Toggles the NPC object off and on after its tween endpoints change, so it is re-enabled
		// with the new values.
		_npcTweenPos.gameObject.SetActive(false);
		_npcTweenPos.gameObject.SetActive(true);
	}
}
