/*
 * Drives an NGUI achievement screen: a fixed pool of grid items shows one entry per achievement
 * group in the selected category, and tapping an entry opens a popup that lists every tier of that
 * group with its reward and claim state. Grid entries are rebuilt from the player's achievement
 * counting data and the achievement table on entry, on category change and after each claim. A
 * group's progress is the highest current value and highest complete value among its tiers. Claims
 * go to the server for one tier or for every claimable tier, and the static response handler
 * routes the result back to the open window, which marks tiers rewarded, shows the reward window
 * and redraws the popup and grid. Layout is repositioned for landscape or portrait whenever the
 * rotation manager reports a change while the window is enabled.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowAchievement)]
public class WindowAchievement : BaseMainWindow
{
    /// <summary>
    /// Template for the pooled grid entries; CreateGridItems names each copy after this prefab,
    /// which RegisterGridUIObjects depends on through its hard-coded child paths.
    /// </summary>
    public GameObject m_GridAchievementItemPrefab;
    /// <summary>
    /// Template for one tier row in the popup list; fresh copies are made every time the popup is
    /// filled and the old ones are deleted first.
    /// </summary>
    public GameObject m_ListAchievementGradeItemPrefab;
    UIScrollView m_AchievementScrollView;
    UIGrid m_AchievementGrid;
    UIButton m_AchievementRewardAllButton;
    GameObject m_AchievementRewardAllSelectObject;

    GameObject m_PopAchievementObject;
    UI_CheckBoxGroup m_CheckBoxGroup;
    UISlider m_PopAchievementSlider;
    UIScrollView m_PopAchievementScrollView;
    UIPanel m_PopAchievementPanel;
    UIGrid m_PopAchievementGrid;

    /// <summary>
    /// One reusable buffer for every formatted label in this class; each use clears it with Remove
    /// before formatting, so a use must finish reading it before the next one begins.
    /// </summary>
    StringBuilder m_CachedString = new StringBuilder();
    int m_ClearCount;
    int m_NumGridItems;

    /// <summary>
    /// Holds the id of a single claimed tier, -1 for a claim of all tiers, and 0 once the response
    /// has been processed; ProcessAchievementComplete branches on the sign of this value.
    /// </summary>
    int m_LastSendAchievementID;

    GameObject m_AdventureCheckBoxObj;
    GameObject m_CombatCheckBoxObj;
    GameObject m_ItemCheckBoxObj;

    TweenPosition _npcTweenPos;
    GameObject _windowObj;
    GameObject _titleObj;
    UITexture _backGroundTexture;
    UISprite _windowListBG;

    /// <summary>
    /// Set only by ProcessAchievementComplete just before it reopens the popup, so that
    /// OnClickAchievementItem keeps the current gauge text, slider and gauge markers;
    /// OnClickAchievementItem clears it again.
    /// </summary>
    bool _noResetSliderValue;
    /// <summary>
    /// Value the popup slider eases toward in Update; it is taken from the clicked group's
    /// sliderValue.
    /// </summary>
    float _targetSliderValue;

    /// <summary>
    /// Single instance shared by SetAchievementItem and UpdateNavigatorIcon and changed before
    /// every navigator call, so each call sees only the fields set just before it.
    /// </summary>
    NavigatorManager.CheckAchievementData checkAchievement = new NavigatorManager.CheckAchievementData();

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_ACHIEVEMENT;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.WG_NONE;
    }

    /// <summary>
    /// Caches every widget by hierarchy path, so renaming any child in the prefab breaks these
    /// lookups. The grid pool is built last because each item's drag handler needs
    /// m_AchievementScrollView already assigned.
    /// </summary>
    void Awake()
    {
        m_AchievementScrollView = transform.Find("Window/Scroll View").GetComponent<UIScrollView>();
        m_AchievementGrid = transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();
        m_AchievementRewardAllButton = transform.Find("BtnAllReward").GetComponent<UIButton>();
        m_AchievementRewardAllSelectObject = transform.Find("BtnAllReward/Select").gameObject;

        m_PopAchievementObject = transform.Find("PopAchievement").gameObject;
        // The popup starts hidden; Update animates its slider only while it is active.
        m_PopAchievementObject.SetActive(false);

        m_CheckBoxGroup = transform.Find("Window/Category").GetComponent<UI_CheckBoxGroup>();
        m_PopAchievementSlider = m_PopAchievementObject.transform.Find("Window/InfoBox/Gauge").GetComponent<UISlider>();
        m_PopAchievementScrollView = m_PopAchievementObject.transform.Find("Window/ListBox/Scroll View").GetComponent<UIScrollView>();
        m_PopAchievementPanel = m_PopAchievementObject.transform.Find("Window/ListBox/Scroll View").GetComponent<UIPanel>();
        m_PopAchievementGrid = m_PopAchievementObject.transform.Find("Window/ListBox/Scroll View/Grid").GetComponent<UIGrid>();

        m_AdventureCheckBoxObj = transform.Find("Window/Category/Category01").gameObject;
        m_CombatCheckBoxObj = transform.Find("Window/Category/Category02").gameObject;
        m_ItemCheckBoxObj = transform.Find("Window/Category/Category03").gameObject;

        // These five lookups run only when the field is still null, so a value assigned before
        // Awake is kept.
        if (_npcTweenPos == null )
        {
            _npcTweenPos = transform.Find("Npc").GetComponent<TweenPosition>();
        }

        if (_windowObj == null)
        {
            _windowObj = transform.Find("Window").gameObject;
        }

        if (_titleObj == null)
        {
            _titleObj = transform.Find("TitleBox").gameObject;
        }

        if (_windowListBG == null)
        {
            _windowListBG = transform.Find("Window/BackGround").GetComponent<UISprite>();
        }

        if (_backGroundTexture == null)
        {
            _backGroundTexture = transform.Find("BackGround").GetComponent<UITexture>();
        }

        // Thirty pooled entries are created once; later refreshes only activate and fill them and
        // never instantiate new ones.
        CreateGridItems(30);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Mathf.Lerp with t = 2 * deltaTime gives exponential easing: at 60 fps t is about 0.033,
        // so each frame closes about 3.3% of the remaining gap, and the slider never quite reaches
        // the target in a finite time.
        if (m_PopAchievementObject.activeSelf == true)
        {
            float duration = 2.0f;
            m_PopAchievementSlider.value = Mathf.Lerp(m_PopAchievementSlider.value, _targetSliderValue, duration * Time.deltaTime);
        }
    }

    public override void Close()
    {
    }

    /// <summary>
    /// The handler is applied once right away so the layout matches the current orientation even if
    /// no rotation event arrives while enabled.
    /// </summary>
    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;

        OnOrientationChanged();
    }

    void OnDisable()
    {
        // Unsubscribing here keeps the rotation manager from calling into this window while it is
        // inactive.
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    public void OnCloseButton()
    {
        SetWindowActive(false);
    }

    public void OnClosePopButton()
    {
        m_PopAchievementObject.SetActive(false);
    }

    public void OnChangeCheckBox()
    {
        RefreshDailyMissionItemAll();
    }

    /// <summary>
    /// The enum's integer value is used directly as the checkbox index, and
    /// RefreshDailyMissionItemAll casts the selected index back the same way, so enum order and
    /// checkbox order must match.
    /// </summary>
    public void SetCategory(AchievementGroupType achievementGroupType)
    {
        m_CheckBoxGroup.SetCheckBoxState((int)achievementGroupType, true);
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        // Entering rebuilds the grid; resuming only refreshes the category marks, so data that
        // changed while another window was on top is not shown until the next refresh.
        InitAchievement();
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        UpdateNavigatorIcon();
    }

    public void InitAchievement()
    {
        RefreshDailyMissionItemAll();
        UpdateNavigatorIcon();
    }

    /// <summary>
    /// Each copy is parented to the grid with unit scale and zero position so the grid's Reposition
    /// lays it out. The parameter component it gains later stores the achievement id. A drag-scroll
    /// handler on its BackGround child lets drags that start on the item scroll the list.
    /// </summary>
    void CreateGridItems(int numCreate)
    {
        m_NumGridItems = numCreate;

        for (int i = 0; i < m_NumGridItems; i++)
        {
            GameObject go = (GameObject)GameObject.Instantiate(m_GridAchievementItemPrefab);
            go.name = m_GridAchievementItemPrefab.name + "_" + i;
            go.transform.parent = m_AchievementGrid.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.AddComponent<UICommonParam>();
            UIDragScrollView uIDragScrollView = go.transform.Find("BackGround").gameObject.AddComponent<UIDragScrollView>();
            uIDragScrollView.scrollView = m_AchievementScrollView;
        }
    }

    /// <summary>
    /// Fills one pooled grid entry for the first tier seen of a group. It activates the entry,
    /// stores the achievement id, updates the navigator mark, and, when table data exists, sets the
    /// name, icon, gauge and click handler.
    /// </summary>
    void SetAchievementItem(GameObject go, AchievementCountingData countingData)
    {
        if (go.activeSelf == false)
        {
            go.SetActive(true);
        }

        UICommonParam commonParam = go.GetComponent<UICommonParam>();
        // The achievement id is stored on the object under the AchievementID key, separate from
        // the click delegate's parameter.
        commonParam.SetIntParam((int)UICommonParamKey.AchievementID, countingData.achievementId);

        checkAchievement.achievementId = countingData.achievementId;
        NavigatorManager.Instance.UpdateNavigatorObj( NavigatorManager.NAVIGATOR_TYPE.ACHIEVEMENT , NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK , go, checkAchievement );

        AchievementDataInfo dataInfo = TableManager.instance.GetTable<AchievementTable>().GetAchievementData(countingData.achievementId);

        if (dataInfo != null)
        {
            AchievementIconInfo iconInfo = TableManager.instance.GetTable<AchievementTable>().GetAchievementIconInfo(dataInfo.achievementGroupType, dataInfo.groupId);
            if (iconInfo != null)
            {
                go.transform.Find("Name").GetComponent<UILabel>().SetTextByLocalizedString(iconInfo.achievementNameId);
                go.transform.Find("Icon").GetComponent<UISprite>().spriteName = iconInfo.iconName;
                // This is the tier's own progress; RefreshDailyMissionItemAll later overwrites the
                // same gauge with the group totals.
                go.transform.Find("Gauge").GetComponent<UISlider>().value = (float)countingData.currentValue / (float)countingData.completeValue;
            }

            UIButton uIButton = go.GetComponent<UIButton>();
            // NGUI's EventDelegate binds by method name, so renaming OnClickAchievementItem
            // silently breaks the click. Clearing onClick first stops a reused pool entry from
            // keeping the handler of the group it showed before.
            EventDelegate eventDelegate = new EventDelegate(this, "OnClickAchievementItem");
            eventDelegate.parameters[0] = new EventDelegate.Parameter(countingData);
            uIButton.onClick.Clear();
            uIButton.onClick.Add(eventDelegate);
        }
    }

    /// <summary>
    /// Rebuilds the grid for the checked category. It hides all pooled entries, walks every
    /// counting record, gives each new group in the category the next entry, collects the highest
    /// current and complete values per group, then writes the group slider values and re-lays out
    /// the grid.
    /// </summary>
    void RefreshDailyMissionItemAll()
    {
        ResetAchievements();
        // The selected checkbox index is cast straight to the group type, as SetCategory does in
        // the other direction.
        AchievementGroupType achievementGroupType = (AchievementGroupType)m_CheckBoxGroup.GetSelectCheckBoxIndex();

        int gridCount = 0;

        m_ClearCount = 0;

        Dictionary<int, AchievementCountingData> achievements = new Dictionary<int, AchievementCountingData>();

        Dictionary<int, int> currentValueInGroups = new Dictionary<int, int>();
        Dictionary<int, int> complateValueInGroups = new Dictionary<int, int>();
        Dictionary<int, GameObject> backGroundInGroups = new Dictionary<int, GameObject>();

        // Set by any completed but unclaimed tier in any category, because this test runs before
        // the category filter; the claim-all button therefore reflects every category.
        bool rewards = false;
        foreach (var achievementCountingData in GameManager.instance.playerData.myAchievementCountingInfo)
        {
            AchievementCountingData ad = achievementCountingData.Value;

            AchievementDataInfo dataInfo = TableManager.instance.GetTable<AchievementTable>().GetAchievementData(ad.achievementId);

            if (dataInfo == null)
                continue;

            if (ad.complated && !ad.rewarded)
            {
                rewards = true;
            }

            if (dataInfo.achievementGroupType != achievementGroupType)
                continue;


            // The first record of a group decides which tier the entry shows and which record
            // holds the group totals. Each new group takes the next pooled child in order, so the
            // number of groups shown is limited by the children created in Awake.
            if (!complateValueInGroups.ContainsKey(dataInfo.groupId))
            {
                GameObject go = m_AchievementGrid.transform.GetChild(gridCount).gameObject;
                SetAchievementItem(go, ad);
                gridCount++;

                backGroundInGroups.Add(dataInfo.groupId, go);

                achievements.Add(dataInfo.groupId, ad);
                currentValueInGroups.Add(dataInfo.groupId, ad.currentValue);
                complateValueInGroups.Add(dataInfo.groupId, ad.completeValue);
            }
            else
            {
                // Later tiers of the same group only raise the stored maxima. Example: tiers with
                // complete values 10, 50 and 100 and current value 37 give a group of 37 out of
                // 100.
                if (complateValueInGroups[dataInfo.groupId] < ad.completeValue)
                {
                    complateValueInGroups[dataInfo.groupId] = ad.completeValue;
                }

                if (currentValueInGroups[dataInfo.groupId] < ad.currentValue)
                {
                    currentValueInGroups[dataInfo.groupId] = ad.currentValue;
                }
            }

            // Together with the next check this counts every tier in the category that is
            // completed, whether or not its reward has been taken.
            if (ad.complated == true && ad.rewarded == false)
            {
                m_ClearCount++;
            }

            if (ad.rewarded == true)
            {
                m_ClearCount++;
            }
        }

        // Writes the group totals onto the record picked for each group, so the popup and the grid
        // gauge both read currentValueInGroup, complateValueInGroup and sliderValue from it. With
        // 37 of 100 the slider value is 0.37.
        foreach (var acieveGroup in complateValueInGroups)
        {
            if (backGroundInGroups.ContainsKey(acieveGroup.Key))
            {
                achievements[acieveGroup.Key].currentValueInGroup = currentValueInGroups[acieveGroup.Key];
                achievements[acieveGroup.Key].complateValueInGroup = acieveGroup.Value;

                achievements[acieveGroup.Key].sliderValue = (float)currentValueInGroups[acieveGroup.Key] / achievements[acieveGroup.Key].complateValueInGroup;

                backGroundInGroups[acieveGroup.Key].transform.Find("Gauge").GetComponent<UISlider>().value = achievements[acieveGroup.Key].sliderValue;
            }
        }

        // The claim-all button and its highlight are both driven by the flag computed over all
        // categories.
        m_AchievementRewardAllButton.enabled = rewards;
        m_AchievementRewardAllSelectObject.SetActive(rewards);

        // The spring is disabled before the grid is repositioned and the scroll view reset, so the
        // list starts at its top position instead of springing there.
        m_AchievementScrollView.DisableSpring();
        m_AchievementGrid.Reposition();
        m_AchievementScrollView.ResetPosition();

        // Registration runs after every refresh, using fixed child paths.
        RegisterGridUIObjects();
    }


    void RefreshFinalMissionItem()
    {
    }

    void RefreshDailyMissionItemOfMissionID(int missionID)
    {
    }

    void ResetAchievements()
    {
        // Deactivates every pooled entry; entries not filled again stay hidden.
        NGUITools.SetActiveChildren(m_AchievementGrid.gameObject, false);
    }

    /// <summary>
    /// Fills and shows the popup for the group of the clicked record. It sets the header, builds
    /// one row per tier, picks the row to scroll to, wires the trace button and, unless kept from a
    /// claim refresh, resets the gauge and its next-phase marker. The popup is shown before the
    /// table lookups, so a missing row or icon leaves it open with stale content.
    /// </summary>
    public void             OnClickAchievementItem(AchievementCountingData countingData)
    {
        m_PopAchievementObject.SetActive(true);

        AchievementDataInfo dataInfo = TableManager.instance.GetTable<AchievementTable>().GetAchievementData(countingData.achievementId);

        if (dataInfo == null)
            return;

        var achievementIcon = TableManager.instance.GetTable<AchievementTable>().GetAchievementIconInfo(dataInfo.achievementGroupType, dataInfo.groupId);

        if (achievementIcon == null)
            return;

        m_PopAchievementObject.transform.Find("Window/InfoBox/NameBox/NameLabel").GetComponent<UILabel>().SetTextByLocalizedString(achievementIcon.achievementNameId);
        m_PopAchievementObject.transform.Find("Window/InfoBox/DescLabel").GetComponent<UILabel>().SetTextByLocalizedString(achievementIcon.achievementDescId);
        m_PopAchievementObject.transform.Find("Window/InfoBox/Iconbox/Icon").GetComponent<UISprite>().spriteName = achievementIcon.iconName;

        // The gauge text and slider restart only on a fresh open. After a claim the slider keeps
        // its value and Update continues easing it toward the current target.
        if (_noResetSliderValue == false)
        {
            m_CachedString.Remove(0, m_CachedString.Length);
            m_CachedString.AppendFormat(TableManager.instance.GetTable<String2Table>().GetStringData(achievementIcon.termsFooterDescId), countingData.currentValueInGroup);
            string desc = m_CachedString.ToString();

            m_CachedString.Remove(0, m_CachedString.Length);
            m_CachedString.AppendFormat("{0} {1}", TableManager.instance.GetStringData("GameUI_Common_Achieve"), desc);
            
            m_PopAchievementObject.transform.Find("Window/InfoBox/TotlaCount").GetComponent<UILabel>().SetTextTag("multiple combined: achievementCurrentValue", m_CachedString.ToString());

             // The slider starts at 0 and Update eases it toward the group's sliderValue, so the
             // gauge animates on each fresh open.
             m_PopAchievementSlider.value = 0f;
            _targetSliderValue = countingData.sliderValue;
        }

        // Old tier rows are deleted before new ones are instantiated, so the list never holds two
        // groups' rows.
        m_PopAchievementGrid.DeleteAllChild();

        List<int> beforeValueList = new List<int>(); //이전에 값

        // Tier rows follow the dictionary's enumeration order, and every record of the same group
        // type and groupId becomes a row.
        Dictionary<int, AchievementCountingData>.Enumerator enumerator = GameManager.instance.playerData.myAchievementCountingInfo.GetEnumerator();

        int findIndex = -1;
        bool isValue = false;
        bool isBlind = false;

        while (enumerator.MoveNext())
        {
            AchievementDataInfo achievementInfo = TableManager.instance.GetTable<AchievementTable>().GetAchievementData(enumerator.Current.Value.achievementId);
            if (achievementInfo == null)
                continue;

            if (achievementInfo.achievementGroupType != dataInfo.achievementGroupType)
                continue;

            if (achievementInfo.groupId != dataInfo.groupId)
                continue;

            beforeValueList.Add(achievementInfo.termsValue);

            GameObject go = (GameObject)GameObject.Instantiate(m_ListAchievementGradeItemPrefab);
            // Names are zero-padded to three digits, such as 001 and 002, so the alphabetic grid
            // sort later keeps the order in which rows were added.
            go.name = string.Format("{0:000}", beforeValueList.Count);
            go.transform.parent = m_PopAchievementGrid.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.AddComponent<UICommonParam>();

            // These two checks set findIndex to the first tier that is either completed but
            // unclaimed or not yet completed, so claimed tiers are skipped when choosing where to
            // scroll.
            if (findIndex == -1)
            {
                if (enumerator.Current.Value.complated == true)
                {
                    if (enumerator.Current.Value.rewarded == false)
                    {
                        findIndex = beforeValueList.Count - 1;
                    }
                }
            }

            if (findIndex == -1)
            {
                if (enumerator.Current.Value.complated == false)
                {
                    findIndex = beforeValueList.Count - 1;
                }
            }

            // isBlind is passed by reference: the first incomplete tier sets it, and every
            // incomplete tier after that is covered by its Blind overlay.
            SetAchievementGradeItem(go, enumerator.Current.Value, achievementInfo, beforeValueList.Count - 1, achievementIcon.termsFooterDescId, ref isBlind);
            // isValue becomes true if any tier of the group is still in progress; only then can
            // tracing be enabled.
            if (enumerator.Current.Value.complated == false)
            {
                if (enumerator.Current.Value.rewarded == false)
                {
                    isValue = true;
                }
            }
        }

        UIButton traceButton = m_PopAchievementObject.transform.Find("Window/BtnTrace").GetComponent<UIButton>();
        EventDelegate traceEventDelegate = new EventDelegate(this, "OnClickAchievementTrace");
        traceEventDelegate.parameters[0] = new EventDelegate.Parameter(achievementIcon);
        traceButton.onClick.Clear();
        traceButton.onClick.Add(traceEventDelegate);

        // A group whose icon info has no trace content always keeps the button disabled, whatever
        // its progress.
        if (achievementIcon.contentsType == ContentsTraceType.NONE)
        {
            traceButton.isEnabled = false;
        }
        else
        {
            traceButton.isEnabled = isValue;
        }

        m_PopAchievementScrollView.moveStartPoint = false;

        // Alphabetic sorting relies on the padded names given above.
        m_PopAchievementGrid.sorting = UIGrid.Sorting.Alphabetic;
        m_PopAchievementGrid.Reposition();

        int gridCount = (int)m_PopAchievementPanel.baseClipRegion.w / (int)m_PopAchievementGrid.cellHeight;

        bool topOrBottomPivot = false;

        // When the target row is the last row, or no row qualifies, the content is aligned to the
        // bottom; otherwise the target row is placed at the top.
        if (findIndex == beforeValueList.Count - 1)
        {
            topOrBottomPivot = true;
        }
        else if (findIndex == -1)
        {
            // No claimable or in-progress tier was found, meaning every tier is claimed, so the
            // view falls back to the last row.
            findIndex = beforeValueList.Count - 1;
            topOrBottomPivot = true;
        }

        if (topOrBottomPivot == true)
        {
            m_PopAchievementScrollView.contentPivot = UIWidget.Pivot.Bottom;
            m_PopAchievementScrollView.ResetPosition();
        }
        else
        {
            m_PopAchievementScrollView.contentPivot = UIWidget.Pivot.Top;
            // Panel position and clip offset move by equal and opposite amounts, so the clip area
            // stays fixed while the content scrolls. Example: findIndex 2 with cellHeight 80 gives
            // a clip offset y of -160 and a panel y of 160, putting the third row at the top.
            float clipOffsetY = (float)findIndex * m_PopAchievementGrid.cellHeight;

            Vector3 clipOffset = m_PopAchievementPanel.clipOffset;
            clipOffset.y = -1 * clipOffsetY;
            m_PopAchievementPanel.clipOffset = clipOffset;
            Vector3 tr =  m_PopAchievementPanel.gameObject.transform.localPosition;
            tr.y = clipOffsetY;
            m_PopAchievementPanel.gameObject.transform.localPosition = tr;
            m_PopAchievementScrollView.UpdateScrollbars();
        }

        // The keep flag is consumed here, so only the one reopen right after a claim skips
        // rebuilding the gauge marker.
        if (_noResetSliderValue == true)
        {
            _noResetSliderValue = false;
            return;
        }

        // Thresholds are sorted ascending so the marker lookup below finds the smallest one still
        // ahead, and so the last element is the largest threshold.
        beforeValueList.Sort();

        Transform trans = m_PopAchievementObject.transform.Find("Window/InfoBox/GaugePointBox");

        Transform tm = trans.GetChild(0);

        // Every child except the first is destroyed; the first is kept as the single marker and
        // reused.
        for (int i = 1; i < trans.childCount; i++)
        {
            GameObject.Destroy(trans.GetChild(i).gameObject);
        }

        UISprite sprite = m_PopAchievementObject.transform.Find("Window/InfoBox/Gauge/Front").GetComponent<UISprite>();
        tm.gameObject.SetActive(false);
        // Shows one marker at the first threshold above the group's current value. Example:
        // thresholds 10, 50 and 100, current 37 and a gauge width of 400 give i = 1, a ratio of
        // 0.5 and x = 200 - 200 = 0, labelled as phase 2. If every threshold is reached, the
        // marker stays hidden.
        for (int i = 0; i < beforeValueList.Count; i++)
        {
            if (countingData.currentValueInGroup >= beforeValueList[i])
                continue;

            GameObject go = tm.gameObject;
            float percentOfFrontGauge = (float)beforeValueList[i] / beforeValueList[beforeValueList.Count - 1];
            int posx = (int)(percentOfFrontGauge * sprite.width);

            int round = i + 1;
            go.transform.localPosition = new Vector3(posx - sprite.width / 2, 0);
            go.transform.Find("BackGround/Label").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_Common_Phase", round);
            go.transform.Find("BackGround").GetComponent<UISprite>().spriteName = "icon_gaugepoint_off";

            go.SetActive(true);

            break;
        }
    }

    /// <summary>
    /// Fills one popup tier row with its phase number, formatted requirement, stat reward, item
    /// reward, condition text and claim button. Its state comes from the completed and rewarded
    /// flags of countingData.
    /// </summary>
    void SetAchievementGradeItem(GameObject go, AchievementCountingData countingData, AchievementDataInfo dataInfo, int index, string termsFooterDescId, ref bool blind)
    {
        go.transform.Find("GradeBox/GradeLabel").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_Common_Phase", index + 1);

        string termsStringId = TableManager.instance.GetStringData(string.Format("Achievement_{0}", dataInfo.termsStringId));

        m_CachedString.Remove(0, m_CachedString.Length);
        // The group's footer string is used as a format pattern with the tier's requirement value,
        // the same pattern the popup header uses with the group's current value.
        m_CachedString.AppendFormat(TableManager.instance.GetTable<String2Table>().GetStringData(termsFooterDescId), dataInfo.termsValue);
        string desc = m_CachedString.ToString();

        m_CachedString.Remove(0, m_CachedString.Length);
        m_CachedString.AppendFormat("{0}", desc);

        go.transform.Find("Title").GetComponent<UILabel>().SetTextTag("multiple combined: achievementItemTitle", m_CachedString.ToString());

        GetStatRewardString(go.transform.Find("StatReward").GetComponent<UILabel>(), dataInfo.rewardStatus);

        Transform rewardTransform = go.transform.Find("RewardItem");

        if (dataInfo.rewardType != DailyMissionRewardType.None)
        {
            rewardTransform.gameObject.SetActive(true);
            rewardTransform.Find("Texture").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>(UIHelper.instance.GetRewardIconTexturePath(dataInfo.rewardType, dataInfo.rewardId));
            rewardTransform.Find("ItemCount").GetComponent<UILabel>().text = string.Format("x {0:N0}", dataInfo.rewardCount);

            // The reward effect shows only for a tier that is completed and not yet claimed.
            rewardTransform.Find("Effect").gameObject.SetActive(countingData.complated == true ? (countingData.rewarded == false ? true : false) : false);
        }
        else
        {
            rewardTransform.gameObject.SetActive(false);
        }

        // Clear icon and Blind overlay are reset first because the checks below only ever turn
        // them on.
        go.transform.Find("ClearIcon").gameObject.SetActive(false);
        go.transform.Find("Blind").gameObject.SetActive(false);
        if (countingData.complated == true && countingData.rewarded == false)
        {
            go.transform.Find("ConditionBox/ConditionLabel").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_WindowAchievement_Reward");
        }

        // An incomplete tier shows the ongoing text. The first one leaves Blind off and sets the
        // shared flag, so only the later incomplete tiers are covered.
        if (countingData.complated == false)
        {
            go.transform.Find("ConditionBox/ConditionLabel").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_WindowAchievement_Ongoing");

            if (blind)
            {
                go.transform.Find("Blind").gameObject.SetActive(true);
            }

            blind = true;

        }

        // A claimed tier shows the clear text and icon; this check comes last, so it overrides any
        // label set above.
        if (countingData.rewarded == true)
        {
            go.transform.Find("ConditionBox/ConditionLabel").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_WindowAchievement_Clear");
            go.transform.Find("ClearIcon").gameObject.SetActive(true);
        }

        UIButton uIButton = go.GetComponent<UIButton>();

        // Only a completed, unclaimed tier gets an active collider and a handler that sends the
        // claim; every other row is disabled and keeps no new handler.
        if (countingData.complated == true && countingData.rewarded == false)
        {
            EventDelegate eventDelegate = new EventDelegate(this, "OnClickAchievementReward");
            eventDelegate.parameters[0] = new EventDelegate.Parameter(countingData);
            uIButton.onClick.Clear();
            uIButton.onClick.Add(eventDelegate);
            uIButton.GetComponent<BoxCollider>().enabled = true;

            uIButton.state = UIButtonColor.State.Normal;
        }
        else
        {
            uIButton.GetComponent<BoxCollider>().enabled = false;
            uIButton.state = UIButtonColor.State.Disabled;
        }
    }

    /// <summary>
    /// Parses a reward string of the form name:value into a stat set and writes the first non-zero
    /// stat to the label, checking integer stat indices 0 to 21 before float indices 0 to 71. An
    /// empty or null string leaves the label unchanged.
    /// </summary>
    void GetStatRewardString(UILabel label, string rewardStatus)
    {
        if (string.IsNullOrEmpty(rewardStatus) == false)
        {
            StatType stat = new StatType();
            // The split assumes at least one colon; the value part is passed by reference into
            // AddStatType.
            string[] statItems = rewardStatus.Split(':');

            stat.AddStatType(statItems[0], ref statItems[1]);

            for (int i = 0; i < 22; i++)
            {
                int intStatValue = stat.GetIntStat((IntStatType)i);

                if (intStatValue != 0)
                {
                    string statName = BaseStat.GetStatText((IntStatType)i);

                    m_CachedString.Remove(0, m_CachedString.Length);
                    m_CachedString.AppendFormat(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_WindowAchievement_RewardStat_Int"), statName, intStatValue);

                    label.SetTextTag("multiple combined: statReward", m_CachedString.ToString());

                    return;
                }
            }

            // Reached only when no integer stat in the checked range was non-zero.
            for (int i = 0; i < 72; i++)
            {
                float floatStatValue = stat.GetFloatStat((FloatStatType)i);

                if (floatStatValue != 0)
                {
                    string statName = BaseStat.GetStatText((FloatStatType)i);

                    m_CachedString.Remove(0, m_CachedString.Length);
                    // Float stats are multiplied by 100 before formatting, so a stored 0.05 is
                    // shown as 5.
                    m_CachedString.AppendFormat(TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_WindowAchievement_RewardStat_float"), statName, floatStatValue * 100f);

                    label.SetTextTag("multiple combined: statReward", m_CachedString.ToString());

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Reused id list handed to the network call for both single and claim-all requests; each send
    /// clears and refills it first.
    /// </summary>
    List<int> _listAchievementId = new List<int>();

    public void OnClickAchievementReward(AchievementCountingData countingData)
    {
        // A positive id here tells the response handler that this was a single claim, so it may
        // reopen the popup.
        m_LastSendAchievementID = countingData.achievementId;

        _listAchievementId.Clear();
        _listAchievementId.Add(countingData.achievementId);
        MetaNetworkManager.SendAchievementClear(OnRecvAchievementComplate, _listAchievementId);
    }

    /// <summary>
    /// Collects every completed, unclaimed tier that has table data, across all categories, and
    /// sends them in one request; -1 marks the request as a claim of all tiers.
    /// </summary>
    public void OnClickAchievementRewardAll()
    { 
        _listAchievementId.Clear();

        Dictionary<int, AchievementCountingData>.Enumerator enumerator = GameManager.instance.playerData.myAchievementCountingInfo.GetEnumerator();

        while (enumerator.MoveNext())
        {
            AchievementCountingData countingData = enumerator.Current.Value;

            AchievementDataInfo dataInfo = TableManager.instance.GetTable<AchievementTable>().GetAchievementData(countingData.achievementId);
            if (dataInfo == null)
                continue;

            if (countingData.complated == true && countingData.rewarded == false)
            {
                _listAchievementId.Add(countingData.achievementId);
            }
        }

        m_LastSendAchievementID = -1;
        MetaNetworkManager.SendAchievementClear(OnRecvAchievementComplate, _listAchievementId);
    }

    /// <summary>
    /// Applies a successful claim: marks each listed tier rewarded, clears its navigator data,
    /// stores the server data, shows the reward window, then refreshes the popup, grid, cached
    /// stats and category marks in that order.
    /// </summary>
    void ProcessAchievementComplete(AchievementData achivementData, List<int> achievmentIds)
    {
        bool checkStatReward = false;
        AchievementCountingData clickedData = null;

        for (int i = 0; i < achievmentIds.Count; i++)
        {
            AchievementCountingData countingData = GameManager.instance.playerData.GetPlayerAchievementDataById(achievmentIds[i]);

            if (countingData != null)
            {
                countingData.rewarded = true;

                // The first listed id found in player data is the record used to reopen the popup;
                // for a single claim it is the tier that was tapped.
                if (clickedData == null)
                {
                    clickedData = countingData;
                }

                AchievementDataInfo dataInfo = TableManager.instance.GetTable<AchievementTable>().GetAchievementData(countingData.achievementId);
                // Any claimed tier with a stat reward triggers the cached stat refresh below.
                if (dataInfo != null && !string.IsNullOrEmpty(dataInfo.rewardStatus))
                {
                    checkStatReward = true;
                }
                NavigatorManager.Instance.DeleteAchievementData( countingData );
            }
        }
        
        // A claim of all tiers also clears all achievement navigator data, on top of the per-tier
        // deletions above.
        if ( m_LastSendAchievementID < 0 )
        {
            NavigatorManager.Instance.DeleteAchievementDataAll();
        }
        GameManager.instance.playerData.UpdateAchievementData(achivementData);

        WindowReward windowReward = WindowManager.instance.GetWindow<WindowReward>();

        windowReward.SetAchievementRewardList(achievmentIds, false);
        windowReward.SetWindowActive(true);

        // Only a single claim reopens an open popup, and it sets the flag first so the reopen
        // keeps the gauge instead of restarting it.
        if (m_LastSendAchievementID > 0)
        {
            if (m_PopAchievementObject.activeSelf == true)
            {
                _noResetSliderValue = true;
                OnClickAchievementItem(clickedData);
            }
        }

        // The grid is rebuilt after the popup so group totals and the claim-all button reflect the
        // rewarded flags set above.
        RefreshDailyMissionItemAll();

        // Reset after both branches, so a later call without a new send follows neither the
        // single-claim nor the claim-all path.
        m_LastSendAchievementID = 0;

        // Stat rewards change account and per-character stats, so every cached stat in player data
        // is recomputed.
        if (checkStatReward == true)
        {
            GameManager.instance.playerData.RefreshAccountCachedStat();

            for (int i = 0; i < GameManager.instance.playerData.characterDataList.Count; i++)
            {
                GameManager.instance.playerData.characterDataList[i].RefreshCachedStat();
            }
        }

        UpdateNavigatorIcon();
    }

    /// <summary>
    /// Static callback for a claim request. For normal claims it hands a successful response to the
    /// achievement window when PeekWindow returns one; for tutorial rewards it stores the data,
    /// adds the granted equipment and shows a single or a list reward window.
    /// </summary>
    public static void OnRecvAchievementComplate(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        PktAchievementClear packet = (PktAchievementClear)req;

        // The loading indicator for this request is cleared before any error check, so it is
        // removed on failure too.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        if (packet.isTutorialReward == false)
        {
            WindowAchievement windowAchievement = WindowManager.instance.PeekWindow<WindowAchievement>();

            // On error, or when PeekWindow returns null, nothing is applied to player data on this
            // path.
            if (windowAchievement != null && packet.IsError() == false)
            {
                windowAchievement.ProcessAchievementComplete(packet.response, packet.achivementIds);
            }
        }
        else
        {
            if (packet.IsError() == false)
            {
                GameManager.instance.playerData.UpdateAchievementData(packet.response);

                // Each granted piece of equipment is added to player data and flagged as new on
                // the navigator.
                List<EquipData> equipInfos = packet.response.EquipmentData;
                for (int i = 0; i < equipInfos.Count; i++)
                {
                    GameManager.instance.playerData.AddEquipData(equipInfos[i]);
                    NavigatorManager.Instance.AddNewEquipItem(equipInfos[i].guid);
                }

                // One id shows the single reward window, several show the list window, and an
                // empty list shows neither.
                if (packet.achivementIds.Count == 1)
                {
                    WindowRewardOne windowRewardOne = WindowManager.instance.GetWindow<WindowRewardOne>();
                    windowRewardOne.InitReward(packet.achivementIds[0], packet.rewardItemDesc, true);
                    windowRewardOne.SetWindowActive(true);
                }
                else if (packet.achivementIds.Count > 1)
                {
                    WindowReward windowReward = WindowManager.instance.GetWindow<WindowReward>();
                    windowReward.SetTutorialRewardList(packet.achivementIds);
                    windowReward.SetWindowActive(true);
                }
            }
        }

        // The village HUD marks are refreshed whenever it exists, including after an error.
        if (VillageHud.instance != null)
        {
            VillageHud.instance.UpdateNavigatorIcon();
        }
    }

    /// <summary>
    /// Handles a mail claim response; a reward window and HUD refresh happen only when exactly one
    /// achievement comes back, and the achievement id is parsed from its string form.
    /// </summary>
    public static void OnRecvAchievementComplateMail(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        PktAchievementClearMail packet = (PktAchievementClearMail)req;

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        if (packet.IsError() == false)
        {
            if (packet.response.AchievementData.Count == 1)
            {
                WindowRewardOne windowRewardOne = WindowManager.instance.GetWindow<WindowRewardOne>();
                int achievementID = int.Parse(packet.response.AchievementData[0].AchievementID);
                windowRewardOne.InitReward(achievementID, packet.rewardItemDesc, true);
                windowRewardOne.SetWindowActive(true);
                if (VillageHud.instance != null)
                {
                    VillageHud.instance.UpdateNavigatorIcon();
                    VillageHud.instance.UpdateMailList();
                }
            }
        }
    }

    /// <summary>
    /// Asks for confirmation, then tries to jump to the content linked to the group; the popup
    /// closes only when the jump reports success.
    /// </summary>
    public void OnClickAchievementTrace(AchievementIconInfo achievementInfo)
    {
        if (achievementInfo == null)
            return;

        PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_RecheckTrace", "GameUI_Common_Yes", delegate ()
        {
            bool ret = ContentsTraceManager.Instance.GotoContents(achievementInfo.contentsType, 0, 0);

            if (ret)
            {
                m_PopAchievementObject.SetActive(false);
            }

            return;
        },

        "GameUI_Common_No", null);
    }

    /// <summary>
    /// Refreshes the mark on each of the three category checkboxes with the shared check data. An
    /// id of -1 is set so each call checks a whole group type rather than one achievement, and the
    /// group type is changed before each call.
    /// </summary>
    void UpdateNavigatorIcon()
    {
        checkAchievement.achievementId = -1;

        checkAchievement.achievementGroupType = AchievementGroupType.Adventure;
        NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.ACHIEVEMENT, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, m_AdventureCheckBoxObj, checkAchievement);

        checkAchievement.achievementGroupType = AchievementGroupType.Combat;
        NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.ACHIEVEMENT, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, m_CombatCheckBoxObj, checkAchievement);

        checkAchievement.achievementGroupType = AchievementGroupType.Item;
        NavigatorManager.Instance.UpdateNavigatorObj(NavigatorManager.NAVIGATOR_TYPE.ACHIEVEMENT, NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, m_ItemCheckBoxObj, checkAchievement);
    }

    /// <summary>
    /// Back closes the topmost layer first: the reward window, then the popup, then a stacked
    /// window, and goes home only if none of those apply.
    /// </summary>
    public override void OnClickBackButton()
    {
        if (IsActiveWindow<WindowReward>() == true)
        {
            WindowReward windowReward = WindowManager.instance.GetWindow<WindowReward>();
            windowReward.SetWindowActive(false);
        }
        else if (m_PopAchievementObject.activeSelf == true)
        {
            m_PopAchievementObject.SetActive(false);
        }
        else if (TryToPopWindow() == true)
        {
            return;
        }
        else
        {
            WindowManager.instance.GotoHome();
        }
	}

	/// <summary>
	/// Registers the first nine pooled entries under IDs 01 to 09. The path assumes the grid prefab
	/// is named AchievementBox, because CreateGridItems names each copy prefab name, underscore,
	/// index.
	/// </summary>
	void RegisterGridUIObjects()
	{
		for(int i=0; i < 9; ++i)
		{
			WindowManager.instance.RegisterNewSceneUIObject(gameObject,
				                                           string.Format("ACHIEVEMENT_BUTTON_LIST_{0:D2}", (i + 1)),
				                                           "Window/Scroll View/Grid/AchievementBox_" + i,
				                                           false);
		}
	}

    /// <summary>
    /// Places the background, title, list window, NPC tween and claim-all button for the current
    /// orientation, using screen-ratio positions for most parts and fixed values for the button,
    /// list background height and portrait background size.
    /// </summary>
    public void OnOrientationChanged()
    {
        if (RotationManager.Instance.isLandscape == true)
        {
            _backGroundTexture.width = RotationManager.Instance.uirootWidth;
            _backGroundTexture.height = RotationManager.Instance.uirootHeight;
            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-405f, 327f);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 0f);
            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(184f, 0f);
            _npcTweenPos.transform.localScale = new Vector3(1f, 1f, 1f);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-1000f, 0f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-400f, 0f);

            m_AchievementRewardAllButton.transform.localPosition = new Vector3(576f, -156f);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(false);

            _windowListBG.height = 590;
        }
        else
        {
            // Portrait keeps the main background at a fixed 1280 by 720 and stretches a separate
            // portrait texture to the UI root width instead.
            _backGroundTexture.width = 1280;
            _backGroundTexture.height = 720;
            _titleObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-112f, 605f);
            _backGroundTexture.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, 278f);
            _windowObj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0f, -196f);
            _npcTweenPos.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
            _npcTweenPos.from = RotationManager.Instance.CalcPosScreenRatio(-580f, 341f);
            _npcTweenPos.to = RotationManager.Instance.CalcPosScreenRatio(-182f, 341f);

            m_AchievementRewardAllButton.transform.localPosition = new Vector3(242f, 153f);
            _backGroundTexture.transform.Find("BackGroundPortrait").gameObject.SetActive(true);
            _backGroundTexture.transform.Find("BackGroundPortrait").GetComponent<UITexture>().width = RotationManager.Instance.uirootWidth;

            _windowListBG.height = 570;
        }

        // Deactivating and reactivating the NPC and the list window runs their disable and enable
        // handlers again, so components on them pick up the new tween endpoints and positions.
        _npcTweenPos.gameObject.SetActive(false);
        _npcTweenPos.gameObject.SetActive(true);

        _windowObj.gameObject.SetActive(false);
        _windowObj.gameObject.SetActive(true);
    }
}
