/*
 * Lists the player's friends with an Invite button each. Pressing Invite sends the invitation for
 * the currently selected nest through the relay client, records the friend's guid, disables the
 * button and shows a toast. SetListView must be called to build the rows and wire the Close
 * button. Because the invited list lives on the window, a rebuilt list keeps already-invited
 * friends disabled.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// From a nest waiting room: the friend list, each friend with an Invite button that sends them
/// an invitation to this nest through the relay.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowNestInvite)]
public class WindowNestInvite : BaseSubWindow
{
    private const string ITEM_PREFAB_PATH = "UI/M4_UI/ScrollViewItem/NestInviteFriendItem";

    /// <summary>
    /// Guids invited while this window object exists. Nothing here clears the list.
    /// </summary>
    private readonly List<PlayerKeyType> _invited = new List<PlayerKeyType>();

    /// <summary>Lists the player's friends; friends already invited show as invited.</summary>
    public void SetListView()
    {
        UIGrid grid = transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();
        // Rows are rebuilt from scratch each call.
        grid.DeleteAllChild();

        List<FriendManager.FriendInfo> friends = FriendManager.instance.ownedList;
        GameObject prefab = jRes.LoadData_UI<GameObject>(ITEM_PREFAB_PATH);
        // The loop adds nothing when the friend list or the row prefab is null.
        for (int i = 0; friends != null && prefab != null && i < friends.Count; ++i)
        {
            FriendManager.FriendInfo info = friends[i];
            GameObject item = NGUITools.AddChild(grid.gameObject, prefab);
            item.name = "Friend" + i;
            item.transform.Find("LabelName").GetComponent<UILabel>().text = info.accountName;
            item.transform.Find("LabelLevel").GetComponent<UILabel>().text = "Lv." + info.level;

            Transform inviteTf = item.transform.Find("BtnInvite");
            UIButton invite = inviteTf.GetComponent<UIButton>();
            if (invite == null)
            {
                invite = inviteTf.gameObject.AddComponent<UIButton>();
            }

            invite.isEnabled = !_invited.Contains(info.guid);
            // info and invite are declared inside the loop, so each row's callback keeps its own
            // friend and button.
            EventDelegate.Set(invite.onClick, () => OnClickInvite(info, invite));
        }

        grid.Reposition();
        // The Close button is wired only here, so before SetListView has run it does nothing.
        EventDelegate.Set(transform.Find("Window/BtnClose").GetComponent<UIButton>().onClick, OnClickBackButton);
    }

    void OnClickInvite(FriendManager.FriendInfo info, UIButton button)
    {
        // Without a selected nest, nothing is sent and the friend is not marked as invited.
        QuestInfo quest = QuestManager.instance.selectedNestInfo;
        if (quest == null)
        {
            return;
        }

        SimulationManager.instance.relayClient.NestInviteFriend(quest.questID, info.guid);
        // The guid is recorded only after the send, so a later rebuild shows this friend as
        // invited.
        _invited.Add(info.guid);
        button.isEnabled = false;
        Overlay.instance.ActivateToastMessageLocalized("GameUI_Popup_Toast_InviteSent");
    }

    public override void OnClickBackButton()
    {
        SetWindowActive(false);
    }
}
