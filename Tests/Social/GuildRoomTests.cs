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

        [Fact]
        public void Explore()
        {
            _session.ToVillage();
            _session.CreateCharacter("Button_Worrior", "Hero");
            var master = new OtherPlayer(_session.Server.Port, "master", "Borin");
            master.AddCharacter(201, "Bree", 500, 400);
            string guild = (string)master.Call("/guild/create", "GuildName", "Dawnguard", "GuildAutoAccept", "true")["Guild"]["GUID"];
            string masterGuid = (string)master.Call("/guild/member/list", "GuildID", guild)["GuildMemberData"][0]["PlayerID"];

            OpenGuild();
            Assert.True(_session.FramesUntil(() => Player.Program.Find(Row + "ButtonBox/ButtonJoin") != null, 600), StartSession.Tree());
            _session.Tap(Row + "ButtonBox/ButtonJoin");
            _session.Frames(20);
            if (Player.Program.Find("Screen2D/PopupList/PopupYesNo/button1") != null) _session.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_session.FramesUntil(() => GameManager.instance.guild.isInGuild, 300), _session.ServerLog.ToString());

            _session.FramesUntil(() => !Overlay.instance.IsActiveLoadingIndicator(), 300);
            File.WriteAllText("/tmp/social-back.txt", GameUtility.LockTouchState + " " + Overlay.instance.IsActiveLoadingIndicator() + " " + WindowManager.instance.GetCurrentMainWindowID() + " " + Player.Program.Find("Screen2D/PopupList/PopupYesNo"));
            _session.Command("back");
            File.AppendAllText("/tmp/social-back.txt", " after " + WindowManager.instance.GetCurrentMainWindowID() + " " + Player.Program.Find("Screen2D/WindowList/WindowGuildLobby"));
            _session.Frames(10);
            _peer = new GuildPeer(1997, guild, masterGuid, "Borin");
            Assert.True(_session.FramesUntil(() => _peer.GuildChannel != 0, 300));
            _peer.EnterRoom();
            _session.Frames(10);
            OpenGuild();
            bool ok = _session.FramesUntil(() => GameManager.instance.currentGameModeController is GuildRoomModeController
                && ((GuildRoomModeController)GameManager.instance.currentGameModeController).isLoadedGuildRoom(), 3000);
            _session.Frames(100);
            File.WriteAllText("/tmp/social-explore.txt", ok + "\n" + StartSession.Tree() + "\n----\n" + _session.Log + "\n----\n" + _session.ServerLog
                + "\n---- exceptions\n" + string.Join("\n", EngineLoop.Exceptions.Select(e => e.ToString())));
            Assert.True(ok);
        }
    }
}
