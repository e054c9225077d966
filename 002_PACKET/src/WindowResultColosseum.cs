/*
 * Runs the colosseum result window as a per-frame state machine. SetResultInfo must be called
 * first: it loads the win or lose screen prefab under the "Position" child, takes the reward data
 * from QuestManager and sets _isStart, after which Update dispatches on _step. A win goes START,
 * GET_BP (ranking points count up), GET_ITEM (a coroutine adds reward icons one at a time), then
 * END (the exit button appears). A loss skips GET_BP, and the Match colosseum state jumps from
 * START straight to END. isWin is static, so it must be set before SetResultInfo runs, and every
 * instance shares it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowResult_Pvp)]
public class WindowResultColosseum : BaseWindow
{
    /// <summary>
    /// Keep this order, because several methods advance with _step++, and a state inserted here
    /// would change where each step goes next.
    /// </summary>
    public enum State
    {
        START = 0,
        GET_BP,
        GET_ITEM,
        END,
    }

    /// <summary>
    /// Seconds to wait after each reward icon is added. It is zeroed once the reward coroutine
    /// finishes.
    /// </summary>
    private float _updateRewardGap = 0.5f;

    private GameObject _resultButtonObj = null;
    private GameObject _resultBoxObj = null;
	
    private State _step = State.START;

    private bool _isStart = false;

    private RewardData _rewardData = null;

    private Screen_PvpResult _resultPvp = null;

    /// <summary>
    /// Ranking point value shown during GET_BP, counted up from zero to the colosseum Score.
    /// </summary>
    private float _updateBP = 0.0f;
	/// <summary>
	/// One timer shared by the timed waits in START, GET_BP and the losing GET_ITEM. It is reset to
	/// zero whenever START ends.
	/// </summary>
	private float _currTime;

    /// <summary>
    /// Update calls UpdateGetItem every frame while in GET_ITEM, so this latch starts the reward
    /// coroutine only once.
    /// </summary>
    private bool _updateGetItem = false;

    public static bool isWin=false;

    /// <summary>
    /// Looks up the "Position" child on first use and caches it. The result screen prefab is
    /// attached under it.
    /// </summary>
    private GameObject resultBoxObj
    {
        get
        {
            if (_resultBoxObj == null)
            {
                _resultBoxObj = transform.Find("Position").gameObject;
            }

            return _resultBoxObj;
        }
    }
    /// <summary>
    /// Binds the exit button to MoveToVillage by method name and hides the result buttons until
    /// END.
    /// </summary>
    private void Awake()
    {
        if (_resultButtonObj == null)
        {
            _resultButtonObj = this.transform.Find("ResultButton").gameObject;
        }

        _isStart = false;

        UIButton resultBtn = this.transform.Find("ResultButton/Container/ExitButton").GetComponent<UIButton>();
        // The listeners are cleared first so the handler is not added twice if the prefab already
        // carries one.
        resultBtn.onClick.Clear();
        resultBtn.onClick.Add(new EventDelegate(this, "MoveToVillage"));
        _resultButtonObj.SetActive(false);

        _updateBP = 0.0f;

        _updateGetItem = false;
    }

    // Update is called once per frame
    private void Update()
    {
        // Nothing runs before SetResultInfo, because _resultPvp and _rewardData are still null
        // until then.
        if (_isStart == false)
        {
            return;
        }

        switch (_step)
        {
            case State.START:
                UpdateScreenPvpResult();
                break;
            case State.GET_BP:
                UpdateGetBP();
                break;
            case State.GET_ITEM:
                UpdateGetItem();
                break;
            case State.END:
                UpdateEnd();
                break;
        }
    }

    public void UpdateScreenPvpResult()
    {
        if (isWin == true)
        {
            UpdateScreenPvpWin();
        }
        else
        {
            UpdateScreenPvpLose();
        }
    }

    /// <summary>
    /// After one second, the Match state goes straight to END. Otherwise the point display is
    /// zeroed, the point box is shown and _step++ moves START to GET_BP.
    /// </summary>
    private void UpdateScreenPvpWin()
    {
        _resultPvp.SetActive(true, false);
        _currTime += Time.deltaTime;
        if (_currTime >= 1.0f)
        {
            if (ColosseumManager.Instance.currColosseumState == ColosseumState.Match)
            {
                _step = State.END;
                return;
            }

            _resultPvp.SetRankingPoint(0.0f);
            _resultPvp.SetGetRankingPoint(0);

            _currTime = 0.0f;
            _resultPvp.SetActivePointBox(true);
            _step++;
        }
    }

    /// <summary>
    /// The second SetActive argument is true only outside Match. After one second the window goes
    /// to END in Match and to GET_ITEM otherwise, so a loss never counts points.
    /// </summary>
    private void UpdateScreenPvpLose()
    {
        if (ColosseumManager.Instance.currColosseumState == ColosseumState.Match)
        {
            _resultPvp.SetActive(true, false);
        }
        else
        {
            _resultPvp.SetActive(true, true);
        }
        _currTime += Time.deltaTime;
        if (_currTime >= 1.0f)
        {
            if (ColosseumManager.Instance.currColosseumState == ColosseumState.Match)
            {
                _step = State.END;
            }
            else
            {
                _step = State.GET_ITEM;
            }

            _currTime = 0.0f;            
        }
    }

    /// <summary>
    /// Waits 0.7 s and then adds Score per second to the shown value, so the count-up takes about
    /// one second whatever the size: Score 300 at 60 fps adds 5 a frame. When Score is reached the
    /// value is clamped, the gained amount is shown, the looped sound stops and _step moves on to
    /// GET_ITEM.
    /// </summary>
    public void UpdateGetBP()
    {
        _currTime += Time.deltaTime;
        if (_currTime < 0.7f)
        {
            return;
        }

        // The coin sound starts only on the first counting frame, and only for a positive Score.
        // When Score is 0 the comparison below passes on that same frame.
        if (_updateBP == 0.0f && 0 < _rewardData.rewardColosseum.Score)
        {
            SoundManager.instance.PlayUISound("UI_CoinUp",true);
        }
        
        _updateBP += (_rewardData.rewardColosseum.Score * Time.deltaTime);
        // The gained amount stays at zero while counting and is replaced with GetScore once
        // counting ends.
        _resultPvp.SetGetRankingPoint(0);

        if (_updateBP >= _rewardData.rewardColosseum.Score)
        {
            _updateBP = _rewardData.rewardColosseum.Score;
            _resultPvp.SetGetRankingPoint(_rewardData.rewardColosseum.GetScore);
            SoundManager.instance.StopUISoundLoop();

            _step++;
        }

        _resultPvp.SetRankingPoint(_updateBP);                    
    }

    /// <summary>
    /// After a loss it waits a further second on the shared timer, which START reset, while a win
    /// starts the rewards at once.
    /// </summary>
    public void UpdateGetItem()
    {
        if (isWin == false)
        {
            _currTime += Time.deltaTime;
            if (_currTime < 1.0f)
            {
                return;
            }
        }

        if (_updateGetItem == true)
        {
            return;
        }

        _updateGetItem = true;
        StartCoroutine(UpdateRewardItem());
    }
	
	/// <summary>
	/// Runs every frame once in END, but only switches the button object on the first time.
	/// </summary>
	public void UpdateEnd()
	{
        if (_resultButtonObj.activeSelf == false)
        {
            _resultButtonObj.SetActive(true);
        }
	}

    /// <summary>
    /// Picks the win or lose prefab from isWin, adds it under resultBoxObj and hides it until START
    /// shows it. _isStart is set last, so Update never sees the null fields.
    /// </summary>
    public void SetResultInfo()
    {
        string path = "UI/ScreenUI/Screen_PvpResult_Win";
        if (isWin == false)
        {
            path = "UI/ScreenUI/Screen_PvpResult_Lose";
        }

        GameObject inchHud = jRes.LoadData<GameObject>(path, "None");
        GameObject addObj = NGUITools.AddChild(this.resultBoxObj, inchHud);
        _resultPvp = addObj.GetComponent<Screen_PvpResult>();
        _resultPvp.SetActive(false, false);
        _rewardData = QuestManager.instance.rewardData;

        MissionClearQuestHud.instance.SetScreenBlind(0.0f);

        _isStart = true;
    }

    /// <summary>
    /// Exit handler, bound in Awake: returns to the village, reloads the player data and flags
    /// quests for an update.
    /// </summary>
    public void MoveToVillage()
    {
        QuestManager.instance.MoveToVillage();

        GameManager.instance.playerData.LoadPlayer();
        GameManager.instance.questManager.isUpdateQuest = true;
    }

    /// <summary>
    /// When IsNullRewardList is true, this moves straight from GET_ITEM to END. Otherwise it adds
    /// the equipment icons first and then the colosseum reward entries. Each entry is repositioned
    /// in the grid, scrolled into view, given the pickup effect and a sound, and followed by a wait
    /// of _updateRewardGap.
    /// </summary>
    private IEnumerator UpdateRewardItem()
    {
        if (QuestManager.instance.processQuestRecvItemData.IsNullRewardList == true)
        {
            _step++;
            yield break;
        }

        UIWidget targetWidget = null;


        List<EquipData> rewardEquipList = QuestManager.instance.processQuestRecvItemData.rewardEquipList;
        int itemCount = 0;
        _resultPvp.scrollView.ResetPosition();

        for (int i = 0; i < rewardEquipList.Count; i++)
        {
            itemCount++;
            GameObject addObj = StaticFunction.AddEquipIcon(_resultPvp.grid.gameObject, rewardEquipList[i], IconDisplayType.RARITY);
            UIEquipIcon equipIcon = addObj.GetComponent<UIEquipIcon>();
            // Hold handling is turned off on the result icon, and a drag script is added so that
            // dragging an icon scrolls the list.
            equipIcon.gameObject.GetComponent<UI_ButtonOnOffDelayByHold>().enabled = false;
            equipIcon.gameObject.AddComponent<UIDragScrollView>().scrollView = _resultPvp.scrollView;

			_resultPvp.grid.Reposition();
			// itemCount runs on across both loops, so the scroll offset covers every icon added so
			// far.
			UpdateScrollViewPosition(itemCount);

            GameObject fxObj = NGUITools.AddChild(addObj, jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Item_get_UI"));
            UI_EffectRenderQueue effectRenderQueue = fxObj.GetComponent<UI_EffectRenderQueue>();
            // Only the first icon's texture becomes the render queue target, and every later
            // effect reuses it.
            if (targetWidget == null)
            {
                targetWidget = addObj.transform.Find("IconItem").GetComponent<UITexture>();                
            }

            effectRenderQueue.targetWidget = targetWidget;			
			fxObj.SetActive(true);

            SoundManager.instance.PlayUISound("UI_ClearItem_Get", false);
            yield return new WaitForSeconds(_updateRewardGap);
        }

        for (int i = 0; i < _rewardData.rewardColosseum.RewardRawData.Count; i++)
        {
            itemCount++;
            PvpRewardRawData rewardData = _rewardData.rewardColosseum.RewardRawData[i];

            // The match is case-insensitive. A name that is not in DailyMissionRewardType makes
            // Enum.Parse throw ArgumentException.
            DailyMissionRewardType type = (DailyMissionRewardType)Enum.Parse(typeof(DailyMissionRewardType), rewardData.RewardType, true);
            GameObject addObj = StaticFunction.AddDailyMissionRewardItem(
                _resultPvp.grid.gameObject,
                type,
                rewardData.RewardID,
                rewardData.RewardCount,
                true);

            _resultPvp.grid.Reposition();
			UpdateScrollViewPosition(itemCount);

            GameObject fxObj = NGUITools.AddChild(addObj, jRes.LoadData_FX<GameObject>("FX/FX_Prefab/UI/Item_get_UI"));
            UI_EffectRenderQueue effectRenderQueue = fxObj.GetComponent<UI_EffectRenderQueue>();

            // Only EtcItem and Etc entries can supply the target widget. Other types reuse the
            // earlier target, which may be null.
            switch (type)
            {
                case DailyMissionRewardType.EtcItem:
                    if (targetWidget == null)
                    {
                        targetWidget = addObj.GetComponent<UIEtcItemIcon>().itemTexture;
                    }                    
                    break;
                case DailyMissionRewardType.Etc:
                    if (targetWidget == null)
                    {
                        targetWidget = addObj.GetComponent<UIEtcIcon>().itemTexture;
                    }                    
                    break;
            }

            effectRenderQueue.targetWidget = targetWidget;
			fxObj.SetActive(true);            
			
            SoundManager.instance.PlayUISound("UI_ClearItem_Get", false);
            yield return new WaitForSeconds(_updateRewardGap);
        }

        _updateRewardGap = 0.0f;

        // Moves GET_ITEM on to END.
        _step++;
    }
	
	/// <summary>
	/// Skipped while the user drags or when there is no panel. Otherwise it aligns the newest icon
	/// with the right edge: with cell 100, scale 1, six items, a 500 view and softness 10, width is
	/// 600 and the offset is 110. When the icons fit, the view is reset.
	/// </summary>
	private void UpdateScrollViewPosition(int itemCount)
	{
        if (_resultPvp.scrollView.isDragging ||
            _resultPvp.scrollView.panel == null)
        {
            return;
        }

		float cell = _resultPvp.grid.cellWidth * _resultPvp.grid.transform.localScale.x;
		float width = itemCount * cell;
		
		if (width > _resultPvp.scrollView.panel.GetViewSize().x)
		{
			float value = width - _resultPvp.scrollView.panel.GetViewSize().x + _resultPvp.scrollView.panel.clipSoftness.x;
			_resultPvp.scrollView.panel.clipOffset = new Vector3(value, 0, 0);
			// The scroll view's position is moved by the opposite of clipOffset so the content and
			// the clip area stay aligned.
			_resultPvp.scrollView.gameObject.transform.localPosition = new Vector3(value * (-1), _resultPvp.scrollView.transform.localPosition.y, 0);
		}
		else
		{
			_resultPvp.scrollView.ResetPosition();
		}
	}
    
}
