/*
 * Builds the list of promotion chapters from QuestTable and, on a tap, hands that chapter's quests
 * to PromoteQuestBox. It also tells the parent PromoteQuestDialog the chapter's entry class.
 * OnEnable and SetList both raise m_UpdateList, and Update rebuilds on the next frame, so SetList
 * must have supplied m_CurChapterList before then. Chapter items are stored by position and reused
 * across rebuilds instead of being recreated.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PromoteQuestChapterBox : MonoBehaviour
{
    public UIScrollView chapterScroll;
    public UIGrid chapterGrid;
    public PromoteQuestBox questBox;
    /// <summary>
    /// Keyed by build position, so later rebuilds reuse the item at each position.
    /// </summary>
    private Dictionary<int, PromoteQuestChapterItem> m_ChapterItemList = new Dictionary<int, PromoteQuestChapterItem>();
    private Dictionary<int, QuestTable.ChapterData> m_CurChapterList = null;
    private Transform m_LastChapter = null;
    /// <summary>
    /// Maps chapterID to its position in the latest build.
    /// </summary>
    private Dictionary<int, int> _chapterIndex = new Dictionary<int, int>();
    private bool m_UpdateList = false;

    private PromoteQuestDialog _questDialog;
    private bool _dragging;
    private List<Transform> _tempChildList;
    public QuestTable.ChapterData curChapter
    {
        get;
        set;
    }

    void OnEnable()
    {
        // Only flags a rebuild; Update performs it.
        m_UpdateList = true;

        if (_questDialog == null) _questDialog = transform.parent.GetComponent<PromoteQuestDialog>();
    }

    void Update()
    {
        if (m_UpdateList)
        {
            m_UpdateList = false;
            UpdateList();
        }

        UpdateDrag();
    }

    public void SetList()
    {
        m_UpdateList = true;
        m_CurChapterList = TableManager.instance.GetTable<QuestTable>().promoteChapterList;
    }

    public void UpdateList()
    {
        var itor = m_CurChapterList.GetEnumerator();
        int iCount = 0;

        while (itor.MoveNext())
        {
            PromoteQuestChapterItem item = null;
            // Reused items are reattached to the grid, since surplus items are detached at the end
            // of a rebuild.
            if (iCount < m_ChapterItemList.Count)
            {
                item = m_ChapterItemList[iCount].GetComponent<PromoteQuestChapterItem>();
                item.transform.parent = chapterGrid.transform;
            }
            else
            {
                item = NGUITools.AddChild(chapterGrid.gameObject, jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/PromoteChapterBox")).GetComponent<PromoteQuestChapterItem>();
            }

            if (null != item)
            {
                if (!item.gameObject.activeSelf)
                {
                    item.gameObject.SetActive(true);
                }

                item.chapterData = itor.Current.Value;
                item.chapter.SetTextByLocalizedString(itor.Current.Value.chapterNameID);
                item.title.SetTextByLocalizedString(itor.Current.Value.chapterDescID);
                item.key = itor.Current.Value.chapterID;
                item.backImg.spriteName = itor.Current.Value.chapterImageSprite;

                // The navigator mark shows whether the chapter has processable quests.
                NavigatorManager.Instance.SetVisiableNavigatorObj(NavigatorManager.NAVIGATOR_VIEW_TYPE.MARK, item.gameObject, TableManager.instance.GetTable<QuestTable>().GetPromoteChapterIsProcessable(item.chapterData.chapterID));

                if (_chapterIndex.ContainsKey(itor.Current.Value.chapterID))
                {
                    _chapterIndex[itor.Current.Value.chapterID] = iCount;
                }
                else
                {
                    _chapterIndex.Add(itor.Current.Value.chapterID, iCount);
                }

                int painting = iCount;
                // Zero-padded names keep alphabetic grid order equal to build order for fewer than
                // 100 chapters.
                item.name = string.Format("{0:00}", iCount);
                item.buttonOnOffDelay.SetObject(0, questBox.gameObject);
                item.buttonOnOffDelay.SetObject(1, gameObject);

                // onClick is replaced on every rebuild, so reused items don't gather extra
                // delegates; parameter 0 carries the ChapterData to OnSelectChapter.
                item.button.onClick = new List<EventDelegate>();
                item.button.onClick.Add(new EventDelegate(this, "OnSelectChapter"));
                EventDelegate.Parameter parameter = new EventDelegate.Parameter();
                parameter.value = itor.Current.Value;
                item.button.onClick[0].parameters[0] = parameter;

                if (!m_ChapterItemList.ContainsKey(painting))
                {
                    m_ChapterItemList.Add(painting, item);
                }

                // After the loop this holds the last enumerated chapter.
                curChapter = itor.Current.Value;
                if (iCount == 0)
                {
                    // Despite the name, this is the item at position 0.
                    m_LastChapter = item.transform;
                }
            }
            iCount += 1;
        }

        // Surplus items are hidden and detached so Reposition skips them, but they stay stored for
        // reuse.
        for (; iCount < m_ChapterItemList.Count; iCount++)
        {
            if (m_ChapterItemList[iCount].gameObject.activeSelf)
            {
                m_ChapterItemList[iCount].gameObject.SetActive(false);
            }

            m_ChapterItemList[iCount].transform.parent = null;
        }

        UpdateInfo();
        chapterGrid.sorting = UIGrid.Sorting.Alphabetic;
        chapterGrid.Reposition();
        chapterScroll.ResetPosition();

        float rootHeight = RotationManager.Instance.uirootHeight;
    }

    public void OnScoll()
    {
        _dragging = false;
    }

    public void OnDragStarted()
    {
        _dragging = true;
        _tempChildList = chapterGrid.GetChildList();
    }

    void UpdateDrag()
    {
        if (!_dragging)
            return;
    }

    public void UpdateInfo()
    {
    }

    public void OnSelectChapter(QuestTable.ChapterData chapterData)
    {
        // The quest box rebuilds on its next Update; the static field remembers the chapter for
        // the dialog.
        questBox.SetList(chapterData.questList);
        PromoteQuestDialog._lastChapterData = chapterData;
        // The dialog's class is taken from the first quest, and only when it is a
        // PromoteQuestInfo.
        if (chapterData.questList.Count > 0)
        {
            PromoteQuestInfo tempInfo = chapterData.questList[0] as PromoteQuestInfo;
            if (tempInfo != null)
            {
                _questDialog.ChangeChapterClass(tempInfo.enterClassType);
            }
        }
    }
}
