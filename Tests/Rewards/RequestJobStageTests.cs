using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Rewards
{
    // Request jobs (job 31) completed by the game's own report: the elder's job (clear a stage) and the jester's
    // accepted, the jester's cancelled, stage 1-1 played (the mission's end reports Target_Stage_Clear through
    // /requestjob/update), then the elder's job cleared for its gold and honor medals.
    public class RequestJobStageTests : IDisposable
    {
        private const string Hud = "Screen2D/VillageHud/VillageHud/";
        private const string RequestJob = "Screen2D/WindowList/WindowRequestJob/Window/";
        private const string Stage = "Screen2D/WindowList/WindowStage/";
        private const string Team = "Screen2D/WindowList/WindowTeam/Window/";
        private const string Result = "Screen2D/WindowList/WindowResult_Mission/";
        private readonly StartSession _s;

        public RequestJobStageTests()
        {
            typeof(WindowAttendance).GetField("_showedState", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
            _s = new StartSession();
        }

        public void Dispose()
        {
            _s.Dispose();
            VillageHud.ResetForLogout();
        }

        private static int Calls(StartSession s, string uri)
        {
            return Regex.Matches(s.ServerLog.ToString(), "GameServer: " + Regex.Escape(uri) + " ").Count;
        }

        private static bool Answered(StartSession s, string uri, int count)
        {
            return s.FramesUntil(() => Calls(s, uri) >= count && !Overlay.instance.IsActiveLoadingIndicator(), 600);
        }

        private static IEnumerable<string> Jobs(string grid)
        {
            return Player.Program.Find(RequestJob + grid).GetComponentsInChildren<UIRequestJobItem>()
                .Select(o => o.transform.Find("TextBox/Title").GetComponent<UILabel>().text).ToList();
        }

        private static string Text(string path)
        {
            GameObject o = Player.Program.Find(path);
            return o == null ? null : o.GetComponent<UILabel>().text;
        }

        /// <summary>
        /// A warrior in the village; the request jobs' first two offered ones (the elder's and the jester's) accepted and
        /// the jester's cancelled; stage 1-1 played in auto mode (its end reports the clear), back in the village.
        /// </summary>
        internal static void ElderJobDoneByStageClear(StartSession s)
        {
            s.ToVillage();
            s.CreateCharacter("Button_Worrior", "Brann");
            s.Tap(Hud + "TopButton/Home/ButtonRequestJob");
            Assert.True(Answered(s, "/requestjob/list", 1), "the list\n" + s.ServerLog);
            for (int i = 1; i <= 2; i++)
            {
                s.Command("touch");
                s.Tap(RequestJob + "RequestBox/Scroll View/Grid/RequestJobList(Clone)/BtnAccept");
                Assert.True(Answered(s, "/requestjob/start", i), "accepted\n" + s.ServerLog);
            }
            s.Tap(RequestJob + "Category/Tab02");
            Assert.Equal(new[] { "The village elder", "The jester" }, Jobs("QuestBox/Grid"));
            s.Tap(RequestJob + "QuestBox/Grid/RequestJobList(Clone)#2/BtnCancel");
            s.Frames(30);
            s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(Answered(s, "/requestjob/cancel", 1), "cancelled");
            s.Frames(5);
            Assert.Equal(new[] { "The village elder" }, Jobs("QuestBox/Grid"));
            Assert.Equal("(0/1)", Text(RequestJob + "QuestBox/Grid/RequestJobList(Clone)/TextBox/Count"));
            s.Tap(Hud + "TopButton/Sub/ButtonMenu");
            s.Frames(30);

            s.Tap(Hud + "RightButton/MainbuttonList/Scroll View/Grid/Button_Quest/ButtonOn");
            s.Frames(60);
            s.Tap("Screen2D/WindowList/WindowWorldMapR/MapIllust/WorldMapBox/WorldMap01/1/WorldMapChapter(Clone)");
            s.Frames(60);
            s.Tap(Stage + "QuestBox/Chapter1(Clone)/Stage/1");
            s.Frames(10);
            s.Tap(Stage + "PopUpStageInfo/ButtonStart/GameStart");
            Assert.True(s.FramesUntil(() => Player.Program.Find(Team + "BtnBattle") != null, 300), "the team window opens");
            s.Tap(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            s.Tap(Team + "BtnBattle");
            Assert.True(s.FramesUntil(() => Player.Program.Find("Screen2D/Screen_Auto") != null && Player.Program.Find("Screen2D/Screen_Mission") != null, 3000), "the mission begins");
            s.Frames(100);
            s.Tap("Screen2D/Screen_Auto");
            Assert.True(s.FramesUntil(() => Calls(s, "/quest/clear") == 1, 20000), "the clear\n" + StartSession.Tree());
            Assert.Contains("/requestjob/update {\"Request\":\"[{\\\"TermsType\\\":\\\"Target_Stage_Play\\\",\\\"SubTermsType\\\":\\\"1001\\\",\\\"Count\\\":1,"
                + "\\\"Overwrite\\\":false},{\\\"TermsType\\\":\\\"Target_Stage_Clear\\\"", s.ServerLog.ToString());
            Assert.True(s.FramesUntil(() => Player.Program.Find(Result + "Background") != null, 3000), "the result window");
            s.Frames(100);
            for (int i = 0; i < 10 && Player.Program.Find(Result + "ResultButton/Container/ExitButton") == null; i++)
            {
                s.Tap(Result + "Background");
                s.Frames(100);
            }
            s.Tap(Result + "ResultButton/Container/ExitButton");
            Assert.True(s.FramesUntil(() => StartSession.VillageBegun() && Player.Program.Find(Hud + "TopButton/Home/ButtonRequestJob") != null, 9000), "back in the village");
            s.Frames(100);
        }

        [Fact]
        public void TwoJobsAcceptedOneCancelledTheOtherCompletedByAStageClearAndCleared()
        {
            ElderJobDoneByStageClear(_s);
            int gold = GameManager.instance.playerData.gold;
            _s.Tap(Hud + "TopButton/Home/ButtonRequestJob");
            Assert.True(Answered(_s, "/requestjob/list", 2), "the list");
            _s.Tap(RequestJob + "Category/Tab02");
            Assert.Equal("(1/1)", Text(RequestJob + "QuestBox/Grid/RequestJobList(Clone)/TextBox/Count"));
            _s.Tap(RequestJob + "QuestBox/Grid/RequestJobList(Clone)/BtnComplete");
            Assert.True(Answered(_s, "/requestjob/clear", 1), "cleared");
            _s.Frames(5);
            Assert.Equal(gold + 500, GameManager.instance.playerData.gold);
            Assert.Equal(300, GameManager.instance.playerData.honorMedal);
            Assert.Empty(Jobs("QuestBox/Grid"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
