/*
 * Lists one chapter's promotion quests in an NGUI grid and routes a tap to a stage dialog or a
 * direct quest start. SetList stores the quests and raises the shared questManager.isUpdateQuest
 * flag, and Update rebuilds the grid on the next frame, so any code raising that flag also
 * triggers a rebuild. Each built item's button carries its index in the source list as a string
 * key, and OnSelectQuest uses that key to find the quest in m_QuestInfoList. OnSelectQuest then
 * checks repeat state, class level and AP before acting.
 */
using UnityEngine;
using System.Collections.Generic;

public class PromoteQuestBox : MonoBehaviour
{
    public UIGrid grid;
    public UIScrollView scrollView;
    public GameObject questListItemPrefab;
    public GameObject currencyIconObject;
    private UILabel _chapterNameLabel;
    private List<QuestInfo> _curQuestInfoList;
    private PromoteQuestDialog _questDialog;
    private bool _dragging;
    public PromoteQuestInfo selectedQuestInfo;
    /// <summary>
    /// Items built in the latest rebuild, in build order.
    /// </summary>
    private List<PromoteQuestListItem> _questItemList = new List<PromoteQuestListItem>();
    private List<Transform> _tempChildList;
    /// <summary>
    /// Keyed by the quest's index in _curQuestInfoList as a string; filtered-out quests have no
    /// entry.
    /// </summary>
    private Dictionary<string, PromoteQuestInfo> m_QuestInfoList = new Dictionary<string, PromoteQuestInfo>();

    void Start()
    {

    }

    void OnEnable()
    {
        // Enabling forces a rebuild from the list last given to SetList.
        GameManager.instance.questManager.isUpdateQuest = true;
    }

    void Awake()
    {
        if (_chapterNameLabel == null) _chapterNameLabel = transform.Find("QuestListBox/TitleBox/LabelChapterTitle").GetComponent<UILabel>();
        // The owning dialog is expected on the parent object.
        if (_questDialog == null) _questDialog = transform.parent.GetComponent<PromoteQuestDialog>();
        if (currencyIconObject == null)
        {
            currencyIconObject = transform.Find("QuestListBox/Currency/CurrencyIcon").gameObject;
        }
    }

    void Update()
    {
        if (GameManager.instance.questManager.isUpdateQuest)
        {
            // The flag is cleared before rebuilding, so each raise yields one rebuild.
            GameManager.instance.questManager.isUpdateQuest = false;
            UpdateList();
        }

        UpdateDrag();
    }

    public void SetList(List<QuestInfo> _list)
    {
        GameManager.instance.questManager.isUpdateQuest = true;
        // The rebuild is deferred, and it reads element 0, so the list must not be empty by then.
        _curQuestInfoList = _list;
    }

