/*
 * Builds the scrollable list of quest chapters for the selected category and passes the chosen
 * chapter's quests to QuestBox. SetList picks the main or sub chapter table. The shared
 * questManager.isUpdateChapter flag, raised on enable, makes the next Update rebuild the grid and
 * then raise isUpdateChapterImg. Chapter items are kept in m_ChapterItemList by display position
 * and reused across rebuilds, and surplus items are hidden and detached. Dragging highlights the
 * item nearest the panel centre, and a click calls OnSelectChapter, which flags QuestBox for its
 * own rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestChapterBox : MonoBehaviour
{
    public UIScrollView chapterScroll;
    public UIGrid chapterGrid;
    public UICenterOnChild chapterCenterChild;
    public QuestBox questBox;

    private Dictionary<int, QuestTable.ChapterData> m_CurChapterList;
    /// <summary>
    /// Item cache keyed by display position (0 for the first unlocked chapter), not by chapter ID.
    /// Entries are never removed, only hidden and detached.
    /// </summary>
    private Dictionary<int, QuestChapterItem> m_ChapterItemList = new Dictionary<int, QuestChapterItem>(); 

    /// <summary>
    /// Maps each chapter ID to the display position it received in the latest rebuild.
    /// </summary>
    private Dictionary<int, int> _chapterIndex = new Dictionary<int, int>();

    /// <summary>
    /// Transform of the last unlocked chapter placed, used as the centring target.
    /// </summary>
    private Transform m_LastChapter;

    public QuestCategory curQuestMenu
    {
        get;
        set;
    }
    public QuestTable.ChapterData curChapter
    {
        get;
        set;
    }

    private QuestDialog _questDialog;

    private bool _dragging = false;

    private List<Transform> _tempChildList;
    void OnEnable()
    {
        GameManager.instance.questManager.isUpdateChapter = true;
        if (_questDialog == null)
            _questDialog = transform.parent.GetComponent<QuestDialog>();
        if (_questDialog != null)
        {
            // Refreshes the quest map with false and area 0, while QuestBox passes true and an
            // item's area.
            _questDialog.RefreshQuestMapPosition(false,0); 
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (GameManager.instance.questManager.isUpdateChapter)
        {
            GameManager.instance.questManager.isUpdateChapter = false;
            UpdateList();
            GameManager.instance.questManager.isUpdateChapterImg = true;
        }
        UpdateDrag();
    }
    public void SetList(QuestCategory category)
    {
        // Returns early when the category is unchanged, so the chapter table is reassigned only on
        // a switch. The rebuild itself is driven by isUpdateChapter.
        if (curQuestMenu == category)
        {
            return;
        }
        curQuestMenu = category;
        switch (curQuestMenu)
        {
            case QuestCategory.MAIN:
                m_CurChapterList = TableManager.instance.GetTable<QuestTable>().mainChapterList;
                break;
            case QuestCategory.SUB:
                m_CurChapterList = TableManager.instance.GetTable<QuestTable>().subChapterList;
                break;
        }
    }
    // 데이터 테이블로 부터 읽은 목록
    public void UpdateList()
    {

        // Walks chapters in the dictionary's enumeration order. Locked chapters are skipped before
        // index advances, so index counts only the chapters shown.
        var enumerator = m_CurChapterList.GetEnumerator();
        int index = 0;
        while (enumerator.MoveNext())
        {
            QuestChapterItem questChapterItem = null;
            var item = enumerator.Current;
            if(item.Value.chapterProcess == QuestProcess.LOCKED)
            {
                continue;   
            }
            // Reuses the cached item for this position and re-parents it, since an earlier rebuild
            // may have detached it. Otherwise a new ChapterBox prefab is instantiated under the
            // grid.
            if (index < m_ChapterItemList.Count)
            {
                questChapterItem = m_ChapterItemList[index].GetComponent<QuestChapterItem>();
                questChapterItem.transform.parent = chapterGrid.transform;
            }
            else
            {
                GameObject itemBox = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/ChapterBox", "None");
                GameObject itemObj = NGUITools.AddChild(chapterGrid.gameObject, itemBox);
                questChapterItem = itemObj.GetComponent<QuestChapterItem>();
            }
            if (null != questChapterItem)
            {
                if (questChapterItem.gameObject.activeSelf == false)
                    questChapterItem.gameObject.SetActive(true);
                questChapterItem.chapterData = enumerator.Current.Value;
                questChapterItem.chapter.SetTextByLocalizedString(enumerator.Current.Value.chapterNameID);
                questChapterItem.title.SetTextByLocalizedString(enumerator.Current.Value.chapterDescID);
                questChapterItem.selectObject.SetActive(false);
                questChapterItem.key = enumerator.Current.Value.chapterID;
                if (_chapterIndex.ContainsKey(enumerator.Current.Value.chapterID))
                {
                    _chapterIndex[enumerator.Current.Value.chapterID] = index;
                }
                else
                {
                    _chapterIndex.Add(enumerator.Current.Value.chapterID, index);
                }
                int chapterIndex = index;
                // Names count down from the full table size, locked chapters included. With 4
                // chapters of which 3 are unlocked, the items become "04", "03" and "02", so
                // alphabetic sorting puts the last unlocked chapter first.
                questChapterItem.name =  string.Format("{0:00}", m_CurChapterList.Count - index);
                questChapterItem.buttonOnOffDelay.SetObject(0, questBox.gameObject);
                questChapterItem.buttonOnOffDelay.SetObject(1, this.gameObject);
                // The click list is replaced rather than appended to, so a reused item keeps
                // exactly one OnSelectChapter delegate. Its first parameter is set to this
                // chapter's data.
                questChapterItem.button.onClick = new List<EventDelegate>();
                questChapterItem.button.onClick.Add(new EventDelegate(this, "OnSelectChapter"));
                EventDelegate.Parameter param = new EventDelegate.Parameter();
                param.value = enumerator.Current.Value;
                questChapterItem.button.onClick[0].parameters[0] = param;

                if (!m_ChapterItemList.ContainsKey(chapterIndex))
                {
                    m_ChapterItemList.Add(chapterIndex, questChapterItem);
                }
                // curChapter and m_LastChapter are overwritten on every pass, so they end on the
                // last unlocked chapter.
                curChapter = enumerator.Current.Value;

                // 여기서 lastchapter의 transform를 잡아놓는다
                m_LastChapter = questChapterItem.transform;


                // Progress counts every rank entry whose clear is above zero, out of three per
                // quest, and ignores CHAPTERNEST quests. For example, two counted quests with
                // three cleared entries give 3/6, shown as a half-full slider and the label "3/6".
                int cleared = 0;
                int total = 0;
                for (int i = 0; i < curChapter.questList.Count; i++)
                {
                    if (curChapter.questList[i].questType != QuestType.CHAPTERNEST)
                    {
                        total++;
                        for (int j = 0; j < curChapter.questList[i].questClearRankList.Count; j++)
                        {
                            if (curChapter.questList[i].questClearRankList[j].clear > 0)
                            {
                                cleared++;
                            }
                        }
                    }
                }

                questChapterItem.Slider.value = (float)cleared / (float)(total * 3);
                questChapterItem.SliderLabel.text = string.Format("{0}/{1}", cleared, (total * 3));
            }
            index++;
        }
        // Items beyond the number shown this time are hidden and taken out of the grid, so
        // Reposition and the drag scan ignore them.
        for (; index < m_ChapterItemList.Count; index++)
        {
            if (m_ChapterItemList[index].gameObject.activeSelf == true)
                m_ChapterItemList[index].gameObject.SetActive(false);
            m_ChapterItemList[index].transform.parent = null;
        }
        
        UpdateInfo();
        // Sorting and repositioning come before ResetPosition and CenterOn, because both rely on
        // the final layout.
        chapterGrid.sorting = UIGrid.Sorting.Alphabetic;
        chapterGrid.Reposition();
        chapterScroll.ResetPosition();
        chapterCenterChild.CenterOn(m_LastChapter);
    }
    public void OnScoll()
    {
        // Stops drag tracking and highlights only the item UICenterOnChild reports as centred.
        // Unlike QuestBox, this does not move the quest map.
        _dragging = false;
        if (chapterCenterChild.centeredObject == null)
            return;
        QuestChapterItem questChapterItem = chapterCenterChild.centeredObject.GetComponent<QuestChapterItem>();
        if (questChapterItem == null)
            return;

        for (int i = 0; i < m_ChapterItemList.Count; i++)
        {
            if (m_ChapterItemList[i].gameObject.activeSelf == false)
            {
                continue;
            }
            m_ChapterItemList[i].selectObject.SetActive(false);
          
        }
        questChapterItem.selectObject.SetActive(true);

    }
    public void OnDragStarted()
    {
        _dragging = true;
        _tempChildList = chapterGrid.GetChildList();
    }
    private void UpdateDrag()
    {
        if (!_dragging)
        {
            return;
        }
        Vector3[] corners = chapterScroll.panel.worldCorners;
        // The panel centre is the midpoint of opposite world corners plus the centring offset. The
        // nearest active child by squared distance becomes the highlighted chapter while dragging.
        Vector3 localCenter = (corners[2] + corners[0]) * 0.5f;
        localCenter += chapterCenterChild.centerOffset;
        float minDistance = float.MaxValue;
        Transform center = null;
        for (int i = 0, imax = _tempChildList.Count; i < imax; ++i)
        { 
            Transform t = _tempChildList[i];
            if (t.gameObject.activeInHierarchy == false)
            {
                continue;
            }
            float sqrDist = Vector3.SqrMagnitude(t.position - localCenter);

            if (sqrDist < minDistance)
            {
                minDistance = sqrDist;
                center = t;
            }
        }
        if (center != null)
        {
            QuestChapterItem questChapterItem = center.GetComponent<QuestChapterItem>();
            if (questChapterItem == null)
                return;
            for (int i = 0; i < m_ChapterItemList.Count; i++)
            {
                if (m_ChapterItemList[i].gameObject.activeSelf == false)
                {
                    continue;
                }
                m_ChapterItemList[i].selectObject.SetActive(false);

            }
            questChapterItem.selectObject.SetActive(true);
        }
    }

    public void UpdateInfo()
    {

    }
    public void OnSelectChapter(QuestTable.ChapterData chapterData)
    {
        // Raising isUpdateQuest makes QuestBox rebuild from these quests on its next Update. The
        // chapter is also kept in a static field of QuestDialog.
        questBox.SetList(chapterData.questList);
        GameManager.instance.questManager.isUpdateQuest = true;
        QuestDialog._lastChapterData = chapterData;
    }
}
