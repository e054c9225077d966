using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.EventQuest
{
    // The open Dark Lair across a restart: the account's load (MyData DarkLairQuest, DarkLairState) gives the game back
    // the lair and its saved floor, so the lair's button goes on to its tower at the next floor.
    public class DarkLairRestartTests : IDisposable
    {
        private const string Carousel = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/";
        private const string Team = "Screen2D/WindowList/WindowTeam/Window/";
        private const string Result = "Screen2D/WindowList/WindowResult_Mission/";
        private const string LairItem = "Screen2D/WindowList/WindowDarkLairMain/Window/Scroll View/Grid/DarkLairListItem(Clone)/";
        private const string Tower = "Screen2D/WindowList/WindowDarkLairMission/InfoBox/";
        private readonly StartSession _s = new StartSession();

        public void Dispose()
        {
            _s.Dispose();
            VillageHud.ResetForLogout();
        }

        private static GameObject Find(string path)
        {
            return Player.Program.Find(path);
        }

        private int Count(string uri)
        {
            return _s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("GameServer: " + uri + " "));
        }

        // From the team window: the battle in auto mode until its end.
        private void Battle(Func<bool> ended)
        {
            _s.Tap(Team + "BtnBattle");
            Assert.True(_s.FramesUntil(() => Find("Screen2D/Screen_Auto") != null && Find("Screen2D/Screen_Mission") != null, 3000), "the battle\n" + _s.ServerLog);
            _s.Frames(100);
            if (Find("Screen2D/Screen_Auto/Auto_Off") != null)
            {
                _s.Tap("Screen2D/Screen_Auto");
            }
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
            _s.ToVillage();
            _s.CreateCharacter("Button_Worrior", "Brann");
            _s.Tap(Carousel + "Button_Quest/ButtonOn");
            string chapter = "Screen2D/WindowList/WindowWorldMapR/MapIllust/WorldMapBox/WorldMap01/1/WorldMapChapter(Clone)";
            Assert.True(_s.FramesUntil(() => Find(chapter) != null, 300), "the world map");
            _s.Tap(chapter);
            Assert.True(_s.FramesUntil(() => Find("Screen2D/WindowList/WindowStage/QuestBox/Chapter1(Clone)/Stage/1") != null, 300), "the stages");
            _s.Tap("Screen2D/WindowList/WindowStage/QuestBox/Chapter1(Clone)/Stage/1");
            _s.Tap("Screen2D/WindowList/WindowStage/PopUpStageInfo/ButtonStart/GameStart");
            Assert.True(_s.FramesUntil(() => Find(Team + "BtnBattle") != null, 300), "the team window");
            _s.Tap(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            Battle(() => Find(Result + "Background") != null);
            for (int i = 0; i < 10 && Find(Result + "ResultButton/Container/ExitButton") == null; i++)
            {
                _s.Tap(Result + "Background");
                _s.Frames(100);
            }
            _s.Tap(Result + "ResultButton/Container/ExitButton");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun() && Find(Carousel + "Button_DarkLare/ButtonOn") != null, 9000), "back in the village");
            _s.Frames(60);
            Assert.Equal("1F", OpenTower());
            _s.Tap(Tower + "ButtonStart");
            Assert.True(_s.FramesUntil(() => Find(Team + "BtnBattle") != null, 300), "the lair's team");
            _s.Tap(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            Battle(() => Count("/player/savedarklairstate") == 1 && Count("/event/darklairquest/savefloor") == 1);
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun() && Find(Carousel + "Button_DarkLare/ButtonOn") != null, 9000), "back in the village");
            _s.Frames(60);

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
            if (Find(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR/Select") == null)
            {
                _s.Tap(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            }
            Battle(() => Count("/event/darklairquest/savefloor") == 2);
            Assert.Contains("/event/darklairquest/savefloor {\"DarkLairID\":\"1\",\"Floor\":\"1\"} -> {\"success\":true", _s.ServerLog.ToString());
        }
    }
}
