using System;
using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    // The story stage's remaining paths: a fallen hero revived for diamonds (Popup_MergedRecover, /quest/revivecharacter),
    // the stage given up (/quest/quit), the energy cool time (/player/ap).
    public class StageExtrasTests : IDisposable
    {
        private const string QuestButton = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/Button_Quest/ButtonOn";
        private const string Chapter = "Screen2D/WindowList/WindowWorldMapR/MapIllust/WorldMapBox/WorldMap01/1/WorldMapChapter(Clone)";
        private const string Stage = "Screen2D/WindowList/WindowStage/";
        private const string Team = "Screen2D/WindowList/WindowTeam/Window/";
        private const string Recover = "Screen2D/PopupList/WindowRecover/PopStage/AllRecover/";
        private const string YesNo = "Screen2D/PopupList/PopupYesNo/button1";
        private readonly StartSession _s = new StartSession();

        public void Dispose()
        {
            _s.Dispose();
            VillageHud.ResetForLogout();
        }

        private int Count(string uri)
        {
            return _s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("GameServer: " + uri + " "));
        }

        private string Label(string path)
        {
            GameObject go = Player.Program.Find(path);
            Assert.True(go != null, "no " + path + "\n" + StartSession.Tree());
            return go.GetComponent<UILabel>().text;
        }

        // Stage 1-1 with the warrior, auto play left off: the goblins come at the hero standing still.
        private PlayerActor StartStageOne()
        {
            _s.Tap(QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map");
            _s.Tap(Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/1") != null, 300), "the stage window");
            _s.Tap(Stage + "QuestBox/Chapter1(Clone)/Stage/1");
            _s.Tap(Stage + "PopUpStageInfo/ButtonStart/GameStart");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Team + "BtnBattle") != null, 300), "the team window");
            _s.Tap(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            _s.Tap(Team + "BtnBattle");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/Screen_Mission") != null, 3000), "the mission begins");
            return GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
        }

        // The hero falls to the goblins, the revival popup offers its price; once for the QA popup's 10 diamonds, then,
        // fallen again with none left, the game refuses the revival with its notice and the stage is given up.
        [Fact]
        public void AFallenHeroIsRevivedForDiamondsAndTheStageIsGivenUp()
        {
            _s.ToVillage();
            _s.CreateCharacter("Button_Worrior", "Brann");
            _s.GiveDia(10);
            PlayerActor hero = StartStageOne();
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Recover + "BtnOk") != null, 20000), "the hero falls\n" + StartSession.Tree());
            Assert.Equal("x 10", Label(Recover + "RecoverBox/BtnDia/Count"));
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
            Assert.Equal("Not Enough Dia", Label("Screen2D/PopupList/PopupWindow0/Window/LabelMessage"));
            _s.Tap("Screen2D/PopupList/PopupWindow0/Window/BtnOk");
            Assert.Equal(1, Count("/quest/revivecharacter"));

            _s.Tap(Recover + "BtnGiveUp");
            _s.Frames(10);
            _s.Tap(YesNo);
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && Player.Program.Find(QuestButton) != null, 9000), "back in the village");
            Assert.Equal(1, Count("/quest/quit"));
            Assert.Equal(0, Count("/quest/clear"));
        }

        // The server's rule behind the popup: the revival is paid in GeneralSetting's revive_dia (or revive_count of its
        // revive_item) in the running quest only; without the price it is refused.
        [Fact]
        public void TheServerTakesTheRevivalsPriceInTheRunningQuestOnly()
        {
            var server = new GameServer();
            server.Start(0, Path.Combine(AppContext.BaseDirectory, "Resources"));
            try
            {
                using (var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { CookieContainer = new System.Net.CookieContainer() }))
                {
                    Func<string, string, string> post = (path, form) => http.PostAsync("http://127.0.0.1:" + server.Port + path,
                        new System.Net.Http.StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
                    post("/login", "UserID=revive-test");
                    post("/player/create", "");
                    string revive = "ReviveType=party&ChapterID=1&QuestID=1001&UseItem=False&QuestKey=";
                    Assert.Contains("Invalid quest key", post("/quest/revivecharacter", revive + "none"));
                    string key = (string)Newtonsoft.Json.Linq.JObject.Parse(post("/quest/start", "ChapterID=1&QuestID=1001&CharacterData="))["QuestKey"];
                    Assert.Contains("Not enough diamonds", post("/quest/revivecharacter", revive + key));
                    Assert.Contains("Not enough items", post("/quest/revivecharacter", revive.Replace("False", "True") + key));
                    post("/test/reward", "Type=Cash&Amount=15");
                    Assert.Contains("\"Free_cash\":5", post("/quest/revivecharacter", revive + key));
                    Assert.Contains("Not enough diamonds", post("/quest/revivecharacter", revive + key));
                }
            }
            finally
            {
                server.Stop();
            }
        }

        // The fellow record: another player taken along is recorded with its date; an unknown one is refused.
        [Fact]
        public void TheServerRecordsTheFellowTakenAlong()
        {
            var server = new GameServer();
            server.Start(0, Path.Combine(AppContext.BaseDirectory, "Resources"));
            try
            {
                Func<string, Func<string, string, string>> player = id =>
                {
                    var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { CookieContainer = new System.Net.CookieContainer() });
                    Func<string, string, string> post = (path, form) => http.PostAsync("http://127.0.0.1:" + server.Port + path,
                        new System.Net.Http.StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
                    post("/login", "UserID=" + id);
                    post("/player/create", "");
                    return post;
                };
                Func<string, string, string> me = player("fellow-a");
                player("fellow-b");
                Assert.Contains("fellow-b", me("/friend/recommendlist", "FilteringList="));
                Assert.Contains("Invalid fellow", me("/friend/fellowupdate", "FellowID=nobody"));
                Assert.Contains("\"FellowRecord\":[]", me("/friend/fellowrecord", ""));
                Assert.Contains("\"FellowID\":\"fellow-b\"", me("/friend/fellowupdate", "FellowID=fellow-b"));
                Assert.Contains("\"FellowID\":\"fellow-b\"", me("/friend/fellowrecord", ""));
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
