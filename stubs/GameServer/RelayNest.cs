// Stand-in for the game's server: the relay's nest rooms (realtime co-op). A player creates a room
// for a quest or is matched into one; members get each other's PLAYER_DATA_NEST, ready up, the
// host starts, everyone reports loading done, then the play messages (moves, attacks, spawns,
// ...) each client sends are relayed unchanged to the other members. The simulation itself runs
// on the clients (the host), as the game does.
using System;
using System.Collections.Generic;

internal sealed partial class RelayServer
{
    private const uint C2S_CREATE_NEST = 10005;
    private const uint C2S_MATCHING_NEST = 10006;
    private const uint C2S_JOIN_NEST = 10007;
    private const uint C2S_LEAVE_NEST = 10008;
    private const uint C2S_SLOT_OPEN = 10009;
    private const uint C2S_BAN = 10010;
    private const uint C2S_CHANGE_CHARACTER = 10011;
    private const uint C2S_READY = 10014;
    private const uint C2S_START = 10015;
    private const uint C2S_LOADCOMPLETE = 10016;
    private const uint C2S_PLAY_FIRST = 10012;  // SPAWN
    private const uint C2S_PLAY_LAST = 10050;   // SHOW_BOSSHPBAR
    private const uint C2S_NESTCHAT = 10035;
    private const uint C2S_REWARD = 10034;
    private const uint C2S_NEST_INVITE_JOIN = 11004;
    private const uint C2S_NEST_ROOM_LIST = 11005;
    private const uint C2S_NEST_ROOM_INFO = 11007;

    private const uint S2C_CREATE_NEST = 20005;
    private const uint S2C_JOIN_NEST = 20006;
    private const uint S2C_JOINED_NEST = 20007;
    private const uint S2C_JOIN_IN = 20009;
    private const uint S2C_LEAVE_NEST = 20010;
    private const uint S2C_SLOT_OPEN = 20011;
    private const uint S2C_BAN = 20012;
    private const uint S2C_CHANGE_CHARACTER = 20013;
    private const uint S2C_CHANGE_HOST = 20014;
    private const uint S2C_READY = 20018;
    private const uint S2C_START = 20019;
    private const uint S2C_LOADCOMPLETE = 20020;
    private const uint S2C_LOADCOMPLETE_ALL = 20021;
    private const uint S2C_NEST_ROOM_LIST = 21007;
    private const uint S2C_NEST_ROOM_INFO = 21009;
    private const uint S2C_ERROR_CODE = 22012;
    // A play message keeps its table; its S2C id is the C2S id plus this.
    private const uint PlayIdShift = 10004;

    // ERROR_CODE values.
    private const int CANT_FINE_MATCHING = 1;
    private const int NEST_INVITE_CHANNEL_NOT_EXIST = 3;
    private const int CANT_JOIN_ROOM = 8;

    private const int NestSlots = 4;
    // A room's channel / 1000 names its relay server in /svrstatus/relay (ID 1).
    private const uint FirstNestChannel = 1001;

    /// <summary>
    /// A player's PLAYER_DATA_NEST (its main character) by its GUID, from the game server's state: a
    /// player joining a room by its number or from the list sends only its GUID.
    /// </summary>
    public Func<string, byte[]> NestPlayerData;

    private sealed class NestMember
    {
        public Conn conn;
        public string userIndex;
        public FbReader data;   // the PLAYER_DATA_NEST the client sent
        public int slot;
        public bool ready;
    }

    private sealed class NestRoom
    {
        public uint channel;
        public int questId;
        public int nestType;
        public bool isPrivate;
        public bool started;
        public NestMember host;
        public readonly List<NestMember> members = new List<NestMember>();
        public readonly bool[] slotOpen = { true, true, true, true };
        public readonly HashSet<NestMember> loaded = new HashSet<NestMember>();
    }

    private readonly List<NestRoom> _rooms = new List<NestRoom>();
    private uint _nextNestChannel = FirstNestChannel;

