/*
 * Runs the colosseum (PvP) main window. Awake finds its UI children by path, wires the buttons,
 * fills the ranking labels with placeholders and builds an off-screen character preview that
 * renders into a RenderTexture. Server data comes in through three public entry points:
 * UpdateBatchInfo for placement, UpdateMatchInfo for a running season and UpdateSeasonOffInfo
 * between seasons. Each one first hides every panel through InitColosseumObject, then fills and
 * shows its own panels. List rows are pooled in the nested item classes and reused on each
 * refresh. Update waits for preview actors to finish loading and refreshes the countdown labels
 * about twice a second. Static fields hold season data that SetPreInfo stores before the window is
 * entered, and a loading-scene counter shared with village entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowColosseum)]
public class WindowColosseum : BaseMainWindow
{
	public override E_MAIN_WINDOW_ID GetMainWindowID()
	{
		return E_MAIN_WINDOW_ID.MW_COLOSSEUM;
	}

	public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
	{
		return E_MAIN_WINDOW_GROUP.WG_COLOSSEUM;
	}

	/// <summary>
	/// Checks four layers in a fixed order: the team window, then the rule, reward and battle-info
	/// popups. Each open layer is hidden. With hideOnlyFirst true the method returns true right
	/// after hiding the first one, so one back press closes one layer. With hideOnlyFirst false
	/// every open layer is closed and the result is false.
	/// </summary>
	public override bool HideUtilWindows(bool saveState, bool hideOnlyFirst)
	{
		if (IsActiveWindow<WindowTeam>())
		{
			HideActiveWindow<WindowTeam>();
			if (hideOnlyFirst)
			{
				return true;
			}
		}
		if (this._popupColosseumRule.gameObject.activeSelf)
		{
			this._popupColosseumRule.SetActive(false);
			if (hideOnlyFirst)
			{
				return true;
			}
		}
		if (this._popupColosseumReward.gameObject.activeSelf)
		{
			this._popupColosseumReward.SetActive(false);
			if (hideOnlyFirst)
			{
				return true;
			}
		}
		if (this._popupColosseumBattleInfo.gameObject.activeSelf)
		{
			this._popupColosseumBattleInfo.SetActive(false);
			if (hideOnlyFirst)
			{
				return true;
			}
		}
		return false;
	}

	public override void ResetUtilWindowOpenState()
	{
	}

	/// <summary>
	/// Entering the window re-applies the layout and shows any pending season result.
	/// </summary>
	public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
		this.InitColosseum();
	}

	/// <summary>
	/// Closes all popups and removes the preview actors from the team manager, so they do not
	/// outlive the window.
	/// </summary>
	public override void OnExitWindow()
	{
		this.HideUtilWindowsForExit();
		this.ClearCharacter();
	}

	public override void OnPauseWindow()
	{
	}

	public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
	{
	}

	/// <summary>
	/// Back presses are ignored while _updateCount is still counting (0 or more), which covers the
	/// first frames before Update_RemoveLoadingScene releases the loading scene. After that the
	/// order is: close one popup layer, else pop the window stack, else go home.
	/// </summary>
	public override void OnClickBackButton()
	{
		if (this._updateCount >= 0)
		{
			return;
		}
		if (this.HideUtilWindows(false, true))
		{
			return;
		}
		if (this.TryToPopWindow())
		{
			return;
		}
		WindowManager.instance.GotoHome();
	}

	/// <summary>
	/// Each reference is looked up only if it is still null, so references assigned in the prefab
	/// take priority. Child lookups use parents found earlier in this method (for example
	/// _rankLabel under _rankingBoxObj), so the order of these blocks matters. Handlers are added
	/// only to buttons whose onClick list is empty, which avoids duplicating handlers already set
	/// in the prefab.
	/// </summary>
	private void Awake()
	{
		if (this._rankingBoxObj == null)
		{
			this._rankingBoxObj = base.transform.Find("Left/RankingBox").gameObject;
		}
		if (this._rankLabel == null)
		{
			this._rankLabel = this._rankingBoxObj.transform.Find("Ranking").GetComponent<UILabel>();
		}
		if (this._rankingPointBoxObj == null)
		{
			this._rankingPointBoxObj = base.transform.Find("Left/RankingPointBox").gameObject;
		}
		if (this._rankingPointLabel == null)
		{
			this._rankingPointLabel = this._rankingPointBoxObj.transform.Find("RankingPoint").GetComponent<UILabel>();
		}
		if (this._recodeLabel == null)
		{
			this._recodeLabel = this._rankingPointBoxObj.transform.Find("ScoreBox/Score").GetComponent<UILabel>();
		}
		if (this._rankIconSprite == null)
		{
			this._rankIconSprite = this._rankingPointBoxObj.transform.Find("TierIcon").GetComponent<UISprite>();
		}
		if (this._winningRateLabel == null)
		{
			this._winningRateLabel = this._rankingPointBoxObj.transform.Find("ScoreBox/WinningRate").GetComponent<UILabel>();
		}
		if (this._batchObj == null)
		{
			this._batchObj = base.transform.Find("Left/BatchBox").gameObject;
		}
		if (this._batchRecodeObj == null)
		{
			this._batchRecodeObj = this._batchObj.transform.Find("ResultBox").gameObject;
		}
		if (this._batchRecodeGrid == null)
		{
			this._batchRecodeGrid = this._batchObj.transform.Find("ResultBox/BattleCountBox").GetComponent<UIGrid>();
		}
		if (this._batchRecodePrefabObj == null)
		{
			// These prefabs are only templates; NGUITools.AddChild clones them when a list pool
			// needs another row.
			this._batchRecodePrefabObj = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/BatchRecodeListItem", "None");
		}
		if (this._batchDescObj == null)
		{
			this._batchDescObj = this._batchObj.transform.Find("MsgBox").gameObject;
		}
		if (this._batchMatchingObj == null)
		{
			this._batchMatchingObj = base.transform.Find("Right/BatchBox").gameObject;
		}
		// The EventDelegate is bound by method name, so this string must match the GotoTeamSelect
		// method exactly or the click does nothing.
		UIButton component = this._batchMatchingObj.transform.Find("ButtonBattle").GetComponent<UIButton>();
		if (component != null && component.onClick.Count == 0)
		{
			component.onClick.Add(new EventDelegate(this, "GotoTeamSelect"));
		}
		if (this._recodeObj == null)
		{
			this._recodeObj = base.transform.Find("Left/BattleBox").gameObject;
		}
		if (this._recodeEmptyObj == null)
		{
			this._recodeEmptyObj = this._recodeObj.transform.Find("EmptyLabel").gameObject;
		}
		if (this._matchListEmptyObj == null)
		{
			this._matchListEmptyObj = base.transform.Find("Right/BattleBox/Empty message").gameObject;
		}
		if (this._recodeListGrid == null)
		{
			this._recodeListGrid = this._recodeObj.transform.Find("PvpHistoryList").GetComponent<UIGrid>();
		}
		if (this._recodeListItemPrefabObj == null)
		{
			this._recodeListItemPrefabObj = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/PvpHistoryListItem", "None");
		}
		if (this._matchingObj == null)
		{
			this._matchingObj = base.transform.Find("Right/BattleBox").gameObject;
		}
		if (this._remainTimeBoxObj == null)
		{
			this._remainTimeBoxObj = base.transform.Find("Right/SeasonTimeBox").gameObject;
		}
		if (this._remainTimeLabel == null)
		{
			this._remainTimeLabel = this._remainTimeBoxObj.transform.Find("SeasonTime").GetComponent<UILabel>();
		}
		if (this._matchingUserScrollView == null)
		{
			this._matchingUserScrollView = this._matchingObj.transform.Find("Scroll View").GetComponent<UIScrollView>();
		}
		if (this._matchingUserGrid == null)
		{
			this._matchingUserGrid = this._matchingObj.transform.Find("Scroll View/Grid").GetComponent<UIGrid>();
		}
		if (this._pvpUserListItemPrefabObj == null)
		{
			this._pvpUserListItemPrefabObj = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/PvpUserListItem", "None");
		}
		if (this._resetTimeLabel == null)
		{
			this._resetTimeLabel = this._matchingObj.transform.Find("ResetInfobox/ResetTimeBox/SeasonTime").GetComponent<UILabel>();
		}
		if (this._resetDescLabel == null)
		{
			this._resetDescLabel = this._matchingObj.transform.Find("ResetInfobox/ResetMsgBox/Msg").GetComponent<UILabel>();
		}
		UIButton component2 = this._matchingObj.transform.Find("ResetInfobox/ButtonReset").GetComponent<UIButton>();
		if (component2 != null && component2.onClick.Count == 0)
		{
			component2.onClick.Add(new EventDelegate(this, "ShowResetMatchingList"));
		}
		if (this._seasonOffObj == null)
		{
			this._seasonOffObj = base.transform.Find("Right/SeasonOffBox").gameObject;
		}
		if (this._seasonOffStartTimeLabel == null)
		{
			this._seasonOffStartTimeLabel = this._seasonOffObj.transform.Find("Scroll View/StartTime").GetComponent<UILabel>();
		}
		if (this._seasonOffEndTimeLabel == null)
		{
			this._seasonOffEndTimeLabel = this._seasonOffObj.transform.Find("Scroll View/EndTime").GetComponent<UILabel>();
		}
		if (this._shopBtnObj == null)
		{
			this._shopBtnObj = base.transform.Find("Right/BtnColosseumShop").gameObject;
		}
		if (this._buttonBoxObj == null)
		{
			this._buttonBoxObj = base.transform.Find("Left/ButtonBox").gameObject;
		}
		UIButton component3 = this._buttonBoxObj.transform.Find("ButtonInfo").GetComponent<UIButton>();
		if (component3 != null && component3.onClick.Count == 0)
		{
			component3.onClick.Add(new EventDelegate(this, "ShowColosseumRule"));
		}
		UIButton component4 = this._buttonBoxObj.transform.Find("ButtonRanking").GetComponent<UIButton>();
		if (component4 != null && component4.onClick.Count == 0)
		{
			component4.onClick.Add(new EventDelegate(this, "GotoRanking"));
		}
		UIButton component5 = this._buttonBoxObj.transform.Find("ButtonRewardInfo").GetComponent<UIButton>();
		if (component5 != null && component5.onClick.Count == 0)
		{
			component5.onClick.Add(new EventDelegate(this, "ShowRewardInfo"));
		}
		// Unlike the other buttons, EventDelegate.Set replaces any existing handlers on the shop
		// button with this single callback.
		UIButton component6 = base.transform.Find("Right/BtnColosseumShop").GetComponent<UIButton>();
		if (component6 != null)
		{
			EventDelegate.Set(component6.onClick, new EventDelegate.Callback(this.OnClickGotoColosseumShop));
		}
		if (this._leftObj == null)
		{
			this._leftObj = base.transform.Find("Left").gameObject;
		}
		if (this._rightObj == null)
		{
			this._rightObj = base.transform.Find("Right").gameObject;
		}
		if (this._leftBackGroundTexture == null)
		{
			this._leftBackGroundTexture = this._leftObj.transform.Find("BackGround").GetComponent<UISprite>();
		}
		if (this._titleBoxObj == null)
		{
			this._titleBoxObj = base.transform.Find("TopTitleBox").gameObject;
		}
		if (this._backGroundTexture == null)
		{
			this._backGroundTexture = base.transform.Find("BackGround").GetComponent<UITexture>();
		}
		if (this._popupColosseumRule == null)
		{
			// If the popup object has no component of this type, one is added at runtime, so later
			// code can use the field without a null check as long as the child object exists.
			this._popupColosseumRule = base.transform.Find("PopPvpRule").GetComponent<PopupColosseumRule>();
			if (this._popupColosseumRule == null)
			{
				this._popupColosseumRule = base.transform.Find("PopPvpRule").gameObject.AddComponent<PopupColosseumRule>();
			}
		}
		if (this._popupColosseumReward == null)
		{
			this._popupColosseumReward = base.transform.Find("PopReward").GetComponent<PopupColosseumReward>();
			if (this._popupColosseumReward == null)
			{
				this._popupColosseumReward = base.transform.Find("PopReward").gameObject.AddComponent<PopupColosseumReward>();
			}
		}
		if (this._popupColosseumBattleInfo == null)
		{
			this._popupColosseumBattleInfo = base.transform.Find("PopBattleInfo").GetComponent<PopupColosseumBattleInfo>();
			if (this._popupColosseumBattleInfo == null)
			{
				this._popupColosseumBattleInfo = base.transform.Find("PopBattleInfo").gameObject.AddComponent<PopupColosseumBattleInfo>();
			}
			// The battle-info popup's start button leads to the same team-select flow as the
			// placement battle button.
			if (this._popupColosseumBattleInfo.startBtn != null && this._popupColosseumBattleInfo.startBtn.onClick.Count == 0)
			{
				this._popupColosseumBattleInfo.startBtn.onClick.Add(new EventDelegate(this, "GotoTeamSelect"));
			}
		}
		if (this._popupColosseumSeasonResult == null)
		{
			this._popupColosseumSeasonResult = base.transform.Find("PopSeasonResult").GetComponent<PopupColosseumSeasonResult>();
			if (this._popupColosseumSeasonResult == null)
			{
				this._popupColosseumSeasonResult = base.transform.Find("PopSeasonResult").gameObject.AddComponent<PopupColosseumSeasonResult>();
			}
		}
		// Placeholder text is shown until a server response calls one of the Update*Info methods.
		this.InitMyRankingPointInfo();
		// Starting above the 0.5 s threshold makes the first Update refresh the countdown labels
		// at once, without waiting half a second.
		this._currTime = 1f;
		this.InitPreview();
		// Every table lookup in this window (rank rows, reset cost, match-list icons) uses this
		// id.
		ColosseumManager.Instance.selectedColossumID = 1;
	}

	private void OnEnable()
	{
		// The handler is added on enable and removed on disable, so the layout only follows
		// rotation while the window is active.
		RotationManager.Instance.OnOrientationChanged += new RotationManager.OrientationChangedListener(this.OnOrientationChanged);
	}

	private void OnDisable()
	{
		// Delegate removal matches on target and method, so a new delegate instance still removes
		// the one added in OnEnable.
		RotationManager.Instance.OnOrientationChanged -= new RotationManager.OrientationChangedListener(this.OnOrientationChanged);
	}

	private void Update()
	{
		this.Update_RemoveLoadingScene();
		// Preview actors are created hidden. When every entry is either null (creation failed) or
		// has finished loading its body, all non-null actors are shown together and the
		// "LOAD_PLAYER" indicator is turned off. For example, with 3 entries of which 2 have
		// loaded, loadedCount is 2, which is not 3, so nothing is shown yet.
		if (this._checkLoadedPlayer && this._playerActorList != null && this._playerActorList.Count != 0)
		{
			int loadedCount = 0;
			for (int i = 0; i < this._playerActorList.Count; i++)
			{
				if (this._playerActorList[i].playerActor == null || this._playerActorList[i].playerActor.characterData.GetActorBody().IsLoadComplate())
				{
					loadedCount++;
				}
			}
			if (loadedCount == this._playerActorList.Count)
			{
				this._checkLoadedPlayer = false;
				for (int j = 0; j < this._playerActorList.Count; j++)
				{
					if (this._playerActorList[j].playerActor != null)
					{
						((Component)this._playerActorList[j].playerActor.actorController).gameObject.SetActive(true);
					}
				}
				Overlay.instance.ActivateLoadingIndicator(false, "LOAD_PLAYER");
			}
		}
		// Countdowns are refreshed only in the NONE and Match states; any other state returns
		// before the timer advances.
		if (ColosseumManager.Instance.currColosseumState != ColosseumState.NONE && ColosseumManager.Instance.currColosseumState != ColosseumState.Match)
		{
			return;
		}
		// Time accumulates across frames and the labels refresh only once it passes 0.5 s, then
		// the timer resets to 0. At 60 fps that is about every 31st frame.
		this._currTime += Time.deltaTime;
		if (this._currTime <= 0.5f)
		{
			return;
		}
		DateTime serverTime = TimerManager.instance.GetServerTime();
		TimeSpan timeSpan = WindowColosseum._seasonOffDate - serverTime;
		// Once the season end has passed, the label is no longer updated and keeps the last text
		// it showed.
		if (timeSpan.TotalSeconds > 0.0)
		{
			_remainTimeLabel.SetTextByLocalizedString("GameUI_WindowColosseum_SeasonTime", new object[]
			{
				timeSpan.Days,
				timeSpan.Hours,
				timeSpan.Minutes,
				timeSpan.Seconds
			});
		}
		if (ColosseumManager.Instance.currColosseumState == ColosseumState.Match)
		{
			// Only the Hours, Minutes and Seconds parts are formatted, so whole days are dropped:
			// 1 day 2 h 3 m 4 s is shown as 02:03:04.
			timeSpan = this._nextRenewMatchDate - serverTime;
			if (timeSpan.TotalSeconds > 0.0)
			{
				_resetTimeLabel.SetTextByLocalizedString("GameUI_WindowColosseum_ResetTime", new object[]
				{
					string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds)
				});
			}
			else
			{
				// After the renewal time has passed, the free-reset text is shown, which matches
				// the free branch of ShowResetMatchingList.
				_resetTimeLabel.SetTextByLocalizedString("GameUI_WindowColosseum_ResetTimeFree", new object[0]);
			}
		}
		this._currTime = 0f;
	}

	/// <summary>
	/// _updateCount starts at 0 and goes up each frame. On the second Update it calls
	/// CheckToRemoveLoadingScene once, then sets the count to -1, which stops this logic and
	/// unblocks OnClickBackButton.
	/// </summary>
	private void Update_RemoveLoadingScene()
	{
		if (this._updateCount >= 0)
		{
			this._updateCount++;
			if (this._updateCount == 2)
			{
				WindowColosseum.CheckToRemoveLoadingScene(false);
				this._updateCount = -1;
			}
		}
	}

	/// <summary>
	/// Meant to be called before the window is entered, so InitColosseum can use the values. The
	/// assignment inside the condition always stores reward, even when it is null, but only a
	/// non-null reward raises the show flag. The date strings are stored raw and parsed or
	/// displayed later.
	/// </summary>
	public static void SetPreInfo(PvpPrevInfo reward, string nextSeasonOffDate, string calculateStart, string calculateEnd)
	{
		if ((WindowColosseum._seasonRewardData = reward) != null)
		{
			WindowColosseum._isSeasonRewardShow = true;
		}
		WindowColosseum._nextSeasonOffDate = nextSeasonOffDate;
		WindowColosseum._calculateStart = calculateStart;
		WindowColosseum._calculateEnd = calculateEnd;
	}

	/// <summary>
	/// Hides every state panel so each Update*Info entry point starts from a blank layout and shows
	/// only the panels it needs.
	/// </summary>
	private void InitColosseumObject()
	{
		this._recodeObj.SetActive(false);
		this._matchingObj.SetActive(false);
		this._batchObj.SetActive(false);
		this._batchMatchingObj.SetActive(false);
		this._seasonOffObj.SetActive(false);
		this._remainTimeBoxObj.SetActive(false);
	}

	private void InitColosseum()
	{
		// The layout is applied before any popup is shown, so the popup appears over a correctly
		// placed window.
		this.OnOrientationChanged();
		if (WindowColosseum._isSeasonRewardShow)
		{
			// The season result is shown once per SetPreInfo call, because the flag is cleared
			// right after it is shown.
			this._popupColosseumSeasonResult.Show(WindowColosseum._seasonRewardData);
			WindowColosseum._isSeasonRewardShow = false;
		}
		if (!string.IsNullOrEmpty(WindowColosseum._nextSeasonOffDate))
		{
			// Parsed with DateTime.Parse using the current culture. If the string is empty, the
			// earlier static value stays, which is DateTime.MinValue at first; that makes the
			// remaining time negative, so the season label is never filled.
			WindowColosseum._seasonOffDate = DateTime.Parse(WindowColosseum._nextSeasonOffDate);
		}
	}

	private void InitMyRankingPointInfo()
	{
		this._rankIconSprite.spriteName = "Tier_Unlank_01";
		this._rankLabel.SetTextByLocalizedString("GameUI_WindowColosseum_PvpRanking", new object[]
		{
			"-"
		});
		this._rankingPointLabel.SetTextByLocalizedString("GameUI_WindowColosseum_RankPoint", new object[]
		{
			"-"
		});
		this._recodeLabel.SetTextByLocalizedString("GameUI_WindowColosseum_Score", new object[]
		{
			"-",
			"-",
			"-"
		});
		this._winningRateLabel.SetTextByLocalizedString("GameUI_WindowColosseum_WinningRate", new object[]
		{
			"-"
		});
	}

	/// <summary>
	/// Numbers use the "N0" format, which adds group separators with no decimals (12345 becomes
	/// "12,345" in an English culture). Losses are worked out as battleCount minus winCount: 10
	/// battles with 4 wins gives 6.
	/// </summary>
	private void UpdateMyRankingPointInfo(int ranking, int score, int battleCount, int winCount, int grade)
	{
        _rankLabel.SetTextByLocalizedString("GameUI_WindowColosseum_PvpRanking", new object[]
        {
            ranking.ToString("N0")
        });
        _rankingPointLabel.SetTextByLocalizedString("GameUI_WindowColosseum_RankPoint", new object[]
        {
            score.ToString("N0")
        });
		string text = "Tier_Unlank_01";
		// If the table has no row for this colosseum id and grade, the default unranked icon stays
		// and an error is logged.
		PvpRankData pvpRankData = TableManager.instance.GetTable<PvpRankTable>().GetPvpRankData(ColosseumManager.Instance.selectedColossumID, grade);
		if (pvpRankData != null)
		{
			text = pvpRankData.TierIcon;
		}
		else
		{
			GLog.Debug.LogError("PvpRankData 가 없음. ColossumID = " + ColosseumManager.Instance.selectedColossumID + ", grade = " + grade);
		}
        _rankIconSprite.spriteName = text;
		_recodeLabel.SetTextByLocalizedString("GameUI_WindowColosseum_Score", new object[]
		{
			battleCount.ToString("N0"),
			winCount.ToString("N0"),
			(battleCount - winCount).ToString("N0")
		});
		// The rate is a percentage with two decimals: 4 wins in 10 battles gives "40.00". With
		// battles but no wins it shows "0.00", and with zero battles it shows "-" instead of
		// dividing by zero.
		float winRate = (battleCount != 0 && winCount != 0) ? (((float)winCount / (float)battleCount) * 100f) : 0f;
		_winningRateLabel.SetTextByLocalizedString("GameUI_WindowColosseum_WinningRate", new object[]
		{
			(battleCount != 0) ? winRate.ToString("0.00") : "-"
		});
	}

	/// <summary>
	/// Fills the history panel by reusing pooled rows by index, then hides pooled rows beyond the
	/// new count. An empty list only turns on the empty label and skips both the row loop and the
	/// grid Reposition.
	/// </summary>
	private void UpdateMyRecodeInfo(List<PvpHistoryData> lastHIstory)
	{
		this._recodeObj.SetActive(true);
		if (lastHIstory.Count == 0)
		{
			this._recodeEmptyObj.SetActive(true);
		}
		else
		{
			this._recodeEmptyObj.SetActive(false);
			for (int i = 0; i < lastHIstory.Count; i++)
			{
				WindowColosseum.RecodeUserListItem recodeUserListItem = this.GetRecodeUserListItem(i);
				recodeUserListItem.SetRecodeData(lastHIstory[i]);
			}
			for (int j = lastHIstory.Count; j < this._recodeUserList.Count; j++)
			{
				this._recodeUserList[j].SetActive(false);
			}
			this._recodeListGrid.Reposition();
		}
	}

	/// <summary>
	/// Returns the pooled row at index, or creates one under the history grid. New rows are
	/// appended, so callers must ask for indices in order from 0; this method is only called from
	/// such loops.
	/// </summary>
	private WindowColosseum.RecodeUserListItem GetRecodeUserListItem(int index)
	{
		WindowColosseum.RecodeUserListItem recodeUserListItem = null;
		if (this._recodeUserList.Count > index)
		{
			recodeUserListItem = this._recodeUserList[index];
		}
		else
		{
			GameObject gameObject = NGUITools.AddChild(this._recodeListGrid.gameObject, this._recodeListItemPrefabObj);
			recodeUserListItem = new WindowColosseum.RecodeUserListItem();
			recodeUserListItem.Init(gameObject.transform);
			this._recodeUserList.Add(recodeUserListItem);
		}
		return recodeUserListItem;
	}

	/// <summary>
	/// Placement state: tier and score are set to 0, and the server's next opponent becomes the
	/// selected target right away. GotoTeamSelect does not overwrite that target outside the Match
	/// state. The opponent's preview is built, and the ranking labels go back to their
	/// placeholders.
	/// </summary>
	public void UpdateBatchInfo(PktPvpTierTestInfo info)
	{
		this.InitColosseumObject();
		ColosseumManager.Instance.UpdateMyTier(0);
		ColosseumManager.Instance.UpdateMyScore(0);
		ColosseumManager.Instance.selectTargetPlayerData = info.response.NextTarget;
		this.CreateMatchPlayer(info.response.NextTarget);
		this.UpdateBatchRecode(info.response.BattleHistory);
		this.InitMyRankingPointInfo();
		this._remainTimeBoxObj.SetActive(true);
		this._batchMatchingObj.SetActive(true);
		this._batchObj.SetActive(true);
	}

	/// <summary>
	/// The first call creates five slots in state 2 (no result). Each server entry is then mapped
	/// true to 1 (win) and false to 0 (loss). Entries beyond the pooled slots are ignored, and
	/// slots beyond the list keep their earlier state. Example: [true, false] sets slot 0 to win
	/// and slot 1 to loss, and leaves slots 2 to 4 as they were.
	/// </summary>
	private void UpdateBatchRecode(List<bool> batchRecodeList)
	{
		if (this._batchRecodeList.Count == 0)
		{
			for (int i = 0; i < 5; i++)
			{
				GameObject gameObject = NGUITools.AddChild(this._batchRecodeGrid.gameObject, this._batchRecodePrefabObj);
				WindowColosseum.BatchRecodeListItem batchRecodeListItem = new WindowColosseum.BatchRecodeListItem();
				batchRecodeListItem.Init(gameObject.transform);
				batchRecodeListItem.SetBatchRecodeInfo(2);
				this._batchRecodeList.Add(batchRecodeListItem);
			}
		}
		for (int j = 0; j < batchRecodeList.Count; j++)
		{
			if (this._batchRecodeList.Count <= j)
			{
				break;
			}
			this._batchRecodeList[j].SetBatchRecodeInfo(batchRecodeList[j] ? 1 : 0);
		}
	}

	/// <summary>
	/// Season-running state. The parsed NextRenewDate drives the reset countdown in Update and the
	/// free-or-paid choice in ShowResetMatchingList. The reset message shows the diamond cost from
	/// the colosseum table row, so that row must exist for the selected id.
	/// </summary>
	public void UpdateMatchInfo(PktPvpGetMyInfo info)
	{
		this.InitColosseumObject();
		ColosseumManager.Instance.UpdateMyTier(info.response.Grade);
		ColosseumManager.Instance.UpdateMyScore(info.response.Score);
		this._nextRenewMatchDate = DateTime.Parse(info.response.NextRenewDate);
		this.UpdateMyRankingPointInfo(info.response.Ranking, info.response.Score, info.response.BattleCount, info.response.WinCount, info.response.Grade);
		this.UpdateMyRecodeInfo(info.response.LastHIstory);
		this.UpdateMatchInfo(info.response.TargetPlayerData);
		ColosseumData colosseumData = TableManager.instance.GetTable<ColosseumTable>().GetColosseumData(ColosseumManager.Instance.selectedColossumID);
		_resetDescLabel.SetTextByLocalizedString("GameUI_WindowColosseum_ResetMsg", new object[]
		{
			colosseumData.PvpListUpdateCostCount.ToString()
		});
		this._remainTimeBoxObj.SetActive(true);
		this._matchingObj.SetActive(true);
	}

	/// <summary>
	/// The empty label shows when the list is null or empty, and a null list is replaced by an
	/// empty one so the loops run zero times. The list is sorted in place by BattlePoint, which
	/// reorders the caller's list. Each row's button then gets its first delegate parameter set to
	/// its row index j, so a click calls ShowMatchingUserInfo(j) and reads _matchUserList[j]. That
	/// row holds the same sorted entry, which keeps button and data aligned.
	/// </summary>
	private void UpdateMatchInfo(List<PvpTargetPlayerData> targetPlayerList)
	{
		this._matchListEmptyObj.SetActive(targetPlayerList == null || (targetPlayerList != null && targetPlayerList.Count == 0));
		if (targetPlayerList == null)
		{
			targetPlayerList = new List<PvpTargetPlayerData>();
		}
		targetPlayerList.Sort(new Comparison<PvpTargetPlayerData>(this.SortTargetPlayerList));
		for (int j = 0; j < targetPlayerList.Count; j++)
		{
			WindowColosseum.MatchingUserListItem matchingUserListItem = this.GetMatchingUserListItem(j);
			matchingUserListItem.SetMatchingUserInfo(targetPlayerList[j]);
			if (matchingUserListItem.matchingBtn.onClick.Count != 0)
			{
                matchingUserListItem.matchingBtn.onClick[0].parameters[0].value = j;
			}
        }
		for (int k = targetPlayerList.Count; k < this._matchUserList.Count; k++)
		{
			this._matchUserList[k].SetActive(false);
		}
		this._matchingUserGrid.Reposition();
	}

	/// <summary>
	/// Orders opponents by BattlePoint through the shared SortIndex helper, with its flag set to
	/// true.
	/// </summary>
	private int SortTargetPlayerList(PvpTargetPlayerData playerDataA, PvpTargetPlayerData playerDataB)
	{
		return StaticFunction.SortIndex(playerDataA.BattlePoint, playerDataB.BattlePoint, true);
	}

	/// <summary>
	/// A new row gets ShowMatchingUserInfo bound by name with one parameter. UpdateMatchInfo then
	/// fills that parameter with the row index on every refresh.
	/// </summary>
	private WindowColosseum.MatchingUserListItem GetMatchingUserListItem(int index)
	{
		WindowColosseum.MatchingUserListItem matchingUserListItem = null;
		if (this._matchUserList.Count > index)
		{
			matchingUserListItem = this._matchUserList[index];
		}
		else
		{
			GameObject gameObject = NGUITools.AddChild(this._matchingUserGrid.gameObject, this._pvpUserListItemPrefabObj);
			matchingUserListItem = new WindowColosseum.MatchingUserListItem();
			matchingUserListItem.Init(gameObject.transform);
			if (matchingUserListItem.matchingBtn.onClick.Count == 0)
			{
				matchingUserListItem.matchingBtn.onClick.Add(new EventDelegate(this, "ShowMatchingUserInfo"));
			}
			this._matchUserList.Add(matchingUserListItem);
		}
		return matchingUserListItem;
	}

	/// <summary>
	/// Between seasons: fills the same ranking and history data as the match state, then shows the
	/// settlement start and end strings from SetPreInfo exactly as received. The season countdown
	/// box stays hidden.
	/// </summary>
	public void UpdateSeasonOffInfo(PktPvpGetMyInfo info)
	{
		this.InitColosseumObject();
		ColosseumManager.Instance.UpdateMyTier(info.response.Grade);
		ColosseumManager.Instance.UpdateMyScore(info.response.Score);
		this._nextRenewMatchDate = DateTime.Parse(info.response.NextRenewDate);
		this.UpdateMyRankingPointInfo(info.response.Ranking, info.response.Score, info.response.BattleCount, info.response.WinCount, info.response.Grade);
		this.UpdateMyRecodeInfo(info.response.LastHIstory);
		_seasonOffStartTimeLabel.SetTextByLocalizedString("GameUI_WindowColosseum_SeasonOffStart", new object[]
			{
				WindowColosseum._calculateStart
			});
		_seasonOffEndTimeLabel.SetTextByLocalizedString("GameUI_WindowColosseum_SeasonOffEnd", new object[]
			{
				WindowColosseum._calculateEnd
			});
		this._seasonOffObj.SetActive(true);
		this._remainTimeBoxObj.SetActive(false);
	}

	/// <summary>
	/// The checks run in this order: combat-power limits, then at least one free inventory slot,
	/// and only then is a target chosen. In the Match state the target comes from the battle-info
	/// popup. In placement it was already set by UpdateBatchInfo.
	/// </summary>
	private void GotoTeamSelect()
	{
		if (!this.CheckCombatPower())
		{
			Overlay.instance.ActivateToastMessageLocalized("GameUI_WindowColosseum_HackDetected");
			return;
		}
		if (!StaticFunction.CheckInventoryRemain(ItemType.All, 1, true))
		{
			return;
		}
		if (ColosseumManager.Instance.currColosseumState == ColosseumState.Match)
		{
			ColosseumManager.Instance.selectTargetPlayerData = this._popupColosseumBattleInfo.targetPlayerData;
		}
		WindowTeam window = WindowManager.instance.GetWindow<WindowTeam>();
		window.SetColosseumTeamSelect();
		window.SetWindowActive(true);
	}

	/// <summary>
	/// Goes through the player's characters and finds each one's ally actor by guid. Characters
	/// without an actor or actor data are skipped, as is the accompanying friend actor. Returns
	/// false as soon as any total defence or attack falls outside 0 to MAX_TOTAL_ATK_POINT; for
	/// example, with a maximum of 1000, an attack of 1200 fails. One StringBuilder is passed to
	/// every Refresh call.
	/// </summary>
	private bool CheckCombatPower()
	{
		StringBuilder stringBuilder = new StringBuilder();
		int maxPoint = GameManager.instance.gameSetupTable.MAX_TOTAL_ATK_POINT;
		List<CharacterData> characterDataList = GameManager.instance.playerData.characterDataList;
		for (int i = 0; i < characterDataList.Count; i++)
		{
			PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor((int)TeamID.ALLY, characterDataList[i].guid);
			if (!(playerActor == null))
			{
				if (!(playerActor.characterData == null))
				{
					if (playerActor != FriendManager.instance.accompanyFriend)
					{
						int totalDef = UIHelper.instance.RefreshTotalDef(playerActor, null, null, stringBuilder);
						int totalAtk = UIHelper.instance.RefreshTotalAtk(playerActor, null, null, stringBuilder);
						if (totalDef < 0 || totalDef > maxPoint || totalAtk < 0 || totalAtk > maxPoint)
						{
							return false;
						}
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Pushes the ranking window and switches it to the PvP ranking view.
	/// </summary>
	private void GotoRanking()
	{
		WindowRanking window = WindowManager.instance.PushWindow<WindowRanking>();
		window.ShowPvpRanking();
	}

	private void ShowColosseumRule()
	{
		this._popupColosseumRule.SetActive(true);
	}

	private void ShowRewardInfo()
	{
		this._popupColosseumReward.SetActive(true);
	}

	/// <summary>
	/// When the renewal time has passed, the reset is free: after confirmation the request is sent
	/// with false. Otherwise the table cost is compared with playerData.cash. If the player has too
	/// little, a popup offers the cash shop; for example, a cost of 50 against 30 cash. If there is
	/// enough, a confirmation showing the cost sends the request with true.
	/// </summary>
	private void ShowResetMatchingList()
	{
		if (this.IsFreeMatchReset())
		{
			PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_WindowColosseum_ResetYesNoMsg", "GameUI_Common_Ok", delegate
			{
				MetaNetworkManager.SendPvpTargetRenew(new ApiClient.OnRecvHandler(this.OnRecvPvpTargetRenew), false);
            }, "GameUI_Common_Cancel", null);
		}
		else
		{
			ColosseumData colosseumData = TableManager.instance.GetTable<ColosseumTable>().GetColosseumData(ColosseumManager.Instance.selectedColossumID);
			if (colosseumData.PvpListUpdateCostCount > GameManager.instance.playerData.cash)
			{
				PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_Popup_YesNo_Gacha_BuyDia"), TableManager.instance.GetStringData("GameUI_Common_Ok"), new EventDelegate.Callback(VillageHud.instance.OnCashShop), TableManager.instance.GetStringData("GameUI_Common_Cancel"), null);
			}
			else
			{
				PopupManager.instance.ShowTwobuttonPopup(string.Format(TableManager.instance.GetStringData("GameUI_WindowColosseum_ResetDiaYesNoMsg"), colosseumData.PvpListUpdateCostCount), TableManager.instance.GetStringData("GameUI_Common_Ok"), delegate
				{
					MetaNetworkManager.SendPvpTargetRenew(new ApiClient.OnRecvHandler(this.OnRecvPvpTargetRenew), true);
				}, TableManager.instance.GetStringData("GameUI_Common_Cancel"), null);
			}
		}
	}

	/// <summary>
	/// A time difference of exactly zero counts as free, so the reset becomes free the moment the
	/// renewal time is reached.
	/// </summary>
	private bool IsFreeMatchReset()
	{
		if ((this._nextRenewMatchDate - TimerManager.instance.GetServerTime()).TotalSeconds > 0.0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The loading indicator is cleared before the success check, so it also closes on failure. A
	/// failed response only logs the error and leaves the list and balances unchanged.
	/// </summary>
	private void OnRecvPvpTargetRenew(object req, ApiClient client)
	{
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		PktPvpTargetRenew packet = (PktPvpTargetRenew)req;
		if (!packet.response.success)
		{
			GLog.Debug.LogError(packet.response.err);
			return;
		}
		// On success the renewal time, both cash balances and the village HUD are updated before
		// the opponent list is rebuilt from the response.
		this._nextRenewMatchDate = DateTime.Parse(packet.response.NextRenewDate);
		GameManager.instance.playerData.UpdateFreeCash(packet.response.Free_Cash);
		GameManager.instance.playerData.UpdatePayCash(packet.response.Cash);
		if (VillageHud.instance.GetVillageHudUI() != null)
		{
			VillageHud.instance.GetVillageHudUI().UpdateAccountInfo();
		}
		this.UpdateMatchInfo(packet.response.TargetPlayerData);
	}

	/// <summary>
	/// index is the button parameter set in UpdateMatchInfo. The preview is rebuilt for this
	/// opponent, and the popup keeps the same data, which GotoTeamSelect later reads as the battle
	/// target.
	/// </summary>
	private void ShowMatchingUserInfo(int index)
	{
		this.CreateMatchPlayer(this._matchUserList[index].playerData);
		this._popupColosseumBattleInfo.Init(this._matchUserList[index].playerData);
		this._popupColosseumBattleInfo.SetActive(true);
	}

	/// <summary>
	/// The camera is taken out of the UI hierarchy and placed at CameraPos in the scene. It renders
	/// into a 600x380 RenderTexture with a 16-bit depth buffer. The placement panel and the
	/// battle-info popup both display that texture, so they always show the same image.
	/// </summary>
	private void InitPreview()
	{
		if (this._characterCamera == null)
		{
			this._characterCamera = base.transform.Find("CharacterView/CharacterCamera").GetComponent<Camera>();
		}
		if (this._batchTexture == null)
		{
			this._batchTexture = base.transform.Find("Right/BatchBox/CharacterTexture").GetComponent<UITexture>();
		}
		if (this._battleInfoTexture == null)
		{
			this._battleInfoTexture = base.transform.Find("PopBattleInfo/Window/CharacterTexture").GetComponent<UITexture>();
		}
		GameObject gameObject = GameObject.Find("Scene_Asset/ColosseumView");
		if (gameObject != null)
		{
			this._cameraTrans = gameObject.transform.Find("CameraPos");
		}
		this._renderTexture = new RenderTexture(600, 380, 16);
		this._characterCamera.depth = -1f;
		this._characterCamera.transform.parent = null;
		this._characterCamera.gameObject.SetActive(true);
		this._characterCamera.targetTexture = this._renderTexture;
		this._batchTexture.mainTexture = this._renderTexture;
		this._battleInfoTexture.mainTexture = this._renderTexture;
		this._characterCamera.transform.position = this._cameraTrans.position;
		this._characterCamera.transform.rotation = this._cameraTrans.rotation;
		if (gameObject != null)
		{
			GameObject gameObject2 = gameObject.transform.Find("Slot_Type").gameObject;
			if (gameObject2 != null)
			{
				Transform transform = gameObject2.transform;
				// Three preview slots are found as Slot01, Slot02 and Slot03 (index plus one,
				// padded to two digits), each with a Select_SpawnFX_01 child for its effect.
				this._characterSlotTrans = new Transform[3];
				this._characterSlotEffectTrans = new Transform[3];
				string path = string.Empty;
				for (int i = 0; i < this._characterSlotTrans.Length; i++)
				{
					path = string.Format("Slot{0:D2}", i + 1);
					this._characterSlotTrans[i] = transform.Find(path);
					path += "/Select_SpawnFX_01";
					this._characterSlotEffectTrans[i] = transform.Find(path);
				}
			}
		}
		PlayerActor playerControllerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
		if (playerControllerActor != null)
		{
			this._prevLookAt = playerControllerActor.transform.position;
		}
	}

	/// <summary>
	/// Clears the previous preview actors, then turns on the load check and the "LOAD_PLAYER"
	/// indicator; Update turns both off once the new actors have loaded. Each character is merged
	/// with the shared player, equipment and avatar data into one JsonNeighbor. The method returns
	/// once the three slots are used, so extra characters are not built.
	/// </summary>
	private void CreateMatchPlayer(PvpTargetPlayerData targetPlayer)
	{
		this.ClearCharacter();
		this._checkLoadedPlayer = true;
		Overlay.instance.ActivateLoadingIndicator(true, "LOAD_PLAYER");
		for (int i = 0; i < targetPlayer.CharacterData.Count; i++)
		{
			if (this._characterSlotTrans.Length <= i)
			{
				return;
			}
			this.UpdatePreviewCharactorPos(this._characterSlotTrans[i], StaticFunction.MakeJsonNeighbor(targetPlayer.PlayerData, targetPlayer.CharacterData[i], targetPlayer.EquipmentData, targetPlayer.AvatarData));
		}
	}

    /// <summary>
    /// Creates the actor, adds it to team 0, hides it until Update sees its body loaded, turns off
    /// its nav agent and starts its idle animation. The 22 degree turn is replaced later by the
    /// slot rotation. The entry is added to _playerActorList even when creation fails, so Update
    /// counts the null entry as loaded and does not wait forever.
    /// </summary>
    private WindowColosseum.playerActorInfo GetPlayerActorInfo(JsonNeighbor inJsonNeighbor)
    {
        WindowColosseum.playerActorInfo playerActorInfo = new WindowColosseum.playerActorInfo();
        playerActorInfo.playerActor = StaticFunction.CreateActorByNeighborData(inJsonNeighbor, true);

        if (playerActorInfo.playerActor != null)
        {
            GameManager.instance.currentGameModeController.teamManager.AddActor(0, playerActorInfo.playerActor);
            playerActorInfo.playerActor.actorController.gameObject.SetActive(false);
            playerActorInfo.playerActor.actorController.navMeshAgent.enabled = false;
            playerActorInfo.playerActor.transform.rotation = Quaternion.identity;
            playerActorInfo.playerActor.transform.Rotate(0f, 22f, 0f);

            playerActorInfo.playerActor.actorController.SetAnimation(ActionKind.IDLE_01, 0, 0.1f, 0f, 0f, null, null, true, true);
        }

        _playerActorList.Add(playerActorInfo);

        return playerActorInfo;
    }

	/// <summary>
	/// Copies the slot's position and rotation onto the new actor. A failed creation leaves only
	/// the null list entry behind.
	/// </summary>
	private void UpdatePreviewCharactorPos(Transform trans, JsonNeighbor inJsonNeighbor)
	{
        WindowColosseum.playerActorInfo playerActorInfo = this.GetPlayerActorInfo(inJsonNeighbor);
        if (playerActorInfo.playerActor == null)
        {
            return;
        }
        playerActorInfo.playerActor.transform.position = trans.position;
        playerActorInfo.playerActor.transform.rotation = trans.rotation;
	}

	/// <summary>
	/// Loops backwards because HideSelectedCharacter removes each entry from _playerActorList; a
	/// forward loop would skip every other entry.
	/// </summary>
	private void ClearCharacter()
	{
		for (int i = this._playerActorList.Count - 1; i >= 0; i--)
		{
			this.HideSelectedCharacter(this._playerActorList[i]);
		}
	}

	/// <summary>
	/// Removes the actor from the team manager, clears the reference and drops the entry from the
	/// list. A null entry is ignored.
	/// </summary>
	private void HideSelectedCharacter(WindowColosseum.playerActorInfo actorInfo)
	{
		if (actorInfo == null)
		{
			return;
		}
		if (actorInfo.playerActor != null)
		{
			GameManager.instance.currentGameModeController.teamManager.RemoveActor(actorInfo.playerActor);
		}
		actorInfo.playerActor = null;
        _playerActorList.Remove(actorInfo);
	}

	/// <summary>
	/// In landscape the background fills the UI root and the two columns sit side by side. In
	/// portrait the main background is fixed at 1280x720, a portrait background is stretched to the
	/// root width, the columns are stacked, and the batch and history panels are scaled to 0.9. The
	/// outer containers are placed with CalcPosScreenRatio, while the inner panels use fixed local
	/// coordinates.
	/// </summary>
	public void OnOrientationChanged()
	{
		if (RotationManager.Instance.isLandscape)
		{
			this._backGroundTexture.width = RotationManager.Instance.uirootWidth;
			this._backGroundTexture.height = RotationManager.Instance.uirootHeight;
			this._titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);
			this._backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
			this._backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);
			this._leftObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-391.6f, 0f);
			this._rightObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(185f, 0f);
			this._leftBackGroundTexture.width = 475;
			this._leftBackGroundTexture.height = 595;
			this._rankingBoxObj.transform.localPosition = new Vector3(-126f, 149f);
			this._rankingPointBoxObj.transform.localPosition = new Vector3(100f, 165f);
			this._batchObj.transform.localPosition = new Vector3(0f, -110f);
			this._batchObj.transform.localScale = Vector3.one;
			this._recodeObj.transform.localPosition = new Vector3(0f, -12f);
			this._recodeObj.transform.localScale = Vector3.one;
			this._shopBtnObj.transform.localPosition = new Vector3(393f, -152.7f);
			this._buttonBoxObj.transform.localPosition = Vector3.zero;
		}
		else
		{
			this._backGroundTexture.width = 1280;
			this._backGroundTexture.height = 720;
			this._titleBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);
			this._backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 278f);
			this._backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
			this._backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;
			this._leftObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 250f);
			this._rightObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -167f);
			this._leftBackGroundTexture.width = 664;
			this._leftBackGroundTexture.height = 400;
			this._rankingBoxObj.transform.localPosition = new Vector3(-210f, 149f);
			this._rankingPointBoxObj.transform.localPosition = new Vector3(-204.5f, 23f);
			this._batchObj.transform.localPosition = new Vector3(121f, 77f);
			this._batchObj.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
			this._recodeObj.transform.localPosition = new Vector3(120f, 156f);
			this._recodeObj.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
			this._shopBtnObj.transform.localPosition = new Vector3(260f, 307.3f);
			this._buttonBoxObj.transform.localPosition = new Vector3(-75f, 0f);
		}
		// Turning _leftObj off and on again makes its children run OnDisable and OnEnable after
		// the moves above.
		this._leftObj.SetActive(false);
		this._leftObj.SetActive(true);
	}

	/// <summary>
	/// Pushes the colosseum shop on top of this window, so back returns here.
	/// </summary>
	private void OnClickGotoColosseumShop()
	{
		WindowManager.instance.PushWindow<WindowColosseumShop>();
	}

    /// <summary>
    /// Village entry is one of the two calls that count down the shared loading-scene counter; the
    /// other is the window's second Update.
    /// </summary>
    public static void OnBeginVillage()
    {
        WindowColosseum.CheckToRemoveLoadingScene(false);
    }

	/// <summary>
	/// Runs only while needToRemoveLoadingScene is set. Each call lowers the wait count, and at
	/// zero or below the count is clamped to 0, the flag is cleared and the loading scene is
	/// removed. With isError true the player is then sent home. For example, a count of 2 reaches 0
	/// on the second call. The chat window is re-enabled on every call, whatever the flag says.
	/// </summary>
	public static void CheckToRemoveLoadingScene(bool isError)
	{
		if (WindowColosseum.needToRemoveLoadingScene)
		{
			WindowColosseum.waitCountToRemoveLoadingScene--;
			if (WindowColosseum.waitCountToRemoveLoadingScene <= 0)
			{
				WindowColosseum.waitCountToRemoveLoadingScene = 0;
				WindowColosseum.needToRemoveLoadingScene = false;
				UILoadingBase.Instance.RemoveLoadingScene();
                if (isError)
                {
                    WindowManager.instance.GotoHome();
                }
            }
		}
		WindowChat windowChat = WindowManager.instance.PeekWindow<WindowChat>();
		if (windowChat != null)
		{
			windowChat.SetActiveChattingWindow(true);
		}
	}

	/// <summary>
	/// Static, so it stays set across window instances until CheckToRemoveLoadingScene clears it.
	/// </summary>
	public static bool needToRemoveLoadingScene = false;

	/// <summary>
	/// Number of CheckToRemoveLoadingScene calls still needed before the loading scene is removed.
	/// </summary>
	public static int waitCountToRemoveLoadingScene = 0;

	/// <summary>
	/// Row pools. They only grow; unused rows are hidden, not destroyed.
	/// </summary>
	private List<WindowColosseum.BatchRecodeListItem> _batchRecodeList = new List<WindowColosseum.BatchRecodeListItem>();

	private List<WindowColosseum.RecodeUserListItem> _recodeUserList = new List<WindowColosseum.RecodeUserListItem>();

	private List<WindowColosseum.MatchingUserListItem> _matchUserList = new List<WindowColosseum.MatchingUserListItem>();

    WindowColosseum.playerActorInfo _friendActorInfo = new WindowColosseum.playerActorInfo();
    private GameObject _rankingBoxObj;

	private UILabel _rankLabel;

	private GameObject _rankingPointBoxObj;

	private UILabel _rankingPointLabel;

	private UISprite _rankIconSprite;

	private UILabel _recodeLabel;

	private UILabel _winningRateLabel;

	private GameObject _batchObj;

	private GameObject _batchRecodeObj;

	private UIGrid _batchRecodeGrid;

	private GameObject _batchRecodePrefabObj;

	private GameObject _batchDescObj;

	private GameObject _batchMatchingObj;

	private GameObject _recodeObj;

	private UIGrid _recodeListGrid;

	private GameObject _recodeListItemPrefabObj;

	private GameObject _matchingObj;

	private GameObject _remainTimeBoxObj;

	private UILabel _remainTimeLabel;

	private UIScrollView _matchingUserScrollView;

	private UIGrid _matchingUserGrid;

	private GameObject _recodeEmptyObj;

	private GameObject _matchListEmptyObj;

	private GameObject _pvpUserListItemPrefabObj;

	private UILabel _resetTimeLabel;

	private UILabel _resetDescLabel;

	private GameObject _seasonOffObj;

	private UILabel _seasonOffStartTimeLabel;

	private UILabel _seasonOffEndTimeLabel;

	private GameObject _leftObj;

	private GameObject _rightObj;

	private UISprite _leftBackGroundTexture;

	private GameObject _titleBoxObj;

	private UITexture _backGroundTexture;

	private PopupColosseumRule _popupColosseumRule;

	private PopupColosseumReward _popupColosseumReward;

	private PopupColosseumBattleInfo _popupColosseumBattleInfo;

	private PopupColosseumSeasonResult _popupColosseumSeasonResult;


	/// <summary>
	/// Seconds since the last countdown refresh, compared with 0.5 in Update.
	/// </summary>
	private float _currTime;

	/// <summary>
	/// Static, so a season end parsed in one InitColosseum call stays until a new non-empty date
	/// string arrives.
	/// </summary>
	private static DateTime _seasonOffDate;

	/// <summary>
	/// Server time at which resetting the match list becomes free; set by the info and renew
	/// responses.
	/// </summary>
	private DateTime _nextRenewMatchDate;

	private GameObject _shopBtnObj;

	private GameObject _buttonBoxObj;

	/// <summary>
	/// Season result waiting to be shown on the next InitColosseum, together with its show flag
	/// below.
	/// </summary>
	private static PvpPrevInfo _seasonRewardData = null;

	private static bool _isSeasonRewardShow = false;

	private static string _nextSeasonOffDate;

	private static string _calculateStart;

	private static string _calculateEnd;

	/// <summary>
	/// Frame counter for Update_RemoveLoadingScene; -1 means it is finished.
	/// </summary>
	private int _updateCount = 0;

	/// <summary>
	/// Preview actors currently in the team manager; entries may hold a null actor.
	/// </summary>
	private List<playerActorInfo> _playerActorList = new List<playerActorInfo>();

	/// <summary>
	/// True from CreateMatchPlayer until every preview actor has loaded and been shown.
	/// </summary>
	private bool _checkLoadedPlayer = false;

	private bool _isLoadedPlayer = false;

	private Camera _characterCamera;

	private UITexture _batchTexture;

	private UITexture _battleInfoTexture;

	private RenderTexture _renderTexture;

	private Transform _cameraTrans;

	/// <summary>
	/// Preview slot transforms, filled by index 0 to 2. CreateMatchPlayer stops once these are
	/// used.
	/// </summary>
	private Transform[] _characterSlotTrans;

	private Transform[] _characterSlotEffectTrans;

	private Vector3 _prevLookAt;

	/// <summary>
	/// One placement result slot. State 0 is a loss, 1 is a win and 2 is no result yet. The label
	/// matching the result gets a gradient and an outline, and the other label is greyed.
	/// </summary>
	public class BatchRecodeListItem
	{
		public BatchRecodeListItem()
		{
		}

		public void Init(Transform trans)
		{
			if (this._thisObj == null)
			{
				this._thisObj = trans.gameObject;
			}
			if (this._resultSprite == null)
			{
				this._resultSprite = trans.Find("Result").GetComponent<UISprite>();
			}
			if (this._winLabel == null)
			{
				this._winLabel = trans.Find("Win").GetComponent<UILabel>();
			}
			if (this._loseLabel == null)
			{
				this._loseLabel = trans.Find("Lose").GetComponent<UILabel>();
			}
		}

		public void SetActive(bool value)
		{
			this._thisObj.SetActive(value);
		}

		/// <summary>
		/// Any value other than 0, 1 or 2 only makes the slot visible and leaves its look
		/// unchanged.
		/// </summary>
		public void SetBatchRecodeInfo(int result)
		{
			this.SetActive(true);
			switch (result)
			{
			case 0:
				this._resultSprite.spriteName = "pvpbatch_lose";
				this._loseLabel.applyGradient = true;
				this._loseLabel.gradientTop = default(Color).SetFromHex("fe7e7c");
				this._loseLabel.gradientBottom = default(Color).SetFromHex("e00606");
				this._loseLabel.effectStyle = UILabel.Effect.Outline;
				this._loseLabel.effectColor = default(Color).SetFromHex("74002c");
				this._winLabel.color = default(Color).SetFromHex("ab9b8b");
				this._winLabel.effectStyle = UILabel.Effect.None;
				break;
			case 1:
				this._resultSprite.spriteName = "pvpbatch_win";
				this._winLabel.applyGradient = true;
				this._winLabel.gradientTop = default(Color).SetFromHex("42e5fd");
				this._winLabel.gradientBottom = default(Color).SetFromHex("05d9ff");
				this._winLabel.effectStyle = UILabel.Effect.Outline;
				this._winLabel.effectColor = default(Color).SetFromHex("3b10e4");
				this._loseLabel.color = default(Color).SetFromHex("ab9b8b");
				this._loseLabel.effectStyle = UILabel.Effect.None;
				break;
			case 2:
				this._resultSprite.spriteName = "pvpbatch_none";
				this._winLabel.applyGradient = false;
				this._winLabel.color = default(Color).SetFromHex("ab9b8b");
				this._winLabel.effectStyle = UILabel.Effect.None;
				this._loseLabel.applyGradient = false;
				this._loseLabel.color = default(Color).SetFromHex("ab9b8b");
				this._loseLabel.effectStyle = UILabel.Effect.None;
				break;
			}
		}

		private GameObject _thisObj;

		private UISprite _resultSprite;

		private UILabel _winLabel;

		private UILabel _loseLabel;
	}

	/// <summary>
	/// One row of the recent battle history. Init caches its child widgets, and SetRecodeData
	/// restyles it for each entry.
	/// </summary>
	public class RecodeUserListItem
	{
		public RecodeUserListItem()
		{
		}

		public void Init(Transform trans)
		{
			if (this._thisObj == null)
			{
				this._thisObj = trans.gameObject;
			}
			if (this._userNameLabel == null)
			{
				this._userNameLabel = trans.Find("UserName").GetComponent<UILabel>();
			}
			if (this._resultLabel == null)
			{
				this._resultLabel = trans.Find("Result").GetComponent<UILabel>();
			}
			if (this._rankingPointLabel == null)
			{
				this._rankingPointLabel = trans.Find("RankingPoint").GetComponent<UILabel>();
			}
			if (this._arrowIconObj == null)
			{
				this._arrowIconObj = trans.Find("ArrowIcon").gameObject;
			}
		}

		public void SetActive(bool value)
		{
			this._thisObj.SetActive(value);
		}

		/// <summary>
		/// The result text is shown as received. Only the exact value "WIN" gets the win colours,
		/// and every other value gets the loss colours. The earned-point label and the arrow are
		/// visible only on a win.
		/// </summary>
		public void SetRecodeData(PvpHistoryData historyData)
		{
			this.SetActive(true);
			this._userNameLabel.SetText(historyData.targetNickName, new object[0]);
			this._resultLabel.SetText(historyData.battleResult, new object[0]);
			this._resultLabel.effectStyle = UILabel.Effect.Outline;
			bool isWin = historyData.battleResult.CompareTo("WIN") == 0;
			if (isWin)
			{
				this._resultLabel.gradientTop = default(Color).SetFromHex("42e5fd");
				this._resultLabel.gradientBottom = default(Color).SetFromHex("05d9ff");
				this._resultLabel.effectColor = default(Color).SetFromHex("3b10e4");
			}
			else
			{
				this._resultLabel.gradientTop = default(Color).SetFromHex("fe7e7c");
				this._resultLabel.gradientBottom = default(Color).SetFromHex("e00606");
				this._resultLabel.effectColor = default(Color).SetFromHex("74002c");
			}
			this._rankingPointLabel.gameObject.SetActive(isWin);
			this._arrowIconObj.SetActive(isWin);
			this._rankingPointLabel.SetTextByLocalizedString("GameUI_WindowColosseum_RankPoint", new object[]
			{
				historyData.earnPoint.ToString("N0")
			});
		}

		private GameObject _thisObj;

		private UILabel _userNameLabel;

		private UILabel _resultLabel;

		private UILabel _rankingPointLabel;

		private GameObject _arrowIconObj;
	}

	/// <summary>
	/// One row of the opponent list. It keeps the data it shows so that ShowMatchingUserInfo can
	/// read the entry behind the clicked button.
	/// </summary>
	public class MatchingUserListItem
	{
		public MatchingUserListItem()
		{
		}

		public UIButton matchingBtn
		{
			get
			{
				return this._matchingBtn;
			}
		}

		public PvpTargetPlayerData playerData
		{
			get
			{
				return this._playerData;
			}
		}

		public void Init(Transform trans)
		{
			if (this._thisObj == null)
			{
				this._thisObj = trans.gameObject;
			}
			if (this._rankIconSprite == null)
			{
				this._rankIconSprite = trans.Find("TierBox/TierIcon").GetComponent<UISprite>();
			}
			if (this._classInfoSprite == null)
			{
				this._classInfoSprite = new UISprite[3];
				this._classInfoSprite[0] = trans.Find("ClassSymbolbox/Symbol01").GetComponent<UISprite>();
				this._classInfoSprite[1] = trans.Find("ClassSymbolbox/Symbol02").GetComponent<UISprite>();
				this._classInfoSprite[2] = trans.Find("ClassSymbolbox/Symbol03").GetComponent<UISprite>();
			}
			if (this._userNameLabel == null)
			{
				this._userNameLabel = trans.Find("UserName").GetComponent<UILabel>();
			}
			if (this._rankingPointLabel == null)
			{
				this._rankingPointLabel = trans.Find("TierBox/RankingPoint").GetComponent<UILabel>();
			}
			if (this._matchingBtn == null)
			{
				this._matchingBtn = trans.Find("ButtonBattle").GetComponent<UIButton>();
			}
		}

		public void SetActive(bool value)
		{
			this._thisObj.SetActive(value);
		}

		/// <summary>
		/// Class symbols are set only for the first three characters. Each sprite name is the
		/// lower-cased enum name of the class, so a value named Abc gives symbol_abc.
		/// </summary>
		public void SetMatchingUserInfo(PvpTargetPlayerData playerData)
		{
			this.SetActive(true);
			this._playerData = playerData;
			this._userNameLabel.SetText(playerData.PlayerData.accountName, new object[0]);
			this._rankingPointLabel.SetText(playerData.BattlePoint.ToString("N0"), new object[0]);
			// Needs a rank row for this grade; unlike the own-ranking panel, there is no fallback
			// icon here.
			this._rankIconSprite.spriteName = TableManager.instance.GetTable<PvpRankTable>().GetPvpRankData(ColosseumManager.Instance.selectedColossumID, playerData.Grade).TierIcon;
			for (int i = 0; i < playerData.CharacterData.Count; i++)
			{
				if (this._classInfoSprite.Length <= i)
				{
					break;
				}
				this._classInfoSprite[i].spriteName = string.Format("symbol_{0}", ((CharacterClassType)playerData.CharacterData[i].Class).ToString().ToLower());
			}
		}

		private GameObject _thisObj;

		private UISprite _rankIconSprite;

		private UISprite[] _classInfoSprite;

		private UILabel _userNameLabel;

		private UILabel _rankingPointLabel;

		private UIButton _matchingBtn;

		private PvpTargetPlayerData _playerData;
	}

	/// <summary>
	/// Wrapper that lets a failed actor creation still take a list entry, holding a null actor.
	/// </summary>
	public class playerActorInfo
	{
		public PlayerActor playerActor;
	}
}
