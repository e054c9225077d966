using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    // The start as a person drives it: the server stand-in on 127.0.0.1, the first scene's GameManager from the start
    // program (with its scene objects), and the typed commands of the README's example session.
    public class StartChainTests : IDisposable
    {
        private const string NameBox = "Screen2D/WindowList/WindowChangeAccountName/InputBox/";
        private readonly StartSession _session;

        public StartChainTests()
        {
            _session = new StartSession();
        }

        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        [Fact]
        public void NewAccountSignsInArrivesInTheVillageNamesItselfAndCreatesACharacter()
        {
            // The mini-game's four waves die: the server keeps the four steps and gives their rewards (MiniGameSetting).
            _session.ToVillage(true, 1400);
            foreach (string uri in new[] { "/gauth/register", "/login", "/player/create", "/version", "/patch/Windows/ui_prologue.unity3d -> 200", "/player/completeminigame {\"CompleteStep\":\"4\",\"SuccessMiniGame\":\"True\"}" })
            {
                Assert.Contains(uri, _session.ServerLog.ToString());
            }
            Assert.Equal("100", Player.Program.Find("Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/CashBox/LabelCashCount").GetComponent<UILabel>().text);
            Assert.NotNull(CameraController.camera3d);
            Assert.Empty(GameManager.instance.playerData.characterDataList);
            Assert.Null(Player.Program.Find("UILoadingSelector"));
            GameObject gold = Player.Program.Find("Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/GoldBox/LabelGoldCount");
            Assert.Equal("10000", new string(gold.GetComponent<UILabel>().text.Where(char.IsDigit).ToArray()));
            Assert.True(LoginModeController.NeedToEnterAccountName());

            // An empty name is refused with a toast, and nothing is sent; a name is taken.
            _session.Tap("Screen2D/VillageHud/VillageHud/TopUi/AccountInfo/BtnChangeAccountName");
            _session.Tap(NameBox + "Btn_Ok");
            Assert.True(Player.Program.Find("Overlay/Toast") != null, "the toast asks for a name");
            Assert.DoesNotContain("/player/changenickname", _session.ServerLog.ToString());
            Player.Program.Run("type " + NameBox + "Input_AccountName Aria", TextWriter.Null);
            _session.Tap(NameBox + "Btn_Ok");
            _session.Frames(10);
            _session.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_session.FramesUntil(() => GameManager.instance.playerData.accountName == "Aria", 600), "the name is taken");
            Assert.False(LoginModeController.NeedToEnterAccountName());

            // The call of the character menu's create button (WindowCharacterMenu.OnClickCreateCharacter; AccountTests
            // taps it, while the menu's portrait throws for a player with no character yet).
            GameManager.instance.ChangeMode(GameManager.GameMode.CREATE_CHARACTER);
            Assert.True(_session.FramesUntil(() => Player.Program.Find("CharacterCreate/CharacterNameInput") != null, 600), "creation shows");
            Player.Program.Run("type CharacterCreate/CharacterNameInput Brann", TextWriter.Null);
            _session.Tap("CharacterCreate/Anchor_Bottom/Button_Create");
            Assert.True(_session.FramesUntil(StartSession.VillageBegun, 9000), "back in the village");

            CharacterData created = GameManager.instance.playerData.characterDataList.Single();
            Assert.Equal("Brann", created.name);
            Assert.Equal(CharacterClassType.WARRIOR, created.classType);
            Assert.Equal(created.guid, GameManager.instance.playerData.leaderCharacterGuid);
            Assert.Equal(6, created.GetEquipItemSet(0).partsList.Count(key => key.IsValid()));
            Assert.Equal(created.guid, GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().characterData.guid);
            Assert.Contains("/character/create", _session.ServerLog.ToString());
            Assert.DoesNotContain("unknown api", _session.ServerLog.ToString());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ConfigFileVersionsOfTheLiveSetupMarkAnOutdatedAppAndRouteAReviewBuild()
        {
            // The app is version 1; the config's live setup asks for 2, then names 1 as the review version.
            string dir = Path.Combine(Path.GetTempPath(), "cdn-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (string versions in new[] { "\"version_min\":2,\"version_review\":0", "\"version_min\":1,\"version_review\":1" })
            {
                File.WriteAllText(Path.Combine(dir, "cdnconfig.json"), "{\"jpnreal_setup\":{" + versions + ",\"server_state\":\"1\"},\"review_setup\":{\"server_state\":\"1\"}}");
                var www = new WWW(new Uri(Path.Combine(dir, "cdnconfig.json")).AbsoluteUri);
                Assert.True(_session.FramesUntil(() => www.isDone, 60), "the config is read");
                System.Collections.IEnumerator load = PatchManager.Instance.StartDownLoadConfig(www, false);
                while (load.MoveNext())
                {
                }
                Assert.Equal(versions.EndsWith("0") ? PatchManager.ELogInServerType.NeedUpdate : PatchManager.ELogInServerType.Review, PatchManager.Instance.GetLogInServerType());
            }
        }
    }
}
