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
            Assert.True(_session.FramesUntil(() => _peer.Got(PACKET_S2C.GUILD_SEND).Count == 1, 300), StartSession.Tree());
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
            // No guild yet: the lobby's search says so.
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupWindow0/Window/BtnOk") != null, 300), StartSession.Tree());
            _session.Tap("Screen2D/PopupList/PopupWindow0/Window/BtnOk");
            _session.Tap("Screen2D/WindowList/WindowGuildLobby/Window/CategoryBox/BtnGuildMake");
            _session.Command("type " + Make + "Scroll View/List/GuildNameBox/GuildName/InputBox " + name);
            _session.Tap(Make + "Scroll View/List/GuildPolicyBox/ApprobationBox/Button/BtnOn");
            _session.Tap(Make + "BtnMake");
            _session.Frames(5);
            _session.Tap("Screen2D/WindowList/WindowGuildLobby/PopGuildMakeInfo/Window/BtnOk");
            Assert.True(_session.FramesUntil(() => GameManager.instance.guild.isInGuild && !Overlay.instance.IsActiveLoadingIndicator(), 900));
            // Back closes what the lobby shows (its search's popup), then the lobby.
            for (int i = 0; i < 3 && Player.Program.Find("Screen2D/WindowList/WindowGuildLobby") != null; i++)
            {
                _session.Command("back");
                _session.Frames(10);
            }
            OpenGuild();
            Assert.True(_session.FramesUntil(InRoom, 3000), _session.ServerLog.ToString());
        }

        private void Yes()
        {
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupYesNo/button1") != null, 300), StartSession.Tree());
            _session.Frames(10);
            _session.Tap("Screen2D/PopupList/PopupYesNo/button1");
            _session.Frames(60);
        }

        [Fact]
        public void TheMasterRunsTheGuildFromTheRoomsHud()
        {
            const string Menu = "Screen2D/WindowList/WindowGuildMenu/Window/";
            const string Give = Menu + "CategoryItem/ScrollGuildContribution/";
            CreateAndEnter("Ironhold");
            var cara = new OtherPlayer(_session.Server.Port, "cara", "Cara");
            cara.AddCharacter(201, "Cara", 500, 400);
            string guild = GameManager.instance.guild.guildInfo.guildGUID;
            Assert.Equal("requested", (string)cara.Call("/guild/join/request", "GuildID", guild)["Status"]);

            // The menu's acceptance tab lists Cara's request; accepting it makes her a member.
            _session.Tap("Screen2D/GuildRoomHud/Menu");
            _session.Frames(60);
            _session.Tap(Menu + "CategoryBox/BtnGuildAcceptance");
            _session.Frames(60);
            Assert.Equal("Cara", Text(Menu + "CategoryItem/ScrollGuildAcceptance/Scroll View/Grid/GuildMemberList(Clone)/NameBox/NameLabel"));
            _session.Tap(Menu + "CategoryItem/ScrollGuildAcceptance/Scroll View/Grid/GuildMemberList(Clone)/ButtonBox/ButtonAcceptance");
            Yes();
            Assert.Contains("/guild/master/join/accept", _session.ServerLog.ToString());
            Assert.True((bool)cara.Call("/guild/getmyguild")["IsInGuild"]);

            // Nothing to donate yet: the game's own popup, nothing sent.
            _session.Command("back");
            _session.Tap(Menu + "CategoryBox/BtnGuildContribution");
            _session.Tap(Give + "BtnContribution");
            _session.Tap(Give + "PopGuildMakeInfo/Window/BtnOk");
            Assert.Contains("Guild Have No Donate Item", _session.Log.ToString());
            Assert.DoesNotContain("/guild/donate", _session.ServerLog.ToString());
            _session.Command("back");
            _session.Tap("Screen2D/GuildRoomHud/ButtonBack");

            // The treasure box gives its rows: 2 iron ore and 500 gold.
            _session.Tap("Screen2D/GuildRoomHud/ButtonGuildBox");
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowRewardGuildBox") != null, 600), StartSession.Tree());
            Assert.Equal(2, GameManager.instance.playerData.GetEtcItemData(11001).itemCount);
            Assert.Equal("500", Text("Screen2D/GuildRoomHud/MoneyBox/GoldBox/LabelGoldCount"));
            _session.Command("back");

            // Both ores donated (the slider's max): 20 points to the guild.
            _session.Tap("Screen2D/GuildRoomHud/Menu");
            _session.Frames(30);
            _session.Tap(Menu + "CategoryBox/BtnGuildContribution");
            _session.Tap(Give + "BtnContribution");
            _session.Tap(Give + "PopGuildMakeInfo/Window/SliderBox/BtnMax");
            _session.Tap(Give + "PopGuildMakeInfo/Window/BtnOk");
            Yes();
            Assert.Contains("/guild/donate {\"GuildID\":\"" + guild + "\",\"Count\":\"2\"}", _session.ServerLog.ToString());
            Assert.Equal("20", Text("Screen2D/GuildRoomHud/TopUi/AccountInfo/bg/GuildPoint"));

            // The settings: a new comment.
            _session.Tap(Menu + "CategoryBox/BtnGuildInfo");
            _session.Tap(Menu + "CategoryItem/ScrollGuildInfo/GuildInfoBox/BtnChange");
            _session.Command("type " + Menu + "CategoryItem/ScrollGuildInfo/PopGuildChangePolicy/Window/Scroll View/Grid/GuildNameBox/GuildComment/InputBox Weekend raids");
            _session.Tap(Menu + "CategoryItem/ScrollGuildInfo/PopGuildChangePolicy/Window/BtnOk");
            Yes();
            Assert.Contains("\"Comment\":\"Weekend raids\"", _session.ServerLog.ToString());
            _session.Tap("Screen2D/GuildRoomHud/ButtonBack");

            // The board: a message written, then made the notice.
            _session.Tap("Screen2D/GuildRoomHud/GuildBoard");
            _session.Frames(60);
            _session.Command("type Screen2D/PopupList/WindowGuildBoard/Window/InputBox hello board");
            _session.Tap("Screen2D/PopupList/WindowGuildBoard/Window/BtnWrite");
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/WindowGuildBoard/Window/ListView/GuildBoardList_0/noticeBtnObj") != null, 300));
            _session.Tap("Screen2D/PopupList/WindowGuildBoard/Window/ListView/GuildBoardList_0/noticeBtnObj");
            Yes();
            Assert.Equal("hello board", Text("Screen2D/PopupList/WindowGuildBoard/Window/TextBox/Text"));
            _session.Command("back");

            // The donation's hero points (known to the game from the next sign-in) buy in the guild shop; what costs more
            // than is left is refused by the shop's popup.
            _session.Restart();
            Assert.True(_session.FramesUntil(() => Player.Program.Find("UI Root/Intro/Fade/Background") != null, 1200), StartSession.Tree());
            _session.Tap("UI Root/Intro/Fade/Background");
            Assert.True(_session.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun(), 9000), StartSession.Tree());
            _session.Frames(60);
            OpenGuild();
            Assert.True(_session.FramesUntil(InRoom, 3000), _session.ServerLog.ToString());
            _session.Tap("Screen2D/GuildRoomHud/Shop");
            _session.Frames(60);
            const string Shop = "Screen2D/WindowList/WindowGuildShop/";
            Assert.Equal("20", Text(Shop + "Window/HeroPointBox/Point"));
            _session.Tap(Shop + "Window/Scroll View/Grid/GuildShopItem0");
            _session.Tap(Shop + "PopupBuyInfo/Window/BtnYes");
            Assert.True(_session.FramesUntil(() => Text(Shop + "Window/HeroPointBox/Point") == "10", 300), StartSession.Tree());
            Assert.Equal(2, GameManager.instance.playerData.GetEtcItemData(12001).itemCount);
            _session.Tap(Shop + "Window/Scroll View/Grid/GuildShopItem1");
            Assert.Contains("[Popup]  Guild Shop Not Enough Point", _session.Log.ToString());
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(_session.ServerLog.ToString(), "/guild/shop/buy"));
            _session.Command("back");
            _session.Tap("Screen2D/GuildRoomHud/ButtonBack");

            // Dismissal: the guild's name must be typed; a wrong one is refused with a toast.
            _session.Tap("Screen2D/GuildRoomHud/Menu");
            _session.Frames(30);
            _session.Tap(Menu + "CategoryItem/ScrollGuildInfo/BtnGuildClose");
            _session.Frames(30);
            _session.Command("type Screen2D/WindowList/WindowGuildDismiss/InputBox/Input_GuildName Ironhald");
            _session.Tap("Screen2D/WindowList/WindowGuildDismiss/InputBox/Btn_Ok");
            Assert.Contains("[Toast] Guild Close Fail", _session.Log.ToString());
            Assert.DoesNotContain("/guild/master/destroy", _session.ServerLog.ToString());
            _session.Command("type Screen2D/WindowList/WindowGuildDismiss/InputBox/Input_GuildName Ironhold");
            _session.Tap("Screen2D/WindowList/WindowGuildDismiss/InputBox/Btn_Ok");
            Assert.True(_session.FramesUntil(() => _session.ServerLog.ToString().Contains("/guild/master/destroy"), 300));
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupWindow0/Window/BtnOk") != null, 300));
            _session.Frames(10);
            _session.Tap("Screen2D/PopupList/PopupWindow0/Window/BtnOk");
            Assert.True(_session.FramesUntil(() => StartSession.VillageBegun(), 3000), StartSession.Tree());
            Assert.False(GameManager.instance.guild.isInGuild);
            Assert.False((bool)cara.Call("/guild/getmyguild")["IsInGuild"]);
            // The room's HUD outlives its scene here (the engine stand-in keeps a DontDestroyOnLoad child's whole root), so
            // for one frame it times the treasure box the room has just destroyed.
            EngineLoop.Exceptions.RemoveAll(e => e.StackTrace != null && e.StackTrace.Contains("GuildTreasureBox.SetTimmerPosition"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
