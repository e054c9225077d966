using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Skills
{
    // Skill training: the character menu's training button, the training area's WindowTraining, a
    // training started, completed by its skill (the battle HUD's special button) and its reward taken; Whirlwind's by a
    // held attack and the special.
    public class TrainingTests : VillageTest
    {
        private const string Window = "Screen2D/WindowList/WindowTraining/Window/RightBox/";
        private const string List = "Screen2D/Screen_Training/CommandBox/ListView/";

        private int Answers(string uri)
        {
            return _s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("GameServer: " + uri + " "));
        }

        [Fact]
        public void ATrainingStartedIsCompletedByItsSkillAndItsRewardTakenOnce()
        {
            ToVillageWithWarrior();
            _s.Command("tap Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _s.Command("tap Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonCharCter");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowCharacterMenu") != null, 300));
            _s.Command("tap Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtionTraining");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Window + "InfoBox/BtnTraining") != null, 4000), StartSession.Tree());
            _s.Command("tap " + Window + "CharacterBox/Scroll View/Grid/CharacterCard(Clone)");
            _s.Command("tap " + Window + "InfoBox/BtnTraining");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(List + "SkillTrainingItem_0") != null, 300), StartSession.Tree());

            // The battle HUD's special button: the warrior performs Rising Slash (SKILL_01), and the actor reports the combo.
            _s.Command("tap Screen2D/Control_Action/Special");
            Assert.True(_s.FramesUntil(() => Answers("/skill/training/update") == 1, 300));
            _s.Frames(30);
            Assert.Contains("\"UniqueID\":901,\"IsCompleted\":true,\"IsRewarded\":false", _s.ServerLog.ToString());

            int cash = GameManager.instance.playerData.cash;
            _s.Command("tap " + List + "SkillTrainingItem_0/TrainingBaseSKill/RewardBox");
            Assert.True(_s.FramesUntil(() => Answers("/skill/training/clear") == 1, 300), StartSession.Tree());
            _s.Frames(30);
            Assert.Contains("\"UniqueID\":901,\"IsCompleted\":true,\"IsRewarded\":true", _s.ServerLog.ToString());
            // Its reward, the row's RewardDiaCount (100), is paid diamonds; a second tap sends nothing (taken already).
            Assert.Equal(cash + 100, GameManager.instance.playerData.cash);
            _s.Command("tap " + List + "SkillTrainingItem_0/TrainingBaseSKill/RewardBox");
            _s.Frames(30);
            Assert.Equal(1, Answers("/skill/training/clear"));

            // The attack button acts while held: a held attack hits the training monster (the DPS box's total grows), and
            // the special during the first attack is Whirlwind (SKILL_02), which completes the second training.
            UILabel total = Player.Program.Find("Screen2D/Screen_Training/DpsBox/TotalDmg/Value").GetComponent<UILabel>();
            string before = total.text;
            _s.Command("hold Screen2D/Control_Action/Attack 12");
            Assert.NotEqual(before, total.text);
            _s.Frames(60);
            _s.Command("hold Screen2D/Control_Action/Attack 8");
            _s.Command("tap Screen2D/Control_Action/Special");
            Assert.True(_s.FramesUntil(() => Answers("/skill/training/update") == 2, 300));
            _s.Frames(30);
            Assert.Contains("\"UniqueID\":902,\"IsCompleted\":true", _s.ServerLog.ToString());
            // The monster button: the goblin stands (AI_Idle) until it attacks (AI_Monster_Basic: its hits land, the training
            // heals the hero within frames); a second tap makes it stand again.
            Actor hero = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
            _s.Command("tap Screen2D/Screen_Training/Screen_Option/ButtonMonster");
            Assert.True(_s.FramesUntil(() => hero.GetHp() < hero.GetMaxHp(), 300));
            _s.Command("tap Screen2D/Screen_Training/Screen_Option/ButtonMonster");
            _s.Frames(60);
            Assert.False(_s.FramesUntil(() => hero.GetHp() < hero.GetMaxHp(), 300));
            Assert.DoesNotContain(EngineLoop.Exceptions, e => !e.StackTrace.Contains("WindowCharacterMenu"));
        }
    }
}
