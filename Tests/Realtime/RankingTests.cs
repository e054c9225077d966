using System.IO;
using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Realtime
{
    // The ranking window from the village HUD lists the server stand-in's players' characters in the order of
    // their records (attack x defence), per class, and shows a listed character's details.
    public class RankingTests : VillageTest
    {
        private const string Window = "Screen2D/WindowList/WindowRanking/Window/ScrollBox/";

        [Fact]
        public void TheClassRankingsListThePlayersCharactersInTheOrderOfTheirPoints()
        {
            _s.ToVillage();
            // This player's name (the HUD's account button, as the README's session names it).
            const string NameBox = "Screen2D/WindowList/WindowChangeAccountName/InputBox/";
            _s.Tap("Screen2D/VillageHud/VillageHud/TopUi/AccountInfo/BtnChangeAccountName");
            Player.Program.Run("type " + NameBox + "Input_AccountName Aria", TextWriter.Null);
            _s.Tap(NameBox + "Btn_Ok");
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_s.FramesUntil(() => GameManager.instance.playerData.accountName == "Aria", 600), "the name is taken");
            // This player's warrior (the creation mode, as the start chain test reaches it) and another player's two.
            GameManager.instance.ChangeMode(GameManager.GameMode.CREATE_CHARACTER);
            Assert.True(_s.FramesUntil(() => Player.Program.Find("CharacterCreate/CharacterNameInput") != null, 600), "creation shows");
            Player.Program.Run("type CharacterCreate/CharacterNameInput Brann", TextWriter.Null);
            _s.Tap("CharacterCreate/Anchor_Bottom/Button_Create");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && _s.ServerLog.ToString().Contains("\\\"CharacterGUID\\\"")
                && !StartSession.RequestOut(), 9000), "back in the village, the warrior's points reported");
            var bob = new OtherPlayer(_s.ServerPort, "bob", "Bob");
            bob.AddCharacter(101, "Bors", 900, 700);
            bob.AddCharacter(201, "Bree", 500, 400);

            _s.Tap("Screen2D/VillageHud/VillageHud/TopButton/Home/ButtonRanking");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Window + "ScrollTopRankList/Scroll View/Grid/002") != null, 300),
                "the first of each class\n" + StartSession.Tree());
            Assert.Equal("Bob", QuestSteps.Label(Window + "ScrollTopRankList/Scroll View/Grid/001/LabelCharcterName"));
            Assert.Equal("Bob", QuestSteps.Label(Window + "ScrollTopRankList/Scroll View/Grid/002/LabelCharcterName"));

            // The warriors: Bob's first (900 x 0.0001 x 700 in floats, truncated: 62 pt), then this player's (level 1: attack
            // 391, defence 682, from PlayerStatTable); this player is second.
            _s.Tap(Window + "ScrollTopRankList/Scroll View/Grid/001/BtnTotalRank");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Window + "ScrollCharRankList/Scroll View/CharRankingBox_1") != null, 300),
                "the warriors' list\n" + StartSession.Tree());
            Assert.Equal("Bob", QuestSteps.Label(Window + "ScrollCharRankList/Scroll View/CharRankingBox_0/UserName"));
            Assert.Equal("62 pt", QuestSteps.Label(Window + "ScrollCharRankList/Scroll View/CharRankingBox_0/Point"));
            Assert.Equal("2", QuestSteps.Label(Window + "ScrollCharRankList/Scroll View/CharRankingBox_1/RankIcon/Count"));
            Assert.Equal("26 pt", QuestSteps.Label(Window + "ScrollCharRankList/Scroll View/CharRankingBox_1/Point"));
            Assert.Equal("Rank 2", QuestSteps.Label(Window + "ScrollCharRankList/PlayerInfoBox/PlayerRank/PointBox (1)/Point"));
            Assert.Equal("900 pt", QuestSteps.Label(Window + "ScrollCharRankList/PlayerInfoBox/PlayerInfo/TotalAtkBox/Point"));

            // The first one's details: the server finds Bob's warrior.
            _s.Tap(Window + "ScrollCharRankList/PlayerInfoBox/PlayerInfo/ButtonInfo");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowUserInfo/Window/LabelClass") != null, 300),
                "the details\n" + StartSession.Tree());
            Assert.Contains("/search/character {\"UserID\":\"bob\"", _s.ServerLog.ToString());

            // The PVP ranking, from the colosseum's ranking button (the colosseum opens as the HUD's mode carousel opens
            // it): the players and the seeded rivals by battle point; this player, at the starting 1000 BP, is third.
            UIHelper.instance.PushColosseumWindow(true);
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowColosseum/Left/ButtonBox/ButtonRanking") != null, 300),
                "the colosseum\n" + StartSession.Tree());
            _s.Tap("Screen2D/WindowList/WindowColosseum/Left/ButtonBox/ButtonRanking");
            const string Pvp = Window + "ScrollPvpRankList/";
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Pvp + "Scroll View/PvpRankingBox_4") != null, 300), "the PVP ranking\n" + StartSession.Tree());
            Assert.Equal(new[] { "Torvald", "Selene", "Aria", "Bob", "Garrick" },
                Enumerable.Range(0, 5).Select(i => QuestSteps.Label(Pvp + "Scroll View/PvpRankingBox_" + i + "/UserName")));
            Assert.Equal("1400 BP", QuestSteps.Label(Pvp + "Scroll View/PvpRankingBox_0/Point"));
            Assert.Equal("Rank 3", QuestSteps.Label(Pvp + "PlaerInfoBox/PlayerInfoBox/RankingBox/Ranking"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
