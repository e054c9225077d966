/*
 * Acts as another guild member on the chat relay over a raw TCP socket. The constructor connects,
 * starts a background reader and sends a guild chat join with channel index 0. The reader records
 * every incoming frame, and when the join reply arrives it stores that frame's index in
 * GuildChannel. EnterRoom and Say address that channel, so they belong after the join reply has
 * arrived. Got lets a test poll for frames by packet id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using FlatBuffers;

namespace Tests.Social
{
    // A second guild member's chat client on the relay (a socket speaking the relay's framing with the game's PACKET
    // messages, as the member's own RelayClient does): it joins the guild channel, enters the guild room and says lines.
    internal sealed class GuildPeer : IDisposable
    {
        private readonly TcpClient _tcp = new TcpClient();
        /// <summary>
        /// Written by the reader thread and read through Got, so every access holds its lock.
        /// </summary>
        private readonly List<KeyValuePair<uint, byte[]>> _got = new List<KeyValuePair<uint, byte[]>>();
        private readonly string _guid;
        public uint GuildChannel;

        public GuildPeer(int port, string guildId, string playerGuid, string name)
        {
            _guid = playerGuid;
            _tcp.Connect("127.0.0.1", port);
            new Thread(Read) { IsBackground = true }.Start();
            var b = new FlatBufferBuilder(1);
            b.Finish(PACKET.REQ_GUILD_JOIN.CreateREQ_GUILD_JOIN(b, b.CreateString(guildId), b.CreateString(playerGuid), b.CreateString(name)).Value);
            Send(PACKET_C2S.GUILD_JOIN_CHAT, b, 0);
        }

        // Frames of that packet id received so far.
        public List<byte[]> Got(PACKET_S2C id)
        {
            // Returns a new list of payloads, so callers can inspect it while the reader keeps
            // adding.
            lock (_got) return _got.FindAll(f => f.Key == (uint)id).ConvertAll(f => f.Value);
        }

        public void EnterRoom()
        {
            var b = new FlatBufferBuilder(1);
            b.Finish(PACKET.REQ_GUILD_ROOM_JOIN.CreateREQ_GUILD_ROOM_JOIN(b, b.CreateString(string.Empty)).Value);
            Send(PACKET_C2S.GUILD_ROOM_JOIN, b, GuildChannel);
        }

        public void Say(string json)
        {
            var b = new FlatBufferBuilder(1);
            b.Finish(PACKET.REQ_SEND.CreateREQ_SEND(b, b.CreateString(_guid), b.CreateString(json)).Value);
            Send(PACKET_C2S.GUILD_SEND, b, GuildChannel);
        }

        /// <summary>
        /// Frame layout is a 12-byte header of three uint32 values in machine byte order: payload
        /// length at 0, packet id at 4, channel index at 8, then the payload; a 20-byte payload
        /// makes a 32-byte frame.
        /// </summary>
        private void Send(PACKET_C2S id, FlatBufferBuilder b, uint index)
        {
            byte[] payload = b.SizedByteArray();
            byte[] frame = new byte[12 + payload.Length];
            BitConverter.GetBytes((uint)payload.Length).CopyTo(frame, 0);
            BitConverter.GetBytes((uint)id).CopyTo(frame, 4);
            BitConverter.GetBytes(index).CopyTo(frame, 8);
            payload.CopyTo(frame, 12);
            _tcp.GetStream().Write(frame, 0, frame.Length);
        }

        private void Read()
        {
            try
            {
                Stream s = _tcp.GetStream();
                byte[] header = new byte[12];
                while (true)
                {
                    // ReadExactly blocks until the header is full and throws at end of stream, so
                    // closing the socket ends this loop through the catch below.
                    s.ReadExactly(header);
                    byte[] payload = new byte[BitConverter.ToUInt32(header, 0)];
                    s.ReadExactly(payload);
                    uint id = BitConverter.ToUInt32(header, 4);
                    // Only the join reply sets the channel; later frames carry their own index but
                    // leave GuildChannel unchanged.
                    if (id == (uint)PACKET_S2C.GUILD_JOIN_CHAT) GuildChannel = BitConverter.ToUInt32(header, 8);
                    lock (_got) _got.Add(new KeyValuePair<uint, byte[]>(id, payload));
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            // Closing the client makes the pending read fail, which ends the reader thread.
            _tcp.Close();
        }
    }
}
