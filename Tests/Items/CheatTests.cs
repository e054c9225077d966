/*
 * Opens the QA cheat popup from the village's top bar and first taps the gold button with an empty
 * field. It then types amounts into the gold, level and skill point fields, taps each get button,
 * and checks the popup's labels and the player data against the amounts.
 */
using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // The QA cheat popup from the village's top bar gives gold, levels and skill points through the server.
    public class CheatTests : VillageTest
    {
        private const string Popup = "Screen2D/PopupList/PopupCheat4QA/";

        [Fact]
        public void CheatPopupGivesGoldLevelsAndSkillPoints()
        {
            ToVillageWithWarrior();
            _s.Tap("Screen2D/VillageHud/VillageHud/TopUi/BtnCheat");
            _s.Frames(5);

            // Nothing typed: the popup's own check sends nothing.
            _s.Tap(Popup + "Window/MoneyDataCheat/Gold/BtnGet");
            Assert.DoesNotContain("/test/reward", _s.ServerLog.ToString());

            // Gold reads 15,000 after 5000 is added, so the account starts this test with 10,000.
            ItemsSteps.Type(Popup + "inputGold", "5000");
            _s.Tap(Popup + "Window/MoneyDataCheat/Gold/BtnGet");
            // Typing 4 ends at level 5, so the field is added to the current level rather than
            // setting it.
            ItemsSteps.Type(Popup + "inputCharacterLevel", "4");
            _s.Tap(Popup + "Window/PlayerDataCheat/Character/BtnGet");
            ItemsSteps.Type(Popup + "inputSp", "3");
            _s.Tap(Popup + "Window/PlayerDataCheat/SkillPoint/BtnGet");
            // Skill points are asked for last, and only their label is waited for, up to 600
            // frames, before the other labels are read.
            _s.FramesUntil(() => QuestSteps.Label(Popup + "spLabel") == "3", 600);

            // The failure text holds the /test/ lines of the server log and any engine exceptions,
            // so a wrong label shows what the server answered.
            string log = string.Join("\n", _s.ServerLog.ToString().Split('\n').Where(l => l.Contains("/test/")))
                + string.Join("\n", EngineLoop.Exceptions);
            Assert.True("15,000" == QuestSteps.Label(Popup + "goldLabel"), log);
            Assert.True("5" == QuestSteps.Label(Popup + "charLevLabel"), log);
            Assert.True("3" == QuestSteps.Label(Popup + "spLabel"), log);
            // Single also fails the test if the account holds anything other than exactly one
            // character.
            CharacterData c = GameManager.instance.playerData.characterDataList.Single();
            Assert.Equal(5, c.level);
            Assert.Equal(15000, GameManager.instance.playerData.gold);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
