using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    // Hard mode from the world map's hard button: locked until chapter 1 is cleared, then hard chapter 1's stage 1
    // (QuestTable 8111) shows the three effects that /quest/hardmode/effectlist gave it at load (StatusEffectList
    // SE_HardAttack, SE_HardDefense, SE_HardSpeed), two are chosen, and they are on the stage's monsters in its battle.
    public class HardModeTests : IDisposable
    {
        private const string QuestButton = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/Button_Quest/ButtonOn";
        private const string Map = "Screen2D/WindowList/WindowWorldMapR/";
        private const string Chapter = Map + "MapIllust/WorldMapBox/WorldMap01/1/WorldMapChapter(Clone)";
        private const string Stage = "Screen2D/WindowList/WindowStage/";
        private const string Hard = Stage + "PopUpStageInfo/StarIconBox/HardInfo/";
        private const string Team = "Screen2D/WindowList/WindowTeam/Window/";
        private const string Result = "Screen2D/WindowList/WindowResult_Mission/";
        private readonly StartSession _s = new StartSession();

        public void Dispose()
        {
            _s.Dispose();
            VillageHud.ResetForLogout();
        }

        private string Label(string path)
        {
            GameObject go = Player.Program.Find(path);
            Assert.True(go != null, "no " + path + "\n" + StartSession.Tree());
            return go.GetComponent<UILabel>().text;
        }

        private void OpenMap()
        {
            _s.Tap(QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map shows chapter 1");
        }

        private void OpenStage(int stage)
        {
            _s.Tap(Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/1") != null, 300), "the stage window");
            _s.Tap(Stage + "QuestBox/Chapter1(Clone)/Stage/" + stage);
        }

        // From the open stage popup: the team, the battle in auto mode, the result, back to the village.
        private void Play(bool first, Action inBattle = null)
        {
            _s.Tap(Stage + "PopUpStageInfo/ButtonStart/GameStart");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Team + "BtnBattle") != null, 300), "the team window opens");
            if (first)
            {
                _s.Tap(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            }
            _s.Tap(Team + "BtnBattle");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/Screen_Auto") != null && Player.Program.Find("Screen2D/Screen_Mission") != null, 3000), "the mission begins");
            _s.Frames(100);
            if (inBattle != null) inBattle();
            if (Player.Program.Find("Screen2D/Screen_Auto/Auto_Off") != null)
            {
                _s.Tap("Screen2D/Screen_Auto");
            }
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Result + "Background") != null, 20000), "the result window\n" + StartSession.Tree());
            for (int i = 0; i < 10 && Player.Program.Find(Result + "ResultButton/Container/ExitButton") == null; i++)
            {
                _s.Tap(Result + "Background");
                _s.Frames(100);
            }
            _s.Tap(Result + "ResultButton/Container/ExitButton");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun() && Player.Program.Find(QuestButton) != null, 9000), "back in the village");
            _s.Frames(30);
        }

        [Fact]
        public void AHardStageShowsItsEffectsAndTheChosenOnesApplyInItsBattle()
        {
            _s.ToVillage();
            _s.CreateCharacter("Button_Worrior", "Brann");
            OpenMap();
            // Chapter 1 is not cleared: the game's toast, the map stays normal.
            _s.Tap(Map + "MenuBox/Bottom/ButtonHard");
            Assert.Equal("Hard Mode Lock", Label("Overlay/Toast"));

            // Chapter 1's three stages (1-3 costs 50 energy: the QA popup's energy first).
            OpenStage(1);
            Play(true);
            OpenMap();
            OpenStage(2);
            Play(false);
            _s.Tap("Screen2D/VillageHud/VillageHud/TopUi/BtnCheat");
            _s.Command("type Screen2D/PopupList/PopupCheat4QA/inputKey 50");
            _s.Tap("Screen2D/PopupList/PopupCheat4QA/Window/MoneyDataCheat/AP/BtnGet");
            Assert.True(_s.FramesUntil(() => GameManager.instance.playerData.adventurePoint >= 50, 600), "the energy");
            OpenMap();
            OpenStage(3);
            Play(false);

            // The chapter's clear popup, then hard mode (its chapter's opening effect holds the touch for a while).
            OpenMap();
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupChapterClear/Window/BtnOk") != null, 300), "the chapter clear popup");
            _s.Tap("Screen2D/PopupList/PopupChapterClear/Window/BtnOk");
            _s.Frames(300);
            _s.Tap(Map + "MenuBox/Bottom/ButtonHard");
            _s.Frames(300);
            OpenStage(1);
            Assert.Equal("Hard 1-1", Label(Stage + "PopUpStageInfo/StageTitle"));
            Assert.Equal("[2d2620]Monsters' attack +30%[-]", Label(Hard + "Info1"));
            Assert.Equal("[2d2620]Monsters' defense +30%[-]", Label(Hard + "Info2"));
            Assert.Equal("[2d2620]Monsters move 30% faster[-]", Label(Hard + "Info3"));
            Assert.NotNull(Player.Program.Find(Hard + "Info1/StageBuff/Select"));
            _s.Tap(Hard + "Info2");
            Assert.NotNull(Player.Program.Find(Hard + "Info2/StageBuff/Select"));

            List<MonsterActor> monsters = null;
            Play(false, () =>
            {
                Assert.True(_s.FramesUntil(() => (monsters = GameManager.instance.currentGameModeController.teamManager
                    .GetTeamActorList((int)TeamID.ENEMY).OfType<MonsterActor>().ToList()).Count > 0, 600), "the monsters");
                Assert.NotNull(Player.Program.Find("Screen2D/Screen_HardModeBuff/Buff1"));
                foreach (MonsterActor m in monsters)
                {
                    Assert.True(m.GetIntStat(IntStatType.Attack_Physical) > m.GetIntStat(IntStatType.Attack_Physical, true), "attack up");
                    Assert.True(m.GetIntStat(IntStatType.Defense_Physical) > m.GetIntStat(IntStatType.Defense_Physical, true), "defense up");
                }
            });
            string start = _s.ServerLog.ToString().Split('\n').Single(l => l.StartsWith("GameServer: /quest/start ") && l.Contains("8111"));
            Assert.Contains("\"HardEffectData\":\"SE_HardAttack,SE_HardDefense\"", start);
            Assert.Contains("\"QuestScore\":\"1,1,0\"", _s.ServerLog.ToString().Split('\n').Single(l => l.StartsWith("GameServer: /quest/clear ") && l.Contains("8111")));
        }

        // The server's rule behind the hard button: a hard stage is refused until every main stage is cleared, and with
        // an effect that is not the stage's.
        [Fact]
        public void TheServerRefusesAHardStageBeforeTheMainStagesAndWithAnotherEffect()
        {
            var server = new GameServer();
            server.Start(0, Path.Combine(AppContext.BaseDirectory, "Resources"));
            try
            {
                using (var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { CookieContainer = new System.Net.CookieContainer() }))
                {
                    Func<string, string, string> post = (path, form) => http.PostAsync("http://127.0.0.1:" + server.Port + path,
                        new System.Net.Http.StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
                    post("/login", "UserID=hard-test");
                    post("/player/create", "");
                    Assert.Contains("Hard mode locked", post("/quest/start", "ChapterID=1&QuestID=8111&CharacterData=&HardEffectData=SE_HardAttack"));
                    post("/test/reward", "Type=AdventurePoint&Amount=100");
                    foreach (string quest in new[] { "1001", "1002", "1003" })
                    {
                        string key = (string)Newtonsoft.Json.Linq.JObject.Parse(post("/quest/start", "ChapterID=1&QuestID=" + quest + "&CharacterData="))["QuestKey"];
                        post("/quest/clear", "ChapterID=1&QuestID=" + quest + "&QuestScore=1,0,0&QuestKey=" + key);
                    }
                    Assert.Contains("Invalid hard mode effect", post("/quest/start", "ChapterID=1&QuestID=8111&CharacterData=&HardEffectData=SE_Slow"));
                    Assert.Contains("QuestKey", post("/quest/start", "ChapterID=1&QuestID=8111&CharacterData=&HardEffectData=SE_HardAttack,SE_HardSpeed"));
                }
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
