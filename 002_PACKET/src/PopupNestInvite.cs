using UnityEngine;

/// <summary>
/// A friend's invitation to a nest raid: asks the player, and on Yes opens the nest quest list
/// so the player can join from there.
/// </summary>
public class PopupNestInvite : MonoBehaviour
{
    private int _questID;
    private int _channel;
    private PlayerKeyType _callerGuid;

    public int questID
    {
        get { return _questID; }
    }

    public int channel
    {
        get { return _channel; }
    }

    public PlayerKeyType callerGuid
    {
        get { return _callerGuid; }
    }

    public void Show(int inQuestID, string inviteMsg, int inChannel, PlayerKeyType inCallerGuid)
    {
        _questID = inQuestID;
        _channel = inChannel;
        _callerGuid = inCallerGuid;

        PopupManager.instance.ShowTwobuttonPopupLocalizedMessage(inviteMsg, OnAccept, null);
    }

    void OnAccept()
    {
        WindowManager.instance.GotoWindow<WindowNestQuest>();
    }
}
