using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Skills
{
    // Skill training (issue 18, job 23): the character menu's training button, the training area's WindowTraining, a
    // training started, completed by its skill (the battle HUD's special button) and its reward taken.
    public class TrainingTests : IDisposable
    {
        private const string Window = "Screen2D/WindowList/WindowTraining/Window/RightBox/";
        private const string List = "Screen2D/Screen_Training/CommandBox/ListView/";
        private readonly StartSession _session = new StartSession();

        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        private int Answers(string uri)
        {
            return _session.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("GameServer: " + uri + " "));
        }

        [Fact]
        public void ATrainingStartedIsCompletedByItsSkillAndItsRewardTakenOnce()
        {
            _session.ToVillage();
            _session.CreateCharacter("Button_Worrior", "Brann");
            _session.Command("tap Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _session.Command("tap Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonCharCter");
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowCharacterMenu") != null, 300));
            _session.Command("tap Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtionTraining");
            Assert.True(_session.FramesUntil(() => Player.Program.Find(Window + "InfoBox/BtnTraining") != null, 4000), StartSession.Tree());
            _session.Command("tap " + Window + "CharacterBox/Scroll View/Grid/CharacterCard(Clone)");
            _session.Command("tap " + Window + "InfoBox/BtnTraining");
            Assert.True(_session.FramesUntil(() => Player.Program.Find(List + "SkillTrainingItem_0") != null, 300), StartSession.Tree());

            // The battle HUD's special button: the warrior performs Rising Slash (SKILL_01), and the actor reports the combo.
            _session.Command("tap Screen2D/Control_Action/Special");
            Assert.True(_session.FramesUntil(() => Answers("/skill/training/update") == 1, 300));
            _session.Frames(30);
            Assert.Contains("\"UniqueID\":901,\"IsCompleted\":true,\"IsRewarded\":false", _session.ServerLog.ToString());

            int cash = GameManager.instance.playerData.cash;
            _session.Command("tap " + List + "SkillTrainingItem_0/TrainingBaseSKill/RewardBox");
            Assert.True(_session.FramesUntil(() => Answers("/skill/training/clear") == 1, 300), StartSession.Tree());
            _session.Frames(30);
            Assert.Contains("\"UniqueID\":901,\"IsCompleted\":true,\"IsRewarded\":true", _session.ServerLog.ToString());
            // Its reward, the row's RewardDiaCount (100), is paid diamonds; a second tap sends nothing (taken already).
            Assert.Equal(cash + 100, GameManager.instance.playerData.cash);
            _session.Command("tap " + List + "SkillTrainingItem_0/TrainingBaseSKill/RewardBox");
            _session.Frames(30);
            Assert.Equal(1, Answers("/skill/training/clear"));
            Assert.DoesNotContain(EngineLoop.Exceptions, e => !e.StackTrace.Contains("WindowCharacterMenu"));
        }
    }
}
