using System;
using Tests.Start;
using Xunit;

namespace Tests.Quest
{
    // Story stages from the village HUD's quest button: the world map, chapter 1's stages, the team, the mission in
    // auto mode, the clear and its result window, and back to the village (server stand-in and typed commands).
    public class StageTests : VillageTest
    {
        private const string Stage = QuestSteps.Stage;
        private const string Result = QuestSteps.Result;

        // From the stage's popup: the team (the character chosen the first time, kept after), the battle in auto mode
        // until the clear.
        private void PlayOpenStage(int clears)
        {
            if (clears == 1)
            {
                // Nothing chosen yet: the game refuses the battle with its toast, and nothing is sent.
                _s.Tap(Stage + "PopUpStageInfo/ButtonStart/GameStart");
                Assert.True(_s.FramesUntil(() => Player.Program.Find(QuestSteps.TeamWindow + "BtnBattle") != null, 300), "the team window opens");
                _s.Tap(QuestSteps.TeamWindow + "BtnBattle");
                Assert.True(Player.Program.Find("Overlay/Toast") != null, "the toast asks for a character");
                Assert.Equal(0, QuestSteps.Count(_s, "/quest/start"));
                QuestSteps.Battle(_s, true);
                QuestSteps.WaitResult(_s);
            }
            else
            {
                QuestSteps.Play(_s, false);
            }
            Assert.True(_s.FramesUntil(() => QuestSteps.Label(Result + "Step1/GoldBox/GetGold").Length > 0, 20000), "the result's gold");
            Assert.Equal(clears, QuestSteps.Count(_s, "/quest/clear"));
        }

        [Fact]
        public void TwoStagesArePlayedInARowAndTheThirdIsRefusedWithoutEnoughEnergy()
        {
            ToVillageWithWarrior();
            int gold = GameManager.instance.playerData.gold;
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, 1);
            Assert.Null(Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/2/Stage/Open"));
            Assert.Equal("Stage 1-1", QuestSteps.Label(Stage + "PopUpStageInfo/StageTitle"));

            PlayOpenStage(1);
            Assert.True(_s.FramesUntil(() => QuestSteps.Label(Result + "Step1/GoldBox/GetGold") == "100", 900), "the gold counts up to 100");
            Assert.Contains("\"Gold\":" + (gold + 100), _s.ServerLog.ToString());
            QuestSteps.TouchResult(_s);
            Assert.Equal("+50", QuestSteps.Label(Result + "Step2/Grid/ResultCharacter_Mission01/LabelExp"));

            // The first clear opened stage 1-2.
            _s.Tap(Result + "ResultButton/Container/NextButton");
            QuestSteps.BackInVillage(_s);
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, 2);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/2/Stage/Open") != null, 300), "stage 1-2 is open\n" + StartSession.Tree());
            Assert.Equal("Stage 1-2", QuestSteps.Label(Stage + "PopUpStageInfo/StageTitle"));
            PlayOpenStage(2);
            Assert.True(_s.FramesUntil(() => QuestSteps.Label(Result + "Step1/GoldBox/GetGold") == "150", 900), "the gold counts up to 150");
            QuestSteps.ExitResult(_s);
            string shown = (gold + 250).ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
            Assert.True(_s.FramesUntil(() => QuestSteps.Label("Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/GoldBox/LabelGoldCount") == shown, 300), "the village shows the gold");

            // Stage 1-3 costs 50 energy; 45 are left: the game refuses it and nothing is sent.
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, 3);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/3/Boss/Open") != null, 300), "stage 1-3 is open");
            Assert.Equal("Stage 1-3", QuestSteps.Label(Stage + "PopUpStageInfo/StageTitle"));
            _s.Tap(Stage + "PopUpStageInfo/ButtonStart/GameStart");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList") != null && StartSession.Tree().Contains("PopupYesNo"), 100), "the energy popup\n" + StartSession.Tree());
            Assert.Null(Player.Program.Find(QuestSteps.TeamWindow + "BtnBattle"));
            Assert.Equal(2, QuestSteps.Count(_s, "/quest/start"));
        }
    
        // Chapter 1's star rewards (StarRewardTable 2001 at one star, 2002 at three): nothing can be taken with no star;
        // a clear's star makes the first one takeable from the stage window, the second stays out of reach.
        [Fact]
        public void AChaptersStarRewardIsTakenOnceItsStarsAreReached()
        {
            const string Boxes = Stage + "StarCountBox/ItemBox/StarRewardBox(Clone)/";
            ToVillageWithWarrior();
            QuestSteps.OpenMap(_s);
            _s.Tap(QuestSteps.Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Boxes + "Off") != null, 300), "the star rewards show");
            Assert.Equal("0/9", QuestSteps.Label(Stage + "StarCountBox/StarCount"));
            _s.Tap(Boxes + "Off");
            Assert.Equal(0, QuestSteps.Count(_s, "/starreward/clear"));

            _s.Tap(Stage + "QuestBox/Chapter1(Clone)/Stage/1");
            PlayOpenStage(1);
            QuestSteps.ExitResult(_s);
            QuestSteps.OpenMap(_s);
            _s.Tap(QuestSteps.Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Boxes + "On") != null, 300), "the one-star reward can be taken\n" + StartSession.Tree());
            Assert.Equal("1/9", QuestSteps.Label(Stage + "StarCountBox/StarCount"));
            ItemData ore = GameManager.instance.playerData.GetEtcItemData(11001);
            int oreBefore = ore != null ? ore.itemCount : 0;
            _s.Tap(Boxes + "On");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Boxes + "Clear") != null, 300), "the reward is taken\n" + StartSession.Tree());
            Assert.Contains("\"ClearedStarRewardID\":\"2001\"", _s.ServerLog.ToString());
            Assert.Equal(oreBefore + 5, GameManager.instance.playerData.GetEtcItemData(11001).itemCount);
            Assert.Equal(1, QuestSteps.Count(_s, "/starreward/clear"));
        }

        // The server's rule behind the boxes: a reward whose stars are not reached is refused, and one is given once.
        [Fact]
        public void TheServerRefusesAStarRewardBeforeItsStarsAndASecondTime()
        {
            QuestSteps.WithServer(server =>
            {
                Func<string, string, string> post = QuestSteps.Client(server, "star-test");
                Assert.Contains("Not enough stars", post("/starreward/clear", "StarRewardID=2001"));
                string key = QuestSteps.StartQuest(post, "ChapterID=1&QuestID=1001&CharacterData=");
                post("/quest/clear", "ChapterID=1&QuestID=1001&QuestScore=1,0,0&QuestKey=" + key);
                Assert.Contains("\"ClearedStarRewardID\":\"2001\"", post("/starreward/clear", "StarRewardID=2001"));
                Assert.Contains("Already received", post("/starreward/clear", "StarRewardID=2001"));
                Assert.Contains("Not enough stars", post("/starreward/clear", "StarRewardID=2002"));
            });
        }
    }
}
