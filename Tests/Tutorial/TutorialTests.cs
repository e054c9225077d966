using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Tutorial
{
    // Tutorial and scenario: a new account's first village step (event script Tutorial_8001) and the scenario
    // scene it opens, with the step kept on the server through /player/savetutorial.
    public class TutorialTests : VillageTest
    {
        private const string Scenario = "Screen2D/VillageHud/UIScenarioRoot/Camera_Scenario/UI_Scenario/Window_BT/";
        private const string Line2 = "The village is yours to explore. Come to me when you are ready.";

        private static string Text(string path)
        {
            GameObject go = Player.Program.Find(path);
            return go == null ? null : go.GetComponent<UILabel>().text;
        }

        private string[] Saves()
        {
            return _s.ServerLog.ToString().Split('\n').Where(l => l.Contains("/player/savetutorial")).ToArray();
        }

        [Fact]
        public void ANewAccountMeetsTheVillageStepAndItsScenarioOnceAndTheStepIsSaved()
        {
            _s.ToVillage(false);
            Assert.True(_s.FramesUntil(() => Player.Program.Find("ScreenTutorial/touch_box") != null, 300), StartSession.Tree());
            Assert.Contains(Saves(), l => l.Contains("Tutorial_8001"));
            Assert.False(UITutorial.Instance.IsTutorialToolTipActive()); // the step shows no tool tip
            _s.Tap("ScreenTutorial/touch_box");
            // The tap ends the step's first script; the record names the next one (the scene's) in its place.
            Assert.True(_s.FramesUntil(() => Saves().Last().Contains("Tutorial_8002"), 30), string.Join("\n", Saves()));
            Assert.DoesNotContain("Tutorial_8001", Saves().Last());

            // The second start: the touch box is not met again; the first leader meets the scene.
            _s.Restart();
            Assert.True(_s.FramesUntil(() => Player.Program.Find("UI Root/Intro/Fade/Background") != null, 1200), StartSession.Tree());
            _s.Tap("UI Root/Intro/Fade/Background");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun(), 9000), StartSession.Tree());
            _s.Frames(120);
            Assert.Null(Player.Program.Find("ScreenTutorial/touch_box"));
            Assert.Null(Player.Program.Find(Scenario + "Button_Next"));
            _s.CreateCharacter("Button_Archer", "Sela", false);
            Assert.True(_s.FramesUntil(() => Text(Scenario + "Label_SmallText") == "So you are the new adventurer, Sela.", 600),
                StartSession.Tree());
            Assert.Equal("Elder Rowan", Text(Scenario + "Label_Name"));
            // The step is over as its scene begins: the server's record no longer lists it.
            Assert.True(_s.FramesUntil(() => !Saves().Last().Contains("Tutorial_80"), 60), string.Join("\n", Saves()));
            _s.Frames(60);
            _s.Tap(Scenario + "Button_Next");
            // A tap while the next line still types shows the whole line and does not pass it.
            _s.Frames(30);
            Assert.NotEqual(Line2, Text(Scenario + "Label_SmallText"));
            _s.Tap(Scenario + "Button_Next");
            Assert.Equal(Line2, Text(Scenario + "Label_SmallText"));
            _s.Frames(30);
            Assert.True(ScenarioUIMgr.Instance.IsActiveScenario());
            _s.Tap(Scenario + "Button_Next");
            Assert.True(_s.FramesUntil(() => !ScenarioUIMgr.Instance.IsActiveScenario(), 300), "the scene ends");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Scenario + "Button_Next") == null, 60), "its window closes");
        }
    }
}
