using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// The chat connection: a RelayClient on the chat server (address from the /version reply) that
/// joins the player's chat channel and guild channel, hands chat messages to the registered
/// handlers and tracks who is in the guild room.
/// </summary>
public class ChatManager : MonoBehaviour
{
    private static ChatManager _instance = null;

    public static ChatManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("ChatManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ChatManager>();
            }
            return _instance;
        }
        set { _instance = value; }
    }

    // Kept so messages that came before a chat window registered can still be shown.
    public const int MAX_KEPT_MESSAGES = 100;

    // ChatPacket.mode of a message said in the chat channel (30000 is a system line, 30003 party chat).
    public const int MODE_CHANNEL = 30001;
    // ChatPacket.mode of a message said in the guild channel (the number between the channel's and the party's).
    public const int MODE_GUILD = 30002;
    // ChatPacket.mode of a party line in a nest room (SimulationManager.SendPartyMsg).
    public const int MODE_PARTY = 30003;

    private RelayClient _chatClient = new RelayClient();
    private string _serverAddress = string.Empty;
    private SimulationManager.OnMessageHandler _messageHandler = null;
    private List<ChatPacket> _messages = new List<ChatPacket>();
    private List<PlayerKeyType> _guildRoomMemberGUIDList = new List<PlayerKeyType>();
    private bool _guildRoomJoinPending = false;

    /// <summary>
    /// Members already in the guild room when this player entered it (other members who enter
    /// later are added).
    /// </summary>
    public List<PlayerKeyType> GuildRoomMemberGUIDList
    {
        get { return _guildRoomMemberGUIDList; }
    }

    public List<ChatPacket> messages
    {
        get { return _messages; }
    }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;

        _chatClient.RegisterChatHandler(PACKET_S2C.SEND, BroadcastMsg);
        _chatClient.RegisterChatHandler(PACKET_S2C.GUILD_SEND, BroadcastMsg);
    }

    void Update()
    {
        _chatClient.CallUpdate(Time.frameCount, this);

        // The guild room is asked for once the guild channel's reply has come (SendGuildRoomJoin).
        if (_guildRoomJoinPending && _chatClient.IsValidChannel(true))
        {
            _guildRoomJoinPending = false;
            _chatClient.SendGuildRoomJoin();
        }
    }

    void OnDestroy()
    {
        _chatClient.Close();
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public void SetServerAddress(string address)
    {
        if (!string.IsNullOrEmpty(address))
        {
            _serverAddress = address;
            _chatClient.SetServerAddress(address);
        }
    }

    public void SetMyName(string name)
    {
        _chatClient.SetMyName(name);
    }

    /// <summary>
    /// Connects to the chat server and logs in on the start channel; the server's LOGIN reply
    /// joins the channel. The guild channel is joined when the player is in a guild.
    /// </summary>
    public void Connect(PlayerKeyType guid, string accountName)
    {
        StartCoroutine(ConnectCoroutine(guid, accountName));
    }

    private System.Collections.IEnumerator ConnectCoroutine(PlayerKeyType guid, string accountName)
    {
        // The chat server comes from the /version reply, else from BuildSettings; without one
        // there is nothing to connect to.
        if (string.IsNullOrEmpty(_serverAddress))
        {
            BuildSettings settings = Resources.Load("Settings/BuildSettings") as BuildSettings;
            SetServerAddress(settings != null ? settings.relayHost : null);
        }
        if (string.IsNullOrEmpty(_serverAddress))
        {
            GLog.Debug.LogWarning("ChatManager: no chat server address, not connecting");
            yield break;
        }

        yield return StartCoroutine(_chatClient.ConnectChat(PatchManager.ChatStartChannel, guid, accountName));

        if (!_chatClient.IsConnected())
        {
            yield break;
        }

        string guildId = null;
        if (GameManager.instance != null && GameManager.instance.guild != null && GameManager.instance.guild.guildInfo != null)
        {
            guildId = GameManager.instance.guild.guildInfo.guildGUID;
        }
        if (!string.IsNullOrEmpty(guildId) && guildId != "0")
        {
            _chatClient.JoinGuildChannel(guildId);
        }
    }

    /// <summary>
    /// Sends a chat message (JSON of a ChatPacket) to everyone in the joined chat channel, the
    /// sender included; it comes back through BroadcastMsg.
    /// </summary>
    public void SendMsg(PlayerKeyType guid, string name, string message, string imoticon)
    {
        if (!_chatClient.IsValidChannel())
        {
            GLog.Debug.LogWarning("ChatManager: not in a chat channel, message not sent");
            return;
        }

        ChatPacket pkt = new ChatPacket();
        pkt.mode = MODE_CHANNEL;
        pkt.sendPlayer = (string)guid;
        pkt.recvPlayer = (string)PlayerKeyType.DefaultValue;
        pkt.name = string.Format("{0}[sub]({1})[/sub]", name, GameManager.instance.playerData.UserCode);
        pkt.message = message;
        pkt.imoticon = imoticon;
        pkt.channel = _chatClient.GetChannel().ToString();

        _chatClient.SendData(guid, JsonConvert.SerializeObject(pkt));
    }

    /// <summary>
    /// Sends a chat message to everyone in the player's guild channel, the sender included; the guild room shows it
    /// over the sender's head (BroadcastMsg).
    /// </summary>
    public void SendGuildMsg(PlayerKeyType guid, string name, string message, string imoticon)
    {
        if (!_chatClient.IsValidChannel(true))
        {
            GLog.Debug.LogWarning("ChatManager: not in a guild channel, message not sent");
            return;
        }

        ChatPacket pkt = new ChatPacket();
        pkt.mode = MODE_GUILD;
        pkt.sendPlayer = (string)guid;
        pkt.recvPlayer = (string)PlayerKeyType.DefaultValue;
        pkt.name = string.Format("{0}[sub]({1})[/sub]", name, GameManager.instance.playerData.UserCode);
        pkt.message = message;
        pkt.imoticon = imoticon;

        _chatClient.SendData(guid, JsonConvert.SerializeObject(pkt), true);
    }

    public void RegisterMessageHandler(SimulationManager.OnMessageHandler handler)
    {
        _messageHandler = handler;
    }

    /// <summary>
    /// A chat message arrived (JSON of a ChatPacket): kept, and handed to the registered handler.
    /// </summary>
    public void BroadcastMsg(uint channel, PlayerKeyType id, string json)
    {
        ChatPacket packet = null;
        try
        {
            packet = JsonConvert.DeserializeObject<ChatPacket>(json);
        }
        catch (Exception e)
        {
            GLog.Debug.LogWarning("chat message not read: " + e.Message);
        }
        if (packet == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(packet.channel))
        {
            packet.channel = channel.ToString();
        }

        _messages.Add(packet);
        if (_messages.Count > MAX_KEPT_MESSAGES)
        {
            _messages.RemoveAt(0);
        }

        if (_messageHandler != null)
        {
            _messageHandler((int)channel, packet);
        }

        // In the guild room a guild line shows in the sender's chat box, over its seat.
        if (packet.mode == MODE_GUILD && GameManager.instance.currentGameMode == GameManager.GameMode.GUILD_ROOM
            && GuildRoomHud.instance != null)
        {
            if (string.IsNullOrEmpty(packet.message))
                GuildRoomHud.instance.ShowEmoticon((PlayerKeyType)packet.sendPlayer, packet.imoticon);
            else
                GuildRoomHud.instance.ShowTextBalloon((PlayerKeyType)packet.sendPlayer, packet.message);
        }
        // In the nest waiting room a party line shows in the sender's slot's chat box.
        if (packet.mode == MODE_PARTY && GameManager.instance.currentGameMode == GameManager.GameMode.NEST_WAITTING_ROOM
            && NestWaittingRoomHud.instance != null)
        {
            if (string.IsNullOrEmpty(packet.message))
                NestWaittingRoomHud.instance.ShowEmoticon((PlayerKeyType)packet.sendPlayer, packet.imoticon);
            else
                NestWaittingRoomHud.instance.ShowTextBalloon((PlayerKeyType)packet.sendPlayer, packet.message);
        }
    }

    public void LeaveGuildChannel()
    {
        _guildRoomMemberGUIDList.Clear();
        if (_chatClient.IsValidChannel(true))
        {
            _chatClient.LeaveChannel(true);
        }
    }

    /// <summary>
    /// Asks for the guild room. A player not yet in the guild channel (the guild joined after the chat
    /// connection, or its reply came after it) enters the channel first, and the room is asked for on its reply.
    /// </summary>
    public void SendGuildRoomJoin()
    {
        Guild guild = GameManager.instance.guild;
        if (!_chatClient.IsValidChannel(true) && guild != null && guild.isInGuild && guild.guildInfo != null)
        {
            _guildRoomJoinPending = true;
            _chatClient.JoinGuildChannel(guild.guildInfo.guildGUID);
            return;
        }
        _chatClient.SendGuildRoomJoin();
    }

    public void SendGuildRoomLeave(PlayerKeyType guid)
    {
        _chatClient.SendGuildRoomLeave(guid);
        _guildRoomMemberGUIDList.Clear();
    }

    /// <summary>
    /// This player entered the guild room; members lists who was already there.
    /// </summary>
    public void OnGuildRoomJoinMe(List<PlayerKeyType> members)
    {
        _guildRoomMemberGUIDList.Clear();
        PlayerKeyType me = GameManager.instance.playerData.guid;
        for (int i = 0; i < members.Count; ++i)
        {
            if (members[i] != me && !_guildRoomMemberGUIDList.Contains(members[i]))
            {
                _guildRoomMemberGUIDList.Add(members[i]);
            }
        }
    }

    public void OnGuildRoomJoinOther(PlayerKeyType guid)
    {
        if (!_guildRoomMemberGUIDList.Contains(guid))
        {
            _guildRoomMemberGUIDList.Add(guid);
        }

        GuildRoomModeController mode = GameManager.instance.currentGameModeController as GuildRoomModeController;
        if (mode != null && mode.isLoadedGuildRoom())
        {
            mode.EnterGuildMember(guid);
        }
    }

    public void OnGuildRoomLeave(PlayerKeyType guid)
    {
        _guildRoomMemberGUIDList.Remove(guid);

        GuildRoomModeController mode = GameManager.instance.currentGameModeController as GuildRoomModeController;
        if (mode != null)
        {
            mode.LeaveGuildMember(guid);
        }
    }

    public void NestInviteFriendAnswer(PlayerKeyType callerGUID, PlayerKeyType calleeGUID, int answer)
    {
        _chatClient.NestInviteFriendAnswer(callerGUID, calleeGUID, answer);
    }
}
