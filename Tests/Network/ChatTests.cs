using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Network
{
    // The chat as the village has it: the server stand-in's relay on the chat port (1997), the chat address from the
    // /version reply, ChatManager connecting after the player load, and the chat window sending a line. Two more
    // players are the game's own RelayClient, one in the same channel and one in another.
    public class ChatTests : IDisposable
    {
        private readonly GameServer _server = new GameServer();
        private readonly RelayClient _bob = new RelayClient();
        private readonly RelayClient _carl = new RelayClient();

        public ChatTests()
        {
            _server.Start(0, Path.Combine(AppContext.BaseDirectory, "Resources"), 1997);
        }

        public void Dispose()
        {
            _bob.Close();
            _carl.Close();
            EngineLoop.Reset();
            _server.Stop();
        }

        // One frame, with the two other players reading their sockets as their ChatManager would.
        private void Frame()
        {
            EngineLoop.RunFrame();
            _bob.CallUpdate(Time.frameCount);
            _carl.CallUpdate(Time.frameCount);
            Thread.Sleep(2);
        }

        private void RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 5000 && !done(); i++)
            {
                Frame();
            }
            Assert.True(done());
        }

        [Fact]
        public void ALineSentFromTheChatWindowComesBackThroughTheChannelToEveryoneInItOnly()
        {
            GameManager gm = GameWorld.Open();
            gm.playerData.guid = (PlayerKeyType)"p-aria";
            gm.playerData.userId = "u-aria";
            gm.playerData.accountName = "Aria";
            gm.playerData.UserCode = "A7";

            PatchManager.Instance.SendVersionInfo("http://127.0.0.1:" + _server.Port, "live");
            RunUntil(() => PatchManager.Instance.ChatServerIP() == "127.0.0.1");

            uint channel = PatchManager.ChatStartChannel;
            var bobJoined = new List<string>();
            var bobGot = new List<string>();
            var carlGot = new List<string>();
            _bob.RegisterChatHandler(PACKET_S2C.JOINED_CHAT, (ch, id, name) => bobJoined.Add(ch + " " + (string)id + " " + name));
            _bob.RegisterChatHandler(PACKET_S2C.SEND, (ch, id, json) => bobGot.Add(json));
            _carl.RegisterChatHandler(PACKET_S2C.SEND, (ch, id, json) => carlGot.Add(json));
            _bob.SetServerAddress("127.0.0.1");
            _carl.SetServerAddress("127.0.0.1");
            gm.StartCoroutine(_bob.ConnectChat(channel, (PlayerKeyType)"p-bob", "Bob"));
            gm.StartCoroutine(_carl.ConnectChat(channel + 1, (PlayerKeyType)"p-carl", "Carl"));
            RunUntil(() => _bob.IsValidChannel() && _carl.IsValidChannel());

            // As BaseModeController.ConnectRelay does after the player load.
            ChatManager.instance.Connect(gm.playerData.guid, gm.playerData.accountName);
            RunUntil(() => bobJoined.Count == 1);
            Assert.Equal(channel + " p-aria Aria", bobJoined[0]);

            // As VillageHud opens the chat; the line typed and sent with the send button.
            WindowChat window = StaticFunction.InitChattingWindow();
            window.ShowChattingWindow();
            window.transform.Find("ChattingWindow/Input").GetComponent<UIInput>().value = "hello village";
            UICamera.Tap(window.transform.Find("ChattingWindow/BtnSend").gameObject);
            RunUntil(() => ChatManager.instance.messages.Count == 1 && bobGot.Count == 1);
            for (int i = 0; i < 20; i++)
            {
                Frame();
            }

            ChatPacket got = Assert.Single(ChatManager.instance.messages);
            Assert.Equal(ChatManager.MODE_CHANNEL, got.mode);
            Assert.Equal("Aria[sub](A7)[/sub]", got.name);
            Assert.Equal("hello village", got.message);
            Assert.Equal("p-aria", got.sendPlayer);
            Assert.Equal(channel.ToString(), got.channel);
            Assert.Equal("Aria[sub](A7)[/sub]: hello village", window.transform.Find("ChatBar/Label").GetComponent<UILabel>().text);
            Assert.Contains("\"message\":\"hello village\"", Assert.Single(bobGot));
            Assert.Empty(carlGot); // another channel hears nothing
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
