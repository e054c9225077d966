using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Skills
{
    // Skills from the README's start: the character menu's skill window, its attribute skill popups
    // bought with skill points and gold, the reset ticket, the level refusal.
    public class SkillTests : VillageTest
    {
        private const string Window = "Screen2D/WindowList/WindowCharacterSkill_New/";
        private const string Grid = Window + "Window/RightInfo/Scroll View/Grid/";
        private const string Popup = Window + "Popup/PopUp_AttributeSkill/";


        // A warrior with skill points from the QA popup, in the skill window.
        private void OpenSkillWindow(int skillPoints)
        {
            ToVillageWithWarrior();
            _s.Tap("Screen2D/VillageHud/VillageHud/TopUi/BtnCheat");
            _s.Command("type Screen2D/PopupList/PopupCheat4QA/inputSp " + skillPoints);
            _s.Tap("Screen2D/PopupList/PopupCheat4QA/Window/PlayerDataCheat/SkillPoint/BtnGet");
            Assert.True(_s.FramesUntil(() => GameManager.instance.playerData.GetSelectedCharacterData().skillPoint == skillPoints, 300));
            _s.Command("tap Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _s.Command("tap Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonCharCter");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowCharacterMenu") != null, 300));
            _s.Command("tap Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonSkill");
            _s.Frames(10);
            _s.Command("tap Screen2D/WindowList/WindowCharacterSelect/Window/Scroll View/Grid/001");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Grid + "1010100") != null, 300), StartSession.Tree());
        }

        // Opens a skill row's attribute popup and confirms its OK button; true when the purchase was answered.
        private bool Buy(string baseSkill, int answers)
        {
            _s.Command("tap " + Grid + baseSkill + "/AttributeSkill");
            _s.Frames(10);
            _s.Command("tap " + Popup + "BtnOk");
            _s.Frames(10);
            _s.Command("tap Screen2D/PopupList/PopupYesNo/button1");
            bool answered = _s.FramesUntil(() => Answers("/skill/buy") == answers, 300);
            _s.Frames(30);
            return answered;
        }

        private int Answers(string uri)
        {
            return _s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("GameServer: " + uri + " "));
        }

        [Fact]
        public void TwoSkillsAreLearnedAndRaisedWithPointsAndGoldThenResetGivesThePointsBack()
        {
            OpenSkillWindow(5);
            Assert.Equal("0/3", QuestSteps.Label(Grid + "1010100/AttributeSkill/LabelLevel"));
            Assert.True(Buy("1010100", 1), _s.ServerLog.ToString());
            Assert.True(Buy("1010100", 2));
            Assert.True(Buy("1010200", 3));
            _s.Frames(10);

            // Rising Slash I and II (100 + 200 gold, 1 + 1 points), Whirlwind I (150 gold, 1 point).
            Assert.Equal("2/3", QuestSteps.Label(Grid + "1010100/AttributeSkill/LabelLevel"));
            Assert.Equal("1/2", QuestSteps.Label(Grid + "1010200/AttributeSkill/LabelLevel"));
            Assert.Equal("2", QuestSteps.Label(Window + "Window/RightInfo/TopInfo/SKillPointInfo/SkillPoint"));
            Assert.Equal("9,550", QuestSteps.Label("Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/GoldBox/LabelGoldCount"));

            _s.Command("tap " + Window + "Window/ResetBox/ResetItem");
            _s.Frames(10);
            _s.Command("tap Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_s.FramesUntil(() => Answers("/skill/reset") == 1, 300));
            _s.Frames(10);
            Assert.Equal("5", QuestSteps.Label(Window + "Window/RightInfo/TopInfo/SKillPointInfo/SkillPoint"));
            Assert.Equal("0/3", QuestSteps.Label(Grid + "1010100/AttributeSkill/LabelLevel"));
            Assert.Equal("0", QuestSteps.Label(Window + "Window/ResetBox/ResetItem/Label"));
            // (The character menu's portrait throws before the first character exists, as the README says.)
            Assert.DoesNotContain(EngineLoop.Exceptions, e => !e.StackTrace.Contains("WindowCharacterMenu"));
        }

        [Fact]
        public void ASkillAboveTheCharactersLevelIsRefusedWithItsToast()
        {
            OpenSkillWindow(5);
            // Earth Breaker needs level 10: the popup's own check shows its toast and sends nothing.
            _s.Command("tap " + Grid + "1010300/AttributeSkill");
            _s.Frames(10);
            _s.Command("tap " + Popup + "BtnOk");
            Assert.Equal("Character level too low", QuestSteps.Label("Overlay/Toast"));
            Assert.Equal(0, Answers("/skill/buy"));
        }
    }
}
