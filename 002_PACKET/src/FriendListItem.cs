/*
 * SetItem stores the friend, fills the labels and picks buttons from infoType. Received requests
 * get Confirm and Reject. Owned friends get Disown and Chat. Black-listed entries get only
 * Remove-from-black-list, and every other type counts as a stranger that can be proposed to. Each
 * button click goes through Call, which hands the stored friend to the matching public handler, so
 * a handler the owner left unset makes its button do nothing.
 */
using UnityEngine;

/// <summary>
/// A row of the friend screen (friends, requests, black list, search results): the player's name,
/// class and level, and the buttons that fit the row's kind, each calling back with the friend.
/// </summary>
public class FriendListItem : ListItem
{
    public System.Action<FriendManager.FriendInfo> OnConfirmHandler;
    public System.Action<FriendManager.FriendInfo> OnRejectHandler;
    public System.Action<FriendManager.FriendInfo> OnDisownHandler;
    public System.Action<FriendManager.FriendInfo> OnDetailHandler;
    public System.Action<FriendManager.FriendInfo> OnProposalHandler;
    public System.Action<FriendManager.FriendInfo> OnChatHandler;
    public System.Action<FriendManager.FriendInfo> OnBlackListHandler;
    public System.Action<FriendManager.FriendInfo> OnRemoveBlackListHandler;

    private FriendManager.FriendInfo _info;

    /// <summary>
    /// Shows or hides the child at path. A shown child gets a UIButton if it lacks one, and its
    /// click list is replaced, not appended to, so calling SetItem again on a reused row does not
    /// stack callbacks.
    /// </summary>
    private void SetButton(string path, bool show, EventDelegate.Callback callback)
    {
        Transform tf = transform.Find(path);
        tf.gameObject.SetActive(show);
        if (!show)
        {
            return;
        }

        UIButton button = tf.GetComponent<UIButton>();
        if (button == null)
        {
            button = tf.gameObject.AddComponent<UIButton>();
        }

        EventDelegate.Set(button.onClick, callback);
    }

    /// <summary>Shows the friend; the buttons depend on whether it is a friend, a request, black-listed or a stranger.</summary>
    public void SetItem(FriendManager.FriendInfo info)
    {
        _info = info;
        // With null info, the row keeps its old labels and buttons, but every click then does
        // nothing because Call sees a null _info.
        if (info == null)
        {
            return;
        }

        transform.Find("LabelName").GetComponent<UILabel>().text = info.accountName;
        transform.Find("LabelLevel").GetComponent<UILabel>().text = "Lv." + info.level;
        transform.Find("ClassIcon").GetComponent<UISprite>().spriteName = UIProperty.GetClassSpriteName(info.classType.ToString());

        bool received = info.infoType == FriendManager.INFO_TYPE.RECIVED;
        bool owned = info.infoType == FriendManager.INFO_TYPE.OWNED;
        bool black = info.infoType == FriendManager.INFO_TYPE.BLACKLIST;
        // Any infoType other than the three checked above counts as a stranger.
        bool stranger = !received && !owned && !black;

        SetButton("BtnConfirm", received, () => Call(OnConfirmHandler));
        SetButton("BtnReject", received, () => Call(OnRejectHandler));
        SetButton("BtnDisown", owned, () => Call(OnDisownHandler));
        SetButton("BtnChat", owned, () => Call(OnChatHandler));
        // Detail shows for everyone except black-listed entries, and the black-list button shows
        // for owned friends and strangers alike.
        SetButton("BtnDetail", !black, () => Call(OnDetailHandler));
        SetButton("BtnBlackList", owned || stranger, () => Call(OnBlackListHandler));
        SetButton("BtnRemoveBlackList", black, () => Call(OnRemoveBlackListHandler));
        SetButton("BtnProposal", stranger, () => Call(OnProposalHandler));
    }

    private void Call(System.Action<FriendManager.FriendInfo> handler)
    {
        // Both checks are needed: a handler may be unset, and a row set with null info still has
        // live buttons.
        if (handler != null && _info != null)
        {
            handler(_info);
        }
    }
}
