using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    // The start as a person drives it: the server stand-in on 127.0.0.1, the first scene's GameManager from the start
    // program, and the typed commands of the README's example session; the test stands in for the village and creation
    // scenes (StandInScenes) as a Unity test scene would.
    public class StartChainTests : IDisposable
    {
        private const string NameBox = "Screen2D/WindowList/WindowChangeAccountName/InputBox/";
        private readonly StartSession _session;

        public StartChainTests()
        {
            StandInScenes.Install();
            _session = new StartSession();
        }

        public void Dispose()
        {
            _session.Dispose();
            StandInScenes.Uninstall();
            VillageHud.ResetForLogout();
        }

        [Fact]
        public void NewAccountSignsInArrivesInTheVillageNamesItselfAndCreatesACharacter()
        {
            _session.PlayThroughMiniGame();
            foreach (string uri in new[] { "/gauth/register", "/login", "/player/create", "/version", "/player/completeminigame" })
            {
                Assert.Contains(uri, _session.ServerLog.ToString());
            }
            _session.Frames(300);
            _session.Tap("UI Root/Intro/Fade/Background");

            // The village begins with its HUD (its loads take real time on a busy machine: up to 9000 frames).
            Assert.True(_session.FramesUntil(() => VillageBegun() && HudBegun(), 9000), "the village begins\n" + StartSession.Tree());
            Assert.NotNull(CameraController.camera3d);
            Assert.Empty(GameManager.instance.playerData.characterDataList);
            Assert.Null(Player.Program.Find("UILoadingSelector"));
            string[] arrival = { "/new/neighbor/load", "/ranking/update/classes", "/mail/list" };
            Assert.True(_session.FramesUntil(() => !Overlay.instance.IsActiveLoadingIndicator()
                && arrival.All(uri => _session.ServerLog.ToString().Contains(uri)), 3000),
                "the arrival calls are answered and the loading indicator goes off\n" + _session.ServerLog);
            GameObject gold = Player.Program.Find("Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/GoldBox/LabelGoldCount");
            Assert.Equal("10000", new string(gold.GetComponent<UILabel>().text.Where(char.IsDigit).ToArray()));
            Assert.True(LoginModeController.NeedToEnterAccountName());

            // The day's notice opens on entry; closed.
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Overlay/WebView/BtnClose") != null, 300), "the notice shows");
            _session.Tap("Overlay/WebView/BtnClose");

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

            // The call of the character menu's create button (WindowCharacterMenu.OnClickCreateCharacter; the button is
            // wired in the unwritten prefab, and the menu shows only a player who has a character).
            GameManager.instance.ChangeMode(GameManager.GameMode.CREATE_CHARACTER);
            Assert.True(_session.FramesUntil(() => Player.Program.Find("CharacterCreate/CharacterNameInput") != null, 600), "creation shows");
            Player.Program.Run("type CharacterCreate/CharacterNameInput Brann", TextWriter.Null);
            _session.Tap("CharacterCreate/Anchor_Bottom/Button_Create");
            Assert.True(_session.FramesUntil(VillageBegun, 9000), "back in the village");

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

        // VillageModeController.Start has run through: characters, NPCs, input and the neighbor load are done.
        private static bool VillageBegun()
        {
            VillageModeController village = GameManager.instance.villageController;
            return village != null && (bool)typeof(BaseModeController).GetField("_started",
                BindingFlags.Instance | BindingFlags.NonPublic).GetValue(village);
        }

        // VillageHud.OnBeginVillageHud has run: the HUD follows the screen's orientation from then on.
        private static bool HudBegun()
        {
            Delegate listeners = RotationManager.Instance.OnOrientationChanged;
            return VillageHud.instance != null && listeners != null
                && listeners.GetInvocationList().Any(d => ReferenceEquals(d.Target, VillageHud.instance));
        }
    }
}