    // PLAYER_DATA_NEST fields (0..22): USERINDEX, CHARACTERID, ACCTID, NAME, CLASSTYPE, LEVEL,
    // PROMOTIONLEVEL, READY, HOST, SLOTNUM, HAIRTYPE, HAIRCOLOR1..3, HAIRSHINIESS, HAIRINTENSITY,
    // EYECOLOR, EYESFORMPATH, MAKEUPPATH, EQUIPS, AVATARS, ACCSTATSINT, ACCSTATSFLOAT. Written again
    // with this room's ready, host and slot; the rest as the client sent it.
    private static FbTable NestData(NestRoom room, NestMember m)
    {
        FbReader d = m.data;
        return new FbTable(
            d.String(0), d.String(1), d.String(2), d.String(3),
            d.Int(4), d.Int(5), d.Int(6),
            m.ready, room.host == m, m.slot,
            d.String(10), d.String(11), d.String(12), d.String(13),
            d.Int(14), d.Int(15),
            d.String(16), d.String(17), d.String(18),
            d.Ref(19), d.Ref(20), d.Ref(21), d.Ref(22));
    }

    private static object[] SlotInfos(NestRoom room)
    {
        object[] slots = new object[NestSlots];
        for (int i = 0; i < NestSlots; ++i)
        {
            slots[i] = new FbTable(room.slotOpen[i]);
        }
        return slots;
    }

    private NestRoom RoomOf(Conn conn, out NestMember member)
    {
        foreach (NestRoom room in _rooms)
        {
            foreach (NestMember m in room.members)
            {
                if (m.conn == conn)
                {
                    member = m;
                    return room;
                }
            }
        }
        member = null;
        return null;
    }

    private static void SendRoom(NestRoom room, uint id, byte[] body, NestMember except)
    {
        foreach (NestMember m in room.members)
        {
            if (m != except)
            {
                Send(m.conn, id, room.channel, body);
            }
        }
    }

    private static void SendError(Conn conn, uint index, int code)
    {
        Send(conn, S2C_ERROR_CODE, index, new FbTable(code).Finish());
    }

