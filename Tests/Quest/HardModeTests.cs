using System;
using System.Collections.Generic;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    // Hard mode from the world map's hard button: locked until chapter 1 is cleared, then hard chapter 1's stage 1
    // (QuestTable 8111) shows the three effects that /quest/hardmode/effectlist gave it at load (StatusEffectList
    // SE_HardAttack, SE_HardDefense, SE_HardSpeed), two are chosen, and they are on the stage's monsters in its battle:
    // five goblin hits on the hero take more HP in hard 1-1 than in 1-1 (both play mission 1001's attacking goblins).
    public class HardModeTests : VillageTest
    {
        private const string Stage = QuestSteps.Stage;
        private const string Hard = Stage + "PopUpStageInfo/StarIconBox/HardInfo/";

        // From the open stage popup: the team, the battle in auto mode, the result, back to the village.
        private void Play(bool first, Action inBattle = null)
        {
            QuestSteps.Play(_s, first, inBattle);
            QuestSteps.ExitResult(_s);
        }

        // The hero's HP lost to the battle's first five goblin hits (3 or 4 each in 1-1, 4 or 5 in hard 1-1), auto play off.
        private int FirstHits()
        {
            if (Player.Program.Find("Screen2D/Screen_Auto/Auto_On") != null)
            {
                _s.Tap("Screen2D/Screen_Auto");
            }
            PlayerActor hero = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            int start = hero.GetHp();
            for (int i = 0; i < 5; i++)
            {
                int hp = hero.GetHp();
                Assert.True(_s.FramesUntil(() => hero.GetHp() < hp, 3000), "a goblin's hit");
            }
            return start - hero.GetHp();
        }

        [Fact]
        public void AHardStageShowsItsEffectsAndTheChosenOnesApplyInItsBattle()
        {
            ToVillageWithWarrior();
            QuestSteps.OpenMap(_s);
            // Chapter 1 is not cleared: the game's toast, the map stays normal.
            _s.Tap(QuestSteps.Map + "MenuBox/Bottom/ButtonHard");
            Assert.Equal("Hard Mode Lock", QuestSteps.Label("Overlay/Toast"));

            // Chapter 1's three stages (1-3 costs 50 energy: the QA popup's energy first); goblin hits on the hero in 1-1.
            QuestSteps.OpenStage(_s, 1);
            int normalHit = 0;
            Play(true, () => normalHit = FirstHits());
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, 2);
            Play(false);
            _s.Tap("Screen2D/VillageHud/VillageHud/TopUi/BtnCheat");
            _s.Command("type Screen2D/PopupList/PopupCheat4QA/inputKey 50");
            _s.Tap("Screen2D/PopupList/PopupCheat4QA/Window/MoneyDataCheat/AP/BtnGet");
            Assert.True(_s.FramesUntil(() => GameManager.instance.playerData.adventurePoint >= 50, 600), "the energy");
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, 3);
            Play(false);

            // The chapter's clear popup, then hard mode (its chapter's opening effect holds the touch for a while).
            QuestSteps.OpenMap(_s);
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupChapterClear/Window/BtnOk") != null, 300), "the chapter clear popup");
            _s.Tap("Screen2D/PopupList/PopupChapterClear/Window/BtnOk");
            _s.Frames(300);
            _s.Tap(QuestSteps.Map + "MenuBox/Bottom/ButtonHard");
            _s.Frames(300);
            QuestSteps.OpenStage(_s, 1);
            Assert.Equal("Hard 1-1", QuestSteps.Label(Stage + "PopUpStageInfo/StageTitle"));
            Assert.Equal("[2d2620]Monsters' attack +30%[-]", QuestSteps.Label(Hard + "Info1"));
            Assert.Equal("[2d2620]Monsters' defense +30%[-]", QuestSteps.Label(Hard + "Info2"));
            Assert.Equal("[2d2620]Monsters move 30% faster[-]", QuestSteps.Label(Hard + "Info3"));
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
                int hardHit = FirstHits();
                Assert.True(hardHit > normalHit, "five goblin hits on the hero: normal " + normalHit + ", hard " + hardHit);
            });
            // Hard 1-1's popup, then normal 1-1's in the same stage window: each checks its cleared goals on its own
            // panel.
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, 1);
            Assert.NotNull(Player.Program.Find(Hard + "Info1/CheckIcon"));
            Assert.NotNull(Player.Program.Find(Hard + "Info2/CheckIcon"));
            for (int i = 0; i < 4 && Player.Program.Find(QuestSteps.Chapter) == null; i++)
            {
                _s.Command("back");
                _s.Frames(10);
            }
            _s.Tap(QuestSteps.Map + "MenuBox/Bottom/ButtonNormal");
            _s.Frames(300);
            QuestSteps.OpenStage(_s, 1);
            Assert.NotNull(Player.Program.Find(Stage + "PopUpStageInfo/StarIconBox/Info/Info1/CheckIcon"));
            string start = _s.ServerLog.ToString().Split('\n').Single(l => l.StartsWith("GameServer: /quest/start ") && l.Contains("8111"));
            Assert.Contains("\"HardEffectData\":\"SE_HardAttack,SE_HardDefense\"", start);
            Assert.Contains("\"QuestScore\":\"1,1,0\"", _s.ServerLog.ToString().Split('\n').Single(l => l.StartsWith("GameServer: /quest/clear ") && l.Contains("8111")));
        }

        // The server's rule behind the hard button: a hard stage is refused until every main stage is cleared, and with
        // an effect that is not the stage's.
        [Fact]
        public void TheServerRefusesAHardStageBeforeTheMainStagesAndWithAnotherEffect()
        {
            QuestSteps.WithServer(server =>
            {
                Func<string, string, string> post = QuestSteps.Client(server, "hard-test");
                Assert.Contains("Hard mode locked", post("/quest/start", "ChapterID=1&QuestID=8111&CharacterData=&HardEffectData=SE_HardAttack"));
                post("/test/reward", "Type=AdventurePoint&Amount=100");
                foreach (string quest in new[] { "1001", "1002", "1003" })
                {
                    string key = QuestSteps.StartQuest(post, "ChapterID=1&QuestID=" + quest + "&CharacterData=");
                    post("/quest/clear", "ChapterID=1&QuestID=" + quest + "&QuestScore=1,0,0&QuestKey=" + key);
                }
                Assert.Contains("Invalid hard mode effect", post("/quest/start", "ChapterID=1&QuestID=8111&CharacterData=&HardEffectData=SE_Slow"));
                Assert.Contains("QuestKey", post("/quest/start", "ChapterID=1&QuestID=8111&CharacterData=&HardEffectData=SE_HardAttack,SE_HardSpeed"));
            });
        }
    }
}
