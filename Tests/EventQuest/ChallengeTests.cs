using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.EventQuest
{
    // Weekly and event quests and the Dark Lair from the HUD mode carousel (open once stage 1-1 is cleared): the lists
    // come from the server, a chapter or the lair is opened from its button, and its stages are played through the team
    // and auto battle (server stand-in and typed commands).
    public class ChallengeTests : IDisposable
    {
        private const string Carousel = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/";
        private const string Challenge = "Screen2D/WindowList/WindowChallenge/";
        private const string Team = "Screen2D/WindowList/WindowTeam/Window/";
        private const string Result = "Screen2D/WindowList/WindowResult_Mission/";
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

        private string Label(string path)
        {
            GameObject go = Find(path);
            Assert.True(go != null, "no " + path + "\n" + StartSession.Tree());
            return go.GetComponent<UILabel>().text;
        }

        private int Count(string uri)
        {
            return _s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("GameServer: " + uri + " "));
        }

        // A warrior, and stage 1-1 cleared from the world map (it opens the carousel's challenge items).
        private void ToVillageWithStageOneCleared()
        {
            _s.ToVillage();
            _s.CreateCharacter("Button_Worrior", "Brann");
            _s.Tap(Carousel + "Button_Quest/ButtonOn");
            string chapter = "Screen2D/WindowList/WindowWorldMapR/MapIllust/WorldMapBox/WorldMap01/1/WorldMapChapter(Clone)";
            Assert.True(_s.FramesUntil(() => Find(chapter) != null, 300), "the world map");
            _s.Tap(chapter);
            Assert.True(_s.FramesUntil(() => Find("Screen2D/WindowList/WindowStage/QuestBox/Chapter1(Clone)/Stage/1") != null, 300), "the stages");
            _s.Tap("Screen2D/WindowList/WindowStage/QuestBox/Chapter1(Clone)/Stage/1");
            _s.Tap("Screen2D/WindowList/WindowStage/PopUpStageInfo/ButtonStart/GameStart");
            PlayFromTeam(1);
            ExitResult();
        }

        // From the team window: the warrior (chosen once, kept after), the battle in auto mode, the result's buttons.
        private void PlayFromTeam(int clears)
        {
            Assert.True(_s.FramesUntil(() => Find(Team + "BtnBattle") != null, 300), "the team window\n" + StartSession.Tree());
            if (clears == 1)
            {
                _s.Tap(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            }
            _s.Tap(Team + "BtnBattle");
            Assert.True(_s.FramesUntil(() => Find("Screen2D/Screen_Auto") != null && Find("Screen2D/Screen_Mission") != null, 3000), "the mission begins\n" + _s.ServerLog);
            _s.Frames(100);
            if (Find("Screen2D/Screen_Auto/Auto_Off") != null)
            {
                _s.Tap("Screen2D/Screen_Auto");
            }
            Assert.True(_s.FramesUntil(() => Find(Result + "Step1/GoldBox/GetGold") != null, 20000), "the result window\n" + StartSession.Tree());
            Assert.Equal(clears, Count("/quest/clear"));
        }

        // Touches on the result window step it through its pages to its buttons; its exit leads back to the village.
        private void ExitResult()
        {
            for (int i = 0; i < 10 && Find(Result + "ResultButton/Container/ExitButton") == null; i++)
            {
                _s.Tap(Result + "Background");
                _s.Frames(100);
            }
            _s.Tap(Result + "ResultButton/Container/ExitButton");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && Find(Carousel + "Button_Week/ButtonOn") != null, 9000), "back in the village");
            _s.Frames(60);
        }

        [Fact]
        public void AWeeklyChapterIsOpenedForDiamondsAndWeeklyAndEventStagesArePlayed()
        {
            ToVillageWithStageOneCleared();
            string weekly = Challenge + "WeeklyBox/Window/Scroll View/Grid/ButtonWeeklyMission(Clone)";
            _s.Tap(Carousel + "Button_Week/ButtonOn");
            Assert.True(_s.FramesUntil(() => Find(weekly + "#7") != null, 300), "seven weekly chapters\n" + StartSession.Tree());
            // Today's chapter is open (its timer shows), tomorrow's is shut with its price.
            Assert.NotNull(Find(weekly + "/TimerBox"));
            Assert.Equal("50", Label(weekly + "#2/PriceBox/Price"));

            // Tomorrow's asks to open it for 50 diamonds: without them the game's toast, nothing sent.
            _s.Tap(weekly + "#2/ButtonImg");
            _s.Frames(30);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.NotNull(Find("Overlay/Toast"));
            Assert.Equal(0, Count("/event/weeklyquest/open"));
            _s.GiveDia(100);
            _s.Tap(weekly + "#2/ButtonImg");
            _s.Frames(30);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_s.FramesUntil(() => Find(weekly + "#2/TimerBox") != null, 300), "tomorrow's chapter opened\n" + _s.ServerLog);
            Assert.Equal(50, GameManager.instance.playerData.cash);
            Assert.EndsWith(" left", Label(weekly + "#2/TimerBox/Timer"));

            // Today's chapter: its stage, the team, the battle, the result.
            _s.Tap(weekly + "/ButtonImg");
            string list = "Screen2D/WindowList/WindowWeeklyQuest/QuestBox/QuestListBox/Scroll View/Grid/01";
            Assert.True(_s.FramesUntil(() => Find(list) != null, 300), "the weekly stages\n" + StartSession.Tree());
            _s.Tap(list);
            PlayFromTeam(2);
            Assert.True(_s.FramesUntil(() => Label(Result + "Step1/GoldBox/GetGold") == "200", 900), "the gold counts up to 200");
            ExitResult();

            // The event chapters from /event/eventquest/list, each with its clears left today; one is played.
            string ev = Challenge + "EventBox/Window/Scroll View/Grid/ButtonEventMission(Clone)";
            _s.Tap(Carousel + "Button_Event/ButtonOn");
            Assert.True(_s.FramesUntil(() => Find(ev + "#2") != null, 300), "two event chapters\n" + StartSession.Tree());
            Assert.Equal("Goblin feast", Label(ev + "/Title"));
            Assert.Equal("Clears left 2/2", Label(ev + "/JoinCountBox/Count"));
            _s.Tap(ev + "/ButtonImg");
            string evList = "Screen2D/WindowList/WindowEventQuest/QuestBox/QuestListBox/Scroll View/Grid/01";
            Assert.True(_s.FramesUntil(() => Find(evList) != null, 300), "the event's stages\n" + StartSession.Tree());
            _s.Tap(evList);
            PlayFromTeam(3);
            Assert.True(_s.FramesUntil(() => Label(Result + "Step1/GoldBox/GetGold") == "300", 900), "the gold counts up to 300");
            ExitResult();
            _s.Tap(Carousel + "Button_Event/ButtonOn");
            Assert.True(_s.FramesUntil(() => Find(ev + "#2") != null, 300), "the event chapters again");
            Assert.Equal("Clears left 1/2", Label(ev + "/JoinCountBox/Count"));
            Assert.Equal("Clears left 2/2", Label(ev + "#2/JoinCountBox/Count"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        private const string Lair = "Screen2D/WindowList/WindowDarkLairMain/";
        private const string LairItem = Lair + "Window/Scroll View/Grid/DarkLairListItem(Clone)/";

        // From the village, the lair's window (the carousel's Dark Lair item), its open button (opens the lair or goes
        // to its tower), the tower's start button, the team and the floor's battle in auto mode until it is saved.
        private void ClearNextFloor(int floor)
        {
            _s.Tap(Carousel + "Button_DarkLare/ButtonOn");
            Assert.True(_s.FramesUntil(() => Find(LairItem + "PriceBox") != null, 300), "the Dark Lair window\n" + StartSession.Tree());
            _s.Tap(LairItem + "PriceBox");
            if (floor == 1)
            {
                _s.Frames(30);
                _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            }
            string tower = "Screen2D/WindowList/WindowDarkLairMission/InfoBox/";
            Assert.True(_s.FramesUntil(() => Find(tower + "MissionNameBox/Floor") != null, 300), "the tower\n" + _s.ServerLog);
            Assert.Equal(floor + "F", Label(tower + "MissionNameBox/Floor"));
            _s.Tap(tower + "ButtonStart");
            Assert.True(_s.FramesUntil(() => Find(Team + "BtnBattle") != null, 300), "the team window\n" + StartSession.Tree());
            if (floor == 1)
            {
                // The lair's team starts empty: the game's toast asks for a character and nothing is sent.
                _s.Tap(Team + "BtnBattle");
                Assert.Equal("Must Select Character", Label("Overlay/Toast"));
                _s.Tap(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            }
            _s.Tap(Team + "BtnBattle");
            Assert.True(_s.FramesUntil(() => Find("Screen2D/Screen_Auto") != null && Find("Screen2D/Screen_Mission") != null, 3000), "the floor's battle\n" + _s.ServerLog);
            _s.Frames(100);
            if (Find("Screen2D/Screen_Auto/Auto_Off") != null)
            {
                _s.Tap("Screen2D/Screen_Auto");
            }
            Assert.True(_s.FramesUntil(() => Count("/event/darklairquest/savefloor") == floor, 20000), "the floor is saved\n" + StartSession.Tree());
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && Find(Carousel + "Button_DarkLare/ButtonOn") != null, 9000), "back in the village");
            _s.Frames(60);
        }

        [Fact]
        public void TheDarkLairIsOpenedItsTwoFloorsClearedItsRewardReceivedAndItIsReset()
        {
            ToVillageWithStageOneCleared();
            ClearNextFloor(1);
            Assert.Contains("/event/darklairquest/savefloor {\"DarkLairID\":\"1\",\"Floor\":\"0\"}", _s.ServerLog.ToString());
            ClearNextFloor(2);
            Assert.Contains("/event/darklairquest/savefloor {\"DarkLairID\":\"1\",\"Floor\":\"1\"}", _s.ServerLog.ToString());

            _s.Tap(Carousel + "Button_DarkLare/ButtonOn");
            Assert.True(_s.FramesUntil(() => Find(LairItem + "ButtonAllClear") != null, 300), "the Dark Lair window");
            int gold = GameManager.instance.playerData.gold;
            _s.Tap(LairItem + "ButtonAllClear");
            Assert.True(_s.FramesUntil(() => GameManager.instance.playerData.gold == gold + 500, 300), "the clear reward\n" + _s.ServerLog);
            Assert.NotNull(Find("Screen2D/WindowList/WindowReward/Window/RewardBox/Scroll View/Grid/RewardListItem(Clone)/Etc/Icon"));
            _s.Tap("Screen2D/WindowList/WindowReward/Window/BtnOk");

            // Reset closes the lair; the day's one ticket is spent, so opening again is refused with the game's toast.
            _s.Tap(Lair + "ButtonReset");
            _s.Frames(30);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_s.FramesUntil(() => Find(LairItem + "PriceBox/closed") != null, 300), "the reset\n" + _s.ServerLog);
            Assert.Equal("0 / 1", Label(Lair + "TicketBox/Count"));
            Assert.Equal("A new ticket at 0:00", Label(Lair + "TicketBox/Timer"));
            _s.Tap(LairItem + "PriceBox");
            Assert.Equal("Not Enough Dark Lair Ticket", Label("Overlay/Toast"));
            Assert.Equal(1, Count("/event/darklairquest/open"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The server's rules under these jobs, as a second client over HTTP meets them.
        [Fact]
        public void TheServerRefusesAShutWeeklyStageASpentEventAndDarkLairFloorsOutOfOrder()
        {
            var bob = new OtherPlayer(_s.ServerPort, "bob", "Bob");
            string guid = bob.AddCharacter(101, "Bors", 900, 700);

            // Tomorrow's weekly chapter (chapter id: the weekday, Sunday 7) is shut today, and opening it takes diamonds.
            string tomorrow = ((int)DateTime.UtcNow.AddDays(1).DayOfWeek == 0 ? 7 : (int)DateTime.UtcNow.AddDays(1).DayOfWeek).ToString();
            Assert.Equal("Weekly quest not open", (string)bob.Call("/quest/start", "ChapterID", tomorrow, "QuestID", "820" + tomorrow, "CharacterData", guid)["err"]);
            Assert.Equal("Not enough cash", (string)bob.Call("/event/weeklyquest/open", "ChapterID", tomorrow)["err"]);

            // An event chapter's quest clears twice a day (GeneralSetting eventquest_play_max); the third start is refused.
            for (int i = 0; i < 2; i++)
            {
                string key = (string)bob.Call("/quest/start", "ChapterID", "8201", "QuestID", "8211", "CharacterData", guid)["QuestKey"];
                Assert.True((bool)bob.Call("/quest/clear", "ChapterID", "8201", "QuestID", "8211", "QuestKey", key, "QuestScore", "1,0,0")["success"]);
            }
            Assert.Equal("Event quest play count exceeded", (string)bob.Call("/quest/start", "ChapterID", "8201", "QuestID", "8211", "CharacterData", guid)["err"]);

            // The Dark Lair's floors are saved in order, and its reward waits for the last one.
            Assert.True((bool)bob.Call("/event/darklairquest/open", "DarkLairID", "1")["success"]);
            Assert.Equal("Invalid floor", (string)bob.Call("/event/darklairquest/savefloor", "DarkLairID", "1", "Floor", "1")["err"]);
            Assert.Equal("Invalid dark lair floor", (string)bob.Call("/quest/start", "ChapterID", "999", "QuestID", "910200008202", "CharacterData", guid)["err"]);
            Assert.True((bool)bob.Call("/event/darklairquest/savefloor", "DarkLairID", "1", "Floor", "0")["success"]);
            Assert.Equal("Dark lair not cleared", (string)bob.Call("/event/darklairquest/receiveclearreward", "DarkLairID", "1")["err"]);
        }
    }
}
