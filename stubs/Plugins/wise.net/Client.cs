// Stand-in for the wise.net socket client: a real TCP client (System.Net.Sockets) with the simple framing below.
//
// Framing, the same in both directions (the server stand-in speaks it too). Each message is a
// 12-byte header followed by the payload:
//   bytes 0..3   uint32, little-endian: payload length N (the bytes after the header; 0 is allowed)
//   bytes 4..7   uint32, little-endian: packet id (PACKET_C2S / PACKET_S2C value)
//   bytes 8..11  uint32, little-endian: index (the channel/room number the message is for)
//   bytes 12..   N bytes: the payload (a finished FlatBuffers buffer, as SizedByteArray gives it)
// A message whose N is above MaxPayload (16 MiB) ends the connection. Nothing else is sent: no
// handshake, no keep-alive (the game sends its own ping, id 0).
//
// Threading: Connect blocks (the game may call it on a worker thread). A background thread reads
// messages into a queue; the game takes them with ReadData on its own thread, once per frame. When
// the link drops (not by Close), the break is reported after the queued messages have been read:
// the handlers registered for CONNECTION_BREAK and NEST_CONNECTION_BREAK are called from ReadData,
// on the game's thread, once per break.
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace wise.net
{
    public class Client
    {
        public enum HANDLER
        {
            CONNECTION_BREAK,
            NEST_CONNECTION_BREAK
        }

        /// <summary>One received message.</summary>
        public class BufferPacketData
        {
            public uint PacketID;
            public uint Index;
            public byte[] BufferData;

            public BufferPacketData(uint packetId, uint index, byte[] bufferData)
            {
                PacketID = packetId;
                Index = index;
                BufferData = bufferData;
            }
        }

        public const int HeaderSize = 12;
        public const int MaxPayload = 16 * 1024 * 1024;
        private const int ConnectTimeoutMs = 10000;

        private readonly object sync = new object();
        private readonly Queue<BufferPacketData> received = new Queue<BufferPacketData>();
        private readonly Dictionary<HANDLER, Action> handlers = new Dictionary<HANDLER, Action>();
        private Link link;
        private bool breakPending;

        /// <summary>Connects to host:port, dropping any earlier link first. True once connected.</summary>
        public bool Connect(string host, int port)
        {
            Close();
            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.NoDelay = true;
                if (!socket.ConnectAsync(host, port).Wait(ConnectTimeoutMs))
                {
                    socket.Dispose();
                    return false;
                }
            }
            catch (Exception)
            {
                socket.Dispose();
                return false;
            }

            Link newLink = new Link(this, socket);
            lock (sync)
            {
                link = newLink;
                breakPending = false;
            }
            newLink.StartReading();
            return true;
        }

        public bool IsConnected()
        {
            Link current = link;
            return current != null && current.Open;
        }

        /// <summary>Closes the link on purpose: no break is reported and unread messages are dropped.</summary>
        public void Close()
        {
            Link old;
            lock (sync)
            {
                old = link;
                link = null;
                received.Clear();
                breakPending = false;
            }
            if (old != null)
            {
                old.Shut();
            }
        }

        /// <summary>Sends one message; false when there is no link or the write fails.</summary>
        public bool Send(uint packetId, byte[] data, uint index)
        {
            Link current = link;
            if (current == null || !current.Open)
            {
                return false;
            }
            if (data == null)
            {
                data = new byte[0];
            }
            byte[] message = new byte[HeaderSize + data.Length];
            WriteUInt32(message, 0, (uint)data.Length);
            WriteUInt32(message, 4, packetId);
            WriteUInt32(message, 8, index);
            Buffer.BlockCopy(data, 0, message, HeaderSize, data.Length);
            return current.Write(message);
        }

        /// <summary>The next received message, or null when none is waiting. Reports a pending break once the queue is empty.</summary>
        public BufferPacketData ReadData()
        {
            bool reportBreak = false;
            lock (sync)
            {
                if (received.Count > 0)
                {
                    return received.Dequeue();
                }
                if (breakPending)
                {
                    breakPending = false;
                    reportBreak = true;
                }
            }
            if (reportBreak)
            {
                CallHandler(HANDLER.CONNECTION_BREAK);
                CallHandler(HANDLER.NEST_CONNECTION_BREAK);
            }
            return null;
        }

        public void RegisterHandler(HANDLER id, Action handler)
        {
            handlers[id] = handler;
        }

        public void RemoveHandler(HANDLER id)
        {
            handlers.Remove(id);
        }

        private void CallHandler(HANDLER id)
        {
            Action handler;
            if (handlers.TryGetValue(id, out handler) && handler != null)
            {
                handler();
            }
        }

        private void OnReceived(Link from, BufferPacketData packet)
        {
            lock (sync)
            {
                if (from == link)
                {
                    received.Enqueue(packet);
                }
            }
        }

        private void OnLost(Link from)
        {
            lock (sync)
            {
                if (from == link)
                {
                    breakPending = true;
                }
            }
        }

        private static void WriteUInt32(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
        }

        private static uint ReadUInt32(byte[] buffer, int offset)
        {
            return (uint)(buffer[offset] | (buffer[offset + 1] << 8) | (buffer[offset + 2] << 16) | (buffer[offset + 3] << 24));
        }

        // One TCP connection and its reader thread.
        private sealed class Link
        {
            private readonly Client owner;
            private readonly Socket socket;
            private readonly NetworkStream stream;
            private readonly object writeLock = new object();
            private volatile bool open = true;
            private volatile bool shut;

            public Link(Client owner, Socket socket)
            {
                this.owner = owner;
                this.socket = socket;
                stream = new NetworkStream(socket, true);
            }

            public bool Open
            {
                get { return open; }
            }

            public void StartReading()
            {
                Thread reader = new Thread(ReadLoop);
                reader.IsBackground = true;
                reader.Name = "wise.net reader";
                reader.Start();
            }

            public bool Write(byte[] message)
            {
                try
                {
                    lock (writeLock)
                    {
                        stream.Write(message, 0, message.Length);
                    }
                    return true;
                }
                catch (Exception)
                {
                    Lost();
                    return false;
                }
            }

            public void Shut()
            {
                shut = true;
                open = false;
                try
                {
                    socket.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                stream.Dispose();
            }

            private void Lost()
            {
                if (!open)
                {
                    return;
                }
                open = false;
                if (!shut)
                {
                    owner.OnLost(this);
                }
                stream.Dispose();
            }

            private void ReadLoop()
            {
                byte[] header = new byte[HeaderSize];
                // The stream's ReadExactly throws at the end of the stream, which ends the loop.
                try
                {
                    while (open)
                    {
                        stream.ReadExactly(header, 0, HeaderSize);
                        uint length = ReadUInt32(header, 0);
                        if (length > MaxPayload)
                        {
                            break;
                        }
                        byte[] payload = new byte[length];
                        stream.ReadExactly(payload, 0, (int)length);
                        owner.OnReceived(this, new BufferPacketData(ReadUInt32(header, 4), ReadUInt32(header, 8), payload));
                    }
                }
                catch (Exception)
                {
                }
                Lost();
            }
        }
    }
}