    void UpdateList()
    {
        m_QuestInfoList.Clear();
        _questItemList.Clear();

        // Old items are destroyed and the scroll is reset before rebuilding.
        NGUITools.DestroyChildren(grid.transform);
        scrollView.SetDragAmount(0f, 0f, false);

        QuestTable.ChapterData chapterData = TableManager.instance.GetTable<QuestTable>().GetPromoteChapterData(_curQuestInfoList[0].chapterID);
        _chapterNameLabel.SetTextByLocalizedString(chapterData.chapterNameID);

        int itemCount = 0;
        int listItemCount = -1;
        for (int i = 0; i < _curQuestInfoList.Count; ++i)
        {
            PromoteQuestInfo tempInfo = _curQuestInfoList[i] as PromoteQuestInfo;
            CharacterData category = GameManager.instance.playerData.characterDataList.Find(x => (int)x.classType == tempInfo.enterClassType);

            // Locked quests are not listed.
            if ((int)tempInfo.questProcess == (int)QuestProcess.LOCKED)
            {
                continue;
            }
            // Non-story quests above the character's current promotion level are hidden; for
            // example, promotionLevelUp 2 with promotionLevel 1 is skipped. Story quests and
            // classes with no character stay listed.
            if (category != null && tempInfo.promotionLevelUp > category.promotionLevel && (int)tempInfo.questType != (int)QuestType.STORY)
            {
                continue;
            }

            PromoteQuestListItem item = null;

            GameObject tempObj = null;
            if ((int)_curQuestInfoList[i].questType == (int)QuestType.STORY)
            {
                tempObj = GameResource.LoadQuestListItem(grid.gameObject, tempInfo, "UI/M4_UI/ScrollViewItem/PromoteStoryBox");
            }
            else
            {
                tempObj = GameResource.LoadQuestListItem(grid.gameObject, tempInfo, "UI/M4_UI/ScrollViewItem/PromoteQuestBox");
            }

            if (tempObj == null)
            {
                continue;
            }
            item = tempObj.GetComponent<PromoteQuestListItem>();

            _questItemList.Add(item);
            listItemCount = _questItemList.Count - 1;
            // The key is the source index, not the shown position, so skipped quests don't shift
            // keys.
            string key = i.ToString();

            // Names count down: with 12 quests, i=0 is "12" and i=11 is "01". Alphabetic sorting
            // then shows the list in reverse, with numeric order matching while there are fewer
            // than 100 quests.
            item.name = string.Format("{0:00}", _curQuestInfoList.Count - i);

            if (!item.gameObject.activeSelf)
            {
                item.gameObject.SetActive(true);
            }

            if (item.button.onClick == null)
            {
                item.button.onClick = new List<EventDelegate>();
            }
            // A prefab that already has a delegate keeps it; only its first parameter is
            // overwritten with the key.
            if (item.button.onClick.Count == 0)
                item.button.onClick.Add(new EventDelegate(this, "OnSelectQuest"));

            item.button.onClick[0].parameters[0].value = key;

            if (item.noMoreRepeatObject != null)
            {
                // The no-repeat mark is shown only for one-time quests that are already cleared.
                item.noMoreRepeatObject.SetActive(tempInfo.questProcess == QuestProcess.CLEARED && tempInfo.repeatType == QuestRepeatType.ONCE);
            }

            bool canEnter = true;

            //enter class level
            CharacterData slotData = GameManager.instance.playerData.GetCharacterDataByPromotionQuest(tempInfo, true);
            // A null result marks the quest as not enterable and turns the class level label red.
            if (slotData == null)
            {
                canEnter = false;

                if (item.classLevelLabel != null)
                    item.classLevelLabel.color = Color.red;
            }
            else
            {
                if (item.classLevelLabel != null)
                    item.classLevelLabel.color = Color.white;
            }

            //check ap/not cleared
            if (tempInfo.questProcess != QuestProcess.CLEARED)
            {
                // AP cost is shown only for uncleared quests, in red when adventurePoint is below
                // requireAP.
                if (item.apIcon)
                    item.apIcon.SetActive(true);
                if (item.apPointLabel)
                    item.apPointLabel.gameObject.SetActive(true);

                if (GameManager.instance.playerData.adventurePoint < tempInfo.requireAP)
                {
                    if (item.apPointLabel != null)
                        item.apPointLabel.color = Color.red;
                }
                else
                {
                    if (item.apPointLabel != null)
                        item.apPointLabel.color = Color.white;
                }
            }
            else
            {
                if (item.apIcon)
                    item.apIcon.SetActive(false);
                if (item.apPointLabel)
                    item.apPointLabel.gameObject.SetActive(false);
            }

            if (item.notEnoughObject != null)
            {
                bool alreayPlayed = false;
                if (item.noMoreRepeatObject != null)
                {
                    alreayPlayed = item.noMoreRepeatObject.activeSelf;
                }
                // The not-enough mark is suppressed when the no-repeat mark already shows.
                item.notEnoughObject.SetActive(!canEnter && !alreayPlayed);
            }

            item.SetData(tempInfo);
            m_QuestInfoList.Add(key, tempInfo);
            itemCount++;
        }

        for (; itemCount < _questItemList.Count; ++itemCount)
        {
            if (_questItemList[itemCount].gameObject.activeSelf)
            {
                _questItemList[itemCount].gameObject.SetActive(false);
            }

            _questItemList[itemCount].transform.parent = null;
        }

        // Alphabetic sorting uses the item names set above.
        grid.sorting = UIGrid.Sorting.Alphabetic;
        grid.Reposition();
        scrollView.ResetPosition();

        float rootHeight = RotationManager.Instance.uirootHeight;
    }

    public void OnScoll()
    {
        _dragging = false;
        // Ending a scroll drops the child snapshot taken when the drag started.
        _tempChildList = null;
    }

    public void OnDragStarted()
    {
        _dragging = true;
        _tempChildList = grid.GetChildList();
    }

    void UpdateDrag()
    {
        if (!_dragging)
            return;
    }

    public void OnSelectQuest(object _val)
    {
        // _val is the key string set on the button parameter during UpdateList.
        selectedQuestInfo = m_QuestInfoList[_val.ToString()];

        // Checks run in order: finished one-time quest, then class level, then AP, each stopping
        // with its own feedback.
        if ((int)selectedQuestInfo.repeatType == (int)QuestRepeatType.ONCE && selectedQuestInfo.questProcess == QuestProcess.CLEARED)
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_Popup_Toast_Promotion_AleadyCleared"));
            return;
        }

		CharacterData slotData = GameManager.instance.playerData.GetCharacterDataByPromotionQuest(selectedQuestInfo, true);
		if (slotData == null)
		{
			Overlay.instance.ActivateToastMessage(string.Format(TableManager.instance.GetStringData("GameUI_Popup_Toast_Promotion_NotEnoughLevel"), selectedQuestInfo.enterClassLevel));
			return;
		}
        // A false result stops selection without a toast from this method.
        if (!StaticFunction.CheckKeyItem(selectedQuestInfo.requireAP))
        {
            return;
        }

        // NORMAL opens the stage dialog, STORY sends a start request directly, and other types do
        // nothing.
        switch (selectedQuestInfo.questType)
        {
            case QuestType.NORMAL:
                PromoteQuestDialog dialog = WindowManager.instance.GetWindow<PromoteQuestDialog>();
                dialog.ShowStageInfo(selectedQuestInfo);
                break;
            case QuestType.STORY:
                MetaNetworkManager.SendQuestStart(selectedQuestInfo.chapterID, selectedQuestInfo.questID);
                break;
        }
    }
}
