using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    // The mission's pause window (the HUD's option button, WindowPause): its buttons are battle controls of the
    // hero's input (TouchGameInput), which the mission binds to its heroes as ActorType.PLAYER (the heroes' kind,
    // ARMY by another name). Exit gives the stage up (/quest/quit); continue closes the window and the fight goes on
    // to the clear.
    public class PauseTests : IDisposable
    {
        private const string QuestButton = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/Button_Quest/ButtonOn";
        private const string Chapter = "Screen2D/WindowList/WindowWorldMapR/MapIllust/WorldMapBox/WorldMap01/1/WorldMapChapter(Clone)";
        private const string Stage = "Screen2D/WindowList/WindowStage/";
        private const string Team = "Screen2D/WindowList/WindowTeam/Window/";
        private const string Pause = "Screen2D/WindowPause/Window/ButtonBox/";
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

        // Stage 1-1 with the warrior, auto play left off: the goblins fell the hero standing still, the revival popup
        // revives it for the QA popup's 10 diamonds (which lifts the first zone's block of the pause window, as the HUD's
        // code has it), and the HUD's option button opens the pause window.
        private void StartStageOneAndPause()
        {
            _s.ToVillage();
            _s.CreateCharacter("Button_Worrior", "Brann");
            _s.GiveDia(10);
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
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && Player.Program.Find(QuestButton) != null, 9000), "back in the village");
            Assert.Equal(1, Count("/quest/quit"));
            Assert.Equal(0, Count("/quest/clear"));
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
