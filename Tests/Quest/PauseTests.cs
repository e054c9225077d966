using System;
using System.Linq;
using System.Text.RegularExpressions;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    // The mission's pause window (the HUD's option button, WindowPause): its buttons are battle controls of the
    // hero's input (TouchGameInput), which the mission binds to its heroes as ActorType.PLAYER (the heroes' kind,
    // ARMY by another name). Exit gives the stage up (/quest/quit, whose reply's energy the village HUD shows); continue
    // closes the window and the fight goes on to the clear.
    public class PauseTests : VillageTest
    {
        private const string Pause = "Screen2D/WindowPause/Window/ButtonBox/";
        private const string Recover = "Screen2D/PopupList/WindowRecover/PopStage/AllRecover/";
        private const string YesNo = "Screen2D/PopupList/PopupYesNo/button1";
        private const string Energy = "Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/EnergyBox/LabelEnergyCount";

        private int Count(string uri)
        {
            return QuestSteps.Count(_s, uri);
        }

        // Stage 1-1 with the warrior, auto play left off: the goblins fell the hero standing still, the revival popup
        // revives it for the QA popup's 10 diamonds (which lifts the first zone's block of the pause window, as the HUD's
        // code has it), and the HUD's option button opens the pause window.
        private void StartStageOneAndPause()
        {
            ToVillageWithWarrior();
            _s.GiveDia(10);
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, 1);
            _s.Tap(QuestSteps.Stage + "PopUpStageInfo/ButtonStart/GameStart");
            QuestSteps.Team(_s, true);
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/Screen_Mission") != null, 3000), "the mission begins");
            PlayerActor hero = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Recover + "BtnOk") != null, 20000), "the hero falls");
            _s.Tap(Recover + "BtnOk");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(YesNo) != null, 60), "the revival is asked");
            _s.Frames(10);
            _s.Tap(YesNo);
            Assert.True(_s.FramesUntil(() => !hero.dead, 300), "the hero is revived");
            _s.Frames(30);
            _s.Tap("Screen2D/Screen_Option");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Pause + "BtnExit") != null, 60), "the pause window\n" + StartSession.Tree());
        }

        [Fact]
        public void ThePauseWindowsExitGivesTheStageUp()
        {
            StartStageOneAndPause();
            _s.Tap(Pause + "BtnExit");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(YesNo) != null, 60), "the give-up question");
            _s.Frames(10);
            _s.Tap(YesNo);
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && Player.Program.Find(QuestSteps.QuestButton) != null, 9000), "back in the village");
            Assert.Equal(1, Count("/quest/quit"));
            Assert.Equal(0, Count("/quest/clear"));
            Assert.Empty(EngineLoop.Exceptions);
            string energy = Regex.Match(_s.ServerLog.ToString(), "GameServer: /quest/quit .*\"AdventurePoint\":(\\d+)").Groups[1].Value;
            Assert.True(_s.FramesUntil(() => QuestSteps.Label(Energy) == energy + "/55", 60), "the HUD shows the reply's energy " + energy + ", not " + QuestSteps.Label(Energy));
        }

        [Fact]
        public void ThePauseWindowsContinueResumesTheFightToTheClear()
        {
            StartStageOneAndPause();
            _s.Tap(Pause + "BtnCancle");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowPause") == null, 60), "the pause window closes");
            if (Player.Program.Find("Screen2D/Screen_Auto/Auto_Off") != null)
            {
                _s.Tap("Screen2D/Screen_Auto");
            }
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowResult_Mission") != null, 20000), "the result window\n" + StartSession.Tree());
            Assert.Equal(1, Count("/quest/clear"));
            Assert.Equal(0, Count("/quest/quit"));
        }
    }
}