    private void HandleNest(Conn conn, uint id, uint index, FbReader req, byte[] payload, byte[] joinData)
    {
        NestMember me;
        NestRoom room = RoomOf(conn, out me);

        switch (id)
        {
            case C2S_CREATE_NEST:
            {
                // REQ_CREATE_NEST: QUESTID 0, PRIVATE 20, NESTTYPE 21, DATA 25.
                FbReader data = req != null ? req.Table(25) : null;
                if (data == null)
                {
                    return;
                }
                LeaveNestLocked(conn);
                NestRoom created = new NestRoom();
                created.channel = _nextNestChannel++;
                created.questId = req.Int(0);
                // The game sends the private choice in its PLAYER_DATA_NEST's READY field.
                created.isPrivate = req.Bool(20) || data.Bool(7);
                created.nestType = req.Int(21);
                NestMember host = new NestMember();
                host.conn = conn;
                host.userIndex = data.String(0) ?? string.Empty;
                host.data = data;
                host.slot = 0;
                created.host = host;
                created.members.Add(host);
                _rooms.Add(created);
                // RES_CREATE_NEST: CHANNEL, QUESTID, PRIVATE, DATA
                Send(conn, S2C_CREATE_NEST, created.channel,
                    new FbTable((int)created.channel, created.questId, created.isPrivate, NestData(created, host)).Finish());
                return;
            }

            case C2S_JOIN_NEST:
            case C2S_MATCHING_NEST:
            {
                // REQ_JOIN_NEST: DATA 0, QUESTID 1. Matched into an open room of that quest.
                FbReader data = req != null ? req.Table(0) : null;
                if (data == null)
                {
                    return;
                }
                int questId = req.Int(1);
                NestRoom target = null;
                int slot = -1;
                foreach (NestRoom r in _rooms)
                {
                    if (r.questId != questId || r.started || r.isPrivate)
                    {
                        continue;
                    }
                    slot = FreeSlot(r);
                    if (slot >= 0)
                    {
                        target = r;
                        break;
                    }
                }
                if (target == null)
                {
                    SendError(conn, index, CANT_FINE_MATCHING);
                    return;
                }
                JoinNestLocked(conn, target, slot, data);
                return;
            }

            case C2S_NEST_INVITE_JOIN:
            {
                // REQ_NEST_INVITE_JOIN: GUID, CHANNEL, JOINTYPE. Joining a room by its number or from
                // the list (private rooms too): a room that is gone is refused, a started or full one
                // can't be joined.
                NestRoom target = req != null ? _rooms.Find(r => r.channel == (uint)req.Int(1)) : null;
                byte[] data = joinData;
                if (target == null || data == null)
                {
                    SendError(conn, index, NEST_INVITE_CHANNEL_NOT_EXIST);
                    return;
                }
                int slot = FreeSlot(target);
                if (target.started || slot < 0)
                {
                    SendError(conn, index, CANT_JOIN_ROOM);
                    return;
                }
                JoinNestLocked(conn, target, slot, FbReader.Root(data));
                return;
            }

            case C2S_NEST_ROOM_INFO:
            {
                // REQ_NEST_ROOMINFO: USERINDEX, CHANNEL -> RES_NEST_ROOMINFO: ROOMDATA, whose ERRORCODE
                // says why a room can't be joined (gone, started or full: CANT_JOIN_ROOM).
                int channel = req != null ? req.Int(1) : 0;
                NestRoom r = _rooms.Find(x => x.channel == (uint)channel);
                FbTable data = r == null
                    ? new FbTable(channel, 0, string.Empty, false, 0, false, CANT_JOIN_ROOM, new object[0])
                    : RoomData(r, r.started || FreeSlot(r) < 0 ? CANT_JOIN_ROOM : 0);
                Send(conn, S2C_NEST_ROOM_INFO, index, new FbTable(data).Finish());
                return;
            }

            case C2S_NEST_ROOM_LIST:
            {
                // REQ_NEST_ROOM_LIST: PLAYERGUID, QUESTID [int], NESTTYPE
                //  -> RES_NEST_ROOM_LIST: NESTTYPE, ROOMDATAS [ROOM_DATA: CHANNEL, QUESTID,
                //     OWNERNAME, PRIVATE, NESTTYPE, STARTED, ERRORCODE, MEMBERLIST [string]]
                int nestType = req != null ? req.Int(2) : 0;
                List<int> quests = new List<int>(req != null ? req.IntVector(1) : new int[0]);
                List<object> list = new List<object>();
                foreach (NestRoom r in _rooms)
                {
                    if (quests.Count > 0 && !quests.Contains(r.questId))
                    {
                        continue;
                    }
                    list.Add(RoomData(r, 0));
                }
                Send(conn, S2C_NEST_ROOM_LIST, index, new FbTable(nestType, list.ToArray()).Finish());
                return;
            }
        }

        if (room == null || index != room.channel)
        {
            return; // not in that room: dropped
        }

        switch (id)
        {
            case C2S_LEAVE_NEST:
                LeaveNestLocked(conn);
                return;

            case C2S_SLOT_OPEN:
                // RES_SLOT_OPEN: SLOTNUM, OPEN (host only)
                if (me == room.host && req != null && req.Int(0) >= 0 && req.Int(0) < NestSlots)
                {
                    room.slotOpen[req.Int(0)] = req.Bool(1);
                    SendRoom(room, S2C_SLOT_OPEN, payload, me);
                }
                return;

            case C2S_BAN:
            {
                // RES_BAN: USERINDEX, SLOTNUM (host only); everyone is told, then the member goes.
                if (me != room.host || req == null)
                {
                    return;
                }
                NestMember banned = room.members.Find(m => m.userIndex == req.String(0));
                if (banned == null || banned == me)
                {
                    return;
                }
                SendRoom(room, S2C_BAN, payload, null);
                room.members.Remove(banned);
                room.loaded.Remove(banned);
                return;
            }

            case C2S_CHANGE_CHARACTER:
            {
                // RES_CHANGE_CHARACTER: DATA
                FbReader data = req != null ? req.Table(0) : null;
                if (data != null)
                {
                    me.data = data;
                    SendRoom(room, S2C_CHANGE_CHARACTER, new FbTable(NestData(room, me)).Finish(), me);
                }
                return;
            }

            case C2S_READY:
            {
                // REQ_READY: USERINDEX, READY -> RES_READY: USERINDEX, READY, GAMESTART (every
                // member but the host is ready).
                me.ready = req != null && req.Bool(1);
                bool allReady = room.members.Count > 1;
                foreach (NestMember m in room.members)
                {
                    if (m != room.host && !m.ready)
                    {
                        allReady = false;
                    }
                }
                SendRoom(room, S2C_READY, new FbTable(me.userIndex, me.ready, allReady).Finish(), null);
                return;
            }

            case C2S_START:
                // REQ_START and RES_START: CHAPTERID, QUESTID (host only)
                if (me == room.host && req != null)
                {
                    room.started = true;
                    room.loaded.Clear();
                    SendRoom(room, S2C_START, new FbTable(req.Int(0), req.Int(1)).Finish(), null);
                }
                return;

            case C2S_LOADCOMPLETE:
                // RES_LOADCOMPLETE: USERINDEX; once every member has loaded, LOADCOMPLETE_ALL.
                room.loaded.Add(me);
                SendRoom(room, S2C_LOADCOMPLETE, new FbTable(me.userIndex).Finish(), null);
                if (room.loaded.Count >= room.members.Count)
                {
                    room.loaded.Clear();
                    SendRoom(room, S2C_LOADCOMPLETE_ALL, new FbTable().Finish(), null);
                }
                return;
        }

        if (id == C2S_NESTCHAT)
        {
            // Party chat (RES_NESTCHAT: USERID, MESSAGE, the chat JSON): to everyone in the room, the
            // sender included, as a chat line (RES_SEND { MESSAGE: [text] }), which the nest link reads
            // as the chat client does.
            if (req != null && req.String(1) != null)
            {
                SendRoom(room, S2C_SEND, new FbTable(new object[] { new object[] { req.String(1) } }).Finish(), null);
            }
            return;
        }

        if (id >= C2S_PLAY_FIRST && id <= C2S_PLAY_LAST)
        {
            // A member's reward goes back to it too: its own result shows its reward from it (SimulationManager.OnRewardInfo).
            SendRoom(room, id + PlayIdShift, payload, id == C2S_REWARD ? null : me);
        }
    }

