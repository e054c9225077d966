// Stand-in for the game's server: the realtime relay/chat socket. Speaks the wise.net framing
// (12-byte header: uint32 LE payload length, uint32 packet id, uint32 index; then the payload) with
// the game's FlatBuffers PACKET messages. Chat: login, join/leave a numbered channel, user and
// channel lists, and SEND relayed to everyone in the channel; the same for guild channels. Nest
// rooms: see RelayNest.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

internal sealed partial class RelayServer : LoopbackListener
{
    // Packet ids (PACKET_C2S / PACKET_S2C values).
    private const uint C2S_PING = 0;
    private const uint C2S_LOGIN = 10000;
    private const uint C2S_JOIN_CHAT = 10001;
    private const uint C2S_SEND = 10002;
    private const uint C2S_LEAVE = 10003;
    private const uint C2S_CHANNEL_LIST = 11000;
    private const uint C2S_GUILD_JOIN_CHAT = 12000;
    private const uint C2S_GUILD_SEND = 12001;
    private const uint C2S_GUILD_LEAVE = 12002;
    private const uint C2S_USER_LIST = 12007;
    private const uint C2S_GUILD_USER_LIST = 12008;

    private const uint S2C_LOGIN = 20000;
    private const uint S2C_JOIN_CHAT = 20001;
    private const uint S2C_JOINED_CHAT = 20002;
    private const uint S2C_SEND = 20003;
    private const uint S2C_LEAVE = 20004;
    private const uint S2C_CHANNEL_LIST = 21000;
    private const uint S2C_GUILD_JOIN_CHAT = 22000;
    private const uint S2C_GUILD_JOINED_CHAT = 22001;
    private const uint S2C_GUILD_SEND = 22002;
    private const uint S2C_GUILD_LEAVE = 22003;
    private const uint S2C_USER_LIST = 22008;
    private const uint S2C_GUILD_USER_LIST = 22009;

    private const int HeaderSize = 12;
    private const int MaxPayload = 16 * 1024 * 1024;
    private const uint FirstGuildChannel = 100000;

    /// <summary>Chat channels offered in the channel list.</summary>
    public const int ChatChannelCount = 4;

    internal sealed class Conn
    {
        public TcpClient tcp;
        public Stream stream;
        public readonly object writeLock = new object();
        public string id = string.Empty;       // the player key the client names itself by
        public string name = string.Empty;
        public uint channel;                   // 0 = none
        public uint guildChannel;              // 0 = none
    }

    /// <summary>Prints every message received but the ping (its packet id and index) to the console.</summary>
    public bool Verbose;

    private readonly object _sync = new object();
    private readonly List<Conn> _conns = new List<Conn>();
    private readonly Dictionary<string, uint> _guildChannels = new Dictionary<string, uint>();

    public RelayServer()
        : base("relay")
    {
    }

    public void Stop()
    {
        StopListening();
        lock (_sync)
        {
            foreach (Conn c in _conns)
            {
                c.tcp.Close();
            }
            _conns.Clear();
        }
    }

    /// <summary>Number of players in a chat channel (for /svrstatus/channel).</summary>
    public int CountInChannel(uint channel)
    {
        lock (_sync)
        {
            int n = 0;
            foreach (Conn c in _conns)
            {
                if (c.channel == channel)
                {
                    ++n;
                }
            }
            return n;
        }
    }

    public int ConnectionCount
    {
        get
        {
            lock (_sync)
            {
                return _conns.Count;
            }
        }
    }

    protected override ThreadStart Accept(TcpClient tcp)
    {
        tcp.NoDelay = true;
        Conn conn = new Conn();
        conn.tcp = tcp;
        conn.stream = tcp.GetStream();
        lock (_sync)
        {
            _conns.Add(conn);
        }
        return () => ReadLoop(conn);
    }

