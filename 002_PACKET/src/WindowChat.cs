using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The chat: a one-line bar showing the latest message, and the chatting window (opened from it)
/// with the message log, an input line and the chat types (all, party, friend whisper).
/// Messages come from ChatManager; the window is "active" while the chatting window is open.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowChat)]
public class WindowChat : BaseSubWindow
{
    public enum ChatType
    {
        ALL,
        PARTY,
        FRIEND,
    }

    private const int SHOW_LINES = 20;
    private const int MODE_PARTY = 30003;

    private GameObject _chattingWindow;
    private UILabel _lastMessageLabel;
    private UILabel _logLabel;
    private UIInput _input;
    private UILabel _chatTypeLabel;
    private EmoticonWindow _emoticonWindow;

    private ChatType _chatType = ChatType.ALL;
    private string _friendName = string.Empty;
    private PlayerKeyType _friendGUID;
    private int _shownCount = -1;
    private bool _showChattingBar = true;

    private readonly StringBuilder _builder = new StringBuilder();

    void Awake()
    {
        Bind();
    }

    private void Bind()
    {
        if (_chattingWindow != null)
        {
            return;
        }

        _chattingWindow = transform.Find("ChattingWindow").gameObject;
        _lastMessageLabel = transform.Find("ChatBar/Label").GetComponent<UILabel>();
        _logLabel = transform.Find("ChattingWindow/Scroll View/Label").GetComponent<UILabel>();
        _input = transform.Find("ChattingWindow/Input").GetComponent<UIInput>();
        _chatTypeLabel = transform.Find("ChattingWindow/ChatType/Label").GetComponent<UILabel>();
        EventDelegate.Set(_input.onSubmit, OnSubmit);

        UIButton send = transform.Find("ChattingWindow/BtnSend").GetComponent<UIButton>();
        EventDelegate.Set(send.onClick, OnSubmit);
        UIButton close = transform.Find("ChattingWindow/BtnClose").GetComponent<UIButton>();
        EventDelegate.Set(close.onClick, HideWindowChat);
        UIButton bar = transform.Find("ChatBar").GetComponent<UIButton>();
        EventDelegate.Set(bar.onClick, ShowChattingWindow);
        // The emoticon button shows or hides the emoticon sets; a tapped emoticon is sent (SendEmoticon).
        _emoticonWindow = transform.Find("ChattingWindow/EmoticonWindow").GetComponent<EmoticonWindow>();
        _emoticonWindow.gameObject.SetActive(false);
        UIButton emoticon = transform.Find("ChattingWindow/BtnEmoticon").GetComponent<UIButton>();
        EventDelegate.Set(emoticon.onClick, _emoticonWindow.Show);
        _chattingWindow.SetActive(false);
    }

    /// <summary>Sets the window up for the current mode: bar shown, chatting window closed.</summary>
    public void Init()
    {
        Bind();
        _chatType = ChatType.ALL;
        _chattingWindow.SetActive(false);
        _shownCount = -1;
        SetWindowActive(true);
        Refresh();
    }

    public override bool IsWindowActive()
    {
        return _chattingWindow != null && gameObject.activeInHierarchy && _chattingWindow.activeSelf;
    }

    public override void Close()
    {
        HideWindowChat();
    }

    public override void OnClickBackButton()
    {
        HideWindowChat();
    }

    /// <summary>Shows or hides the one-line chat bar (the HUD hides it during some screens).</summary>
    public void SetActiveChattingWindow(bool active)
    {
        Bind();
        _showChattingBar = active;
        transform.Find("ChatBar").gameObject.SetActive(active);
        if (!active)
        {
            _chattingWindow.SetActive(false);
        }
    }

    public void ShowChattingWindow()
    {
        Bind();
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        _chattingWindow.SetActive(true);
        _shownCount = -1;
        Refresh();
    }

    public void HideWindowChat()
    {
        if (_chattingWindow != null)
        {
            _chattingWindow.SetActive(false);
        }
    }

    /// <summary>Whispers to a friend: the next messages go to that friend only.</summary>
    public void ChangeChatTypeToFriend(string accountName, PlayerKeyType guid)
    {
        Bind();
        _chatType = ChatType.FRIEND;
        _friendName = accountName;
        _friendGUID = guid;
        _chatTypeLabel.text = "@" + accountName;
    }

    /// <summary>In a nest waiting room: shows party messages only.</summary>
    public void RefreshPartyChat()
    {
        Bind();
        _chatType = ChatType.PARTY;
        _chatTypeLabel.SetTextByLocalizedString("GameUI_Chat_Party");
        _shownCount = -1;
        Refresh();
    }

    /// <summary>Keeps the chat bar above the HUD in either orientation.</summary>
    public void UpdateTalkWindowPosition()
    {
        if (RotationManager.Instance == null)
        {
            return;
        }

        Transform bar = transform.Find("ChatBar");
        bar.localPosition = RotationManager.Instance.isLandscape
            ? RotationManager.Instance.CalcPosScreenRatio(-300f, -230f)
            : RotationManager.Instance.CalcPosScreenRatio(0f, -430f);
    }

    public void SendEmoticon(string emoticonName)
    {
        Send(string.Empty, emoticonName);
    }

    void OnSubmit()
    {
        string text = _input.value;
        if (string.IsNullOrEmpty(text) || text.Trim().Length == 0)
        {
            return;
        }

        _input.value = string.Empty;
        Send(text, string.Empty);
    }

    private void Send(string message, string emoticon)
    {
        PlayerData playerData = GameManager.instance.playerData;
        if (_chatType == ChatType.FRIEND && !string.IsNullOrEmpty(_friendName))
        {
            message = "@" + _friendName + " " + message;
        }

        // Party chat goes through the nest relay; in the guild room lines go to the guild channel; the rest through the
        // chat server's channel.
        if (_chatType == ChatType.PARTY)
        {
            SimulationManager.instance.SendPartyMsg(playerData.guid, playerData.accountName, message, emoticon);
        }
        else if (GameManager.instance.currentGameMode == GameManager.GameMode.GUILD_ROOM)
        {
            ChatManager.instance.SendGuildMsg(playerData.guid, playerData.accountName, message, emoticon);
        }
        else
        {
            ChatManager.instance.SendMsg(playerData.guid, playerData.accountName, message, emoticon);
        }
    }

    void Update()
    {
        if (ChatManager.instance == null)
        {
            return;
        }

        if (_shownCount != ChatManager.instance.messages.Count)
        {
            Refresh();
        }
    }

    private bool Accept(ChatPacket packet)
    {
        if (_chatType == ChatType.PARTY)
        {
            return packet.mode == MODE_PARTY;
        }

        return true;
    }

    private void Refresh()
    {
        if (ChatManager.instance == null || _logLabel == null)
        {
            return;
        }

        List<ChatPacket> messages = ChatManager.instance.messages;
        _shownCount = messages.Count;

        _builder.Length = 0;
        int shown = 0;
        string last = string.Empty;
        for (int i = messages.Count - 1; i >= 0 && shown < SHOW_LINES; --i)
        {
            ChatPacket packet = messages[i];
            if (!Accept(packet))
            {
                continue;
            }

            string line = string.Format("{0}: {1}", packet.name, string.IsNullOrEmpty(packet.message) ? "(" + packet.imoticon + ")" : packet.message);
            if (shown == 0)
            {
                last = line;
            }

            _builder.Insert(0, line + "\n");
            ++shown;
        }

        _logLabel.text = _builder.ToString();
        if (_showChattingBar)
        {
            _lastMessageLabel.text = last;
        }
    }
}
