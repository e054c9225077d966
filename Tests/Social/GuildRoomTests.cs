using System.IO;
using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Social
{
    // The guild room and guild chat: two members of a guild meet in its room through the relay, on 1997
    // where the game's chat client dials it.
    public class GuildRoomTests : VillageTest
    {
        private const string Row = "Screen2D/WindowList/WindowGuildLobby/Window/CategoryItem/ScrollGuildSearch/SearchList/Scroll View/Grid/GuildListItem(Clone)/";
        private GuildPeer _peer;

        public GuildRoomTests() : base(null, 1997)
        {
        }

        public override void Dispose()
        {
            if (_peer != null) _peer.Dispose();
            base.Dispose();
        }

        private void OpenGuild()
        {
            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _s.Frames(30);
            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonGuild");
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
            _s.ToVillage();
            _s.CreateCharacter("Button_Worrior", "Hero");
            var master = new OtherPlayer(_s.Server.Port, "master", "Borin");
            master.AddCharacter(201, "Bree", 500, 400);
            string guild = (string)master.Call("/guild/create", "GuildName", "Dawnguard", "GuildAutoAccept", "true")["Guild"]["GUID"];
            string masterGuid = (string)master.Call("/guild/member/list", "GuildID", guild)["GuildMemberData"][0]["PlayerID"];

            // The lobby's instant join; back to the village, the guild button then enters the guild room.
            OpenGuild();
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Row + "ButtonBox/ButtonJoin") != null, 600), StartSession.Tree());
            _s.Tap(Row + "ButtonBox/ButtonJoin");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupYesNo/button1") != null, 300));
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_s.FramesUntil(() => GameManager.instance.guild.isInGuild && !Overlay.instance.IsActiveLoadingIndicator(), 900));
            _s.Command("back");
            _peer = new GuildPeer(1997, guild, masterGuid, "Borin");
            Assert.True(_s.FramesUntil(() => _peer.GuildChannel != 0, 300));
            OpenGuild();
            Assert.True(_s.FramesUntil(InRoom, 3000), _s.ServerLog.ToString());
            Assert.Equal("Dawnguard", QuestSteps.Label("Screen2D/GuildRoomHud/TopUi/AccountInfo/LabelAccountName"));
            Assert.Equal("2", QuestSteps.Label("Screen2D/GuildRoomHud/TopUi/AccountInfo/bg/GuildMemberCount"));
            Assert.NotNull(Player.Program.Find("Actors/pfWarriorNormal"));

            // The other member enters: each sees the other (the game shows its archer; the relay told it who was there).
            _peer.EnterRoom();
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Actors/pfArcherNormal") != null && _peer.Got(PACKET_S2C.GUILD_ROOM_JOIN).Count > 0, 600), StartSession.Tree());
            Assert.Contains("/search/character/main {\"UserID\":\"master\"}", _s.ServerLog.ToString());
            // The seated member's hero does not take over from this player's own.
            Assert.Equal(GameManager.instance.playerData.guid, GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().user_guid);
            var join = PACKET.RES_JOIN.GetRootAsRES_JOIN(new FlatBuffers.ByteBuffer(_peer.Got(PACKET_S2C.GUILD_ROOM_JOIN).Single()));
            Assert.Equal(new[] { (string)GameManager.instance.playerData.guid, masterGuid },
                Enumerable.Range(0, join.PLAYERDATASLength).Select(i => join.GetPLAYERDATAS(i).ID));

            // A line typed in the room's chat goes to the guild channel; the other's line shows in its chat box.
            _s.Tap(Chat + "ChatBar");
            _s.Command("type " + Chat + "ChattingWindow/Input hello guild");
            _s.Tap(Chat + "ChattingWindow/BtnSend");
            Assert.True(_s.FramesUntil(() => _peer.Got(PACKET_S2C.GUILD_SEND).Count == 1, 300), StartSession.Tree());
            _peer.Say("{\"mode\":30002,\"name\":\"Borin\",\"message\":\"hi Hero\",\"sendPlayer\":\"" + masterGuid + "\",\"recvPlayer\":\"0\",\"imoticon\":\"\"}");
            Assert.True(_s.FramesUntil(() => QuestSteps.Label(Chat + "ChatBar/Label") == "Borin: hi Hero", 300), StartSession.Tree());
            // (the balloon over the other's seat writes its text out letter by letter)
            Assert.True(_s.FramesUntil(() => UnityEngine.Object.FindObjectsOfType<TextBalloon>().Any(b => b.textLabel.text == "hi Hero"), 60));
            Assert.Empty(EngineLoop.Exceptions);
        }

        private const string Make = "Screen2D/WindowList/WindowGuildLobby/Window/CategoryItem/ScrollGuildMake/";

        // This player creates the guild in the lobby (approving each request), and enters its room from the guild button.
        private void CreateAndEnter(string name)
        {
            _s.ToVillage();
            _s.CreateCharacter("Button_Worrior", "Hero");
            OpenGuild();
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowGuildLobby/Window/CategoryBox/BtnGuildMake") != null, 600));
            // No guild yet: the lobby's search says so.
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupWindow0/Window/BtnOk") != null, 300), StartSession.Tree());
            _s.Tap("Screen2D/PopupList/PopupWindow0/Window/BtnOk");
            _s.Tap("Screen2D/WindowList/WindowGuildLobby/Window/CategoryBox/BtnGuildMake");
            _s.Command("type " + Make + "Scroll View/List/GuildNameBox/GuildName/InputBox " + name);
            _s.Tap(Make + "Scroll View/List/GuildPolicyBox/ApprobationBox/Button/BtnOn");
            _s.Tap(Make + "BtnMake");
            _s.Frames(5);
            _s.Tap("Screen2D/WindowList/WindowGuildLobby/PopGuildMakeInfo/Window/BtnOk");
            Assert.True(_s.FramesUntil(() => GameManager.instance.guild.isInGuild && !Overlay.instance.IsActiveLoadingIndicator(), 900));
            // Back closes what the lobby shows (its search's popup), then the lobby.
            for (int i = 0; i < 3 && Player.Program.Find("Screen2D/WindowList/WindowGuildLobby") != null; i++)
            {
                _s.Command("back");
                _s.Frames(10);
            }
            OpenGuild();
            Assert.True(_s.FramesUntil(InRoom, 3000), _s.ServerLog.ToString());
        }

        private void Yes()
        {
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupYesNo/button1") != null, 300), StartSession.Tree());
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            _s.Frames(60);
        }

        [Fact]
        public void TheMasterRunsTheGuildFromTheRoomsHud()
        {
            const string Menu = "Screen2D/WindowList/WindowGuildMenu/Window/";
            const string Give = Menu + "CategoryItem/ScrollGuildContribution/";
            CreateAndEnter("Ironhold");
            var cara = new OtherPlayer(_s.Server.Port, "cara", "Cara");
            cara.AddCharacter(201, "Cara", 500, 400);
            string guild = GameManager.instance.guild.guildInfo.guildGUID;
            Assert.Equal("requested", (string)cara.Call("/guild/join/request", "GuildID", guild)["Status"]);

            // The menu's acceptance tab lists Cara's request; accepting it makes her a member.
            _s.Tap("Screen2D/GuildRoomHud/Menu");
            _s.Frames(60);
            _s.Tap(Menu + "CategoryBox/BtnGuildAcceptance");
            _s.Frames(60);
            Assert.Equal("Cara", QuestSteps.Label(Menu + "CategoryItem/ScrollGuildAcceptance/Scroll View/Grid/GuildMemberList(Clone)/NameBox/NameLabel"));
            _s.Tap(Menu + "CategoryItem/ScrollGuildAcceptance/Scroll View/Grid/GuildMemberList(Clone)/ButtonBox/ButtonAcceptance");
            Yes();
            Assert.Contains("/guild/master/join/accept", _s.ServerLog.ToString());
            Assert.True((bool)cara.Call("/guild/getmyguild")["IsInGuild"]);

            // Nothing to donate yet: the game's own popup, nothing sent.
            _s.Command("back");
            _s.Tap(Menu + "CategoryBox/BtnGuildContribution");
            _s.Tap(Give + "BtnContribution");
            _s.Tap(Give + "PopGuildMakeInfo/Window/BtnOk");
            Assert.Contains("Guild Have No Donate Item", _s.Log.ToString());
            Assert.DoesNotContain("/guild/donate", _s.ServerLog.ToString());
            _s.Command("back");
            _s.Tap("Screen2D/GuildRoomHud/ButtonBack");

            // The treasure box gives its rows: 2 iron ore and 500 gold.
            _s.Tap("Screen2D/GuildRoomHud/ButtonGuildBox");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowRewardGuildBox") != null, 600), StartSession.Tree());
            Assert.Equal(2, GameManager.instance.playerData.GetEtcItemData(11001).itemCount);
            Assert.Equal("500", QuestSteps.Label("Screen2D/GuildRoomHud/MoneyBox/GoldBox/LabelGoldCount"));
            _s.Command("back");

            // Both ores donated (the slider's max): 20 points to the guild.
            _s.Tap("Screen2D/GuildRoomHud/Menu");
            _s.Frames(30);
            _s.Tap(Menu + "CategoryBox/BtnGuildContribution");
            _s.Tap(Give + "BtnContribution");
            _s.Tap(Give + "PopGuildMakeInfo/Window/SliderBox/BtnMax");
            _s.Tap(Give + "PopGuildMakeInfo/Window/BtnOk");
            Yes();
            Assert.Contains("/guild/donate {\"GuildID\":\"" + guild + "\",\"Count\":\"2\"}", _s.ServerLog.ToString());
            Assert.Equal("20", QuestSteps.Label("Screen2D/GuildRoomHud/TopUi/AccountInfo/bg/GuildPoint"));

            // The settings: a new comment.
            _s.Tap(Menu + "CategoryBox/BtnGuildInfo");
            _s.Tap(Menu + "CategoryItem/ScrollGuildInfo/GuildInfoBox/BtnChange");
            _s.Command("type " + Menu + "CategoryItem/ScrollGuildInfo/PopGuildChangePolicy/Window/Scroll View/Grid/GuildNameBox/GuildComment/InputBox Weekend raids");
            _s.Tap(Menu + "CategoryItem/ScrollGuildInfo/PopGuildChangePolicy/Window/BtnOk");
            Yes();
            Assert.Contains("\"Comment\":\"Weekend raids\"", _s.ServerLog.ToString());
            _s.Tap("Screen2D/GuildRoomHud/ButtonBack");

            // The board: a message written, then made the notice.
            _s.Tap("Screen2D/GuildRoomHud/GuildBoard");
            _s.Frames(60);
            _s.Command("type Screen2D/PopupList/WindowGuildBoard/Window/InputBox hello board");
            _s.Tap("Screen2D/PopupList/WindowGuildBoard/Window/BtnWrite");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/WindowGuildBoard/Window/ListView/GuildBoardList_0/noticeBtnObj") != null, 300));
            _s.Tap("Screen2D/PopupList/WindowGuildBoard/Window/ListView/GuildBoardList_0/noticeBtnObj");
            Yes();
            Assert.Equal("hello board", QuestSteps.Label("Screen2D/PopupList/WindowGuildBoard/Window/TextBox/Text"));
            _s.Command("back");

            // The donation's hero points (known to the game from the next sign-in) buy in the guild shop; what costs more
            // than is left is refused by the shop's popup.
            _s.Restart();
            Assert.True(_s.FramesUntil(() => Player.Program.Find("UI Root/Intro/Fade/Background") != null, 1200), StartSession.Tree());
            _s.Tap("UI Root/Intro/Fade/Background");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun(), 9000), StartSession.Tree());
            _s.Frames(60);
            OpenGuild();
            Assert.True(_s.FramesUntil(InRoom, 3000), _s.ServerLog.ToString());
            _s.Tap("Screen2D/GuildRoomHud/Shop");
            _s.Frames(60);
            const string Shop = "Screen2D/WindowList/WindowGuildShop/";
            Assert.Equal("20", QuestSteps.Label(Shop + "Window/HeroPointBox/Point"));
            _s.Tap(Shop + "Window/Scroll View/Grid/GuildShopItem0");
            _s.Tap(Shop + "PopupBuyInfo/Window/BtnYes");
            Assert.True(_s.FramesUntil(() => QuestSteps.Label(Shop + "Window/HeroPointBox/Point") == "10", 300), StartSession.Tree());
            Assert.Equal(2, GameManager.instance.playerData.GetEtcItemData(12001).itemCount);
            _s.Tap(Shop + "Window/Scroll View/Grid/GuildShopItem1");
            Assert.Contains("[Popup]  Guild Shop Not Enough Point", _s.Log.ToString());
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(_s.ServerLog.ToString(), "/guild/shop/buy"));
            _s.Command("back");
            _s.Tap("Screen2D/GuildRoomHud/ButtonBack");

            // Dismissal: the guild's name must be typed; a wrong one is refused with a toast. Cara, in the guild's channel,
            // is told (the relay's GUILD_DESTROY).
            _peer = new GuildPeer(1997, guild, (string)cara.Call("/player/load")["GUID"], "Cara");
            Assert.True(_s.FramesUntil(() => _peer.GuildChannel != 0, 300));
            _s.Tap("Screen2D/GuildRoomHud/Menu");
            _s.Frames(30);
            _s.Tap(Menu + "CategoryItem/ScrollGuildInfo/BtnGuildClose");
            _s.Frames(30);
            _s.Command("type Screen2D/WindowList/WindowGuildDismiss/InputBox/Input_GuildName Ironhald");
            _s.Tap("Screen2D/WindowList/WindowGuildDismiss/InputBox/Btn_Ok");
            Assert.Contains("[Toast] Guild Close Fail", _s.Log.ToString());
            Assert.DoesNotContain("/guild/master/destroy", _s.ServerLog.ToString());
            _s.Command("type Screen2D/WindowList/WindowGuildDismiss/InputBox/Input_GuildName Ironhold");
            _s.Tap("Screen2D/WindowList/WindowGuildDismiss/InputBox/Btn_Ok");
            Assert.True(_s.FramesUntil(() => _s.ServerLog.ToString().Contains("/guild/master/destroy"), 300));
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupWindow0/Window/BtnOk") != null, 300));
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupWindow0/Window/BtnOk");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun(), 3000), StartSession.Tree());
            Assert.False(GameManager.instance.guild.isInGuild);
            Assert.False((bool)cara.Call("/guild/getmyguild")["IsInGuild"]);
            _s.FramesUntil(() => _peer.Got(PACKET_S2C.GUILD_DESTROY).Count > 0, 300);
            Assert.Single(_peer.Got(PACKET_S2C.GUILD_DESTROY));
            // The room's HUD went with its scene (and the treasure box with the room's OnDestroy, in the same pass).
            Assert.Null(Player.Program.Find("Screen2D/GuildRoomHud"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
