// Stand-in for the game's server: the relay's guild room. A player in a guild channel enters its guild room
// (REQ_GUILD_ROOM_JOIN: UUID, on the guild channel): it gets GUILD_ROOM_JOIN (RES_JOIN: CHANNEL, DATA, PLAYERDATAS of
// everyone in the room, itself included) and the others in the room GUILD_ROOM_JOINED (JOINED: DATA). Leaving
// (GUILD_ROOM_LEAVE, or the connection dropping) sends GUILD_ROOM_LEAVE (RES_LEAVE: USERINDEX, CHANNEL) to the rest.
using System.Collections.Generic;

internal sealed partial class RelayServer
{
    private const uint C2S_GUILD_ROOM_JOIN = 12003;
    private const uint C2S_GUILD_ROOM_LEAVE = 12006;
    private const uint S2C_GUILD_ROOM_JOIN = 22004;
    private const uint S2C_GUILD_ROOM_JOINED = 22006;
    private const uint S2C_GUILD_ROOM_LEAVE = 22007;
    private const uint S2C_GUILD_DESTROY = 22011;

    // Connections in a guild room, by the guild channel whose room it is.
    private readonly Dictionary<Conn, uint> _guildRooms = new Dictionary<Conn, uint>();

    // True when the packet was a guild room one.
    private bool HandleGuildRoom(Conn conn, uint id, uint index)
    {
        if (id == C2S_GUILD_ROOM_JOIN)
        {
            uint channel = conn.guildChannel != 0 ? conn.guildChannel : index;
            LeaveGuildRoomLocked(conn);
            _guildRooms[conn] = channel;
            List<object> present = new List<object>();
            byte[] joined = new FbTable(PlayerData(conn)).Finish();
            foreach (KeyValuePair<Conn, uint> c in _guildRooms)
            {
                if (c.Value != channel) continue;
                present.Add(PlayerData(c.Key));
                if (c.Key != conn) Send(c.Key, S2C_GUILD_ROOM_JOINED, channel, joined);
            }
            Send(conn, S2C_GUILD_ROOM_JOIN, channel, new FbTable((int)channel, PlayerData(conn), present.ToArray()).Finish());
            return true;
        }
        if (id == C2S_GUILD_ROOM_LEAVE)
        {
            LeaveGuildRoomLocked(conn);
            return true;
        }
        return false;
    }

    // The guild dismissed by its master (/guild/master/destroy): the others in its channel get GUILD_DESTROY
    // (RES_GUILD_DESTROY, no fields).
    public void GuildDestroyed(string uuid, string masterId)
    {
        lock (_sync)
        {
            uint channel;
            if (!_guildChannels.TryGetValue(uuid, out channel)) return;
            foreach (Conn c in _conns)
            {
                if (c.guildChannel == channel && c.id != masterId) Send(c, S2C_GUILD_DESTROY, channel, new FbTable().Finish());
            }
        }
    }

    private void LeaveGuildRoomLocked(Conn conn)
    {
        uint channel;
        if (!_guildRooms.TryGetValue(conn, out channel)) return;
        _guildRooms.Remove(conn);
        byte[] body = new FbTable(conn.id, (int)channel).Finish();
        foreach (KeyValuePair<Conn, uint> c in _guildRooms)
        {
            if (c.Value == channel) Send(c.Key, S2C_GUILD_ROOM_LEAVE, channel, body);
        }
    }
}
