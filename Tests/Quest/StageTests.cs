using System;
using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    // Story stages from the village HUD's quest button: the world map, chapter 1's stages, the team, the mission in
    // auto mode, the clear and its result window, and back to the village (server stand-in and typed commands).
    public class StageTests : IDisposable
    {
        private const string QuestButton = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/Button_Quest/ButtonOn";
        private const string Chapter = "Screen2D/WindowList/WindowWorldMapR/MapIllust/WorldMapBox/WorldMap01/1/WorldMapChapter(Clone)";
        private const string Stage = "Screen2D/WindowList/WindowStage/";
        private const string Team = "Screen2D/WindowList/WindowTeam/Window/";
        private const string Result = "Screen2D/WindowList/WindowResult_Mission/";
        private readonly StartSession _s = new StartSession();

        public void Dispose()
        {
            _s.Dispose();
            VillageHud.ResetForLogout();
        }

        // A character of the account, as the character menu's create button makes it; the first leader's scenario scene
        // is passed (a scenario running counts as a tutorial widget, and the team window then keeps no team).
        private void ToVillageWithCharacter()
        {
            _s.ToVillage();
            _s.CreateCharacter("Button_Worrior", "Brann");
        }

        private string Label(string path)
        {
            GameObject go = Player.Program.Find(path);
            Assert.True(go != null, "no " + path + "\n" + StartSession.Tree());
            return go.GetComponent<UILabel>().text;
        }

        private int Count(string uri)
        {
            return _s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("GameServer: " + uri + " "));
        }

        // From the stage's popup: the team (the character chosen the first time, kept after), the battle in auto mode
        // until the clear.
        private void PlayOpenStage(int clears)
        {
            _s.Tap(Stage + "PopUpStageInfo/ButtonStart/GameStart");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Team + "BtnBattle") != null, 300), "the team window opens");
            if (clears == 1)
            {
                // Nothing chosen yet: the game refuses the battle with its toast, and nothing is sent.
                _s.Tap(Team + "BtnBattle");
                Assert.True(Player.Program.Find("Overlay/Toast") != null, "the toast asks for a character");
                Assert.Equal(0, Count("/quest/start"));
                _s.Tap(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            }
            _s.Tap(Team + "BtnBattle");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/Screen_Auto") != null && Player.Program.Find("Screen2D/Screen_Mission") != null, 3000), "the mission begins");
            _s.Frames(100);
            if (Player.Program.Find("Screen2D/Screen_Auto/Auto_Off") != null)
            {
                _s.Tap("Screen2D/Screen_Auto"); // auto play stays on from one mission to the next
            }
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Result + "Step1/GoldBox/GetGold") != null
                && Label(Result + "Step1/GoldBox/GetGold").Length > 0, 20000), "the result window\n" + StartSession.Tree());
            Assert.Equal(clears, Count("/quest/clear"));
        }

        // Touches on the result window step it through its pages to its buttons.
        private void TouchResultToItsButtons()
        {
            for (int i = 0; i < 10 && Player.Program.Find(Result + "ResultButton/Container/NextButton") == null; i++)
            {
                _s.Tap(Result + "Background");
                _s.Frames(100);
            }
            Assert.True(Player.Program.Find(Result + "ResultButton/Container/ExitButton") != null, "the result's buttons");
        }

        [Fact]
        public void TwoStagesArePlayedInARowAndTheThirdIsRefusedWithoutEnoughEnergy()
        {
            ToVillageWithCharacter();
            int gold = GameManager.instance.playerData.gold;
            _s.Tap(QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map shows chapter 1");
            _s.Tap(Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/1") != null, 300), "the stage window");
            Assert.Null(Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/2/Stage/Open"));
            _s.Tap(Stage + "QuestBox/Chapter1(Clone)/Stage/1");
            Assert.Equal("Stage 1-1", Label(Stage + "PopUpStageInfo/StageTitle"));

            PlayOpenStage(1);
            Assert.True(_s.FramesUntil(() => Label(Result + "Step1/GoldBox/GetGold") == "100", 900), "the gold counts up to 100");
            Assert.Contains("\"Gold\":" + (gold + 100), _s.ServerLog.ToString());
            TouchResultToItsButtons();
            Assert.Equal("+50", Label(Result + "Step2/Grid/ResultCharacter_Mission01/LabelExp"));

            // The first clear opened stage 1-2.
            _s.Tap(Result + "ResultButton/Container/NextButton");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && Player.Program.Find(QuestButton) != null, 9000), "back in the village");
            _s.Tap(QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map");
            _s.Tap(Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/2/Stage/Open") != null, 300), "stage 1-2 is open\n" + StartSession.Tree());
            _s.Tap(Stage + "QuestBox/Chapter1(Clone)/Stage/2");
            Assert.Equal("Stage 1-2", Label(Stage + "PopUpStageInfo/StageTitle"));
            PlayOpenStage(2);
            Assert.True(_s.FramesUntil(() => Label(Result + "Step1/GoldBox/GetGold") == "150", 900), "the gold counts up to 150");
            TouchResultToItsButtons();
            _s.Tap(Result + "ResultButton/Container/ExitButton");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && Player.Program.Find(QuestButton) != null, 9000), "back in the village");
            string shown = (gold + 250).ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
            Assert.True(_s.FramesUntil(() => Label("Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/GoldBox/LabelGoldCount") == shown, 300), "the village shows the gold");

            // Stage 1-3 costs 50 energy; 45 are left: the game refuses it and nothing is sent.
            _s.Tap(QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map");
            _s.Tap(Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/3/Boss/Open") != null, 300), "stage 1-3 is open");
            _s.Tap(Stage + "QuestBox/Chapter1(Clone)/Stage/3");
            Assert.Equal("Stage 1-3", Label(Stage + "PopUpStageInfo/StageTitle"));
            _s.Tap(Stage + "PopUpStageInfo/ButtonStart/GameStart");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList") != null && StartSession.Tree().Contains("PopupYesNo"), 100), "the energy popup\n" + StartSession.Tree());
            Assert.Null(Player.Program.Find(Team + "BtnBattle"));
            Assert.Equal(2, Count("/quest/start"));
        }
    
        // Chapter 1's star rewards (StarRewardTable 2001 at one star, 2002 at three): nothing can be taken with no star;
        // a clear's star makes the first one takeable from the stage window, the second stays out of reach.
        [Fact]
        public void AChaptersStarRewardIsTakenOnceItsStarsAreReached()
        {
            const string Boxes = Stage + "StarCountBox/ItemBox/StarRewardBox(Clone)/";
            ToVillageWithCharacter();
            _s.Tap(QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map");
            _s.Tap(Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Boxes + "Off") != null, 300), "the star rewards show");
            Assert.Equal("0/9", Label(Stage + "StarCountBox/StarCount"));
            _s.Tap(Boxes + "Off");
            Assert.Equal(0, Count("/starreward/clear"));

            _s.Tap(Stage + "QuestBox/Chapter1(Clone)/Stage/1");
            PlayOpenStage(1);
            TouchResultToItsButtons();
            _s.Tap(Result + "ResultButton/Container/ExitButton");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && Player.Program.Find(QuestButton) != null, 9000), "back in the village");
            _s.Tap(QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map");
            _s.Tap(Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Boxes + "On") != null, 300), "the one-star reward can be taken\n" + StartSession.Tree());
            Assert.Equal("1/9", Label(Stage + "StarCountBox/StarCount"));
            ItemData ore = GameManager.instance.playerData.GetEtcItemData(11001);
            int oreBefore = ore != null ? ore.itemCount : 0;
            _s.Tap(Boxes + "On");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Boxes + "Clear") != null, 300), "the reward is taken\n" + StartSession.Tree());
            Assert.Contains("\"ClearedStarRewardID\":\"2001\"", _s.ServerLog.ToString());
            Assert.Equal(oreBefore + 5, GameManager.instance.playerData.GetEtcItemData(11001).itemCount);
            Assert.Equal(1, Count("/starreward/clear"));
        }

        // The server's rule behind the boxes: a reward whose stars are not reached is refused, and one is given once.
        [Fact]
        public void TheServerRefusesAStarRewardBeforeItsStarsAndASecondTime()
        {
            var server = new GameServer();
            server.Start(0, Path.Combine(AppContext.BaseDirectory, "Resources"));
            try
            {
                using (var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { CookieContainer = new System.Net.CookieContainer() }))
                {
                    Func<string, string, string> post = (path, form) => http.PostAsync("http://127.0.0.1:" + server.Port + path,
                        new System.Net.Http.StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
                    post("/login", "UserID=star-test");
                    post("/player/create", "");
                    Assert.Contains("Not enough stars", post("/starreward/clear", "StarRewardID=2001"));
                    string key = (string)Newtonsoft.Json.Linq.JObject.Parse(post("/quest/start", "ChapterID=1&QuestID=1001&CharacterData="))["QuestKey"];
                    post("/quest/clear", "ChapterID=1&QuestID=1001&QuestScore=1,0,0&QuestKey=" + key);
                    Assert.Contains("\"ClearedStarRewardID\":\"2001\"", post("/starreward/clear", "StarRewardID=2001"));
                    Assert.Contains("Already received", post("/starreward/clear", "StarRewardID=2001"));
                    Assert.Contains("Not enough stars", post("/starreward/clear", "StarRewardID=2002"));
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
