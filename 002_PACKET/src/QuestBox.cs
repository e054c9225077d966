/*
 * Builds and runs the scrollable list of quests for one chapter. SetList stores the chapter's
 * quests. The shared questManager.isUpdateQuest flag is raised on enable or when a chapter is
 * picked, and the next Update then rebuilds the grid from those quests. While the player drags,
 * UpdateDrag highlights the visible item nearest the panel centre and moves the quest map to that
 * item's area. OnScoll stops drag tracking and does the same for the item UICenterOnChild reports
 * as centred. Clicking an item reaches OnSelectQuest through a string key.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestBox : MonoBehaviour
{
    public UIGrid grid;
    public UIScrollView scrollView;
    public UICenterOnChild centerOnChild;

    public GameObject questListItemPrefab;

    private UIToggle _viewChangeToggle;
    private UILabel _chapterNameLabel;

    /// <summary>
    /// Maps the string form of a quest's position in _curQuestInfoList to its QuestInfo. The same
    /// string is stored as the item's click parameter, which lets OnSelectQuest find the quest.
    /// Locked quests get no entry, so the keys can have gaps.
    /// </summary>
    private Dictionary<string, QuestInfo> m_QuestInfoList = new Dictionary<string, QuestInfo>();

    private List<QuestInfo> _curQuestInfoList;

    private List<QuestListItem> _questItemList = new List<QuestListItem>();

    private QuestDialog _questDialog;

    private bool _dragging = false;
    /// <summary>
    /// Snapshot of the grid's children, taken when a drag starts. UpdateDrag scans only this list.
    /// </summary>
    private List<Transform> _tempChildList;
    void Start()
    {
    }
    void OnEnable()
    {
        // Raising the shared flag makes the next Update rebuild the list each time the box is
        // shown.
        GameManager.instance.questManager.isUpdateQuest = true;
    }
    void Awake()
    {
        if (_viewChangeToggle == null)
            _viewChangeToggle = transform.Find("BtnShow").GetComponent<UIToggle>();
        if (_chapterNameLabel == null)
            _chapterNameLabel = transform.Find("QuestListBox/LabelChapterTitle").GetComponent<UILabel>();
        if (_questDialog == null)
            _questDialog = transform.parent.GetComponent<QuestDialog>();
    }
    // Update is called once per frame
    void Update()
    {
        if (GameManager.instance.questManager.isUpdateQuest)
        {
            // The flag is cleared before rebuilding, so one request causes exactly one rebuild.
            GameManager.instance.questManager.isUpdateQuest = false;
			UpdateList();
        }

        UpdateDrag();
    }
    public void SetList(List<QuestInfo> _list)
    {
        _curQuestInfoList = _list;
    }
    // 데이터 테이블로 부터 읽은 목록
    private void UpdateList()
    {

        m_QuestInfoList.Clear();
        _questItemList.Clear();
        NGUITools.DestroyChildren(grid.transform);
        scrollView.SetDragAmount(0,0,false);
        // The chapter title comes from the first quest's chapterID, so the list must hold at least
        // one quest.
        QuestTable.ChapterData chapterData = TableManager.instance.GetTable<QuestTable>().GetMainChapterData(_curQuestInfoList[0].chapterID);
        _chapterNameLabel.SetTextByLocalizedString(chapterData.chapterNameID);
		int index = 0;
        int centerIndex = 0;
		for (int i = 0; i < _curQuestInfoList.Count; i++)
		{
			QuestInfo questInfo = _curQuestInfoList[i];
            if (questInfo.questProcess == QuestProcess.LOCKED)
            {
                continue;
            }
            QuestListItem questListItem = null;
            GameObject item = GameResource.LoadQuestListItem(grid.gameObject, questInfo);
            if (item == null)
            {
                continue;
            }
            else
            {
                questListItem = item.GetComponent<QuestListItem>();
            }
            _questItemList.Add(questListItem);
            // Ends on the last unlocked quest added, and the list is centred on that item after
            // layout.
            centerIndex = _questItemList.Count - 1;
            string key = i.ToString();
			// Names count down so that alphabetic sorting reverses the source order. With 5
			// quests, index 0 becomes "05" and index 4 becomes "01", which puts the last quest
			// first in the grid.
			questListItem.name = string.Format("{0:00}", _curQuestInfoList.Count - i);

            if (questListItem.gameObject.activeSelf == false)
                questListItem.gameObject.SetActive(true);
            // The delegate is created only when the button has none, so a button keeps its single
            // OnSelectQuest entry and only the parameter below changes.
            if (questListItem.button.onClick == null)
            {
                questListItem.button.onClick = new List<EventDelegate>();
            }
            if (questListItem.button.onClick.Count == 0)
            {
                questListItem.button.onClick.Add(new EventDelegate(this, "OnSelectQuest"));
            }
            // Stores the key as the delegate's first parameter, and NGUI passes it to
            // OnSelectQuest on click.
            questListItem.button.onClick[0].parameters[0].value = key;
            questListItem.SetData(questInfo);
            m_QuestInfoList.Add(key, questInfo);
            index++;
        }
        for (; index < _questItemList.Count; index++)
        {
            if (_questItemList[index].gameObject.activeSelf == true)
                _questItemList[index].gameObject.SetActive(false);
            _questItemList[index].transform.parent = null;
        }
        
        // Sorting and repositioning must happen before ResetPosition and CenterOn, because both
        // depend on the final item layout.
        grid.sorting = UIGrid.Sorting.Alphabetic;
        grid.Reposition();
        scrollView.ResetPosition();
        centerOnChild.CenterOn(_questItemList[centerIndex].transform);
    }
	public void OnScoll()
	{
		_dragging = false;
		_tempChildList = null;

		if (centerOnChild.centeredObject == null)
			return;
		
		

		QuestListItem questListItem = centerOnChild.centeredObject.GetComponent<QuestListItem>();
		
		if (questListItem == null)
			return;



        if (_questDialog != null)
		_questDialog.RefreshQuestMapPosition(true,questListItem.areaId);
        
        for (int i = 0; i < _questItemList.Count; i++)
        {
            if(_questItemList[i].gameObject.activeSelf == false)
            {
                continue;
            }
            _questItemList[i].selectObject.SetActive(false);

        }
		questListItem.selectObject.SetActive(true);
    }
    public void OnDragStarted()
    {
        _dragging = true;
        _tempChildList = grid.GetChildList();
    }
    private void UpdateDrag()
    {
        if (!_dragging)
        {
            return;
        }
        
        Vector3[] corners= scrollView.panel.worldCorners;
        // Corners 0 and 2 are opposite corners of the panel, so their midpoint is the panel centre
        // in world space. It is then shifted by the same offset UICenterOnChild uses.
        Vector3 localCenter = (corners[2] + corners[0]) * 0.5f;
		localCenter += centerOnChild.centerOffset;
		float minDistance = float.MaxValue;
		Transform center = null;
		for (int i = 0, imax = _tempChildList.Count; i < imax; ++i)
		{
			Transform t = _tempChildList[i];
            if (t.gameObject.activeInHierarchy == false)
            {
                continue;
            }
			// Squared distance keeps the same ordering as true distance without needing a square
			// root.
			float sqrDist = Vector3.SqrMagnitude(t.position - localCenter);
			
			if (sqrDist < minDistance)
			{
				minDistance = sqrDist;
				center = t;
			}
		}
		if (center != null)
		{
            QuestListItem questListItem = center.GetComponent<QuestListItem>();
			if (questListItem == null)
				return;

            if (_questDialog != null)
                _questDialog.RefreshQuestMapPosition(true, questListItem.areaId);

            for (int i = 0; i < _questItemList.Count; i++)
            {
                if (_questItemList[i].gameObject.activeSelf == false)
                {
                    continue;
                }
                _questItemList[i].selectObject.SetActive(false);
            }
            questListItem.selectObject.SetActive(true);
        }
    }
    public void OnSelectQuest(object _val)
    {
        QuestInfo questInfo = m_QuestInfoList[_val.ToString()];
        // Battle-type quests open the team-select window first. STORY quests start at once through
        // the network call, and any other quest type does nothing.
        switch (questInfo.questType)
        {
            case QuestType.NORMAL:
            case QuestType.MIDDLEBOSS:
            case QuestType.BOSS:
            case QuestType.CHAPTERNEST:
                WindowTeam wt = WindowManager.instance.GetWindow<WindowTeam>();
                wt.SetTeamSelectData(questInfo);
                wt.SetWindowActive(true);
                _questDialog.OnOpenQuestTeamSelect(_val.ToString());
                break;
            case QuestType.STORY:
                MetaNetworkManager.SendQuestStart(questInfo.chapterID,questInfo.questID,null,null,null,false);
                break;
        }
    }
    public void OnChangeView()
    {
        List<Transform> listItems = grid.GetChildList();
        for (int i = 0; i < listItems.Count; i++)
        {
            QuestListItem question = listItems[i].GetComponent<QuestListItem>();
            if (question != null)
            {
                // A checked toggle selects view type 0 and an unchecked one selects type 1. The
                // type is applied to every quest item in the grid.
                QuestListItem.QuestViewType type = (QuestListItem.QuestViewType)(_viewChangeToggle.value ? 0 : 1);
                question.ChangeView(type);
            }
        }
    }
}
