using System.Collections.Generic;
using FlatBuffers;

namespace Tests.Realtime
{
    // The second player of a nest room on the relay, as its game client speaks there: it makes a room, or joins a room by
    // its number (its data the server holds), says a line to the party, readies, reports its loading done and hits (the
    // damage as its client worked it out); it keeps what the relay sends it.
    internal sealed class NestPeer
    {
        private readonly wise.net.Client _client = new wise.net.Client();
        private readonly string _guid;
        private uint _channel;
        public readonly List<wise.net.Client.BufferPacketData> Received = new List<wise.net.Client.BufferPacketData>();

        public NestPeer(int relayPort, string guid)
        {
            _guid = guid;
            _client.Connect("127.0.0.1", relayPort);
        }

        // A room of its own for the quest: its main character as it sends it (class, level 1, no equipment).
        public void Create(int questId, string character, string name, int classType)
        {
            FlatBufferBuilder b = new FlatBufferBuilder(1);
            var data = PACKET.PLAYER_DATA_NEST.CreatePLAYER_DATA_NEST(b, b.CreateString(_guid), b.CreateString(character), b.CreateString(_guid), b.CreateString(name), classType, 1, 1);
            b.Finish(PACKET.REQ_CREATE_NEST.CreateREQ_CREATE_NEST(b, data, questId, default(VectorOffset), 0).Value);
            _client.Send((uint)PACKET_C2S.CREATE_NEST, b.SizedByteArray(), 0);
        }

        public void Join(int channel)
        {
            _channel = (uint)channel;
            FlatBufferBuilder b = new FlatBufferBuilder(1);
            b.Finish(PACKET.REQ_NEST_INVITE_JOIN.CreateREQ_NEST_INVITE_JOIN(b, b.CreateString(_guid), channel, (int)NEST_JOIN_TYPE.ROOM_NUMBER).Value);
            _client.Send((uint)PACKET_C2S.NEST_INVITE_JOIN, b.SizedByteArray(), 0);
        }

        public void Say(string json)
        {
            FlatBufferBuilder b = new FlatBufferBuilder(1);
            b.Finish(PACKET.RES_NESTCHAT.CreateRES_NESTCHAT(b, b.CreateString(_guid), b.CreateString(json)).Value);
            _client.Send((uint)PACKET_C2S.NEST_CHAT, b.SizedByteArray(), _channel);
        }

        public void Ready()
        {
            FlatBufferBuilder b = new FlatBufferBuilder(1);
            b.Finish(PACKET.REQ_READY.CreateREQ_READY(b, b.CreateString(_guid), true).Value);
            _client.Send((uint)PACKET_C2S.READY, b.SizedByteArray(), _channel);
        }

        public void LoadComplete()
        {
            FlatBufferBuilder b = new FlatBufferBuilder(1);
            b.Finish(PACKET.RES_LOADCOMPLETE.CreateRES_LOADCOMPLETE(b, b.CreateString(_guid)).Value);
            _client.Send((uint)PACKET_C2S.LOADCOMPLETE, b.SizedByteArray(), _channel);
        }

        public void Attack(string attacker, string target, int damage)
        {
            FlatBufferBuilder b = new FlatBufferBuilder(1);
            b.Finish(PACKET.RES_ATTACK.CreateRES_ATTACK(b, b.CreateString(attacker), b.CreateString(target), damage).Value);
            _client.Send((uint)PACKET_C2S.ATTACK, b.SizedByteArray(), _channel);
        }

        // Its rewards after a clear, as its client sends them (SimulationManager.SendRewardInfo): the lists as JSON.
        public void Reward(string etc, string etcBoost, string equip, string equipBoost)
        {
            FlatBufferBuilder b = new FlatBufferBuilder(1);
            b.Finish(PACKET.RES_REWARD.CreateRES_REWARD(b, b.CreateString(_guid), 0, 0, 0, 0, 0, 0, 1, 1, 0, 0, false, false,
                b.CreateString(equip), b.CreateString(equipBoost), b.CreateString(etc), b.CreateString(etcBoost)).Value);
            _client.Send((uint)PACKET_C2S.NEST_REWARD, b.SizedByteArray(), _channel);
        }

        /// <summary>Reads what has arrived; whether a packet of that id is among all received.</summary>
        public bool Got(PACKET_S2C id)
        {
            for (var p = _client.ReadData(); p != null; p = _client.ReadData())
            {
                Received.Add(p);
            }
            return Received.Exists(p => p.PacketID == (uint)id);
        }

        public void Close()
        {
            _client.Close();
        }
    }
}
