/*
 * Runs the nest loading screen for a party of up to four. Awake binds four slot views under
 * Window, fills them from the simulation's party list by slot number, and lays them out. Progress
 * comes in per player through the public SetSlot. CheckLoadingState turns a value of 100 or more
 * into COMPLETE and -1 into FAIL. SetAllSlotComplete forces the remaining slots to 100 and reports
 * how many were still in play. OnOrientationChanged refreshes the nest title and difficulty and
 * rearranges the grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class UINestLoading : UILoadingBase
{
    public enum STATE
    {
        EMPTY,
        LOADING,
        FAIL,
        COMPLETE,
    }

    /// <summary>
    /// Wraps one party slot's child objects, found once by path. It shows at most one of the
    /// loading, fail or complete markers, depending on state.
    /// </summary>
    public class Slot
    { 
        public NestPartyInfo owner;

        GameObject baseObj;
        
        GameObject illustSlot;
        GameObject loadingObj;
        GameObject failObj;
        GameObject completeObj;
        GameObject userNameObj;

        GameObject illustObj;
        GameObject blackListUserObj;

        public UILabel className;
        public UILabel userName;
        public UILabel loadingInfo;
        /// <summary>
        /// Stays EMPTY, the enum's first value and the field's default, until SetSlot runs;
        /// progress checks skip EMPTY slots.
        /// </summary>
        public STATE state;
        /// <summary>
        /// The percent reported for this player: 100 or more counts as done and -1 as failed in
        /// CheckLoadingState.
        /// </summary>
        public int loadingValue;
        
        public Slot(GameObject baseObj)
        {
            this.baseObj = baseObj;
            illustSlot = baseObj.transform.Find("MaskBox/IllustSlot").gameObject;
            loadingObj = baseObj.transform.Find("MaskBox/Loading").gameObject;
            failObj = baseObj.transform.Find("MaskBox/Fail").gameObject;
            completeObj = baseObj.transform.Find("MaskBox/Complete").gameObject;
            userNameObj = baseObj.transform.Find("MaskBox/UserNameBox").gameObject;
            blackListUserObj = baseObj.transform.Find("MaskBox/BlackListUser").gameObject;

     

            blackListUserObj.SetActive(false);

            className = userNameObj.transform.Find("ClassType").GetComponent<UILabel>();
            userName = userNameObj.transform.Find("UserName").GetComponent<UILabel>();
            loadingInfo = baseObj.transform.Find("MaskBox/Label_Info").GetComponent<UILabel>();

            // Any illustration left in the prefab is removed and everything is hidden, so an
            // unused slot stays blank.
            NGUITools.DestroyChildren(illustSlot.transform);
            DisableAllObject();
        }

        public void SetSlot(NestPartyInfo info) 
        {
            // Naming the object after the slot number lets the grid's alphabetic sort order slots
            // 0 to 3 by number.
            baseObj.name = info.slotNum.ToString();
            owner = info;

            DisableAllObject();
            SetState(STATE.LOADING);

            className.SetTextByLocalizedString(TableManager.instance.GetTable<PromotionTable>().GetPromotionData(owner.classType,owner.promotionlevel).className);
            userName.text = owner.accountName;

            blackListUserObj.SetActive(FriendManager.instance.GetIsBlackList(info.accountID));

          

            // The illustration is created only on the first SetSlot for this slot object.
            if (illustObj == null)
            {
                // The class type name is lowercased, so a type named Abc loads Npc_abc from the
                // CharacterUI folder.
                string classNameByFile = string.Format("Npc_{0}", owner.classType.ToString().ToLower());
                string path = string.Format("UI/M4_UI/CharacterUI/{0}", classNameByFile);
                GameObject data = jRes.LoadData<GameObject>(path);
                jRes.FreeData(path);

                illustObj = NGUITools.AddChild(illustSlot, data);
            }

            illustSlot.SetActive(true);
            userNameObj.SetActive(true);
        }

        /// <summary>
        /// Each state first hides every marker, then shows the illustration and name again, plus
        /// the marker for LOADING, FAIL or COMPLETE. EMPTY shows no marker.
        /// </summary>
        public void SetState(STATE state) 
        {
            this.state = state;
            DisableAllObject();

            illustSlot.SetActive(true);
            userNameObj.SetActive(true);

            switch (state)
            {
                case STATE.LOADING:
                    loadingObj.SetActive(true);
                    break;
                case STATE.FAIL:
                    failObj.SetActive(true);
                    break;
                case STATE.COMPLETE:
                    completeObj.SetActive(true);
                    break;
            }
        }

        void DisableAllObject()
        {
            loadingObj.SetActive(false);
            failObj.SetActive(false);
            completeObj.SetActive(false);
            illustSlot.SetActive(false);
            userNameObj.SetActive(false);
        }
    }

    UILabel nestName;
    UILabel nestDifficulty;
    UIGrid slotGrid;

    /// <summary>
    /// The index in this list is the party slot number used by the private SetSlot.
    /// </summary>
    List<Slot> slotList = new List<Slot>();

    Transform titleTransform;
    Transform difficultyTransform;

    protected override void Awake()
    {
        base.Awake();

        nestName = m_loadingObj.transform.Find("TitleBox/Label").GetComponent<UILabel>();
        nestDifficulty = m_loadingObj.transform.Find("DifficultyLevelBox/Label").GetComponent<UILabel>();
        slotGrid = m_loadingObj.transform.Find("Window").GetComponent<UIGrid>();

        titleTransform = m_loadingObj.transform.Find("TitleBox");
        difficultyTransform = m_loadingObj.transform.Find("DifficultyLevelBox");

        Transform window = m_loadingObj.transform.Find("Window");
        // The slot objects are named Slot01 to Slot04, so index i maps to the name with i+1 in two
        // digits.
        for (int i = 0; i < 4; i++)
        {
            Slot newSlot = new Slot(window.Find(string.Format("Slot{0:00}", i + 1)).gameObject);
            slotList.Add(newSlot);
        }

        // Members whose slot number falls outside 0 to 3 are logged and skipped inside SetSlot.
        List<NestPartyInfo> memberList = SimulationManager.instance.GetAllPartyMember();
        for (int i = 0; i < memberList.Count; i++) 
        {
            SetSlot(memberList[i]);
        }

        // The sort uses the object names set from slot numbers, and Reposition applies the order.
        slotGrid.sorting = UIGrid.Sorting.Alphabetic;
        slotGrid.GetChildList();
        slotGrid.Reposition();

        // Called once here to fill in the texts and the layout for the current orientation.
        OnOrientationChanged();
    }

    /// <summary>
    /// Picks the selected quest info for the current nest type: chapter and normal nests read nest
    /// chapter data, event nests read event chapter data. Landscape sets maxPerLine to 0 so all
    /// four slots sit on one line; portrait wraps at two, giving a two-by-two grid.
    /// </summary>
    public override void OnOrientationChanged()
    {
        base.OnOrientationChanged();

        QuestInfo questInfo = null;
        QuestTable.ChapterData questData = null;
        if (SimulationManager.instance.nestType == NEST_TYPE.CHAPTER_NEST)
        {
            questInfo = QuestManager.instance.selectedChapterNestInfo;
            questData = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(questInfo.chapterID);
            nestName.SetTextByLocalizedString(questData.chapterNameID);
        }
        else if (SimulationManager.instance.nestType == NEST_TYPE.NEST)
        {
            questInfo = QuestManager.instance.selectedNestInfo;
            questData = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(questInfo.chapterID);
            nestName.SetTextByLocalizedString(questData.chapterNameID);
        }
        else if (SimulationManager.instance.nestType == NEST_TYPE.EVENT_NEST)
        {
            questInfo = QuestManager.instance.selectedEventNestInfo;
            questData = TableManager.instance.GetTable<QuestTable>().GetEventChapterData(questInfo.chapterID);
            nestName.SetTextByLocalizedString(questData.chapterNameID);
        }

        nestDifficulty.SetTextByLocalizedString(questInfo.descriptionID);

        if(RotationManager.Instance.isLandscape)
        {
            titleTransform.localPosition = new Vector3(0.0f, 318.0f);
            difficultyTransform.localPosition = new Vector3(0.0f, 255.0f);

            slotGrid.maxPerLine = 0;
            slotGrid.Reposition();
        }
        else
        {
            titleTransform.localPosition = new Vector3(0.0f, 595.0f);
            difficultyTransform.localPosition = new Vector3(0.0f, 538.0f);
  
            slotGrid.maxPerLine = 2;
            slotGrid.Reposition();
        }
    }


    /// <summary>
    /// Stores the reported percent on the slot whose owner has this guid. An unknown guid only
    /// triggers the state check, whose result is not used here.
    /// </summary>
    public void SetSlot(PlayerKeyType guid, int loadingValue)
    {
        Slot slot = GetSlot(guid);
        if (slot != null)
        {
            slot.loadingValue = loadingValue;
        }

        if (CheckLoadingState())
        {
        }
    }

    /// <summary>
    /// EMPTY and FAIL slots are left as they are; every other slot, COMPLETE included, is set to
    /// 100 and counted. For example, slots in LOADING, COMPLETE, FAIL and EMPTY give a count of 2.
    /// </summary>
    public void SetAllSlotComplete()
    {
        int aliveMemberCount = 0;
        for(int i = 0; i < slotList.Count; i++)
        {
            if (slotList[i].state == STATE.EMPTY || slotList[i].state == STATE.FAIL)
                continue;

            slotList[i].loadingValue = 100;
            ++aliveMemberCount;
        }

        if (CheckLoadingState())
        {
        }

        // The count is recorded as the party size for battle analysis only when a mission
        // controller exists.
        if(GameManager.instance.missionController != null)
            GameManager.instance.missionController.actionAnalysisManager.OnEvent(ActionAnalysisManager.eBattleRecordType.PartyCount, aliveMemberCount);
    }

    void SetSlot(NestPartyInfo info) 
    {
        // A slot number outside the list would index past the four slots, so it is logged and the
        // member is dropped.
        if (info.slotNum < 0 || info.slotNum >= slotList.Count)
        {
            GLog.Debug.LogError.Invoke("### nest party member info error !! (wrong slot number?) -> "+info.accountName +" : slot "+info.slotNum);
            return;
        }

        slotList[info.slotNum].SetSlot(info);
    }

    /// <summary>
    /// Returns the first slot whose owner has the given guid, or null. Slots never filled have no
    /// owner and are skipped.
    /// </summary>
    Slot GetSlot(PlayerKeyType guid)
    {
        return slotList.Find(x => x.owner!= null && x.owner.user_guid == guid);
    }

    /// <summary>
    /// Returns true when no slot is left loading. Settled slots are skipped, so each switch to
    /// COMPLETE or FAIL happens once. For example, loading slots with values 100, 40 and -1 become
    /// COMPLETE, LOADING and FAIL, and the method returns false.
    /// </summary>
    bool CheckLoadingState() 
    {
        bool complete = true;
        for (int i = 0; i < slotList.Count; i++) 
        {
            if (slotList[i].state == STATE.EMPTY || slotList[i].state == STATE.FAIL || slotList[i].state == STATE.COMPLETE)
                continue;

            if (slotList[i].loadingValue >= 100)
            {
                slotList[i].SetState(STATE.COMPLETE);
            }
            else if (slotList[i].loadingValue == -1)
            {
                slotList[i].SetState(STATE.FAIL);
            }
            else 
            { 
                complete = false;
            }
        }

        return complete;
    }

    public override bool IsDone()
    { 
        return m_bIsDone;
    }

    /// <summary>
    /// Only the local player's slot shows the message; its info label is turned on the first time a
    /// message arrives.
    /// </summary>
    public override void SetLoadingStatusMessage(string msg)
    {
        
        {
            Slot localplayerSlot = GetSlot( GameManager.instance.playerGUID);

            if (localplayerSlot != null)
            {
                if (localplayerSlot.loadingInfo.gameObject.activeSelf==false)
                {
                    localplayerSlot.loadingInfo.gameObject.SetActive(true);
                }
                localplayerSlot.loadingInfo.text = msg;
            }
        }
    }
}
