/*
 * Shows each party member's result after a nest run. Awake gathers one ResultCharacterNest per
 * child of ResultBox/NormalInfo, and SetResultInfo fills them from the party sorted by
 * contribution, then starts rewards for members found in the contribution list. Update then polls
 * each slot's M4_NEST_REWARD_STEP, forcing slots still at START to PLAYER_OUT after five seconds.
 * Once every shown member is at END or PLAYER_OUT, it reveals the exit button and, half a second
 * later, the button group. UpdateRewardInfo passes reward data that arrives later to the matching
 * slot, and the click handlers advance slots, change mode or leave the wait room.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowResult_Nest)]
public class WindowResultNest : BaseWindow
{
    /// <summary>
    /// Slots in child order, where slot i shows the i-th member of the sorted party.
    /// </summary>
    private List<ResultCharacterNest> _characterList = new List<ResultCharacterNest>();

    private GameObject _resultCharacterGridObj = null;
    private UILabel _enterLimit = null;
    private UIButton _goWaitRoomButton = null;
    /// <summary>
    /// Public, but Awake overwrites it with the ButtonGroup child.
    /// </summary>
    public GameObject _buttonGroupObject = null;

    private GameObject _resultButton = null;
    
    /// <summary>
    /// Set by SetResultInfo to turn on polling in Update.
    /// </summary>
    private bool _CheckEnd = false;
    /// <summary>
    /// Count of filled slots, which Update compares with the number of slots that have finished.
    /// </summary>
    private int _memberCount = 0;

    private int _iTimerId = 0;
    /// <summary>
    /// Update keeps starting CoShowButtonGroup on every frame after all members finish, so this
    /// flag lets only the first call wait and show the group.
    /// </summary>
    private bool _isShowButtonGroup = false;

    private bool _isInitialized = false;
    /// <summary>
    /// Seconds spent polling, counted up to five, after which waiting slots are forced out.
    /// </summary>
    private float _endTime = 0.0f;

    /// <summary>
    /// Step of the last visible slot that had not dropped out, taken from Update's latest pass.
    /// UpdateRewardInfo uses it to bring a returning slot into line with the others.
    /// </summary>
    private M4_NEST_REWARD_STEP _currRewardStep = M4_NEST_REWARD_STEP.START;

    private void Awake()
    {
        _resultCharacterGridObj = transform.Find("ResultBox/NormalInfo").gameObject;

        for (int i = 0; i < _resultCharacterGridObj.transform.childCount; i++)
        {
            // A child without a ResultCharacterNest adds a null entry.
            ResultCharacterNest result = _resultCharacterGridObj.transform.GetChild(i).GetComponent<ResultCharacterNest>();
            _characterList.Add(result);
        }
        
        _resultButton = transform.Find("ResultButton").gameObject;
        _buttonGroupObject = transform.Find("ButtonGroup").gameObject;
        _enterLimit = transform.Find("ButtonGroup/ChallengeCount").GetComponent<UILabel>();
        _goWaitRoomButton = transform.Find("ButtonGroup/Btn_GoWaitRoom").GetComponent<UIButton>();
        _buttonGroupObject.SetActive(false);

        // Hooked only when both the container and its tweener exist. The handler is looked up by
        // name.
        var tweener = transform.Find("ResultButton/Container");
        if (tweener != null)
        {
            var animation = tweener.GetComponent<UITweener>();
            if (animation != null)
            {
                animation.AddOnFinished(new EventDelegate(this, "OnResultBtnTweenFinish"));
            }
        }

        _endTime = 0.0f;
    }

    /// <summary>
    /// Returns null when index is at or past the slot count.
    /// </summary>
    private ResultCharacterNest GetResultCharacterNest(int index)
    {
        if (index >= _characterList.Count)
        {
            return null;
        }

        return _characterList[index];
    }

    public void SetResultInfo()
    {
		TimerManager.instance.ResetTimeScale();
        _resultButton.SetActive(false);        
        List<NestPartyInfo> party = SimulationManager.instance.GetAllPartyMemberSortByContributionPoint();

        // Every slot is cleared and hidden first, so slots past the party size stay empty.
        for (int i = 0; i < _characterList.Count; i++)
        {
            _characterList[i].SetInfo(null);
            _characterList[i].gameObject.SetActive(false);            
        }

        for (int i = 0; i < party.Count; i++)
        {
            ResultCharacterNest resultCharacter = GetResultCharacterNest(i);            
            resultCharacter.SetInfo(party[i]);            
            resultCharacter.gameObject.SetActive(true);
        }

        _memberCount = party.Count;

        List<NestContributionPoint> helper = SimulationManager.instance.GetContributionPointList();

        // For each contribution entry, every slot with a matching character GUID is refreshed and
        // starts its reward display. Slots that match no entry stay at their first step until
        // Update forces them out.
        for (int i = 0; i < helper.Count; i++)
        {
            for (int j = 0; j < _characterList.Count; j++)
            {
                ResultCharacterNest resultCharacter = _characterList[j];
                if (resultCharacter != null)
                {
                    if (resultCharacter.GetCharacterGUID() == helper[i].char_guid)
                    {
                        resultCharacter.Refresh();
                        resultCharacter.StartRewardInfo();
                    }
                }
            }
        }
        
        _CheckEnd = true;

        if (null != ScreenTouchEffect.Instance)
        {
            ScreenTouchEffect.Instance.SetResolutionFactor();
            ScreenTouchEffect.Instance.IsEnabled = true;
        }

        // Fills the localized format with the current and maximum nest ticket counts.
        _enterLimit.text = string.Format(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_WindowNestInfo_ChallengeCount"), 
            GameManager.instance.playerData.nestTicketCount, 
            TableManager.instance.GetTable<GeneralSetting>().nest_ticket_max);

        // The waiting room button works only while at least one ticket is left.
        _goWaitRoomButton.enabled = (GameManager.instance.playerData.nestTicketCount > 0);
    }

	/// <summary>
	/// The slot is matched by user GUID, and nothing happens when no slot matches. A slot that was
	/// forced to PLAYER_OUT jumps to _currRewardStep to catch up with the others, while any other
	/// slot restarts its reward display.
	/// </summary>
	public void UpdateRewardInfo(PlayerKeyType user_id, NestRewardInfo rewardInfo)
	{
		ResultCharacterNest character = _characterList.Find(x => x.GetUserGUID() == user_id);
		if (character != null)
		{
			character.UpdateRewardInfo(rewardInfo);
            if (character.GetStep() == M4_NEST_REWARD_STEP.PLAYER_OUT)
            {
                character.SetStep(_currRewardStep);
            }
            else
            {
                character.StartRewardInfo();
            }			
		}
	}

    private IEnumerator CoShowButtonGroup()
    {
        if (_isShowButtonGroup == false)
        {
            _isShowButtonGroup = true;            
            yield return new WaitForSeconds(0.5f);
            _buttonGroupObject.SetActive(true);
        }        
    }

    /// <summary>
    /// Clicks every slot not at END, and changes to the waiting room mode only if at least one slot
    /// was already at END. With three slots and one at END, the other two are clicked and the mode
    /// changes in the same call.
    /// </summary>
    public void OnClickGoWaitRoom()
    {
        bool end = false;

        for (int i = 0; i < _characterList.Count; i++)
        {
            if (_characterList[i].GetStep() != M4_NEST_REWARD_STEP.END)
            {
                _characterList[i].OnClick();
            }
            else
            {
                end = true;
            }
        }

        if (!end)
        {
            return;
        }

        GameManager.instance.ChangeMode(GameManager.GameMode.NEST_WAITTING_ROOM);
    }	
	
    public void OnClickLeaveParty()
    {
        SimulationManager.instance.LeaveWaitRoom();

        GameManager.instance.playerData.LoadPlayer();
        GameManager.instance.questManager.isUpdateQuest = true;
    }

    /// <summary>
    /// Advances only when every visible slot that has not dropped out is at WAIT_1, WAIT_2 or END.
    /// It then clicks all visible slots, including those that dropped out or ended.
    /// </summary>
    public void OnNextStep()
    {
        bool historyDungeonSyncEnd = true;
        for (int i = 0; i < _characterList.Count; i++)
        {
            if (_characterList[i].gameObject.activeSelf == false)
            {
                continue;
            }

            if (_characterList[i].GetStep() == M4_NEST_REWARD_STEP.PLAYER_OUT)
            {
                continue;
            }

            if (_characterList[i].GetStep() == M4_NEST_REWARD_STEP.WAIT_1 ||
                _characterList[i].GetStep() == M4_NEST_REWARD_STEP.WAIT_2 ||
                _characterList[i].GetStep() == M4_NEST_REWARD_STEP.END)
            {
                continue;
            }

            historyDungeonSyncEnd = false;
            break;
        }

        if (!historyDungeonSyncEnd)
        {
            return;
        }

        for (int i = 0; i < _characterList.Count; i++)
        {
            if (_characterList[i].gameObject.activeSelf == false)
            {
                continue;
            }

            _characterList[i].OnClick();
        }
    }

    private void Update()
    {
        if (_CheckEnd == false)
        {
            return;
        }

        int endMember = 0;
        bool forceEnd = false;

        // After five seconds of polling, forceEnd stays true on every later frame.
        if (_endTime >= 5.0f)
            forceEnd = true;
        else
            _endTime += Time.deltaTime;

        for (int i = 0; i < _characterList.Count; i++)
        {
            if (_characterList[i].gameObject.activeSelf == false)
            {
                continue;
            }

            if (_characterList[i].GetStep() ==M4_NEST_REWARD_STEP.START)
            {
                if (forceEnd == true)
                {
                    _characterList[i].SetStep(M4_NEST_REWARD_STEP.PLAYER_OUT);
                }
            }

            // Ends each pass holding the step of the last visible slot, in list order, that is not
            // PLAYER_OUT.
            if (_characterList[i].GetStep() != M4_NEST_REWARD_STEP.PLAYER_OUT)
            {
                _currRewardStep = _characterList[i].GetStep();
            }

            if (_characterList[i].GetStep() != M4_NEST_REWARD_STEP.END && _characterList[i].GetStep() != M4_NEST_REWARD_STEP.PLAYER_OUT)
            {
                continue;
            }

            // A slot counts as finished when it is at END or PLAYER_OUT.
            endMember++;
        }

        // The exit button and the button group (the plays left, back to the waiting room) appear only when every
        // party member has finished or dropped out.
        if (_memberCount != endMember)
        {
            return;
        }

        _CheckEnd = true;

        _resultButton.SetActive(true);        
        // Started every frame from here on, but the _isShowButtonGroup latch makes only the first
        // run show the group.
        StartCoroutine(CoShowButtonGroup());
    }

    /// <summary>
    /// Does the same as OnClickLeaveParty: leaves the wait room, reloads the player data and flags
    /// quests for an update.
    /// </summary>
    public void End()
    {
        SimulationManager.instance.LeaveWaitRoom();

        GameManager.instance.playerData.LoadPlayer();
        GameManager.instance.questManager.isUpdateQuest = true;
    }

    /// <summary>
    /// Virtual so the portrait window can skip it. Landscape uses full scale at the origin, and
    /// portrait uses 95% scale moved 250 units left.
    /// </summary>
    public virtual void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)
        {
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
        }
        else
        {
            transform.localScale = Vector3.one * 0.95f;
            transform.localPosition = new Vector3(-250.0f, 0f, 0.0f);
        }
    }

    /// <summary>
    /// Called by name when the result button tween finishes. The appraisal popup shows only when
    /// UIHelper allows it.
    /// </summary>
    void OnResultBtnTweenFinish()
    {
        if (!UIHelper.instance.isShowPopupAppraisalAtResultWindow())
        {
            return;
        }

        PopupManager.instance.ShowPopupAppraisal();
    }

    /// <summary>
    /// Listens to rotation only while enabled, and OnDisable removes the handler.
    /// </summary>
    private void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;        
    }

    private void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;       
    }
}
