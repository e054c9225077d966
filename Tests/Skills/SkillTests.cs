using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Skills
{
    // Skills (issue 18, job 23) from the README's start: the character menu's skill window, its attribute skill popups
    // bought with skill points and gold, the reset ticket, the level refusal.
    public class SkillTests : IDisposable
    {
        private const string Window = "Screen2D/WindowList/WindowCharacterSkill_New/";
        private const string Grid = Window + "Window/RightInfo/Scroll View/Grid/";
        private const string Popup = Window + "Popup/PopUp_AttributeSkill/";
        private readonly StartSession _session;

        public SkillTests()
        {
            _session = new StartSession();
        }

        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        private static string Label(string path)
        {
            return Player.Program.Find(path).GetComponent<UILabel>().text;
        }

        // A warrior with skill points from the QA popup, in the skill window.
        private void OpenSkillWindow(int skillPoints)
        {
            _session.ToVillage();
            _session.CreateCharacter("Button_Worrior", "Brann");
            _session.Tap("Screen2D/VillageHud/VillageHud/TopUi/BtnCheat");
            _session.Command("type Screen2D/PopupList/PopupCheat4QA/inputSp " + skillPoints);
            _session.Tap("Screen2D/PopupList/PopupCheat4QA/Window/PlayerDataCheat/SkillPoint/BtnGet");
            Assert.True(_session.FramesUntil(() => GameManager.instance.playerData.GetSelectedCharacterData().skillPoint == skillPoints, 300));
            _session.Command("tap Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _session.Command("tap Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonCharCter");
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowCharacterMenu") != null, 300));
            _session.Command("tap Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonSkill");
            _session.Frames(10);
            _session.Command("tap Screen2D/WindowList/WindowCharacterSelect/Window/Scroll View/Grid/001");
            Assert.True(_session.FramesUntil(() => Player.Program.Find(Grid + "1010100") != null, 300), StartSession.Tree());
        }

        // Opens a skill row's attribute popup and confirms its OK button; true when the purchase was answered.
        private bool Buy(string baseSkill, int answers)
        {
            _session.Command("tap " + Grid + baseSkill + "/AttributeSkill");
            _session.Frames(10);
            _session.Command("tap " + Popup + "BtnOk");
            _session.Frames(10);
            _session.Command("tap Screen2D/PopupList/PopupYesNo/button1");
            bool answered = _session.FramesUntil(() => Answers("/skill/buy") == answers, 300);
            _session.Frames(30);
            return answered;
        }

        private int Answers(string uri)
        {
            return _session.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("GameServer: " + uri + " "));
        }

        [Fact]
        public void TwoSkillsAreLearnedAndRaisedWithPointsAndGoldThenResetGivesThePointsBack()
        {
            OpenSkillWindow(5);
            Assert.Equal("0/3", Label(Grid + "1010100/AttributeSkill/LabelLevel"));
            Assert.True(Buy("1010100", 1), _session.ServerLog.ToString());
            Assert.True(Buy("1010100", 2));
            Assert.True(Buy("1010200", 3));
            _session.Frames(10);

            // Rising Slash I and II (100 + 200 gold, 1 + 1 points), Whirlwind I (150 gold, 1 point).
            Assert.Equal("2/3", Label(Grid + "1010100/AttributeSkill/LabelLevel"));
            Assert.Equal("1/2", Label(Grid + "1010200/AttributeSkill/LabelLevel"));
            Assert.Equal("2", Label(Window + "Window/RightInfo/TopInfo/SKillPointInfo/SkillPoint"));
            Assert.Equal("9,550", Label("Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/GoldBox/LabelGoldCount"));

            _session.Command("tap " + Window + "Window/ResetBox/ResetItem");
            _session.Frames(10);
            _session.Command("tap Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_session.FramesUntil(() => Answers("/skill/reset") == 1, 300));
            _session.Frames(10);
            Assert.Equal("5", Label(Window + "Window/RightInfo/TopInfo/SKillPointInfo/SkillPoint"));
            Assert.Equal("0/3", Label(Grid + "1010100/AttributeSkill/LabelLevel"));
            Assert.Equal("0", Label(Window + "Window/ResetBox/ResetItem/Label"));
            // (The character menu's portrait throws before the first character exists, as the README says.)
            Assert.DoesNotContain(EngineLoop.Exceptions, e => !e.StackTrace.Contains("WindowCharacterMenu"));
        }

        [Fact]
        public void ASkillAboveTheCharactersLevelIsRefusedWithItsToast()
        {
            OpenSkillWindow(5);
            // Earth Breaker needs level 10: the popup's own check shows its toast and sends nothing.
            _session.Command("tap " + Grid + "1010300/AttributeSkill");
            _session.Frames(10);
            _session.Command("tap " + Popup + "BtnOk");
            Assert.Equal("GameUI_Popup_Toast_NotEnoughCharLevel", Label("Overlay/Toast"));
            Assert.Equal(0, Answers("/skill/buy"));
        }
    }
}
