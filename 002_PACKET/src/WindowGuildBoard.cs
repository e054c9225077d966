/*
 * Runs the guild message board window: fetches the board from the server, shows the messages in a
 * ListView with the notice text above them, posts new messages, and deletes messages or copies
 * them to the notice. Init resolves and caches child widgets, clears the view, records the guild
 * id and sends the list request. Every successful reply, whether to list, write, delete or notice
 * copy, ends in RefreshGuildBoardList, which rebuilds the notice and the list from the returned
 * JSON. Delete and copy act on _currentPopupBoardInfo, which GuildBoardItem sets right before
 * calling them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class WindowGuildBoard : MonoBehaviour
{
    private GameObject			itemPrefab;
    private GameObject			_listViewGameObject;

    private UIScrollBar			_scrollbar;
    private UILabel				_guildNameLabel;
    private UIInput             _inputMessage;

    private	string				_guildID;
    private	GuildBoardInfo		_currentPopupBoardInfo;

    private	ListView			_listView;

    void Start()
    {
        // This runs only if _inputMessage is already set, which Init does; the localized text of
        // the input's Label then becomes the placeholder shown when the input is empty.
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

    void Update()
    {
    }

    public void Init()
    {
        // Each widget is looked up once and cached, so calling Init again only resets the content.
        if (_listViewGameObject == null)
        {
            _listViewGameObject = transform.Find("Window/ListView").gameObject;
        }

        if (_scrollbar == null)
        {
            _scrollbar = transform.Find("Window/ScrollBar").GetComponent<UIScrollBar>();
        }

        if (_guildNameLabel == null)
        {
            _guildNameLabel = transform.Find("Window/GuildName").GetComponent<UILabel>();
        }		

		if (_inputMessage == null)
        {
			_inputMessage = transform.Find("Window/InputBox").GetComponent<UIInput>();
		}

        _guildNameLabel.text = GameManager.instance.guild.guildInfo.guildName;
        _inputMessage.value = string.Empty;

        SetNoticeText(string.Empty);
        // An empty list destroys any existing ListView, so the old messages are gone while the
        // server request is pending.
        UpdateGuildBoardList(new List<GuildBoardInfo>());

        _guildID = GameManager.instance.guild.guildInfo.guildGUID;

        SendGuildBoardList();

        gameObject.SetActive(true);

        _currentPopupBoardInfo = null;
    }

    /// <summary>
    /// An empty list removes the children, destroys the ListView component and sets the scrollbar
    /// to full size. A non-empty list either refills the existing ListView's data list in place or,
    /// on first use, creates the ListView with a fixed layout. Each GuildBoardItemData gets its
    /// index in the server's order.
    /// </summary>
    private void SetListView(List<GuildBoardInfo> roomDataList)
    {
        if (roomDataList.Count <= 0)
        {
            if (null != _listView)
            {
                _listView.RemoveAllChild();

                UnityEngine.Object.Destroy(_listView);
                _listView = null;

                _scrollbar.barSize = 1f;
            }

            return;
        }

        if (null != _listView)
        {
            List<ListItemData> itemDatas = _listView.GetItemDatas();
            itemDatas.Clear();
            // After Clear, Capacity is set to exactly the new count, growing or shrinking the
            // backing array to fit before the refill.
            itemDatas.Capacity = roomDataList.Count;

            for (int inx = 0; inx < roomDataList.Count; inx++)
            {
                GuildBoardItemData item = new GuildBoardItemData(inx, roomDataList[inx]);
                itemDatas.Add(item);
            }

            _listView.RefreshDatas(itemDatas);
        }
        else
        {
            // The ListView is added as a component on the cached ListView object, so it is created
            // only here and destroyed only in the empty case above.
            _listView = _listViewGameObject.AddComponent<ListView>();

            ListProperties prop = new ListProperties();
            prop.isVertical = true;
            prop.listWidth = 605;
            prop.listHeight = 417;
            prop.itemWidth = 590;
            prop.itemHeight = 115;
            prop.itemPosZ = 0;
            prop.itemTopPosition = 150;
            prop.max_lineCount = 5;

            List<ListItemData> itemDatas = new List<ListItemData>(roomDataList.Count);

            for (int inx = 0; inx < roomDataList.Count; inx++)
            {
                GuildBoardItemData item = new GuildBoardItemData(inx, roomDataList[inx]);
                itemDatas.Add(item);
            }

            // The item prefab is loaded only when the list is first created; later refreshes reuse
            // the existing list.
            itemPrefab = jRes.LoadData_UI<GameObject>(@"UI/M4_UI/ScrollViewItem/GuildBoardList");
            _listView.CreateList<GuildBoardItem>(itemPrefab, prop, itemDatas, _scrollbar);
        }
    }

    void OnListItemAdded(ListItem listItem)
    {
    }

    public void UpdateGuildBoardList(List<GuildBoardInfo> roomDataList)
    {
        SetListView(roomDataList);

        // _listView is null after an empty update, so there is nothing to reset or redraw then.
        if (_listView != null)
        {
            _listView.SetTotalDistance(0);
            _listView.Redraw();
        }
    }

    private void SetNoticeText(string noticeText)
    {
        UILabel label = transform.Find("Window/TextBox/Text").GetComponent<UILabel>();
        label.text = noticeText;
    }

    public void RefreshGuildBoardList(JsonGuildBoardList json)
    {
        // Only the first notice is shown; with none, the notice text is cleared.
        if (json.notice.Count > 0)
        {
            SetNoticeText(json.notice[0].Text);
        }
        else
        {
            SetNoticeText(string.Empty);
        }

        List<GuildBoardInfo> roomDataList = new List<GuildBoardInfo>();

        for (int inx = 0; inx < json.messages.Count; inx++)
        {
            roomDataList.Add(json.messages[inx]);
        }
        
        UpdateGuildBoardList(roomDataList);

    }

    public void SendGuildBoardList()
    {
        MetaNetworkManager.SendGuildBoardList(OnRecvGuildBoardList, _guildID);
    }

    public void OnRecvGuildBoardList(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGuildBoardList packet = (PktGuildBoardList)req;
        RefreshGuildBoardList(packet.response);
    }

    public void SendGuildBoardWrite()
    {
        // Symbols are stripped before the emptiness check, so input made only of symbols counts as
        // empty and shows the toast below.
        string message = NGUIText.StripSymbols(_inputMessage.value);
        if (!string.IsNullOrEmpty(message))
        {
            const int lineLength = 30;

            string writeMsg = NGUIText.StripSymbols(message);

            // The message is broken every 30 characters. Inserting from the highest position down
            // keeps the lower positions valid. For 65 characters lineCount is 2, so breaks go in
            // at 60 and then 30; for exactly 60 characters the count drops to 1, so there is a
            // single break at 30 and none at the end.
            int lineCount = message.Length / lineLength;

            if (lineCount > 0 && message.Length % lineLength == 0)
            {
                lineCount--;
            }

            for (int inx = lineCount; inx > 0; inx--)
            {
                writeMsg = writeMsg.Insert(lineLength * inx, "\n");
            }

            MetaNetworkManager.SendGuildBoardWrite(OnRecvGuildBoardWrite, _guildID, writeMsg);
            // The input is cleared as soon as the request is sent, without waiting for the reply.
            _inputMessage.value = string.Empty;
        }
        else
        {
            Overlay.instance.ActivateToastMessage(TableManager.instance.GetStringData("GameUI_GuildBoard_InputComment"));
            return;
        }
    }

    public void OnRecvGuildBoardWrite(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGuildBoardWrite packet = (PktGuildBoardWrite)req;
        RefreshGuildBoardList(packet.response);
    }

    public void SetCurrentBoardInfo(GuildBoardInfo info)
    {
        _currentPopupBoardInfo = info;
    }

    public void OnClickPopupManageItem_Close()
    {
        ShowPopupManageBoardItem(false);
    }

    public void OnClickPopupManageItem_Delete()
    {
        // Confirming sends the delete with the guild and message ids of the item stored by
        // SetCurrentBoardInfo; the No button has no action.
        PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_GuildBoard_CheckDeleteComment"),
            TableManager.instance.GetStringData("GameUI_Common_Ok"),
        delegate
        {
            GuildBoardInfo info = _currentPopupBoardInfo;
            MetaNetworkManager.SendGuildBoardDelect(OnRecvGuildBoardDelete, info.GuildID, info.MessageID);
        },
           TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    public void OnClickPopupManageItem_CopyToNotice()
    {
        // Permission is checked again here, so a call without the notice rank only shows a toast.
        if (!HaveNoticePermission())
        {
            Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_CannotCopyToNotice");
            return;
        }

        PopupManager.instance.ShowTwobuttonPopup(TableManager.instance.GetStringData("GameUI_GuildBoard_CheckCopyToNotice"),
            TableManager.instance.GetStringData("GameUI_Common_Ok"),
        delegate
        {
            MetaNetworkManager.SendGuildBoardNoticeCopy(OnRecvGuildBoardNoticeCopy, _guildID, this._currentPopupBoardInfo.MessageID);
        },
           TableManager.instance.GetStringData("GameUI_Common_No"), null);
    }

    public void OnRecvGuildBoardNoticeCopy(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGuildBoardNoticeCopy packet = (PktGuildBoardNoticeCopy)req;
        // On an error reply the board is left as it was.
        if (packet.IsError())
        {
            return;
        }

        RefreshGuildBoardList(packet.response);
        this.ShowPopupManageBoardItem(false);
    }

    /// <summary>
    /// The author of a message can always manage it; of the other ranks only the guild master can,
    /// so a vice master cannot delete other members' messages.
    /// </summary>
    public static	bool    HaveManagePermission(GuildBoardInfo info)
    {
        if (info.PlayerID == GameManager.instance.playerData.guid)
        {
            return true;
        }

        if (GameManager.instance.guild != null)
        {
            if (GameManager.instance.guild.GetMyGuildRank() == GUILD_MEMBER_RANK.MASTER)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Notice editing is allowed for the master and the vice master.
    /// </summary>
    public static bool HaveNoticePermission()
    {
        if (   (GameManager.instance.guild != null && GameManager.instance.guild.GetMyGuildRank() == GUILD_MEMBER_RANK.MASTER)
            || GameManager.instance.guild.GetMyGuildRank() == GUILD_MEMBER_RANK.VICE_MASTER)
        {
            return true;
        }

        return false;
    }

    private void ShowPopupManageBoardItem(bool bShow)
    {
    }

    private void ShowPopupWriteNotice(bool bShow)
    {
    }

    public void OnRecvGuildBoardDelete(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGuildBoardDelete packet = (PktGuildBoardDelete)req;
        // As with notice copy, an error reply leaves the list unchanged.
        if (packet.IsError())
        {
            return;
        }

        RefreshGuildBoardList(packet.response);
        ShowPopupManageBoardItem(false);
    }

    public void OnTouchOnNotice()
    {
        if (!HaveNoticePermission())
        {
            return;
        }

        ShowPopupWriteNotice(true);
    }
}
