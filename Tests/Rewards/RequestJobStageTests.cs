using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Rewards
{
    // Request jobs completed by the game's own report: the elder's job (clear a stage) and the jester's
    // accepted, the jester's cancelled, stage 1-1 played (the mission's end reports Target_Stage_Clear through
    // /requestjob/update), then the elder's job cleared for its gold and honor medals.
    public class RequestJobStageTests : VillageTest
    {
        private const string Hud = "Screen2D/VillageHud/VillageHud/";
        private const string RequestJob = RewardsSteps.RequestJob;

        public RequestJobStageTests() : base(RewardsSteps.ResetAttendance)
        {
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
            Assert.True(RewardsSteps.Answered(s, "/requestjob/list", 1), "the list\n" + s.ServerLog);
            for (int i = 1; i <= 2; i++)
            {
                s.Command("touch");
                s.Tap(RequestJob + "RequestBox/Scroll View/Grid/RequestJobList(Clone)/BtnAccept");
                Assert.True(RewardsSteps.Answered(s, "/requestjob/start", i), "accepted\n" + s.ServerLog);
            }
            s.Tap(RequestJob + "Category/Tab02");
            Assert.Equal(new[] { "The village elder", "The jester" }, RewardsSteps.Jobs("QuestBox/Grid"));
            s.Tap(RequestJob + "QuestBox/Grid/RequestJobList(Clone)#2/BtnCancel");
            s.Frames(30);
            s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(RewardsSteps.Answered(s, "/requestjob/cancel", 1), "cancelled");
            s.Frames(5);
            Assert.Equal(new[] { "The village elder" }, RewardsSteps.Jobs("QuestBox/Grid"));
            Assert.Equal("(0/1)", RewardsSteps.Text(RequestJob + "QuestBox/Grid/RequestJobList(Clone)/TextBox/Count"));
            s.Tap(Hud + "TopButton/Sub/ButtonMenu");
            s.Frames(30);

            QuestSteps.OpenMap(s);
            QuestSteps.OpenStage(s, 1);
            s.Frames(10);
            s.Tap(QuestSteps.Stage + "PopUpStageInfo/ButtonStart/GameStart");
            QuestSteps.Battle(s, true);
            Assert.True(s.FramesUntil(() => RewardsSteps.Calls(s, "/quest/clear") == 1, 20000), "the clear\n" + StartSession.Tree());
            Assert.Contains("/requestjob/update {\"Request\":\"[{\\\"TermsType\\\":\\\"Target_Stage_Play\\\",\\\"SubTermsType\\\":\\\"1001\\\",\\\"Count\\\":1,"
                + "\\\"Overwrite\\\":false},{\\\"TermsType\\\":\\\"Target_Stage_Clear\\\"", s.ServerLog.ToString());
            Assert.True(s.FramesUntil(() => Player.Program.Find(QuestSteps.Result + "Background") != null, 3000), "the result window");
            s.Frames(100);
            QuestSteps.ExitResult(s, Hud + "TopButton/Home/ButtonRequestJob");
            s.Frames(40);
        }

        [Fact]
        public void TwoJobsAcceptedOneCancelledTheOtherCompletedByAStageClearAndCleared()
        {
            ElderJobDoneByStageClear(_s);
            int gold = GameManager.instance.playerData.gold;
            _s.Tap(Hud + "TopButton/Home/ButtonRequestJob");
            Assert.True(RewardsSteps.Answered(_s, "/requestjob/list", 2), "the list");
            _s.Tap(RequestJob + "Category/Tab02");
            Assert.Equal("(1/1)", RewardsSteps.Text(RequestJob + "QuestBox/Grid/RequestJobList(Clone)/TextBox/Count"));
            _s.Tap(RequestJob + "QuestBox/Grid/RequestJobList(Clone)/BtnComplete");
            Assert.True(RewardsSteps.Answered(_s, "/requestjob/clear", 1), "cleared");
            _s.Frames(5);
            Assert.Equal(gold + 500, GameManager.instance.playerData.gold);
            Assert.Equal(300, GameManager.instance.playerData.honorMedal);
            Assert.Empty(RewardsSteps.Jobs("QuestBox/Grid"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