    // Ends at the end of the stream (EndOfStreamException is an IOException).
    private void ReadLoop(Conn conn)
    {
        byte[] header = new byte[HeaderSize];
        try
        {
            while (_running)
            {
                conn.stream.ReadExactly(header);
                uint length = BitConverter.ToUInt32(header, 0);
                uint id = BitConverter.ToUInt32(header, 4);
                uint index = BitConverter.ToUInt32(header, 8);
                if (length > MaxPayload)
                {
                    break;
                }
                byte[] payload = new byte[length];
                conn.stream.ReadExactly(payload);
                Handle(conn, id, index, payload);
            }
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        Drop(conn);
    }

    private void Drop(Conn conn)
    {
        lock (_sync)
        {
            if (!_conns.Remove(conn))
            {
                return;
            }
            LeaveLocked(conn, false);
            LeaveLocked(conn, true);
            LeaveGuildRoomLocked(conn);
            LeaveNestLocked(conn);
        }
        conn.tcp.Close();
    }

    private static void Send(Conn conn, uint id, uint index, byte[] payload)
    {
        byte[] frame = new byte[HeaderSize + payload.Length];
        BitConverter.GetBytes((uint)payload.Length).CopyTo(frame, 0);
        BitConverter.GetBytes(id).CopyTo(frame, 4);
        BitConverter.GetBytes(index).CopyTo(frame, 8);
        payload.CopyTo(frame, HeaderSize);
        try
        {
            lock (conn.writeLock)
            {
                conn.stream.Write(frame, 0, frame.Length);
            }
        }
        catch (Exception)
        {
            // The reader thread notices the broken link and drops the connection.
        }
    }

    private static FbTable PlayerData(Conn c)
    {
        return new FbTable(c.id, c.name);
    }

    private void Handle(Conn conn, uint id, uint index, byte[] payload)
    {
        if (Verbose && id != C2S_PING)
        {
            Console.WriteLine("GameServer: relay " + id + " [" + index + "]");
        }
        FbReader req = FbReader.Root(payload);
        // A player joining a nest room by number: its data from the game server, asked outside the relay's lock.
        byte[] joinData = id == C2S_NEST_INVITE_JOIN && req != null && NestPlayerData != null ? NestPlayerData(req.String(0)) : null;
        lock (_sync)
        {
            switch (id)
            {
                case C2S_PING:
                    break;

                case C2S_LOGIN:
                    // REQ_LOGIN: USERID, HASH, ID
                    if (req != null)
                    {
                        conn.id = req.String(2) ?? string.Empty;
                    }
                    Send(conn, S2C_LOGIN, index, new FbTable().Finish());
                    break;

                case C2S_JOIN_CHAT:
                    // REQ_JOIN: ACCOUNT, HASH, ID
                    if (req != null)
                    {
                        conn.name = req.String(0) ?? conn.name;
                        string joinId = req.String(2);
                        if (!string.IsNullOrEmpty(joinId))
                        {
                            conn.id = joinId;
                        }
                    }
                    JoinLocked(conn, index == 0 ? 1u : index, false);
                    break;

                case C2S_GUILD_JOIN_CHAT:
                    // Two forms: REQ_GUILD_JOIN (GUILDUUID, USERINDEX, USERNAME) on channel 0, or a
                    // rejoin with REQ_JOIN (ACCOUNT, HASH, ID) on the guild channel itself.
                    if (index == 0 && req != null)
                    {
                        string uuid = req.String(0) ?? string.Empty;
                        string uid = req.String(1);
                        string uname = req.String(2);
                        if (!string.IsNullOrEmpty(uid))
                        {
                            conn.id = uid;
                        }
                        if (!string.IsNullOrEmpty(uname))
                        {
                            conn.name = uname;
                        }
                        uint ch;
                        if (!_guildChannels.TryGetValue(uuid, out ch))
                        {
                            ch = FirstGuildChannel + (uint)_guildChannels.Count;
                            _guildChannels[uuid] = ch;
                        }
                        JoinLocked(conn, ch, true);
                    }
                    else if (index != 0)
                    {
                        JoinLocked(conn, index, true);
                    }
                    break;

                case C2S_SEND:
                case C2S_GUILD_SEND:
                {
                    // REQ_SEND: ID, MESSAGE (the chat JSON); relayed as RES_SEND { MESSAGE: [text] }.
                    bool guild = id == C2S_GUILD_SEND;
                    uint ch = guild ? conn.guildChannel : conn.channel;
                    string message = req != null ? req.String(1) : null;
                    if (ch == 0 || ch != index || message == null)
                    {
                        break;
                    }
                    byte[] body = new FbTable(new object[] { new object[] { message } }).Finish();
                    foreach (Conn c in _conns)
                    {
                        if ((guild ? c.guildChannel : c.channel) == ch)
                        {
                            Send(c, guild ? S2C_GUILD_SEND : S2C_SEND, ch, body);
                        }
                    }
                    break;
                }

                case C2S_LEAVE:
                    LeaveLocked(conn, false);
                    break;

                case C2S_GUILD_LEAVE:
                    LeaveLocked(conn, true);
                    break;

                case C2S_USER_LIST:
                case C2S_GUILD_USER_LIST:
                {
                    bool guild = id == C2S_GUILD_USER_LIST;
                    uint ch = guild ? conn.guildChannel : conn.channel;
                    List<object> players = new List<object>();
                    foreach (Conn c in _conns)
                    {
                        if ((guild ? c.guildChannel : c.channel) == ch)
                        {
                            players.Add(PlayerData(c));
                        }
                    }
                    // RES_USER_LIST: ISGUILDCHANNEL, CHANNEL (CHANNEL_DATA: Channel, Usercount), PLAYERDATAS
                    byte[] body = new FbTable(guild, new FbTable((int)ch, players.Count), players.ToArray()).Finish();
                    Send(conn, guild ? S2C_GUILD_USER_LIST : S2C_USER_LIST, ch, body);
                    break;
                }

                case C2S_CHANNEL_LIST:
                {
                    // RES_CHANNEL_LIST: CHANNELDATAS (CHANNEL_DATA: Channel, Usercount)
                    List<object> channels = new List<object>();
                    for (uint ch = 1; ch <= ChatChannelCount; ++ch)
                    {
                        int count = 0;
                        foreach (Conn c in _conns)
                        {
                            if (c.channel == ch)
                            {
                                ++count;
                            }
                        }
                        channels.Add(new FbTable((int)ch, count));
                    }
                    Send(conn, S2C_CHANNEL_LIST, index, new FbTable(new object[] { channels.ToArray() }).Finish());
                    break;
                }

                default:
                    if (HandleGuildRoom(conn, id, index)) break;
                    HandleNest(conn, id, index, req, payload, joinData);
                    break;
            }
        }
    }

    // Moves the connection into a channel: the joiner gets JOIN (RES_JOIN: CHANNEL, DATA,
    // PLAYERDATAS with everyone already there), the others get JOINED (DATA).
    private void JoinLocked(Conn conn, uint channel, bool guild)
    {
        uint current = guild ? conn.guildChannel : conn.channel;
        if (current != 0 && current != channel)
        {
            LeaveLocked(conn, guild);
        }
        if (guild)
        {
            conn.guildChannel = channel;
        }
        else
        {
            conn.channel = channel;
        }

        List<object> present = new List<object>();
        byte[] joined = new FbTable(PlayerData(conn)).Finish();
        foreach (Conn c in _conns)
        {
            if ((guild ? c.guildChannel : c.channel) != channel)
            {
                continue;
            }
            present.Add(PlayerData(c));
            if (c != conn)
            {
                Send(c, guild ? S2C_GUILD_JOINED_CHAT : S2C_JOINED_CHAT, channel, joined);
            }
        }
        byte[] body = new FbTable((int)channel, PlayerData(conn), present.ToArray()).Finish();
        Send(conn, guild ? S2C_GUILD_JOIN_CHAT : S2C_JOIN_CHAT, channel, body);
    }

    // RES_LEAVE (USERINDEX, CHANNEL) to everyone in the channel, the leaver included.
    private void LeaveLocked(Conn conn, bool guild)
    {
        uint channel = guild ? conn.guildChannel : conn.channel;
        if (channel == 0)
        {
            return;
        }
        byte[] body = new FbTable(conn.id, (int)channel).Finish();
        foreach (Conn c in _conns)
        {
            if ((guild ? c.guildChannel : c.channel) == channel)
            {
                Send(c, guild ? S2C_GUILD_LEAVE : S2C_LEAVE, channel, body);
            }
        }
        if (guild)
        {
            conn.guildChannel = 0;
        }
        else
        {
            conn.channel = 0;
        }
    }
}
