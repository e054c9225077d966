/*
 * Message board for one nest quest. Init binds the UI once, fills the quest header and requests
 * the time-sorted board; server responses are turned into rows of a ListView component created on
 * demand. Top posts from the server are flagged as best and placed before the other messages.
 * Writing a post wraps the text every 30 characters, sends it, and appends the returned message to
 * the rows already shown. The "my" category filters the rows already loaded, while other
 * categories request a new list sorted by that category.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowNestBoard : MonoBehaviour
{
    public GameObject itemPrefab;

    private UI_CheckBoxGroup _categoryCheckBox;
    private GameObject _listViewGameObject;
    private UIScrollBar _scrollbar;
    private UILabel _nestNameLabel;
    private UILabel _nestDifficultyLabel;
    private UIInput _inputMessage;
    /// <summary>
    /// The quest whose board is shown. Init sets it, and every list and write request sends it.
    /// </summary>
    private int _questId;
    private UISprite _nestElementalIcon;

    /// <summary>
    /// Created on the first non-empty list and destroyed when a list comes back empty.
    /// </summary>
    private ListView _listView;

    /// <summary>
    /// The input's placeholder is set only if Init has already cached the input field by the time
    /// Start runs.
    /// </summary>
    private void Start()
    {
        if (_inputMessage)
        {
            LocalizeLabel label = _inputMessage.transform.Find("Label").GetComponent<LocalizeLabel>();
            if (label)
            {
                label.RefreshLocalizedLabel();
                _inputMessage.defaultText = label.GetLabelString();
            }
        }
    }

    private void Update()
    {
    }

    /// <summary>
    /// UI references are looked up only while still null, so repeated Init calls reuse them and the
    /// category callback is attached only once.
    /// </summary>
    public void Init(int questId)
    {
        if (_listViewGameObject == null)
        {
            _listViewGameObject = transform.Find("Window/ListView").gameObject;
        }

        if (_scrollbar == null)
        {
            _scrollbar = transform.Find("Window/ScrollBar").GetComponent<UIScrollBar>();
        }

        if (_nestNameLabel == null)
        {
            _nestNameLabel = transform.Find("Window/NestName").GetComponent<UILabel>();
        }

        if (_inputMessage == null)
        {
            _inputMessage = transform.Find("Window/InputBox").GetComponent<UIInput>();
        }

        if (_categoryCheckBox == null)
        {
            _categoryCheckBox = transform.Find("Window/SortBox").GetComponent<UI_CheckBoxGroup>();
            _categoryCheckBox.UpdateState = OnCategoryClick;
        }

        if (_nestDifficultyLabel == null)
        {
            _nestDifficultyLabel = transform.Find("Window/DifficultyLevelBox/LabelDifficulty").GetComponent<UILabel>();
        }

        if (_nestElementalIcon == null)
        {
            _nestElementalIcon = transform.Find("Window/NestElementalIcon").GetComponent<UISprite>();
        }

        NestQuestInfo questInfo = TableManager.instance.GetTable<QuestTable>().GetNestQuestInfo(questId);
        // A quest missing from the nest table clears the name, icon and difficulty text instead of
        // filling them.
        if (questInfo != null)
        {
            QuestTable.ChapterData chapterData = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(questInfo.chapterID);

            _nestNameLabel.text = TableManager.instance.GetStringData(chapterData.chapterNameID);
            // The icon sprite name is built from the elemental type in lower case.
            _nestElementalIcon.spriteName = string.Format("icon_elemental_{0}", questInfo.elementalType.ToString().ToLower());
            _nestDifficultyLabel.text = TableManager.instance.GetTable<String2Table>().GetStringData(questInfo.descriptionID);
        }
        else
        {
            _nestNameLabel.text = string.Empty;
            _nestElementalIcon.spriteName = string.Empty;
            _nestDifficultyLabel.text = string.Empty;
        }

        _inputMessage.value = string.Empty;
        _questId = questId;
        // The category is reset to index 0 before the list request. The request itself goes
        // through the PopupManager's board instance.
        _categoryCheckBox.SetStartingState(0);
        PopupManager.instance.windowNestBoard.SendNestBoardList(NestBoardSortType.time);
        PopupManager.instance.windowNestBoard.gameObject.SetActive(true);
    }

    /// <summary>
    /// An empty list removes and destroys the ListView and resets the scrollbar to full size. An
    /// existing ListView has its data replaced in place; otherwise a vertical ListView is created
    /// with fixed layout sizes. Each item keeps its position in the incoming list as its index.
    /// </summary>
    private void SetListView(List<NestBoardInfo> roomDataList)
    {
        if (0 >= roomDataList.Count)
        {
            if (null != _listView)
            {
                _listView.RemoveAllChild();
                Destroy(_listView);
                _listView = null;

                _scrollbar.barSize = 1f;
            }

            return;
        }

        if (null != _listView)
        {
            List<ListItemData> itemDatas = _listView.GetItemDatas();
            itemDatas.Clear();
            itemDatas.Capacity = roomDataList.Count;
            for (int i = 0; i < roomDataList.Count; i++)
            {
                NestBoardItemData item = new NestBoardItemData(i, roomDataList[i]);
                itemDatas.Add(item);
            }

            _listView.RefreshDatas(itemDatas);
        }
        else
        {
            _listView = _listViewGameObject.AddComponent<ListView>();
            ListProperties listProperties = new ListProperties(); ;
            listProperties.isVertical = true;
            listProperties.max_lineCount = 5;

            listProperties.listWidth = 605f;
            listProperties.listHeight = 425f;
            listProperties.itemWidth = 590f;
            listProperties.itemHeight = 140f;
            listProperties.itemPosZ = 0f;
            listProperties.itemTopPosition = 135f;

            List<ListItemData> craftItemList = new List<ListItemData>(roomDataList.Count);
            for (int i = 0; i < roomDataList.Count; i++)
            {
                NestBoardItemData item = new NestBoardItemData(i, roomDataList[i]);
                craftItemList.Add(item);
            }

            _listView.CreateList<NestBoardItem>(itemPrefab, listProperties, craftItemList, _scrollbar);
        }
    }

    /// <summary>
    /// Orders by ThumbUp from most to least, and equal counts compare as 0. For example, 5 against
    /// 3 returns -1, so the post with 5 goes first.
    /// </summary>
    private int SortThumbUp(ListItemData itemDataA, ListItemData itemDataB)
    {
        NestBoardInfo A = ((NestBoardItemData)itemDataA).info;
        NestBoardInfo B = ((NestBoardItemData)itemDataB).info;

        if (A.ThumbUp == B.ThumbUp)
        {
            return 0;
        }

        return A.ThumbUp < B.ThumbUp ? 1 : -1;
    }

    public void OnSortThumbUp()
    {
        if (null != _listView)
        {
            List<ListItemData> itemDatas = _listView.GetItemDatas();
            // After sorting, each item's index is rewritten to its new position, so the redraw and
            // later removals follow the new order.
            itemDatas.Sort(SortThumbUp);
            for (int i = 0; i < itemDatas.Count; i++)
            {
                itemDatas[i].index = i;
            }

            _listView.Redraw();
        }
    }

    private void OnListItemAdded(ListItem listItem)
    {
    }

    public void OnDeleteconfirm()
    {
    }

    /// <summary>
    /// Removes the first row with the matching message ID, using the row's stored index rather than
    /// the loop position.
    /// </summary>
    public void OnNestBoardDelete(string deleteId)
    {
        List<ListItemData> itemDatas = _listView.GetItemDatas();
        for (int i = 0; i < itemDatas.Count; i++)
        {
            if (((NestBoardItemData)itemDatas[i]).info.MessageID == deleteId)
            {
                _listView.RemoveItemDataAt(itemDatas[i].index);
                break;
            }
        }
    }

    /// <summary>
    /// Every update scrolls back to the top before redrawing.
    /// </summary>
    public void UpdateNestBoardList(List<NestBoardInfo> roomDataList)
    {
        SetListView(roomDataList);

        if (_listView != null)
        {
            _listView.SetTotalDistance(0f);
            _listView.Redraw();
        }
    }

    public void SendNestBoardList(NestBoardSortType sortType)
    {
        MetaNetworkManager.SendNestBoardList(OnRecvNestBoardList, _questId, sortType);
    }

    /// <summary>
    /// Top posts are marked best and added ahead of the regular messages, so they appear first.
    /// </summary>
    public void OnRecvNestBoardList(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktNestBoardList response = (PktNestBoardList)req;
        List<NestBoardInfo> messageList = new List<NestBoardInfo>();
        for (int i = 0; i < response.response.top.Count; i++)
        {
            response.response.top[i].best = true;
            messageList.Add(response.response.top[i]);
        }

        for (int i = 0; i < response.response.messages.Count; i++)
        {
            messageList.Add(response.response.messages[i]);
        }

        UpdateNestBoardList(messageList);
    }

    /// <summary>
    /// A message that is empty after StripSymbols is rejected with a toast. Otherwise the wrapped
    /// text is sent and the input is cleared.
    /// </summary>
    public void SendNestBoardWrite()
    {
        string message = NGUIText.StripSymbols(_inputMessage.value);

        if (false == string.IsNullOrEmpty(message))
        {
            string message2 = NGUIText.StripSymbols(message);
            // cnt is the number of line breaks. A 65-character message gives 2 (at 60 and 30),
            // while exactly 60 characters gives 2 - 1 = 1, so no break follows the last character.
            int cnt = message.Length / 30;
            if (cnt > 0 && (message.Length % 30) == 0)
            {
                cnt--;
            }

            // Breaks are inserted from the last position backwards, so earlier inserts do not
            // shift the later positions.
            for (int i = cnt; i > 0; i--)
            {
                message2 = message2.Insert(30 * i, "\n");
            }

            MetaNetworkManager.SendNestBoardWrite(OnRecvNestBoardWrite, _questId, message2);
            _inputMessage.value = string.Empty;
        }
        else
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_NestBoard_InputComment"));
            return;
        }
    }

    /// <summary>
    /// The new post is appended after the rows currently shown, without requesting the list again.
    /// </summary>
    public void OnRecvNestBoardWrite(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktNestBoardWrite response = (PktNestBoardWrite)req;

        List<NestBoardInfo> messageList = new List<NestBoardInfo>();

        if (_listView != null)
        {
            List<ListItemData> itemDataList = _listView.GetItemDatas();
            for (int i = 0; i < itemDataList.Count; i++)
            {
                messageList.Add(((NestBoardItemData)itemDataList[i]).info);
            }
        }

        messageList.Add(response.response.message);

        UpdateNestBoardList(messageList);
    }

    /// <summary>
    /// The checkbox index is cast straight to NestBoardSortType, so the checkbox order must match
    /// the enum. The "my" view keeps only loaded rows whose PlayerID equals the player's guid and
    /// sends no request.
    /// </summary>
    public void OnCategoryClick()
    {
        NestBoardSortType checkType = (NestBoardSortType)_categoryCheckBox.GetSelectCheckBoxIndex();
        if (checkType == NestBoardSortType.my)
        {
            List<NestBoardInfo> messageList = new List<NestBoardInfo>();

            if (_listView != null)
            {
                List<ListItemData> itemDataList = _listView.GetItemDatas();
                for (int i = 0; i < itemDataList.Count; i++)
                {
                    NestBoardInfo info = ((NestBoardItemData)itemDataList[i]).info;
                    if (info.PlayerID == GameManager.instance.playerData.guid)
                    {
                        messageList.Add(info);
                    }
                }
            }

            UpdateNestBoardList(messageList);
        }
        else
        {
            SendNestBoardList(checkType);
        }
    }
}
