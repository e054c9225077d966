/*
 * Plays the warrior's promotion quest through the character menu. It opens the promotion chapters
 * and quests, is refused by the game at level 1, raises the level with the cheat popup, enters the
 * stage and lets auto mode win it. It then checks the result's rewards, the clear request sent and
 * the promoted class shown back in the village. The second test calls the server directly on a new
 * character for the same rules: refused below the level, promoted by a clear, refused afterwards.
 */
using System;
using System.Linq;
using Tests.Start;
using Xunit;

namespace Tests.Quest
{
    // Class-promotion quests from the character menu's promote button: the chapter (PromotionChapterTable 81) and its
    // quests (PromotionQuestTable 8101 warrior, 8102 archer, entry level 5), the level refusal, the stage info, the
    // mission in auto mode, the promotion result, and the promoted class on the character card.
    public class PromotionTests : VillageTest
    {
        private const string Menu = "Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/";
        private const string Dialog = "Screen2D/WindowList/WindowPromoteQuest/";
        private const string Result = "Screen2D/WindowList/WindowResult_PromoteR/";

        /// <summary>
        /// Opens the main menu, then its character entry, and waits up to 300 frames for the
        /// promote button, with the UI tree in the failure message.
        /// </summary>
        private void OpenCharacterMenu()
        {
            _s.Command("tap Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _s.Command("tap Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonCharCter");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Menu + "ButtionPromote") != null, 300), "the character menu\n" + StartSession.Tree());
        }

        [Fact]
        public void TheWarriorsPromotionQuestIsRefusedBelowItsLevelThenPlayedAndPromotesIt()
        {
            ToVillageWithWarrior();
            OpenCharacterMenu();
            _s.Tap(Menu + "ButtionPromote");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Dialog + "ChapterBox/chapterGrid/00") != null, 300), "the promotion chapters");
            Assert.Equal("First promotion", QuestSteps.Label(Dialog + "ChapterBox/chapterGrid/00/LabelChapter"));
            _s.Tap(Dialog + "ChapterBox/chapterGrid/00");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Dialog + "QuestBox/grid/01") != null, 300), "the chapter's quests");
            // The quest rows are named by position: row 02 holds the warrior's quest and row 01
            // the archer's.
            Assert.Equal("Warrior", QuestSteps.Label(Dialog + "QuestBox/grid/02/View1/LabelClassName"));
            Assert.Equal("Archer", QuestSteps.Label(Dialog + "QuestBox/grid/01/View1/LabelClassName"));

            // Level 1, the quest asks for level 5: the game's toast, nothing sent.
            _s.Tap(Dialog + "QuestBox/grid/02");
            Assert.Equal("Promotion needs level 5", QuestSteps.Label("Overlay/Toast"));
            Assert.DoesNotContain("/quest/start", _s.ServerLog.ToString());

            // The cheat adds the 4 typed to level 1, giving the level 5 the quest asks for.
            _s.Tap("Screen2D/VillageHud/VillageHud/TopUi/BtnCheat");
            _s.Command("type Screen2D/PopupList/PopupCheat4QA/inputCharacterLevel 4");
            _s.Tap("Screen2D/PopupList/PopupCheat4QA/Window/PlayerDataCheat/Character/BtnGet");
            Assert.True(_s.FramesUntil(() => GameManager.instance.playerData.characterDataList[0].level == 5, 600), "level 5");
            _s.Tap(Dialog + "QuestBox/grid/02");
            Assert.Equal("Warrior's trial", QuestSteps.Label(Dialog + "StageInfoBox/stageTitle"));
            _s.Tap(Dialog + "StageInfoBox/Window/Right/BtnEnter");
            // Auto mode plays the stage, and the result window is waited for up to 20000 frames.
            QuestSteps.Auto(_s);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Result + "ResultQuestBox/MissionList/Reward02") != null, 20000), "the promotion result\n" + StartSession.Tree());
            Assert.Equal("Skill points +3", QuestSteps.Label(Result + "ResultQuestBox/MissionList/Reward01/Label"));
            Assert.Equal("Diamonds +20", QuestSteps.Label(Result + "ResultQuestBox/MissionList/Reward02/Label"));
            // Exactly one /quest/clear line must exist, and it carries the new promotion level 2.
            Assert.Contains("\"PromotionLevel\":2", _s.ServerLog.ToString().Split('\n').Single(l => l.StartsWith("GameServer: /quest/clear ")));
            // The quest's first rank is its stage clear, reached by the win; the other two are none.
            Assert.Contains("\"QuestScore\":\"1,0,0\"", _s.ServerLog.ToString().Split('\n').Single(l => l.StartsWith("GameServer: /quest/clear ")));

            _s.Tap(Result + "BtnExit");
            // Waits until the village and HUD are up again and the local character data holds
            // promotion level 2.
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun()
                && GameManager.instance.playerData.characterDataList[0].promotionLevel == 2, 9000), "back in the village, promoted");
            // The 20 diamonds from the result land in cash.
            Assert.Equal(20, GameManager.instance.playerData.cash);
            OpenCharacterMenu();
            _s.Tap(Menu + "ButtonCharacter");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowCharacterSelect/Window/Scroll View/Grid/001/InfoBox/ClassName") != null, 300), "the character card");
            Assert.Equal("Berserker", QuestSteps.Label("Screen2D/WindowList/WindowCharacterSelect/Window/Scroll View/Grid/001/InfoBox/ClassName"));
        }

        // The server's rule behind the quest list: a promotion quest is refused below its entry level and, once the
        // character is promoted past it, taken no more.
        [Fact]
        public void TheServerRefusesAPromotionQuestBelowItsLevelAndAfterThePromotion()
        {
            QuestSteps.WithServer(server =>
            {
                Func<string, string, string> post = QuestSteps.Client(server, "promote-test");
                // The character GUID from the create reply ties the start and clear calls to this
                // character.
                string guid = (string)Newtonsoft.Json.Linq.JObject.Parse(post("/character/create", "CharacterName=Brann&Class=1"))["GUID"];
                string start = "ChapterID=81&QuestID=8101&CharacterData=" + guid;
                Assert.Contains("Not enough level", post("/quest/start", start));
                post("/test/levelup/character", "CharacterGUID=" + guid + "&Amount=4");
                // Once levelled from 1 to 5 by the 4 added, the start succeeds and gives the quest
                // key that the clear needs.
                string key = QuestSteps.StartQuest(post, start);
                // Scores of 0,0,0 still give promotion level 2.
                Assert.Contains("\"PromotionLevel\":2", post("/quest/clear", "ChapterID=81&QuestID=8101&QuestScore=0,0,0&QuestKey=" + key));
                Assert.Contains("Already promoted", post("/quest/start", start));
            });
        }
    }
}
