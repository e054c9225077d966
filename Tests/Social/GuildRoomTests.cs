using System;
using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Social
{
    // Job 33 (the guild room) and job 34 (guild chat): two members of a guild meet in its room through the relay, on 1997
    // where the game's chat client dials it.
    public class GuildRoomTests : IDisposable
    {
        private const string Row = "Screen2D/WindowList/WindowGuildLobby/Window/CategoryItem/ScrollGuildSearch/SearchList/Scroll View/Grid/GuildListItem(Clone)/";
        private readonly StartSession _session = new StartSession(1997);
        private GuildPeer _peer;

        public void Dispose()
        {
            if (_peer != null) _peer.Dispose();
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        private void OpenGuild()
        {
            _session.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _session.Frames(30);
            _session.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonGuild");
        }

        private static string Text(string path)
        {
            GameObject go = Player.Program.Find(path);
            Assert.True(go != null, "no " + path + "\n" + StartSession.Tree());
            return go.GetComponent<UILabel>().text;
        }

        private static bool InRoom()
        {
            var room = GameManager.instance.currentGameModeController as GuildRoomModeController;
            return room != null && room.isLoadedGuildRoom();
        }

        [Fact]
        public void TwoMembersSeeEachOtherInTheGuildRoomAndExchangeAGuildLine()
        {
            const string Chat = "Screen2D/WindowList/WindowChat/";
            _session.ToVillage();
            _session.CreateCharacter("Button_Worrior", "Hero");
            var master = new OtherPlayer(_session.Server.Port, "master", "Borin");
            master.AddCharacter(201, "Bree", 500, 400);
            string guild = (string)master.Call("/guild/create", "GuildName", "Dawnguard", "GuildAutoAccept", "true")["Guild"]["GUID"];
            string masterGuid = (string)master.Call("/guild/member/list", "GuildID", guild)["GuildMemberData"][0]["PlayerID"];

            // The lobby's instant join; back to the village, the guild button then enters the guild room.
            OpenGuild();
            Assert.True(_session.FramesUntil(() => Player.Program.Find(Row + "ButtonBox/ButtonJoin") != null, 600), StartSession.Tree());
            _session.Tap(Row + "ButtonBox/ButtonJoin");
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupYesNo/button1") != null, 300));
            _session.Frames(10);
            _session.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_session.FramesUntil(() => GameManager.instance.guild.isInGuild && !Overlay.instance.IsActiveLoadingIndicator(), 900));
            _session.Command("back");
            _peer = new GuildPeer(1997, guild, masterGuid, "Borin");
            Assert.True(_session.FramesUntil(() => _peer.GuildChannel != 0, 300));
            OpenGuild();
            Assert.True(_session.FramesUntil(InRoom, 3000), _session.ServerLog.ToString());
            Assert.Equal("Dawnguard", Text("Screen2D/GuildRoomHud/TopUi/AccountInfo/LabelAccountName"));
            Assert.Equal("2", Text("Screen2D/GuildRoomHud/TopUi/AccountInfo/bg/GuildMemberCount"));
            Assert.NotNull(Player.Program.Find("Actors/pfWarriorNormal"));

            // The other member enters: each sees the other (the game shows its archer; the relay told it who was there).
            _peer.EnterRoom();
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Actors/pfArcherNormal") != null, 600), StartSession.Tree());
            Assert.Contains("/search/character/main {\"UserID\":\"master\"}", _session.ServerLog.ToString());
            var join = PACKET.RES_JOIN.GetRootAsRES_JOIN(new FlatBuffers.ByteBuffer(_peer.Got(PACKET_S2C.GUILD_ROOM_JOIN).Single()));
            Assert.Equal(new[] { (string)GameManager.instance.playerData.guid, masterGuid },
                Enumerable.Range(0, join.PLAYERDATASLength).Select(i => join.GetPLAYERDATAS(i).ID));

            // A line typed in the room's chat goes to the guild channel; the other's line shows in its chat box.
            _session.Tap(Chat + "ChatBar");
            _session.Command("type " + Chat + "ChattingWindow/Input hello guild");
            _session.Tap(Chat + "ChattingWindow/BtnSend");
            Assert.True(_session.FramesUntil(() => _peer.Got(PACKET_S2C.GUILD_SEND).Count == 1, 300));
            _peer.Say("{\"mode\":30002,\"name\":\"Borin\",\"message\":\"hi Hero\",\"sendPlayer\":\"" + masterGuid + "\",\"recvPlayer\":\"0\",\"imoticon\":\"\"}");
            Assert.True(_session.FramesUntil(() => Text(Chat + "ChatBar/Label") == "Borin: hi Hero", 300), StartSession.Tree());
            // (the balloon over the other's seat writes its text out letter by letter)
            Assert.True(_session.FramesUntil(() => UnityEngine.Object.FindObjectsOfType<TextBalloon>().Any(b => b.textLabel.text == "hi Hero"), 60));
            Assert.Empty(EngineLoop.Exceptions);
        }

        private const string Make = "Screen2D/WindowList/WindowGuildLobby/Window/CategoryItem/ScrollGuildMake/";

        // This player creates the guild in the lobby (approving each request), and enters its room from the guild button.
        private void CreateAndEnter(string name)
        {
            _session.ToVillage();
            _session.CreateCharacter("Button_Worrior", "Hero");
            OpenGuild();
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowGuildLobby/Window/CategoryBox/BtnGuildMake") != null, 600));
            _session.Tap("Screen2D/WindowList/WindowGuildLobby/Window/CategoryBox/BtnGuildMake");
            _session.Command("type " + Make + "Scroll View/List/GuildNameBox/GuildName/InputBox " + name);
            _session.Tap(Make + "Scroll View/List/GuildPolicyBox/ApprobationBox/Button/BtnOn");
            _session.Tap(Make + "BtnMake");
            _session.Frames(5);
            _session.Tap("Screen2D/WindowList/WindowGuildLobby/PopGuildMakeInfo/Window/BtnOk");
            Assert.True(_session.FramesUntil(() => GameManager.instance.guild.isInGuild && !Overlay.instance.IsActiveLoadingIndicator(), 900));
            string diag = GameUtility.LockTouchState + " " + Overlay.instance.TryCloseToastMessage() + " " + PopupManager.instance.ProcessBackButton() + " " + WindowManager.instance.GetCurrentMainWindowID() + " " + ScenarioUIMgr.Instance.IsActiveScenario();
            File.WriteAllText("/tmp/social-diag.txt", diag);
            _session.Command("back");
            Assert.True(Player.Program.Find("Screen2D/WindowList/WindowGuildLobby") == null, diag + " " + WindowManager.instance.GetCurrentMainWindowID());
            OpenGuild();
            Assert.True(_session.FramesUntil(InRoom, 3000), _session.ServerLog.ToString());
        }

        [Fact]
        public void ExploreMenu()
        {
            const string Menu = "Screen2D/WindowList/WindowGuildMenu/Window/";
            var log = new StringWriter();
            CreateAndEnter("Ironhold");
            var cara = new OtherPlayer(_session.Server.Port, "cara", "Cara");
            cara.AddCharacter(201, "Cara", 500, 400);
            string guild = GameManager.instance.guild.guildInfo.guildGUID;
            Assert.Equal("requested", (string)cara.Call("/guild/join/request", "GuildID", guild)["Status"]);
            _session.Frames(100);
            _session.Tap("Screen2D/GuildRoomHud/Menu");
            _session.Frames(60);
            _session.Tap(Menu + "CategoryBox/BtnGuildAcceptance");
            _session.Frames(60);
            _session.Tap(Menu + "CategoryItem/ScrollGuildAcceptance/Scroll View/Grid/GuildMemberList(Clone)/ButtonBox/ButtonAcceptance");
            _session.Frames(60);
            log.WriteLine("== accept\n" + StartSession.Tree());
            if (Player.Program.Find("Screen2D/PopupList/PopupYesNo/button1") != null) { _session.Tap("Screen2D/PopupList/PopupYesNo/button1"); _session.Frames(60); }
            _session.Tap(Menu + "CategoryBox/BtnGuildContribution");
            _session.Frames(30);
            _session.Tap(Menu + "CategoryItem/ScrollGuildContribution/BtnContribution");
            _session.Frames(30);
            _session.Tap(Menu + "CategoryItem/ScrollGuildContribution/PopGuildMakeInfo/Window/BtnOk");
            _session.Frames(30);
            log.WriteLine("== donate nothing\n" + StartSession.Tree());
            _session.Command("back");
            _session.Command("back");
            _session.Command("back");
            _session.Frames(30);
            _session.Tap("Screen2D/GuildRoomHud/ButtonGuildBox");
            _session.Frames(200);
            log.WriteLine("== box\n" + StartSession.Tree());
            _session.Tap("Screen2D/GuildRoomHud/GuildBoard");
            _session.Frames(60);
            _session.Command("type Screen2D/PopupList/WindowGuildBoard/Window/InputBox hello board");
            _session.Tap("Screen2D/PopupList/WindowGuildBoard/Window/BtnWrite");
            _session.Frames(60);
            log.WriteLine("== board\n" + StartSession.Tree());
            File.WriteAllText("/tmp/social-explore.txt", log + "\n----\n" + _session.Log + "\n----\n" + _session.ServerLog
                + "\n---- exceptions\n" + string.Join("\n", EngineLoop.Exceptions.Select(e => e.ToString())));
        }
    }
}