    // ROOM_DATA: CHANNEL, QUESTID, OWNERNAME, PRIVATE, NESTTYPE, STARTED, ERRORCODE, MEMBERLIST [string]
    private static FbTable RoomData(NestRoom r, int errorCode)
    {
        List<object> names = new List<object>();
        foreach (NestMember m in r.members)
        {
            names.Add(m.data.String(3) ?? string.Empty);
        }
        return new FbTable((int)r.channel, r.questId, r.host.data.String(3) ?? string.Empty, r.isPrivate,
            r.nestType, r.started, errorCode, names.ToArray());
    }

    // The joiner gets each member already there, then its own join data; the others get the joiner.
    private void JoinNestLocked(Conn conn, NestRoom target, int slot, FbReader data)
    {
        LeaveNestLocked(conn);
        NestMember joiner = new NestMember();
        joiner.conn = conn;
        joiner.userIndex = data.String(0) ?? string.Empty;
        joiner.data = data;
        joiner.slot = slot;
        foreach (NestMember m in target.members)
        {
            Send(conn, S2C_JOIN_NEST, target.channel, new FbTable(NestData(target, m)).Finish());
        }
        target.members.Add(joiner);
        // RES_JOIN_NEST_DATA: CHANNEL, QUESTID, PRIVATE, DATA, SLOTINFOS
        Send(conn, S2C_JOIN_IN, target.channel, new FbTable((int)target.channel, target.questId, target.isPrivate,
            NestData(target, joiner), SlotInfos(target)).Finish());
        SendRoom(target, S2C_JOINED_NEST, new FbTable(NestData(target, joiner)).Finish(), joiner);
    }

    private static int FreeSlot(NestRoom room)
    {
        for (int s = 0; s < NestSlots; ++s)
        {
            if (room.slotOpen[s] && room.members.Find(m => m.slot == s) == null)
            {
                return s;
            }
        }
        return -1;
    }

    // RES_LEAVE_NEST (USERINDEX, CHANNEL) to the room, the leaver included; a new host is named
    // when the host left; an empty room closes.
    private void LeaveNestLocked(Conn conn)
    {
        NestMember me;
        NestRoom room = RoomOf(conn, out me);
        if (room == null)
        {
            return;
        }
        SendRoom(room, S2C_LEAVE_NEST, new FbTable(me.userIndex, (int)room.channel).Finish(), null);
        room.members.Remove(me);
        room.loaded.Remove(me);
        if (room.members.Count == 0)
        {
            _rooms.Remove(room);
            return;
        }
        if (room.host == me)
        {
            room.host = room.members[0];
            SendRoom(room, S2C_CHANGE_HOST, new FbTable(room.host.userIndex).Finish(), null);
        }
        if (room.started && room.loaded.Count >= room.members.Count && room.loaded.Count > 0)
        {
            room.loaded.Clear();
            SendRoom(room, S2C_LOADCOMPLETE_ALL, new FbTable().Finish(), null);
        }
    }
}
