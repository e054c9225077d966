/*
 * Covers the guild lobby and the guild server endpoints. The first two tests drive the game:
 * OtherPlayer creates a guild, then the game lists it, creates or requests to join a guild, and is
 * checked through GameManager.instance.guild, player gold and HUD labels. SecondStart restarts the
 * game on the same account so its guild state is loaded again. The last test uses only OtherPlayer
 * calls, covering the box, donations, settings, board and dismissal, and the errors that refuse
 * members who are not the master.
 */
using System;
using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Social
{
    // The guild lobby lists the guilds, and one is created from it, its name checked.
    public class GuildTests : VillageTest
    {
        private const string Make = "Screen2D/WindowList/WindowGuildLobby/Window/CategoryItem/ScrollGuildMake/";
        private const string NameBox = Make + "Scroll View/List/GuildNameBox/GuildName/InputBox";
        private const string Confirm = "Screen2D/WindowList/WindowGuildLobby/PopGuildMakeInfo/Window/";

        /// <summary>
        /// A null name leaves the box empty to reach the client's own empty-name check; after
        /// BtnMake, 5 frames let the popup or the confirm window appear.
        /// </summary>
        private void CreateAs(string name)
        {
            if (name != null)
            {
                Player.Program.Run("type " + NameBox + " " + name, TextWriter.Null);
            }
            _s.Tap(Make + "BtnMake");
            _s.Frames(5);
        }

        [Fact]
        public void AGuildIsCreatedUnderAFreeNameForItsGold()
        {
            _s.ToVillage();
            // Borin's guild takes the name Dawnguard first, so the game's later attempt at that
            // name is a duplicate.
            var other = new OtherPlayer(_s.Server.Port, "other", "Borin");
            other.Call("/guild/create", "GuildName", "Dawnguard");

            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _s.Frames(30);
            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonGuild");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowGuildLobby/Window/CategoryBox/BtnGuildMake") != null, 600),
                StartSession.Tree());
            // The lobby's first search lists the other player's guild.
            const string Listed = "Screen2D/WindowList/WindowGuildLobby/Window/CategoryItem/ScrollGuildSearch/SearchList/Scroll View/Grid/GuildListItem(Clone)/";
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Listed + "GuildName") != null, 300), StartSession.Tree());
            Assert.Equal("Dawnguard", Player.Program.Find(Listed + "GuildName").GetComponent<UILabel>().text);
            // The row shows its one member against a limit of 30.
            Assert.Equal("1/30", Player.Program.Find(Listed + "GuildMemberCount").GetComponent<UILabel>().text);
            _s.Tap("Screen2D/WindowList/WindowGuildLobby/Window/CategoryBox/BtnGuildMake");
            _s.Frames(5);

            // No name: the lobby's own popup, nothing sent. A name another guild has: the server refuses, nothing is taken.
            CreateAs(null);
            // The empty-name popup is found by its logged text, and its OK is tapped to clear it
            // before the next attempt.
            Assert.Contains("Enter a guild name [", _s.Log.ToString());
            _s.Tap("Screen2D/PopupList/PopupWindow0/Window/BtnOk");
            CreateAs("Dawnguard");
            _s.Tap(Confirm + "BtnOk");
            // The duplicate name reaches the server and is refused there; 10 frames later the
            // player is still outside any guild and gold is still 10,000.
            Assert.True(_s.FramesUntil(() => _s.ServerLog.ToString().Contains("duplicated guild name"), 300));
            _s.Frames(10);
            Assert.False(GameManager.instance.guild.isInGuild);
            Assert.Equal(10000, GameManager.instance.playerData.gold);

            CreateAs("Ironhold");
            Assert.Equal("Guild: Ironhold", Player.Program.Find(Confirm + "InfoBox/Info/GuildName").GetComponent<UILabel>().text);
            _s.Tap(Confirm + "BtnOk");
            Assert.True(_s.FramesUntil(() => GameManager.instance.guild.isInGuild, 300));
            Assert.Equal("Ironhold", GameManager.instance.guild.guildInfo.guildName);
            // Creation took the whole 10,000 gold, and the HUD label matches player data.
            Assert.Equal(0, GameManager.instance.playerData.gold);
            Assert.Equal("0", Player.Program.Find("Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/GoldBox/LabelGoldCount").GetComponent<UILabel>().text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The game starts again on the same save (the server keeps the account) and comes back to the village.
        private void SecondStart()
        {
            // The intro screen gets up to 1,200 frames and village plus HUD up to 9,000, since the
            // whole start sequence runs again.
            _s.Restart();
            Assert.True(_s.FramesUntil(() => Player.Program.Find("UI Root/Intro/Fade/Background") != null, 1200), StartSession.Tree());
            _s.Tap("UI Root/Intro/Fade/Background");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun(), 9000), StartSession.Tree());
            _s.Frames(60);
        }

        [Fact]
        public void AJoinRequestWaitsForTheMasterWhoAcceptsIt()
        {
            const string Row = "Screen2D/WindowList/WindowGuildLobby/Window/CategoryItem/ScrollGuildSearch/SearchList/Scroll View/Grid/GuildListItem(Clone)/";
            _s.ToVillage();
            var master = new OtherPlayer(_s.Server.Port, "other", "Borin");
            // GuildAutoAccept false makes the game's request wait for approval rather than joining
            // at once.
            string guild = (string)master.Call("/guild/create", "GuildName", "Dawnguard", "GuildTagActivity", "1", "GuildTagPolicy", "1",
                "GuildAutoAccept", "false")["Guild"]["GUID"];

            // The lobby lists the guild, which asks for approval: the row's request button, then the question's yes.
            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _s.Frames(30);
            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonGuild");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Row + "ButtonBox/ButtonRequest") != null, 600), StartSession.Tree());
            _s.Tap(Row + "ButtonBox/ButtonRequest");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupYesNo/button1") != null, 300));
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            // While the request is pending, the row's request button is replaced by a cancel
            // button.
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Row + "ButtonBox/ButtonCancel") != null, 300), StartSession.Tree());
            Assert.Null(Player.Program.Find(Row + "ButtonBox/ButtonRequest"));
            Assert.False(GameManager.instance.guild.isInGuild);

            // The master sees the request and accepts it: the guild has two members, and the game's guild button finds it.
            var request = master.Call("/guild/master/join/requestlist", "GuildID", guild)["RequestData"].Single();
            Assert.Equal(GameManager.instance.playerData.guid.ToString(), (string)request["PlayerID"]);
            // The master's own join request is refused, since the master is already a member.
            Assert.Equal("already in guild", (string)master.Call("/guild/join/request", "GuildID", guild)["err"]);
            master.Call("/guild/master/join/accept", "GuildID", guild, "PlayerID", (string)request["PlayerID"]);
            Assert.Equal(2, master.Call("/guild/member/list", "GuildID", guild)["GuildMemberData"].Count());
            // The acceptance happens only on the server; after the restart the game reports being
            // in the guild.
            SecondStart();
            Assert.True(GameManager.instance.guild.isInGuild);
            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _s.Frames(30);
            _s.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonGuild");
            Assert.True(_s.FramesUntil(() => GameManager.instance.guild.isInGuild, 300));
            Assert.Equal("Dawnguard", GameManager.instance.guild.guildInfo.guildName);
            Assert.Equal(2, GameManager.instance.guild.guildInfo.guildMembers);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void DonationsTakeTheItemTheBoxGivesItsRowsOnceTheMasterSetsTheNoticeAndOnlyTheMasterChangesOrDismissesTheGuild()
        {
            // No game flow here: both players talk to the server directly, and AutoAccept true
            // lets the member join at once, with Status reading accepted.
            var master = new OtherPlayer(_s.Server.Port, "master", "Borin");
            var member = new OtherPlayer(_s.Server.Port, "member", "Cara");
            string guild = (string)master.Call("/guild/create", "GuildName", "Dawnguard", "GuildAutoAccept", "true")["Guild"]["GUID"];
            Assert.Equal("accepted", (string)member.Call("/guild/join/request", "GuildID", guild)["Status"]);

            // The treasure box: GuildBoxRewardTable's group 0 (2 iron ore, 500 gold) once per cool time.
            var box = member.Call("/guild/guildbox", "GuildID", guild);
            Assert.Equal(new[] { 7001, 7002 }, box["ReceivedGuildBox"].Select(id => (int)id));
            Assert.Equal(2, (int)box["ItemData"][0]["ItemCount"]);
            // Gold 10,500 is the member's total with the box's 500 added, and a second claim
            // within the cool time is refused.
            Assert.Equal(10500, (int)box["Gold"]);
            Assert.Equal("guild box not ready", (string)member.Call("/guild/guildbox", "GuildID", guild)["err"]);

            // The box's iron ore (GeneralSetting's guild_donate_item) donated at 10 points each; more than held is refused.
            var donated = member.Call("/guild/donate", "GuildID", guild, "Count", "2");
            Assert.Equal(0, (int)donated["DonateItem"]["ItemCount"]);
            Assert.Equal(20, (int)donated["GuildMember"]["DonatePoint"]);
            Assert.Equal(20, (int)donated["Guild"]["DonatePoint"]);
            Assert.Equal("not enough item", (string)member.Call("/guild/donate", "GuildID", guild, "Count", "1")["err"]);

            Assert.Equal("not guild master", (string)member.Call("/guild/master/update/setting", "GuildID", guild, "GuildComment", "x")["err"]);
            // The master's setting change returns the updated guild, with AutoAccept now false.
            var changed = master.Call("/guild/master/update/setting", "GuildID", guild, "GuildComment", "Weekend raids",
                "GuildTagActivity", "6", "GuildTagPolicy", "5", "GuildAutoAccept", "false");
            Assert.Equal("Weekend raids", (string)changed["Guild"]["Comment"]);
            Assert.False((bool)changed["Guild"]["AutoAccept"]);

            // The board: both write, the master makes the member's message the notice; a member sets none.
            member.Call("/guild/board/write", "GuildID", guild, "MessageText", "Hello all");
            var board = master.Call("/guild/board/write", "GuildID", guild, "MessageText", "Welcome, Cara");
            // Messages come back newest first, so the member's Hello all sits at index 1, which
            // supplies the MessageID the master copies into the notice.
            Assert.Equal(new[] { "Welcome, Cara", "Hello all" }, board["messages"].Select(m => (string)m["Text"]));
            Assert.Equal("not guild master", (string)member.Call("/guild/board/notice/write", "GuildID", guild, "MessageText", "Mine")["err"]);
            string hello = (string)board["messages"][1]["MessageID"];
            Assert.Equal("Hello all", (string)master.Call("/guild/board/notice/copy", "GuildID", guild, "MessageID", hello)["notice"][0]["Text"]);

            Assert.Equal("not guild master", (string)member.Call("/guild/master/destroy", "GuildID", guild)["err"]);
            // Only the master's destroy succeeds, after which the member is no longer in any
            // guild.
            Assert.True((bool)master.Call("/guild/master/destroy", "GuildID", guild)["success"]);
            Assert.False((bool)member.Call("/guild/getmyguild")["IsInGuild"]);
        }
    }
}
