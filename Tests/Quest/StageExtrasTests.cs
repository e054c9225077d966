using System;
using Tests.Start;
using Xunit;

namespace Tests.Quest
{
    // The story stage's remaining paths: a fallen hero revived for diamonds (Popup_MergedRecover, /quest/revivecharacter),
    // the stage given up (/quest/quit), the energy cool time (/player/ap).
    public class StageExtrasTests : VillageTest
    {
        private const string Recover = "Screen2D/PopupList/WindowRecover/PopStage/AllRecover/";
        private const string YesNo = "Screen2D/PopupList/PopupYesNo/button1";

        // Stage 1-1 with the warrior, auto play left off: the goblins come at the hero standing still.
        private PlayerActor StartStageOne()
        {
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, 1);
            _s.Tap(QuestSteps.Stage + "PopUpStageInfo/ButtonStart/GameStart");
            QuestSteps.Team(_s, true);
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/Screen_Mission") != null, 3000), "the mission begins");
            return GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        }

        // The hero falls to the goblins, the revival popup offers its price; once for the QA popup's 10 diamonds, then,
        // fallen again with none left, the game refuses the revival with its notice and the stage is given up.
        [Fact]
        public void AFallenHeroIsRevivedForDiamondsAndTheStageIsGivenUp()
        {
            ToVillageWithWarrior();
            _s.GiveDia(10);
            PlayerActor hero = StartStageOne();
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Recover + "BtnOk") != null, 20000), "the hero falls\n" + StartSession.Tree());
            Assert.Equal("x 10", QuestSteps.Label(Recover + "RecoverBox/BtnDia/Count"));
            _s.Tap(Recover + "BtnOk");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(YesNo) != null, 60), "the revival is asked");
            _s.Frames(10);
            _s.Tap(YesNo);
            Assert.True(_s.FramesUntil(() => !hero.dead, 300), "the hero is revived\n" + _s.ServerLog + StartSession.Tree());
            Assert.Contains("\"Cash\":0,\"Free_cash\":0,\"ReviveCount\":1", _s.ServerLog.ToString());
            Assert.Equal(0, GameManager.instance.playerData.cash);

            Assert.True(_s.FramesUntil(() => Player.Program.Find(Recover + "BtnOk") != null, 20000), "the hero falls again");
            _s.Tap(Recover + "BtnOk");
            _s.Frames(10);
            Assert.Equal("Not Enough Dia", QuestSteps.Label("Screen2D/PopupList/PopupWindow0/Window/LabelMessage"));
            _s.Tap("Screen2D/PopupList/PopupWindow0/Window/BtnOk");
            Assert.Equal(1, QuestSteps.Count(_s, "/quest/revivecharacter"));

            _s.Tap(Recover + "BtnGiveUp");
            _s.Frames(10);
            _s.Tap(YesNo);
            QuestSteps.BackInVillage(_s);
            Assert.Equal(1, QuestSteps.Count(_s, "/quest/quit"));
            Assert.Equal(0, QuestSteps.Count(_s, "/quest/clear"));
        }

        // The server's rule behind the popup: the revival is paid in GeneralSetting's revive_dia (or revive_count of its
        // revive_item) in the running quest only; without the price it is refused.
        [Fact]
        public void TheServerTakesTheRevivalsPriceInTheRunningQuestOnly()
        {
            QuestSteps.WithServer(server =>
            {
                Func<string, string, string> post = QuestSteps.Client(server, "revive-test");
                string revive = "ReviveType=party&ChapterID=1&QuestID=1001&UseItem=False&QuestKey=";
                Assert.Contains("Invalid quest key", post("/quest/revivecharacter", revive + "none"));
                string key = QuestSteps.StartQuest(post, "ChapterID=1&QuestID=1001&CharacterData=");
                Assert.Contains("Not enough diamonds", post("/quest/revivecharacter", revive + key));
                Assert.Contains("Not enough items", post("/quest/revivecharacter", revive.Replace("False", "True") + key));
                post("/test/reward", "Type=Cash&Amount=15");
                Assert.Contains("\"Free_cash\":5", post("/quest/revivecharacter", revive + key));
                Assert.Contains("Not enough diamonds", post("/quest/revivecharacter", revive + key));
            });
        }

        // The fellow record: another player taken along is recorded with its date; an unknown one is refused.
        [Fact]
        public void TheServerRecordsTheFellowTakenAlong()
        {
            QuestSteps.WithServer(server =>
            {
                Func<string, string, string> me = QuestSteps.Client(server, "fellow-a");
                QuestSteps.Client(server, "fellow-b");
                Assert.Contains("fellow-b", me("/friend/recommendlist", "FilteringList="));
                Assert.Contains("Invalid fellow", me("/friend/fellowupdate", "FellowID=nobody"));
                Assert.Contains("\"FellowRecord\":[]", me("/friend/fellowrecord", ""));
                Assert.Contains("\"FellowID\":\"fellow-b\"", me("/friend/fellowupdate", "FellowID=fellow-b"));
                Assert.Contains("\"FellowID\":\"fellow-b\"", me("/friend/fellowrecord", ""));
            });
        }
    }
}
