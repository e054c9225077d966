using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Realtime
{
    // Nest raids. This player is the game from the README's start (it creates the room, or joins Bob's); the second
    // is Bob, an account on the same server whose client joins the room, or makes one, on the relay (NestPeer).
    public class NestTests : VillageTest
    {
        private const string Menu = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/";
        private const string Nest = "Screen2D/WindowList/WindowNestQuest/";
        private const string Rooms = "Screen2D/PopupList/WindowMergedWaitingRoom/Window/ScrollBox/ScrollNormalNest/";
        private const string Hud = "Screen2D/NestWaittingRoomHud/";
        private const string Result = "Screen2D/WindowList/WindowResult_Nest/";
        private NestPeer _peer;

        public override void Dispose()
        {
            if (_peer != null) _peer.Close();
            // A test ends in a nest room: the game's simulation mode (a static) would skip the next session's chat connection.
            GameTestProperty.bSimulationMode = false;
            base.Dispose();
        }

        // A character, the HUD's nest item (open once stage 1-1 is cleared: marked so here, as the quest tests clear it),
        // the nest of NestInfoTable and its normal quest (8401) shown with the plays left.
        private void OpenNestQuest()
        {
            ToVillageWithWarrior();
            TableManager.instance.GetTable<QuestTable>().GetQuestInfo(1001).questProcess = QuestProcess.CLEARED;
            VillageHud.instance.GetComponentInChildren<MainMenuScrollView>().UpdateButtonState();
            _s.Tap(Menu + "Button_Nest/ButtonOn");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowChallenge/NestBox/Window/Scroll View/Grid/ButtonNestMission(Clone)") != null, 300), "the nests\n" + StartSession.Tree());
            _s.Tap("Screen2D/WindowList/WindowChallenge/NestBox/Window/Scroll View/Grid/ButtonNestMission(Clone)/ButtonImg");
            _s.Frames(30);
            _s.Tap(Nest + "QuestBox/QuestListBox/Scroll View/Grid/2");
            _s.Frames(30);
            Assert.Equal("Goblin Chief", QuestSteps.Label(Nest + "QuestInfoBox/MonNameBox/MonName"));
            Assert.Equal("Plays left 5/5", QuestSteps.Label(Nest + "QuestInfoBox/ChallengeCount"));
            _s.Tap(Nest + "QuestInfoBox/ButtonMakeRoom");
            _s.FramesUntil(() => !Overlay.instance.IsActiveLoadingIndicator(), 300); // the relay's room list
        }

        [Fact]
        public void TwoPlayersRaidANestFromTheRoomTheFirstCreatedAndBothSeeTheResult()
        {
            OpenNestQuest();
            var bob = new OtherPlayer(_s.ServerPort, "bob", "Bob");
            bob.AddCharacter(101, "Bors", 900, 700);

            // The quest's room list: a public room, the waiting room with this player as host.
            _s.Tap(Rooms + "BtnCreate");
            _s.Tap(Rooms + "WaitRoomPublicSetting/BtnPublic");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Hud + "NestWaitRoomUI/BtnStart/BackGround") != null, 1200), "the waiting room\n" + StartSession.Tree());
            Assert.Equal(GameManager.GameMode.NEST_WAITTING_ROOM, GameManager.instance.currentGameMode);

            // Bob joins by the room's number and shows in the second slot; he readies, and the host starts.
            string bobGuid = (string)bob.Call("/player/load")["GUID"];
            _peer = new NestPeer(_s.Server.RelayPort, bobGuid);
            _peer.Join((int)SimulationManager.instance.joinedChannel);
            Assert.True(_s.FramesUntil(() => _peer.Got(PACKET_S2C.JOIN_NEST_AFTER) && Player.Program.Find(Hud + "UserSlotBox/UserSlot2/UserNameBox/UserName") != null
                && QuestSteps.Label(Hud + "UserSlotBox/UserSlot2/UserNameBox/UserName") == "Bob", 600), "Bob joins\n" + StartSession.Tree());
            // Party chat in the room, as the chat window's party mode sends it (SimulationManager.SendPartyMsg):
            // the host's line reaches Bob, Bob's reaches the host's chat messages (the chat window is not open in the
            // waiting room).
            SimulationManager.instance.SendPartyMsg(GameManager.instance.playerData.guid, "Host", "ready?", string.Empty);
            Assert.True(_s.FramesUntil(() => _peer.Got(PACKET_S2C.SEND), 300), "the host's line reaches Bob");
            _peer.Say("{\"mode\":30003,\"name\":\"Bob\",\"message\":\"go\",\"sendPlayer\":\"" + bobGuid + "\",\"recvPlayer\":\"0\",\"imoticon\":\"\"}");
            Assert.True(_s.FramesUntil(() => ChatManager.instance.messages.Exists(m => m.mode == 30003 && m.name == "Bob" && m.message == "go"), 300), "Bob's line arrives");
            _peer.Ready();
            Assert.True(_s.FramesUntil(() => _peer.Got(PACKET_S2C.READY), 300), "Bob is ready");
            _s.FramesUntil(() => SimulationManager.instance.GetAllPartyMember().Exists(p => p.user_guid == (PlayerKeyType)bobGuid && p.ready), 300);
            _s.Tap(Hud + "NestWaitRoomUI/BtnStart/BackGround");
            Assert.True(_s.FramesUntil(() => _peer.Got(PACKET_S2C.START), 300), "the raid starts\n" + StartSession.Tree());
            _peer.LoadComplete();

            // In the nest map: the host's moves and attacks (its animations, with their places) and the boss's spawn reach
            // Bob.
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/Screen_Auto") != null
                && GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor() != null, 3000), "the nest map\n" + StartSession.Tree());
            Assert.Contains("/quest/start {\"ChapterID\":\"8401\",\"QuestID\":\"8401\"", _s.ServerLog.ToString());
            _s.Tap("Screen2D/Screen_Auto");
            Assert.True(_s.FramesUntil(() => _peer.Got(PACKET_S2C.SPAWN) && _peer.Got(PACKET_S2C.ANIM), 3000), "the boss and the host's moves reach Bob");
            // The boss dies; the clear is reported, the result shows both players and Bob receives the host's reward.
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Result + "ResultBox/NormalInfo/Character2/CharacterNameBox/CharacterName") != null, 9000), "the result\n" + StartSession.Tree());
            Assert.Contains("/quest/clear {\"ChapterID\":\"8401\",\"QuestID\":\"8401\"", _s.ServerLog.ToString());
            Assert.Equal("Bob", QuestSteps.Label(Result + "ResultBox/NormalInfo/Character2/CharacterNameBox/CharacterName"));
            Assert.True(_s.FramesUntil(() => _peer.Got(PACKET_S2C.REWARD), 300), "Bob receives the reward");
            // The host's own reward (the nest's item, RewardTable 8401) shows in its slot.
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Result + "ResultBox/NormalInfo/Character1/Step1/ItemRewardBox/Scroll View/ItemGrid/EtcIcon12001") != null, 600), "the host's reward\n" + StartSession.Tree());
            // Bob's reward, a boosted potion and a boosted helmet, shows in his slot with both marked as boosted.
            _peer.Reward("[{\"ItemID\":12001,\"ItemCount\":1}]", "[{\"ItemID\":12001,\"ItemCount\":1}]",
                Newtonsoft.Json.JsonConvert.SerializeObject(new[] { new EquipData(101001) }), "[{\"EquipmentID\":101001,\"Level\":1,\"Rarity\":0,\"Grade\":1}]");
            const string BobsItems = Result + "ResultBox/NormalInfo/Character2/Step1/ItemRewardBox/Scroll View/ItemGrid/";
            Assert.True(_s.FramesUntil(() => Player.Program.Find(BobsItems + "EtcIcon12001") != null, 600), "Bob's reward\n" + StartSession.Tree());
            Assert.True(Player.Program.Find(BobsItems + "EquipIcon101001").GetComponent<UIEquipIcon>().boosterIconObj.activeSelf);
            Assert.True(Player.Program.Find(BobsItems + "EtcIcon12001").GetComponent<UIEtcItemIcon>().boosterIconObj.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
            // Every slot ended: the exit goes back to the village with one play fewer.
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Result + "ResultButton/Container/ExitButton") != null, 600), "the exit\n" + StartSession.Tree());
            _s.Tap(Result + "ResultButton/Container/ExitButton");
            Assert.True(_s.FramesUntil(() => GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE && GameManager.instance.playerData.nestTicketCount == 4, 3000), "the village");
            // The nest window, saved as the room was joined, reopens over the village; the HUD begins under it.
            Assert.True(_s.FramesUntil(() => StartSession.HudBegun() && Player.Program.Find(Nest + "QuestInfoBox/ChallengeCount") != null, 600), "the nest window\n" + StartSession.Tree());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AGuestLeavesTheWaitingRoomByTheDevicesBackToTheVillage()
        {
            OpenNestQuest();
            var bob = new OtherPlayer(_s.ServerPort, "bob", "Bob");
            string bobCharacter = bob.AddCharacter(101, "Bors", 900, 700);
            _peer = new NestPeer(_s.Server.RelayPort, (string)bob.Call("/player/load")["GUID"]);
            // Bob makes a room for the nest's quest.
            _peer.Create(8401, bobCharacter, "Bob", 101);
            Assert.True(_s.FramesUntil(() => _peer.Got(PACKET_S2C.CREATE_NEST), 300), "Bob's room");

            // This player joins Bob's room by its number and shows in the second slot, Bob in the first.
            _s.Tap(Rooms + "BtnRoomSearch");
            Player.Program.Run("type " + Rooms + "RoomSearch/Input 1001", System.IO.TextWriter.Null);
            _s.Tap(Rooms + "RoomSearch/BtnJoin");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Hud + "UserSlotBox/UserSlot2/UserNameBox/UserName") != null
                && QuestSteps.Label(Hud + "UserSlotBox/UserSlot1/UserNameBox/UserName") == "Bob", 1200), "the waiting room\n" + StartSession.Tree());

            // The device's back leaves the room (the relay tells Bob) and goes back to the village.
            _s.Command("back");
            Assert.True(_s.FramesUntil(() => _peer.Got(PACKET_S2C.LEAVE_NEST), 300), "the leave reaches Bob\n" + StartSession.Tree());
            Assert.True(_s.FramesUntil(() => GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE && StartSession.VillageBegun() && StartSession.HudBegun(), 3000), "the village\n" + StartSession.Tree());
        }

        [Fact]
        public void AnEmptyBoardMessageIsRefusedPlaysAreChargedForDiaAndAGoneOrFullRoomIsRefused()
        {
            OpenNestQuest();

            // The nest board: an empty message is refused with a toast; a message written shows on the quest's board.
            _s.Tap(Nest + "QuestInfoBox/BtnBoard");
            Assert.True(_s.FramesUntil(() => _s.ServerLog.ToString().Contains("/nestboard/list {\"QuestID\":\"8401\"") && !StartSession.RequestOut(), 3000), "the board");
            Assert.Equal("Goblin Nest", QuestSteps.Label("Screen2D/PopupList/WindowNestBoard/Window/NestName"));
            _s.Tap("Screen2D/PopupList/WindowNestBoard/Window/BtnWrite");
            Assert.True(Player.Program.Find("Overlay/Toast") != null, "an empty message is refused");
            Assert.DoesNotContain("/nestboard/write", _s.ServerLog.ToString());
            Player.Program.Run("type Screen2D/PopupList/WindowNestBoard/Window/InputBox need a healer", System.IO.TextWriter.Null);
            _s.Tap("Screen2D/PopupList/WindowNestBoard/Window/BtnWrite");
            Assert.True(_s.FramesUntil(() => StartSession.Tree().Contains("need a healer"), 3000), "the message shows\n" + StartSession.Tree());
            _s.Frames(120);

            // Charging the plays: without the dia the game offers the diamond shop and sends nothing; with them the
            // server takes 10 (GeneralSetting nest_charge_count) and fills the plays.
            _s.Tap("Screen2D/PopupList/WindowMergedWaitingRoom/Window/BtnClose");
            _s.Tap(Nest + "QuestInfoBox/ChallengeCount/BtnCharge");
            Assert.True(StartSession.Tree().Contains("PopupYesNo"), "the diamond shop is offered\n" + StartSession.Tree());
            Assert.DoesNotContain("/event/nestquest/charge", _s.ServerLog.ToString());
            _s.Tap("Screen2D/PopupList/PopupYesNo/button2");
            _s.GiveDia(30);
            _s.Tap(Nest + "QuestInfoBox/ChallengeCount/BtnCharge");
            Assert.True(_s.FramesUntil(() => _s.ServerLog.ToString().Contains("/event/nestquest/charge {} -> {\"success\":true") && !StartSession.RequestOut(), 300), "charged");
            Assert.Contains("\"NestTicket\":{\"Count\":5,\"RegenTime\":\"\",\"Charge\":1},\"Cash\":0,\"FreeCash\":20", _s.ServerLog.ToString());
            Assert.Equal("Plays left 5/5", QuestSteps.Label(Nest + "QuestInfoBox/ChallengeCount"));

            // A room number that no room has: the room list's search asks the relay, which says the room can't be
            // joined, and the game refuses with a toast and stays in the village.
            _s.Tap(Nest + "QuestInfoBox/ButtonMakeRoom");
            _s.FramesUntil(() => !Overlay.instance.IsActiveLoadingIndicator(), 300); // the relay's room list
            _s.Tap(Rooms + "BtnRoomSearch");
            Player.Program.Run("type " + Rooms + "RoomSearch/Input 1999", System.IO.TextWriter.Null);
            _s.Tap(Rooms + "RoomSearch/BtnJoin");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Overlay/Toast") != null, 300), "a toast refuses the room\n" + StartSession.Tree());
            Assert.Equal("Cannot Join Room", Player.Program.Find("Overlay/Toast").GetComponentInChildren<UILabel>().text);
            Assert.Equal(GameManager.GameMode.VILLAGE, GameManager.instance.currentGameMode);

            // A full room: this player's room takes three more, a fifth is refused.
            _s.Frames(120);
            _s.Tap(Rooms + "BtnCreate");
            _s.Tap(Rooms + "WaitRoomPublicSetting/BtnPublic");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Hud + "NestWaitRoomUI/BtnStart/BackGround") != null, 1200), "the waiting room");
            var peers = Enumerable.Range(1, 4).Select(i =>
            {
                var other = new OtherPlayer(_s.ServerPort, "p" + i, "P" + i);
                other.AddCharacter(101, "C" + i, 900, 700);
                return new NestPeer(_s.Server.RelayPort, (string)other.Call("/player/load")["GUID"]);
            }).ToList();
            foreach (NestPeer p in peers) p.Join((int)SimulationManager.instance.joinedChannel);
            Assert.True(_s.FramesUntil(() => peers.Count(p => p.Got(PACKET_S2C.JOIN_NEST_AFTER)) == 3 && peers.Count(p => p.Got(PACKET_S2C.ERROR_CODE)) == 1, 600), "three join, the fifth is refused");
            Assert.Equal(8, PACKET.RES_ERROR.GetRootAsRES_ERROR(new FlatBuffers.ByteBuffer(peers.Single(p => p.Got(PACKET_S2C.ERROR_CODE)).Received.Single().BufferData)).CODE);
            peers.ForEach(p => p.Close());
        }
    }
}
