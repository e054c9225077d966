using System;
using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.EventQuest
{
    // The open Dark Lair across a restart: the account's load (MyData DarkLairQuest, DarkLairState) gives the game back
    // the lair and its saved floor, so the lair's button goes on to its tower at the next floor.
    public class DarkLairRestartTests : VillageTest
    {
        private const string Carousel = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/";
        private const string Team = QuestSteps.TeamWindow;
        private const string LairItem = "Screen2D/WindowList/WindowDarkLairMain/Window/Scroll View/Grid/DarkLairListItem(Clone)/";
        private const string Tower = "Screen2D/WindowList/WindowDarkLairMission/InfoBox/";

        private static GameObject Find(string path)
        {
            return Player.Program.Find(path);
        }

        private int Count(string uri)
        {
            return QuestSteps.Count(_s, uri);
        }

        // The lair's team window (the warrior chosen if asked), the battle in auto mode until its end.
        private void Battle(bool chooseWarrior, Func<bool> ended)
        {
            QuestSteps.Team(_s, chooseWarrior);
            QuestSteps.Auto(_s);
            Assert.True(_s.FramesUntil(ended, 20000), "the battle ends\n" + StartSession.Tree());
        }

        // The lair's button from the village: the tower, at its floor label.
        private string OpenTower()
        {
            _s.Tap(Carousel + "Button_DarkLare/ButtonOn");
            Assert.True(_s.FramesUntil(() => Find(LairItem + "PriceBox") != null, 300), "the Dark Lair window\n" + StartSession.Tree());
            _s.Tap(LairItem + "PriceBox");
            _s.Frames(30);
            if (Find("Screen2D/PopupList/PopupYesNo/button1") != null) _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_s.FramesUntil(() => Find(Tower + "MissionNameBox/Floor") != null, 300), "the tower\n" + StartSession.Tree());
            return Find(Tower + "MissionNameBox/Floor").GetComponent<UILabel>().text;
        }

        [Fact]
        public void TheOpenLairAndItsFloorComeBackAfterARestart()
        {
            // A warrior and stage 1-1 (it opens the carousel's challenge items); the lair opened, floor 1 cleared.
            ToVillageWithWarrior();
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, 1);
            QuestSteps.Play(_s, true);
            QuestSteps.ExitResult(_s, Carousel + "Button_DarkLare/ButtonOn");
            Assert.Equal("1F", OpenTower());
            _s.Tap(Tower + "ButtonStart");
            Battle(true, () => Count("/player/savedarklairstate") == 1 && Count("/event/darklairquest/savefloor") == 1);
            QuestSteps.BackInVillage(_s, Carousel + "Button_DarkLare/ButtonOn");

            // The player quits and starts again (the README's second start): the lair's button goes on to floor 2, whose
            // clear the server takes as the next floor.
            _s.Restart();
            _s.Frames(500);
            _s.Tap("UI Root/Intro/Fade/Background");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun() && Find(Carousel + "Button_DarkLare/ButtonOn") != null, 9000), "the village again");
            if (_s.FramesUntil(() => Find("Overlay/WebView/BtnClose") != null, 300)) _s.Tap("Overlay/WebView/BtnClose");
            Assert.Equal("2F", OpenTower());
            Assert.Equal(1, Count("/event/darklairquest/open"));
            _s.Tap(Tower + "ButtonStart");
            Assert.True(_s.FramesUntil(() => Find(Team + "BtnBattle") != null, 300), "the lair's team");
            Battle(Find(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR/Select") == null, () => Count("/event/darklairquest/savefloor") == 2);
            Assert.Contains("/event/darklairquest/savefloor {\"DarkLairID\":\"1\",\"Floor\":\"1\"} -> {\"success\":true", _s.ServerLog.ToString());
        }
    }
}
