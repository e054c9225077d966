using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Realtime
{
    // Two players in the village's chat channel exchange lines and an emoticon. This player is the game from
    // the README's start (its chat dials the relay on 1997); the other is the game's own RelayClient in the same channel.
    public class ChatTests : VillageTest
    {
        private const string Chat = "Screen2D/WindowList/WindowChat/";
        private readonly RelayClient _bob = new RelayClient();

        public ChatTests() : base(null, 1997)
        {
        }

        public override void Dispose()
        {
            _bob.Close();
            base.Dispose();
        }

        private bool BobReads(Func<bool> done)
        {
            return _s.FramesUntil(() => { _bob.CallUpdate(Time.frameCount); return done(); }, 600);
        }

        [Fact]
        public void TwoPlayersInTheVillageChannelExchangeLinesAndEmoticonsAndAnEmptyLineIsNotSent()
        {
            _s.ToVillage();
            var bobGot = new List<string>();
            _bob.RegisterChatHandler(PACKET_S2C.SEND, (ch, id, json) => bobGot.Add(json));
            _bob.SetServerAddress("127.0.0.1");
            GameManager.instance.StartCoroutine(_bob.ConnectChat(PatchManager.ChatStartChannel, (PlayerKeyType)"p-bob", "Bob"));
            Assert.True(BobReads(() => _bob.IsValidChannel()), "the other player joins the village channel");

            // A line typed in the chatting window (opened from the chat bar) reaches the other player.
            _s.Tap(Chat + "ChatBar");
            Player.Program.Run("type " + Chat + "ChattingWindow/Input hello village", TextWriter.Null);
            _s.Tap(Chat + "ChattingWindow/BtnSend");
            Assert.True(BobReads(() => bobGot.Count == 1), "the line reaches the other player");
            Assert.Contains("\"message\":\"hello village\"", bobGot[0]);

            // An empty line is not sent.
            Player.Program.Run("type " + Chat + "ChattingWindow/Input    ", TextWriter.Null);
            _s.Tap(Chat + "ChattingWindow/BtnSend");
            BobReads(() => false);
            Assert.Single(bobGot);

            // An emoticon from the emoticon window (the normal set every player has) reaches the other player.
            _s.Tap(Chat + "ChattingWindow/BtnEmoticon");
            Assert.Equal("Normal emoticons", QuestSteps.Label(Chat + "ChattingWindow/EmoticonWindow/EmoticonName"));
            _s.Tap(Chat + "ChattingWindow/EmoticonWindow/Scroll View/Grid/emo_thanks");
            Assert.True(BobReads(() => bobGot.Count == 2), "the emoticon reaches the other player");
            Assert.Contains("\"imoticon\":\"emo_thanks\"", bobGot[1]);

            // The other player's line and emoticon show in this player's chat.
            _bob.SendData((PlayerKeyType)"p-bob", "{\"mode\":30001,\"name\":\"Bob\",\"message\":\"hi there\",\"sendPlayer\":\"p-bob\",\"recvPlayer\":\"0\",\"imoticon\":\"\"}");
            _bob.SendData((PlayerKeyType)"p-bob", "{\"mode\":30001,\"name\":\"Bob\",\"message\":\"\",\"sendPlayer\":\"p-bob\",\"recvPlayer\":\"0\",\"imoticon\":\"emo_hello\"}");
            Assert.True(BobReads(() => QuestSteps.Label(Chat + "ChatBar/Label") == "Bob: (emo_hello)"), "the other player's emoticon shows\n" + StartSession.Tree());
            Assert.Contains("Bob: hi there\n", QuestSteps.Label(Chat + "ChattingWindow/Scroll View/Label"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
