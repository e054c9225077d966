using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    // Chapter 1's nest stage (QuestTable 8301, CHAPTERNEST, open once 1-1..1-3 are cleared) with a recommended fellow:
    // the team window's friend slot lists the other players the server holds (/friend/recommendlist), one is picked,
    // it fights beside the hero, and the clear records it (/friend/fellowupdate).
    public class FellowTests : VillageTest
    {
        private const string Chapter = QuestSteps.Chapter;
        private const string Stage = QuestSteps.Stage;
        private const string Team = QuestSteps.TeamWindow;
        private const string Result = QuestSteps.Result;

        // A stage of chapter 1 played in auto mode to its result, back to the village.
        private void Clear(int stage, bool chooseWarrior)
        {
            QuestSteps.OpenMap(_s);
            QuestSteps.OpenStage(_s, stage);
            QuestSteps.Play(_s, chooseWarrior);
            QuestSteps.ExitResult(_s);
        }

        // From the nest's team window: the battle in auto mode, the result, back to the village.
        private void Battle(Action inBattle = null)
        {
            QuestSteps.Team(_s, false);
            QuestSteps.Auto(_s, inBattle);
            QuestSteps.WaitResult(_s);
            for (int i = 0; i < 10 && Player.Program.Find(Result + "ResultButton/Container/ExitButton") == null; i++)
            {
                // With a fellow the result offers it friendship (Step3): passed.
                _s.Tap(Result + (Player.Program.Find(Result + "Step3") != null ? "Step3/BtnCancel" : "Background"));
                _s.Frames(100);
            }
            _s.Tap(Result + "ResultButton/Container/ExitButton");
            QuestSteps.BackInVillage(_s);
        }

        private const string Friends = "Screen2D/WindowList/WindowTeam/PopFriendList/Window/Scroll View/Grid/";
        private const string FriendSlot = "Screen2D/WindowList/WindowTeam/TrigerSet/Type1/Slot3/";

        // Stages 1-1..1-3 cleared (the energy for 1-3 from the QA cheat), the chapter clear popup closed: the nest opens.
        private void ClearChapterOne()
        {
            Clear(1, true);
            Clear(2, false);
            _s.Tap("Screen2D/VillageHud/VillageHud/TopUi/BtnCheat");
            _s.Command("type Screen2D/PopupList/PopupCheat4QA/inputKey 50");
            _s.Tap("Screen2D/PopupList/PopupCheat4QA/Window/MoneyDataCheat/AP/BtnGet");
            Assert.True(_s.FramesUntil(() => GameManager.instance.playerData.adventurePoint >= 50, 600), "the energy");
            Clear(3, false);
            _s.Tap(QuestSteps.QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupChapterClear/Window/BtnOk") != null, 300), "the chapter clear popup");
            _s.Tap("Screen2D/PopupList/PopupChapterClear/Window/BtnOk");
            _s.Frames(300);
        }

        // From the village: the stage window's nest button, chapter 1's nest, its popup's start: the team window.
        private void OpenNest()
        {
            OpenNestPopup();
            _s.Tap("Screen2D/WindowList/WindowChapterNest/PopUpNestInfo/ButtonStart/GameStart");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Team + "BtnBattle") != null, 300), "the team window opens");
        }

        // From the village: the stage window's nest button, chapter 1's nest: its popup.
        private void OpenNestPopup()
        {
            if (Player.Program.Find(Chapter) == null) _s.Tap(QuestSteps.QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map shows chapter 1");
            _s.Tap(Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Stage + "ButtonChapterNest/GoChapterNest") != null, 300), "the stage window");
            _s.Tap(Stage + "ButtonChapterNest/GoChapterNest");
            _s.Tap("Screen2D/WindowList/WindowChapterNest/Window/Scroll View/Grid/ChapterNestListItem(Clone)/Open");
            Assert.Equal("Goblin Nest", QuestSteps.Label("Screen2D/WindowList/WindowChapterNest/PopUpNestInfo/StageTitle"));
        }

        // The friend slot's list (/friend/recommendlist): each box by the account name it shows.
        private string FriendBox(string name)
        {
            _s.Tap(FriendSlot + "BtnFriend");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Friends + "001") != null, 300), "two fellows listed\n" + StartSession.Tree());
            return QuestSteps.Label(Friends + "000/LabelCharcterName") == name ? Friends + "000" : Friends + "001";
        }

        [Fact]
        public void TheNestStageTakesARecommendedFellowAndTheClearRecordsIt()
        {
            ToVillageWithWarrior();
            new OtherPlayer(_s.ServerPort, "fellow-ada", "Ada").AddCharacter(2, "Adalind", 100, 50);
            new OtherPlayer(_s.ServerPort, "fellow-bo", "Bo").AddCharacter(1, "Bodo", 120, 60);

            ClearChapterOne();

            // The nest's friend slot lists the two other players; Ada (an archer) is picked and fills the fourth slot.
            OpenNest();
            _s.Tap(FriendBox("Ada"));
            Assert.Equal("Archer", QuestSteps.Label(FriendSlot + "NameBox/ClassName"));
            Battle(() => Assert.NotNull(Player.Program.Find("Actors/pfArcher")));
            string update = _s.ServerLog.ToString().Split('\n').Single(l => l.StartsWith("GameServer: /friend/fellowupdate "));
            Assert.Contains("{\"FellowID\":\"fellow-ada\"} -> {\"success\":true,\"err\":\"\",\"FellowRecord\":[{\"FellowID\":\"fellow-ada\"", update);

            // Taken along, Ada waits out her cool time (the record the server keeps): her box is locked and refuses
            // the tap; Bo is taken.
            OpenNest();
            string ada = FriendBox("Ada");
            Assert.NotNull(Player.Program.Find(ada + "/NotAvailable"));
            _s.Tap(ada);
            Assert.Equal("", QuestSteps.Label(FriendSlot + "NameBox/ClassName"));
            _s.Tap(FriendBox("Bo"));
            Assert.Equal("Warrior", QuestSteps.Label(FriendSlot + "NameBox/ClassName"));
        }

        // The nest popup's party start: the merged waiting room on the chapter nests' rooms (ScrollChapterNest, the list of
        // /nest rooms for 8301 on the relay); a public room created there is the nest waiting room with this player as host.
        [Fact]
        public void TheNestPopupsPartyStartOpensTheWaitingRoomAndCreatesARoomForTheNest()
        {
            ToVillageWithWarrior();
            ClearChapterOne();
            OpenNestPopup();
            _s.Tap("Screen2D/WindowList/WindowChapterNest/PopUpNestInfo/ButtonMakeRoom");
            string rooms = "Screen2D/PopupList/WindowMergedWaitingRoom/Window/ScrollBox/ScrollChapterNest/";
            Assert.True(_s.FramesUntil(() => Player.Program.Find(rooms + "BtnCreate") != null, 300), "the waiting room\n" + StartSession.Tree());
            Assert.Equal(NEST_TYPE.CHAPTER_NEST, SimulationManager.instance.nestType);
            _s.Tap(rooms + "BtnCreate");
            _s.Tap(rooms + "WaitRoomPublicSetting/BtnPublic");
            string hud = "Screen2D/NestWaittingRoomHud/NestWaitRoomUI/";
            Assert.True(_s.FramesUntil(() => Player.Program.Find(hud + "BtnStart/BackGround") != null, 1200), "the nest waiting room\n" + StartSession.Tree());
            Assert.Equal(GameManager.GameMode.NEST_WAITTING_ROOM, GameManager.instance.currentGameMode);
            Assert.Equal("Goblin Nest", QuestSteps.Label(hud + "TitleBox/NestName"));
            Assert.Empty(EngineLoop.Exceptions);
            // In a nest room the game's simulation mode (a static) is on: off for the next session, as NestTests do.
            GameTestProperty.bSimulationMode = false;
        }
    }
}
