using System;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.EventQuest
{
    // Weekly and event quests and the Dark Lair from the HUD mode carousel (open once stage 1-1 is cleared): the lists
    // come from the server, a chapter or the lair is opened from its button, and its stages are played through the team
    // and auto battle (server stand-in and typed commands).
    public class ChallengeTests : VillageTest
    {
        private const string Carousel = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/";
        private const string Challenge = "Screen2D/WindowList/WindowChallenge/";
        private const string Result = QuestSteps.Result;

        private static GameObject Find(string path)
        {
            return Player.Program.Find(path);
        }

        // A warrior, and stage 1-1 cleared from the world map (it opens the carousel's challenge items).
        private void ToVillageWithStageOneCleared()
        {
            ToVillageWithWarrior();
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, 1);
            QuestSteps.Play(_s, true);
            Assert.Equal(1, QuestSteps.Count(_s, "/quest/clear"));
            ExitResult();
        }

        // From the team window: the warrior kept from the first stage, the battle in auto mode, the result.
        private void PlayFromTeam(int clears)
        {
            QuestSteps.Battle(_s, false);
            QuestSteps.WaitResult(_s);
            Assert.Equal(clears, QuestSteps.Count(_s, "/quest/clear"));
        }

        // The result window's exit leads back to the village.
        private void ExitResult()
        {
            QuestSteps.ExitResult(_s, Carousel + "Button_Week/ButtonOn");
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
            Assert.Equal("50", QuestSteps.Label(weekly + "#2/PriceBox/Price"));

            // Tomorrow's asks to open it for 50 diamonds: without them the game's toast, nothing sent.
            _s.Tap(weekly + "#2/ButtonImg");
            _s.Frames(30);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.NotNull(Find("Overlay/Toast"));
            Assert.Equal(0, QuestSteps.Count(_s, "/event/weeklyquest/open"));
            _s.GiveDia(100);
            _s.Tap(weekly + "#2/ButtonImg");
            _s.Frames(30);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_s.FramesUntil(() => Find(weekly + "#2/TimerBox") != null, 300), "tomorrow's chapter opened\n" + _s.ServerLog);
            Assert.Equal(50, GameManager.instance.playerData.cash);
            Assert.EndsWith(" left", QuestSteps.Label(weekly + "#2/TimerBox/Timer"));

            // Today's chapter: its stage, the team, the battle, the result.
            _s.Tap(weekly + "/ButtonImg");
            string list = "Screen2D/WindowList/WindowWeeklyQuest/QuestBox/QuestListBox/Scroll View/Grid/01";
            Assert.True(_s.FramesUntil(() => Find(list) != null, 300), "the weekly stages\n" + StartSession.Tree());
            _s.Tap(list);
            PlayFromTeam(2);
            Assert.True(_s.FramesUntil(() => QuestSteps.Label(Result + "Step1/GoldBox/GetGold") == "200", 900), "the gold counts up to 200");
            ExitResult();

            // The event chapters from /event/eventquest/list, each with its clears left today; one is played.
            string ev = Challenge + "EventBox/Window/Scroll View/Grid/ButtonEventMission(Clone)";
            _s.Tap(Carousel + "Button_Event/ButtonOn");
            Assert.True(_s.FramesUntil(() => Find(ev + "#2") != null, 300), "two event chapters\n" + StartSession.Tree());
            Assert.Equal("Goblin feast", QuestSteps.Label(ev + "/Title"));
            Assert.Equal("Clears left 2/2", QuestSteps.Label(ev + "/JoinCountBox/Count"));
            _s.Tap(ev + "/ButtonImg");
            string evList = "Screen2D/WindowList/WindowEventQuest/QuestBox/QuestListBox/Scroll View/Grid/01";
            Assert.True(_s.FramesUntil(() => Find(evList) != null, 300), "the event's stages\n" + StartSession.Tree());
            _s.Tap(evList);
            PlayFromTeam(3);
            Assert.True(_s.FramesUntil(() => QuestSteps.Label(Result + "Step1/GoldBox/GetGold") == "300", 900), "the gold counts up to 300");
            ExitResult();
            _s.Tap(Carousel + "Button_Event/ButtonOn");
            Assert.True(_s.FramesUntil(() => Find(ev + "#2") != null, 300), "the event chapters again");
            Assert.Equal("Clears left 1/2", QuestSteps.Label(ev + "/JoinCountBox/Count"));
            Assert.Equal("Clears left 2/2", QuestSteps.Label(ev + "#2/JoinCountBox/Count"));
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
            Assert.Equal(floor + "F", QuestSteps.Label(tower + "MissionNameBox/Floor"));
            _s.Tap(tower + "ButtonStart");
            if (floor == 1)
            {
                // The lair's team starts empty: the game's toast asks for a character and nothing is sent.
                Assert.True(_s.FramesUntil(() => Find(QuestSteps.TeamWindow + "BtnBattle") != null, 300), "the team window\n" + StartSession.Tree());
                _s.Tap(QuestSteps.TeamWindow + "BtnBattle");
                Assert.Equal("Must Select Character", QuestSteps.Label("Overlay/Toast"));
            }
            QuestSteps.Battle(_s, floor == 1);
            Assert.True(_s.FramesUntil(() => QuestSteps.Count(_s, "/event/darklairquest/savefloor") == floor, 20000), "the floor is saved\n" + StartSession.Tree());
            QuestSteps.BackInVillage(_s, Carousel + "Button_DarkLare/ButtonOn");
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
            Assert.Equal("0 / 1", QuestSteps.Label(Lair + "TicketBox/Count"));
            Assert.Equal("A new ticket at 0:00", QuestSteps.Label(Lair + "TicketBox/Timer"));
            _s.Tap(LairItem + "PriceBox");
            Assert.Equal("Not Enough Dark Lair Ticket", QuestSteps.Label("Overlay/Toast"));
            Assert.Equal(1, QuestSteps.Count(_s, "/event/darklairquest/open"));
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
