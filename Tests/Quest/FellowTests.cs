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
    public class FellowTests : IDisposable
    {
        private const string QuestButton = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/Button_Quest/ButtonOn";
        private const string Map = "Screen2D/WindowList/WindowWorldMapR/";
        private const string Chapter = Map + "MapIllust/WorldMapBox/WorldMap01/1/WorldMapChapter(Clone)";
        private const string Stage = "Screen2D/WindowList/WindowStage/";
        private const string Team = "Screen2D/WindowList/WindowTeam/Window/";
        private const string Result = "Screen2D/WindowList/WindowResult_Mission/";
        private readonly StartSession _s = new StartSession();

        public void Dispose()
        {
            _s.Dispose();
            VillageHud.ResetForLogout();
        }

        private void OpenStage(string stage)
        {
            _s.Tap(QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map shows chapter 1");
            _s.Tap(Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/1") != null, 300), "the stage window");
            _s.Tap(Stage + "QuestBox/Chapter1(Clone)/Stage/" + stage);
            _s.Tap(Stage + "PopUpStageInfo/ButtonStart/GameStart");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Team + "BtnBattle") != null, 300), "the team window opens");
        }

        // From the team window: the battle in auto mode, the result, back to the village.
        private void Battle(Action inBattle = null)
        {
            _s.Tap(Team + "BtnBattle");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/Screen_Auto") != null && Player.Program.Find("Screen2D/Screen_Mission") != null, 3000), "the mission begins\n" + StartSession.Tree());
            _s.Frames(100);
            if (inBattle != null) inBattle();
            if (Player.Program.Find("Screen2D/Screen_Auto/Auto_Off") != null)
            {
                _s.Tap("Screen2D/Screen_Auto");
            }
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Result + "Background") != null, 20000), "the result window\n" + StartSession.Tree());
            for (int i = 0; i < 10 && Player.Program.Find(Result + "ResultButton/Container/ExitButton") == null; i++)
            {
                // With a fellow the result offers it friendship (Step3): passed.
                _s.Tap(Result + (Player.Program.Find(Result + "Step3") != null ? "Step3/BtnCancel" : "Background"));
                _s.Frames(100);
            }
            _s.Tap(Result + "ResultButton/Container/ExitButton");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun() && Player.Program.Find(QuestButton) != null, 9000), "back in the village");
            _s.Frames(30);
        }

        private const string Friends = "Screen2D/WindowList/WindowTeam/PopFriendList/Window/Scroll View/Grid/";
        private const string FriendSlot = "Screen2D/WindowList/WindowTeam/TrigerSet/Type1/Slot3/";

        // From the village: the stage window's nest button, chapter 1's nest, its popup's start: the team window.
        private void OpenNest()
        {
            if (Player.Program.Find(Chapter) == null) _s.Tap(QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map shows chapter 1");
            _s.Tap(Chapter);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Stage + "ButtonChapterNest/GoChapterNest") != null, 300), "the stage window");
            _s.Tap(Stage + "ButtonChapterNest/GoChapterNest");
            _s.Tap("Screen2D/WindowList/WindowChapterNest/Window/Scroll View/Grid/ChapterNestListItem(Clone)/Open");
            Assert.Equal("Goblin Nest", Label("Screen2D/WindowList/WindowChapterNest/PopUpNestInfo/StageTitle"));
            _s.Tap("Screen2D/WindowList/WindowChapterNest/PopUpNestInfo/ButtonStart/GameStart");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Team + "BtnBattle") != null, 300), "the team window opens");
        }

        // The friend slot's list (/friend/recommendlist): each box by the account name it shows.
        private string FriendBox(string name)
        {
            _s.Tap(FriendSlot + "BtnFriend");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Friends + "001") != null, 300), "two fellows listed\n" + StartSession.Tree());
            return Label(Friends + "000/LabelCharcterName") == name ? Friends + "000" : Friends + "001";
        }

        private static string Label(string path)
        {
            GameObject go = Player.Program.Find(path);
            Assert.True(go != null, "no " + path + "\n" + StartSession.Tree());
            return go.GetComponent<UILabel>().text;
        }

        [Fact]
        public void TheNestStageTakesARecommendedFellowAndTheClearRecordsIt()
        {
            _s.ToVillage();
            _s.CreateCharacter("Button_Worrior", "Brann");
            new OtherPlayer(_s.ServerPort, "fellow-ada", "Ada").AddCharacter(2, "Adalind", 100, 50);
            new OtherPlayer(_s.ServerPort, "fellow-bo", "Bo").AddCharacter(1, "Bodo", 120, 60);

            OpenStage("1");
            _s.Tap(Team + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            Battle();
            OpenStage("2");
            Battle();
            _s.Tap("Screen2D/VillageHud/VillageHud/TopUi/BtnCheat");
            _s.Command("type Screen2D/PopupList/PopupCheat4QA/inputKey 50");
            _s.Tap("Screen2D/PopupList/PopupCheat4QA/Window/MoneyDataCheat/AP/BtnGet");
            Assert.True(_s.FramesUntil(() => GameManager.instance.playerData.adventurePoint >= 50, 600), "the energy");
            OpenStage("3");
            Battle();

            _s.Tap(QuestButton);
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupChapterClear/Window/BtnOk") != null, 300), "the chapter clear popup");
            _s.Tap("Screen2D/PopupList/PopupChapterClear/Window/BtnOk");
            _s.Frames(300);

            // The nest's friend slot lists the two other players; Ada (an archer) is picked and fills the fourth slot.
            OpenNest();
            _s.Tap(FriendBox("Ada"));
            Assert.Equal("Archer", Label(FriendSlot + "NameBox/ClassName"));
            Battle(() => Assert.NotNull(Player.Program.Find("pfArcher")));
            string update = _s.ServerLog.ToString().Split('\n').Single(l => l.StartsWith("GameServer: /friend/fellowupdate "));
            Assert.Contains("{\"FellowID\":\"fellow-ada\"} -> {\"success\":true,\"err\":\"\",\"FellowRecord\":[{\"FellowID\":\"fellow-ada\"", update);

            // Taken along, Ada waits out her cool time (the record the server keeps): her box is locked and refuses
            // the tap; Bo is taken.
            OpenNest();
            string ada = FriendBox("Ada");
            Assert.NotNull(Player.Program.Find(ada + "/NotAvailable"));
            _s.Tap(ada);
            Assert.Equal("", Label(FriendSlot + "NameBox/ClassName"));
            _s.Tap(FriendBox("Bo"));
            Assert.Equal("Warrior", Label(FriendSlot + "NameBox/ClassName"));
        }
    }
}
