using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Realtime
{
    // The PVP colosseum with another player's record as the opponent.
    public class ColosseumTests : VillageTest
    {
        private const string Window = "Screen2D/WindowList/WindowColosseum/";
        private const string Team = "Screen2D/WindowList/WindowTeam/";
        private const string Result = "Screen2D/WindowList/WindowResult_Pvp/";

        // A character from the creation mode (as the start chain test reaches it), back in the village.
        private void CreateCharacter(string name)
        {
            GameManager.instance.ChangeMode(GameManager.GameMode.CREATE_CHARACTER);
            Assert.True(_s.FramesUntil(() => Player.Program.Find("CharacterCreate/CharacterNameInput") != null, 600), "creation shows");
            Player.Program.Run("type CharacterCreate/CharacterNameInput " + name, TextWriter.Null);
            _s.Tap("CharacterCreate/Anchor_Bottom/Button_Create");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun() && GameManager.instance.playerData.characterDataList.Any(c => c.name == name), 9000), "back in the village");
        }

        [Fact]
        public void TheColosseumOffersTheTierTestAgainstAnotherPlayerAndTheTeamSelectStartsIt()
        {
            _s.ToVillage();
            CreateCharacter("Brann");
            var bob = new OtherPlayer(_s.ServerPort, "bob", "Bob");
            bob.AddCharacter(201, "Bree", 900, 700);

            // The call of the HUD mode carousel's colosseum item (MainMenuScrollView.OnClickBtn): a new player is in the
            // tier test, five battles to play, the nearest opponent in battle point offered (Bob, 1000 BP, like this one),
            // none of the colosseum's pop-ups shown.
            UIHelper.instance.PushColosseumWindow(true);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Window + "Right/BatchBox/ButtonBattle") != null, 300),
                "the tier test\n" + StartSession.Tree());
            Assert.Equal(5, Player.Program.Find(Window + "Left/BatchBox/ResultBox/BattleCountBox").transform.childCount);
            Assert.Equal("Bob", ColosseumManager.Instance.selectTargetPlayerData.PlayerData.accountName);
            Assert.Null(Player.Program.Find(Window + "PopPvpRule"));

            // The team: nothing chosen is refused with a toast and nothing is sent.
            _s.Tap(Window + "Right/BatchBox/ButtonBattle");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Team + "Window/BtnBattle") != null, 300), "the team select\n" + StartSession.Tree());
            _s.Tap(Team + "Window/BtnBattle");
            Assert.True(Player.Program.Find("Overlay/Toast") != null, "a toast asks for the team");
            Assert.DoesNotContain("/pvp/tiertest/start", _s.ServerLog.ToString());
            Assert.Empty(EngineLoop.Exceptions);

            // The warrior chosen, the fight starts: the server answers with this player's team as sent (Bob's is the
            // offered target's), and the arena spawns both.
            _s.Tap(Team + "Window/SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            _s.Tap(Team + "Window/BtnBattle");
            string guid = (string)GameManager.instance.playerData.characterDataList[0].guid;
            Assert.True(_s.FramesUntil(() => ColosseumManager.Instance.selectPlayerData != null, 300), "the fight starts\n" + _s.ServerLog);
            Assert.Contains("/pvp/tiertest/start {\"CharacterData\":\"" + guid + "\"}", _s.ServerLog.ToString());
            Assert.Equal("Brann", ColosseumManager.Instance.selectPlayerData.CharacterData.Single().CharacterName);

            // The HUD's auto toggle: the hero fights by its PVP AI as Bob's archer does, until one falls; the result is
            // reported and shown, and its exit leads back to the village, where the colosseum shows the battle.
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/Screen_Auto") != null
                && GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor() != null, 3000), "the arena\n" + StartSession.Tree());
            _s.Tap("Screen2D/Screen_Auto");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Result + "ResultButton/Container/ExitButton") != null, 9000), "the result\n" + StartSession.Tree());
            bool win = _s.ServerLog.ToString().Contains("/pvp/tiertest/clear {\"BattleResult\":\"WIN\"}");
            Assert.True(win || _s.ServerLog.ToString().Contains("/pvp/tiertest/clear {\"BattleResult\":\"LOSE\"}"), _s.ServerLog.ToString());
            Assert.NotNull(Player.Program.Find(Result + "Position/Screen_PvpResult_" + (win ? "Win" : "Lose") + "(Clone)"));
            Assert.Empty(EngineLoop.Exceptions);
            Assert.DoesNotContain("AI data not found: AI_PVP", _s.Log.ToString());
            _s.Tap(Result + "ResultButton/Container/ExitButton");
            Assert.True(_s.FramesUntil(() => StartSession.VillageBegun(), 6000), "back in the village");
            UIHelper.instance.PushColosseumWindow(true);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Window + "Right/BatchBox/ButtonBattle") != null, 300), "the colosseum");
            UISprite first = Player.Program.Find(Window + "Left/BatchBox/ResultBox/BattleCountBox").transform.GetChild(0).Find("Result").GetComponent<UISprite>();
            Assert.Equal(win ? "pvpbatch_win" : "pvpbatch_lose", first.spriteName);
        }

        // The rules the colosseum rests on, as another player's client meets them: five tier test battles, then ranked
        // matches against the offered opponents only, a win +20 BP; a renewal within the cool time is refused unless paid
        // with dia.
        [Fact]
        public void AfterFiveTierTestBattlesOnlyOfferedOpponentsAreFoughtAndAnEarlyRenewalCostsDia()
        {
            var carl = new OtherPlayer(_s.ServerPort, "carl", "Carl");
            string guid = carl.AddCharacter(101, "Cato", 100, 100);
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal("Batch", (string)carl.Call("/pvp/status")["PvPStatus"]);
                carl.Call("/pvp/tiertest/info");
                Assert.True((bool)carl.Call("/pvp/tiertest/start", "CharacterData", guid)["success"]);
                carl.Call("/pvp/tiertest/clear", "BattleResult", i < 3 ? "WIN" : "LOSE");
            }
            Assert.Equal("Match", (string)carl.Call("/pvp/status")["PvPStatus"]);
            var info = carl.Call("/pvp/getmyinfo");
            Assert.Equal(1040, (int)info["Score"]); // 1000, three wins and two losses
            Assert.Equal(3, info["TargetPlayerData"].Count());

            Assert.Equal("not an offered opponent", (string)carl.Call("/pvp/start", "TargetID", "nobody", "CharacterData", guid)["err"]);
            string target = (string)info["TargetPlayerData"][0]["PlayerData"]["UserID"];
            string key = (string)carl.Call("/pvp/start", "TargetID", target, "CharacterData", guid)["PVPKey"];
            var end = carl.Call("/pvp/end", "TargetID", target, "PVPKey", key, "BattleResult", "WIN", "PlayTime", "30");
            Assert.Equal(1060, (int)end["Score"]);
            Assert.Equal("renew cool time", (string)carl.Call("/pvp/target/renew", "UseCash", "False")["err"]);
            Assert.Equal("not enough cash", (string)carl.Call("/pvp/target/renew", "UseCash", "True")["err"]);
            carl.Call("/test/reward", "Type", "Cash", "Amount", "100"); // the QA popup's diamonds
            Assert.Equal(90, (int)carl.Call("/pvp/target/renew", "UseCash", "True")["Free_Cash"]);
        }
    }
}
