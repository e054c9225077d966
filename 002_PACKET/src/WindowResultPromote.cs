/*
 * Shows the promotion quest result. Awake binds five reward rows, each wrapped in a
 * PromoteMissionOpenListItem. SetResultInfo hides them all, then fills rows in order for skill
 * points and cash from the quest's reward table entry. Each row shows either an etc icon or a base
 * skill icon, depending on the reward type. OnOrientationChanged, which also runs on enable,
 * places the clear banner and the reward list by screen ratio and restarts the banner's position
 * tween.
 */
using UnityEngine;

/// <summary>
/// Row helper tied to a transform by Init. It caches the optional label and the two icon objects
/// that SetItem switches between.
/// </summary>
public class PromoteMissionOpenListItem : MonoBehaviour
{
    /// <summary>
    /// Set by Init, and every lookup in SetItem goes through this field.
    /// </summary>
    public Transform transform;
    private UILabel missionName;
    private UISprite missionIcon;
    private GameObject etcIconObj;
    private GameObject baseSkillObj;
	
    public void Init(Transform trans)
    {
        this.transform = trans;
        // The label is optional, and SetItem checks for it before writing text.
        if(trans.Find("Label") != null)
        {
            missionName = trans.Find("Label").GetComponent<UILabel>();
        }

        // Both icon children must exist, because .gameObject is read straight from Find.
        etcIconObj = trans.Find("RewardBox/EtcIcon").gameObject;
        baseSkillObj = trans.Find("RewardBox/BaseSkill").gameObject;
    }

    /// <summary>
    /// ETC and DIA share the etc icon, each with its own texture and localized key filled with
    /// value. BASESKILL looks up the skill by class and value, uses its name and skillId icon, and
    /// shows the skill object instead. Any other type leaves the row unchanged.
    /// </summary>
    public void SetItem(PromoteRewardType rewardType, CharacterClassType classType, int value)
    {
        if (rewardType == PromoteRewardType.ETC)
        {
            transform.Find("RewardBox/EtcIcon/IconItem").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_EtcItem/icon_etc_skillpoint");
            if(missionName!=null)
                missionName.SetTextByLocalizedString("Promotion_Reward_SP", value);
            etcIconObj.SetActive(true);
            baseSkillObj.SetActive(false);
            
            
        }
        else if (rewardType == PromoteRewardType.DIA)
        {
            transform.Find("RewardBox/EtcIcon/IconItem").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_EtcItem/icon_etc_cash");
            if (missionName != null)
                missionName.SetTextByLocalizedString("Promotion_Reward_Dia", value);
            etcIconObj.SetActive(true);
            baseSkillObj.SetActive(false);
            
        }
        else if (rewardType == PromoteRewardType.BASESKILL)
        {
            PromoteQuestInfo questInfo = QuestManager.instance.processQuestInfo as PromoteQuestInfo;
            BaseSkillTableData baseSkillData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(classType, value);

            if (missionName != null)
                missionName.SetTextByLocalizedString(baseSkillData.skillName);

            baseSkillObj.transform.Find("IconItem").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + baseSkillData.skillId);
            etcIconObj.SetActive(false);
            baseSkillObj.SetActive(true);
        }
    }
}

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowResult_PromoteR)]
public class WindowResultPromote : BaseWindow
{
    private GameObject _clearUIObj = null;
    private GameObject _resultQuestBoxObj = null;

    /// <summary>
    /// Fixed at five rows, of which SetResultInfo fills at most two.
    /// </summary>
    private PromoteMissionOpenListItem[] questItem = new PromoteMissionOpenListItem[5];
    
    private void Awake()
    {
        for (int i = 0; i < questItem.Length; i++)
        {
            // Zero-padded from one, so i = 0 looks up "ResultQuestBox/MissionList/Reward01".
            Transform trans = transform.Find(string.Format("{0}{1:00}", "ResultQuestBox/MissionList/Reward", i + 1));
            questItem[i] = new PromoteMissionOpenListItem();
            questItem[i].Init(trans);
        }

        _clearUIObj = transform.Find("ResultClear/ClearUI").gameObject;
        _resultQuestBoxObj = transform.Find("ResultQuestBox").gameObject;
    }

    /// <summary>
    /// The layout is applied again each time the window is enabled.
    /// </summary>
    private void OnEnable()
    {
        OnOrientationChanged();
    }

    /// <summary>
    /// Rows are filled in order through itemIdx, so shown rows have no gaps: with 0 skill points
    /// and 100 cash, the cash row takes row 0. Rewards that are zero or below are not shown.
    /// </summary>
    public void SetResultInfo(int bonusSP = 0)
    {
        QuestTable.ChapterData cData = TableManager.instance.GetTable<QuestTable>().GetPromoteChapterData(QuestManager.instance.processQuestInfo.chapterID);
        PromoteQuestInfo questInfo = QuestManager.instance.processQuestInfo as PromoteQuestInfo;
        int itemIdx = 0;

        for (int i = 0; i < questItem.Length; i++)
        {
            questItem[i].transform.gameObject.SetActive(false);
        }

        RewardData rewardData = TableManager.instance.GetTable<RewardTable>().GetRewardData(questInfo.rewardID);
        if(0 < rewardData.characterSP)
        {
            questItem[itemIdx].SetItem(PromoteRewardType.ETC, (CharacterClassType)questInfo.enterClassType, rewardData.characterSP);
            questItem[itemIdx].transform.gameObject.SetActive(true);
            itemIdx++;
        }

        if(0 < rewardData.cash)
        {
            questItem[itemIdx].SetItem(PromoteRewardType.DIA, (CharacterClassType)questInfo.enterClassType, rewardData.cash);
            questItem[itemIdx].transform.gameObject.SetActive(true);
            itemIdx++;
        }
    }

    /// <summary>
    /// Returns to the village, stops the looped UI sound, reloads the player data, flags quests for
    /// an update and clears the accompanying friend.
    /// </summary>
    public void OnClickExit()
    {
        GameManager.instance.questManager.MoveToVillage();
        SoundManager.instance.StopUISoundLoop();

        GameManager.instance.playerData.LoadPlayer();
        GameManager.instance.questManager.isUpdateQuest = true;

        FriendManager.instance.accompanyFriendInfo = null;
    }

    /// <summary>
    /// Places both objects by screen ratio: the banner at (255, 230) in landscape and at (0, 490)
    /// in portrait.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)
        {
            _clearUIObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(255.0f, 230.0f);
            _resultQuestBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(255.0f, 0.0f);
        }
        else
        {
            _clearUIObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, 490.0f);
            _resultQuestBoxObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0.0f, -290.0f);
        }

        // The tween is pointed at the new position, moving from it to 40 units higher.
        _clearUIObj.GetComponent<TweenPosition>().from = _clearUIObj.transform.localPosition;
        _clearUIObj.GetComponent<TweenPosition>().to = new Vector3(_clearUIObj.transform.localPosition.x, _clearUIObj.transform.localPosition.y + 40.0f);
        // Switching the banner off and on runs its enable handling again after the new endpoints
        // are set.
        _clearUIObj.SetActive(false);
        _clearUIObj.SetActive(true);
    }
}
