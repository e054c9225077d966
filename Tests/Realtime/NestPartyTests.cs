using System;
using System.Linq;
using FlatBuffers;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Realtime
{
    // Raid and chat in a nest room: a party line shows over the sender's slot in the waiting room, and in the nest map
    // the guest stands in on the host's side and its hits on the boss count there.
    public class NestPartyTests : IDisposable
    {
        private const string Rooms = "Screen2D/PopupList/WindowMergedWaitingRoom/Window/ScrollBox/ScrollNormalNest/";
        private const string Hud = "Screen2D/NestWaittingRoomHud/";
        private readonly StartSession _session = new StartSession();
        private NestPeer _peer;
        public void Dispose()
        {
            if (_peer != null) _peer.Close();
            GameTestProperty.bSimulationMode = false;
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        private static string Text(string path)
        {
            return Player.Program.Find(path).GetComponent<UILabel>().text;
        }

        private static string Tree(string path)
        {
            var w = new System.IO.StringWriter();
            Player.Program.Run("tree " + path, w);
            return w.ToString();
        }

        [Fact]
        public void APartyLineShowsOverItsSlotAndTheGuestFightsOnTheHostsSide()
        {
            _session.ToVillage();
            _session.CreateCharacter("Button_Worrior", "Brann");
            TableManager.instance.GetTable<QuestTable>().GetQuestInfo(1001).questProcess = QuestProcess.CLEARED;
            VillageHud.instance.GetComponentInChildren<MainMenuScrollView>().UpdateButtonState();
            _session.Tap("Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/Button_Nest/ButtonOn");
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowChallenge/NestBox/Window/Scroll View/Grid/ButtonNestMission(Clone)") != null, 300), "the nests");
            _session.Tap("Screen2D/WindowList/WindowChallenge/NestBox/Window/Scroll View/Grid/ButtonNestMission(Clone)/ButtonImg");
            _session.Frames(30);
            _session.Tap("Screen2D/WindowList/WindowNestQuest/QuestBox/QuestListBox/Scroll View/Grid/2");
            _session.Frames(30);
            _session.Tap("Screen2D/WindowList/WindowNestQuest/QuestInfoBox/ButtonMakeRoom");
            _session.FramesUntil(() => !Overlay.instance.IsActiveLoadingIndicator(), 300); // the relay's room list
            _session.Tap(Rooms + "BtnCreate");
            _session.Tap(Rooms + "WaitRoomPublicSetting/BtnPublic");
            Assert.True(_session.FramesUntil(() => Player.Program.Find(Hud + "NestWaitRoomUI/BtnStart/BackGround") != null, 1200), "the waiting room\n" + StartSession.Tree());

            var bob = new OtherPlayer(_session.ServerPort, "bob", "Bob");
            string bobCharacter = bob.AddCharacter(101, "Bors", 900, 700);
            string bobGuid = (string)bob.Call("/player/load")["GUID"];
            _peer = new NestPeer(_session.Server.RelayPort, bobGuid);
            _peer.Join((int)SimulationManager.instance.joinedChannel);
            Assert.True(_session.FramesUntil(() => _peer.Got(PACKET_S2C.JOIN_NEST_AFTER) && StartSession.Tree().Contains("\"Bob\""), 600), "Bob joins");

            // A party line (as the chat window's party mode sends it, SimulationManager.SendPartyMsg) reaches Bob and shows
            // over the sender's slot, in the waiting room's own chat box.
            SimulationManager.instance.SendPartyMsg(GameManager.instance.playerData.guid, "Host", "ready?", string.Empty);
            Assert.True(_session.FramesUntil(() => _peer.Got(PACKET_S2C.SEND) && Tree(Hud + "UserSlotBox/UserSlot1/Show_ChatBox").Contains("ready?"), 300), "the line\n" + Tree(Hud + "UserSlotBox"));

            _peer.Ready();
            Assert.True(_session.FramesUntil(() => _peer.Got(PACKET_S2C.READY), 300), "Bob is ready");
            _session.FramesUntil(() => SimulationManager.instance.GetAllPartyMember().Exists(p => p.user_guid == (PlayerKeyType)bobGuid && p.ready), 300);
            _session.Tap(Hud + "NestWaitRoomUI/BtnStart/BackGround");
            Assert.True(_session.FramesUntil(() => _peer.Got(PACKET_S2C.START), 300), "the raid starts");
            _peer.LoadComplete();

            // In the nest map Bob's character stands beside the host's; once the boss is out, Bob's hit on it takes the
            // boss's HP down on the host's side and counts as his contribution.
            Assert.True(_session.FramesUntil(() => _peer.Got(PACKET_S2C.SPAWN) && SimulationManager.instance.simulationArmyList.Count > 0, 3000), "the nest map");
            PlayerActor bors = SimulationManager.instance.simulationArmyList[(CharacterKeyType)bobCharacter];
            Assert.Equal("Bob", bors.characterData.name);
            Assert.True(bors.actorController.gameObject.activeInHierarchy);
            var spawn = PACKET.RES_SPAWN.GetRootAsRES_SPAWN(new ByteBuffer(_peer.Received.First(p => p.PacketID == (uint)PACKET_S2C.SPAWN).BufferData));
            Actor boss = Enumerable.Range(0, 4).Select(t => GameManager.instance.currentGameModeController.teamManager.GetTeamActorList(t)).Where(l => l != null)
                .SelectMany(l => l).First(a => a.GetGUID() == (CharacterKeyType)spawn.MONSTERGUID);
            Assert.True(_session.FramesUntil(() => boss.GetHp() > 0, 300));
            int hp = boss.GetHp();
            _peer.Attack(bobCharacter, spawn.MONSTERGUID, 50);
            Assert.True(_session.FramesUntil(() => boss.GetHp() == hp - 50, 300), "Bob's hit counts");
            Assert.Equal(50, SimulationManager.instance.GetContributionPoint((CharacterKeyType)bobCharacter));
            // The host's hero, on auto, hits back: its hits go to Bob.
            _session.Tap("Screen2D/Screen_Auto");
            Assert.True(_session.FramesUntil(() => _peer.Got(PACKET_S2C.ATTACK), 3000), "the host's hits reach Bob");
        }
    }
}
