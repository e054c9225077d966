/*
 * Binds one list row to a NestBoardInfo. OnItemAdd wires the three buttons, and OnItemUpdate fills
 * the labels and stores the info that the button handlers read. A thumb click sends a request
 * whose reply reloads the whole board sorted by time. Delete asks for confirmation first and then
 * reports the removed message to the board window.
 */
using UnityEngine;

/// <summary>
/// A post on a nest quest's board: author, time, text and thumbs; the author may delete it, others
/// may thumb it up or down.
/// </summary>
public class NestBoardItem : ListItem
{
    /// <summary>
    /// Null until a valid update arrives; every click handler checks it before sending anything.
    /// </summary>
    private NestBoardInfo _info;

    public override void OnItemAdd(ListItemData _data, ListView _listView)
    {
        SetButton("BtnThumbUp", OnClickThumbUp);
        SetButton("BtnThumbDown", OnClickThumbDown);
        SetButton("BtnDelete", OnClickDelete);
        base.OnItemAdd(_data, _listView);
    }

    /// <summary>
    /// Find and GetComponent have no null checks, so the prefab must contain each path; NGUI's
    /// EventDelegate.Set replaces existing handlers, so wiring the same button again does not stack
    /// callbacks.
    /// </summary>
    private void SetButton(string path, EventDelegate.Callback callback)
    {
        UIButton button = transform.Find(path).GetComponent<UIButton>();
        EventDelegate.Set(button.onClick, callback);
    }

    public override void OnItemUpdate(ListItemData _data)
    {
        base.OnItemUpdate(_data);
        NestBoardItemData itemData = _data as NestBoardItemData;
        // Data of any other type leaves both the labels and _info unchanged.
        if (itemData == null)
        {
            return;
        }

        _info = itemData.info;
        transform.Find("LabelName").GetComponent<UILabel>().text = _info.Nickname;
        transform.Find("LabelDate").GetComponent<UILabel>().text = _info.CreatedAt;
        transform.Find("LabelMessage").GetComponent<UILabel>().text = _info.Text;
        transform.Find("BtnThumbUp/Label").GetComponent<UILabel>().text = _info.ThumbUp.ToString();
        transform.Find("BtnThumbDown/Label").GetComponent<UILabel>().text = _info.ThumbDn.ToString();
        // The delete button is shown only when the post's PlayerID equals the current player's
        // GUID.
        transform.Find("BtnDelete").gameObject.SetActive(_info.PlayerID.Equals(GameManager.instance.playerGUID));
    }

    void OnClickThumbUp()
    {
        if (_info != null)
        {
            // The last two arguments are the up and down amounts: 1, 0 here and 0, 1 for a thumb
            // down.
            MetaNetworkManager.SendNestBoardThumb(OnRecvThumb, _info.QuestID, _info.MessageID, 1, 0);
        }
    }

    void OnClickThumbDown()
    {
        if (_info != null)
        {
            MetaNetworkManager.SendNestBoardThumb(OnRecvThumb, _info.QuestID, _info.MessageID, 0, 1);
        }
    }

    void OnRecvThumb(object req, ApiClient client)
    {
        // The new counts come from the reloaded list, not from local increments; the reply also
        // releases the loading indicator held for this request.
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PopupManager.instance.windowNestBoard.SendNestBoardList(NestBoardSortType.time);
    }

    void OnClickDelete()
    {
        if (_info == null)
        {
            return;
        }

        // A local copy is captured by the callbacks, so a later OnItemUpdate that reuses this row
        // for another post cannot change which message gets deleted.
        NestBoardInfo info = _info;
        PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_DeleteBoard", "GameUI_Common_Yes", () =>
        {
            MetaNetworkManager.SendNestBoardDelect((req, client) =>
            {
                Overlay.instance.DeactivateLoadingIndicatorReq(req);
                PopupManager.instance.windowNestBoard.OnNestBoardDelete(info.MessageID);
            }, info.QuestID, info.MessageID);
        }, "GameUI_Common_No", null);
    }
}
