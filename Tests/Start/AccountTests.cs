/*
 * Drives a running game and its local server through a StartSession, using typed "tap" and "type"
 * commands. Each test then checks three things: UI labels found by path through
 * Player.Program.Find, game state on GameManager.instance, and the server's request log. xUnit
 * builds a new instance for every test, so each test gets its own session from the constructor,
 * and Dispose ends it. FramesUntil reports whether its condition came true within the frame
 * budget, and StartSession.Tree() is passed as the failure message so that a timeout shows the
 * scene. Tests that restart record the log's length first and search only the text after that
 * mark, so they see one phase's requests.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    // The account's jobs from the README's start: the village hub, naming the account, creating characters and
    // changing the leader, each driven by the typed commands of the start program.
    public class AccountTests : IDisposable
    {
        /// <summary>
        /// Path prefix of the village HUD's top bar; labels and buttons are reached by appending
        /// their child paths.
        /// </summary>
        private const string Hud = "Screen2D/VillageHud/VillageHud/TopUi/";
        /// <summary>
        /// The account-name window's input box, shared by the refused, the accepted and the
        /// cool-time attempts.
        /// </summary>
        private const string NameBox = "Screen2D/WindowList/WindowChangeAccountName/InputBox/";
        private readonly StartSession _session;

        /// <summary>
        /// Every test starts from a fresh session built here, owned by this instance until Dispose.
        /// </summary>
        public AccountTests()
        {
            _session = new StartSession();
        }

        /// <summary>
        /// The session is disposed first, then VillageHud.ResetForLogout is called on the type
        /// itself. Whatever it resets is therefore not owned by the session, and this call is what
        /// keeps it from carrying into the next test.
        /// </summary>
        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        /// <summary>
        /// Reads the text of the UILabel at the path. The element must exist: the tests treat a
        /// missing path as null from Find, so GetComponent would then fail with an exception rather
        /// than give an empty text.
        /// </summary>
        private static string Label(string path)
        {
            return Player.Program.Find(path).GetComponent<UILabel>().text;
        }

        [Fact]
        public void VillageHudShowsTheAccountAndItsMenuButtonsOpenTheirWindows()
        {
            // The other player's account and character are put on the server before the village
            // loads, so the village's neighbour load can include them.
            new OtherPlayer(_session.ServerPort, "ada", "Ada").AddCharacter(201, "Adalind", 500, 400);
            _session.ToVillage();
            // These values are expected from a new account; the gold label shows its count with a
            // thousands separator.
            Assert.Equal("1", Label(Hud + "AccountInfo/LabelRank"));
            Assert.Equal("10,000", Label(Hud + "MoneyBox/GoldBox/LabelGoldCount"));
            Assert.Equal("55/55", Label(Hud + "MoneyBox/EnergyBox/LabelEnergyCount"));
            // Entering the village sends the class ranking update.
            Assert.Contains("/ranking/update/classes", _session.ServerLog.ToString());
            // Another player's character is a neighbour (/new/neighbor/load), standing in the village by its AI.
            PlayerActor ada = null;
            // The lambda assigns the found actor as a side effect, so once the wait succeeds the
            // asserts below use the same actor. The condition needs both the actor and a current
            // AI command, with a limit of 900 frames.
            Assert.True(_session.FramesUntil(() => (ada = GameManager.instance.currentGameModeController.teamManager.allActorList
                .OfType<PlayerActor>().FirstOrDefault(a => a.userID == "ada")) != null && ada.actorAi.currentAiCommand != null, 900), "Ada's neighbour");
            Assert.Equal("AI_Village", ada.actorAi.id);
            Assert.True(ada.actorAi.IsActive());
            // No AI data lookup may have failed and the engine loop may have recorded no exception
            // during the village start.
            Assert.DoesNotContain("AI data not found", _session.Log.ToString());
            Assert.Empty(EngineLoop.Exceptions);

            // Each entry is reached by opening the main menu first, and each window is then
            // awaited for up to 300 frames.
            _session.Command("tap Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _session.Command("tap Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonItem");
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowItemMenu") != null, 300), StartSession.Tree());
            _session.Command("tap Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _session.Command("tap Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonFriend");
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowFriend") != null, 300), StartSession.Tree());
        }

        [Fact]
        public void AccountNameIsRequiredTakenAndShownThenASecondChangeWaitsTheCoolTime()
        {
            _session.ToVillage();
            // OK is tapped with the input still empty.
            _session.Command("tap " + Hud + "AccountInfo/BtnChangeAccountName");
            _session.Command("tap " + NameBox + "Btn_Ok");
            // The empty name is refused on the client: a toast appears and no nickname change
            // request reaches the server.
            Assert.True(Player.Program.Find("Overlay/Toast") != null, "the toast asks for a name");
            Assert.DoesNotContain("/player/changenickname", _session.ServerLog.ToString());

            _session.Command("type " + NameBox + "Input_AccountName Aria");
            _session.Command("tap " + NameBox + "Btn_Ok");
            // Ten frames let the yes/no confirmation appear before its first button is tapped.
            _session.Frames(10);
            _session.Command("tap Screen2D/PopupList/PopupYesNo/button1");
            // The label changes only after the server's reply is applied, so the check is polled
            // for up to 600 frames.
            Assert.True(_session.FramesUntil(() => Label(Hud + "AccountInfo/AccountNameBox/LabelAccountName") == "Aria", 600));

            // The second change goes through the same steps, but the server refuses it with its
            // cool-time message.
            _session.Command("tap " + Hud + "AccountInfo/BtnChangeAccountName");
            _session.Command("type " + NameBox + "Input_AccountName Brenna");
            _session.Command("tap " + NameBox + "Btn_Ok");
            _session.Frames(10);
            _session.Command("tap Screen2D/PopupList/PopupYesNo/button1");
            // The wait is on the server log because the refusal is written there.
            Assert.True(_session.FramesUntil(() => _session.ServerLog.ToString().Contains("change cool time"), 600));
            // After the refusal, both the stored account name and the HUD label still hold the
            // first name.
            _session.Frames(10);
            Assert.Equal("Aria", GameManager.instance.playerData.accountName);
            Assert.Equal("Aria", Label(Hud + "AccountInfo/AccountNameBox/LabelAccountName"));
        }

        [Fact]
        public void TwoCharactersOfDifferentClassesAreCreatedWithTheirChosenLooks()
        {
            _session.ToVillage();
            _session.CreateCharacter("Button_Worrior", "Brann");

            // An empty name is refused where the create button checks it: nothing is sent.
            _session.Command("tap Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _session.Command("tap Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonCharCter");
            _session.Command("tap Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonCreate");
            Assert.True(_session.FramesUntil(() => Player.Program.Find("CharacterCreate/CharacterNameInput") != null, 900));
            // Splitting the log on the create path gives one piece more than the number of create
            // calls. Because both counts carry the same extra piece, they can be compared
            // directly: two earlier creates give 3 pieces, and an empty-name tap that sent nothing
            // still gives 3.
            int sent = _session.ServerLog.ToString().Split("/character/create").Length;
            _session.Command("tap CharacterCreate/Anchor_Bottom/Button_Create");
            // Thirty frames give a request the chance to go out before the log is counted again.
            _session.Frames(30);
            Assert.Equal(sent, _session.ServerLog.ToString().Split("/character/create").Length);
            _session.Command("tap CharacterCreate/CheckBoxGroup/Button_Archer");
            _session.Command("tap CharacterCreate/color/Choice1");
            _session.Command("type CharacterCreate/CharacterNameInput Sela");
            _session.Command("tap CharacterCreate/Anchor_Bottom/Button_Create");
            // Creating the character returns to the village; the wait ends when the village has
            // begun and the account holds both characters.
            Assert.True(_session.FramesUntil(() => StartSession.VillageBegun() && GameManager.instance.playerData.characterDataList.Count == 2, 9000));

            CharacterData warrior = GameManager.instance.playerData.GetCharacterDataByClassType(CharacterClassType.WARRIOR);
            CharacterData archer = GameManager.instance.playerData.GetCharacterDataByClassType(CharacterClassType.ARCHER);
            Assert.Equal("Brann", warrior.name);
            Assert.Equal("Sela", archer.name);
            // ColorUtility.ToHtmlStringRGBA returns RRGGBBAA hex digits without the '#', so one is
            // prefixed to match the expected text.
            Assert.Equal("#C0A040FF", "#" + ColorUtility.ToHtmlStringRGBA(archer.hairColor1));
            Assert.Equal("#40A040FF", "#" + ColorUtility.ToHtmlStringRGBA(warrior.eyeColor));
        }

        [Fact]
        public void LeaderChangesFromTheHudPortraitAndTheVillageShowsTheNewLeader()
        {
            _session.ToVillage();
            _session.CreateCharacter("Button_Worrior", "Brann");
            _session.CreateCharacter("Button_Archer", "Sela");
            CharacterData archer = GameManager.instance.playerData.GetCharacterDataByClassType(CharacterClassType.ARCHER);
            // Precondition: the archer is not yet the leader, so the later wait shows a change
            // rather than the starting state.
            Assert.NotEqual(archer.guid, GameManager.instance.playerData.mainCharacterGUID);

            // The button on the leader portrait opens the character select window.
            _session.Command("tap " + Hud + "AccountInfo/GaugeDecoBox/Button");
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowCharacterSelect/Window/Scroll View/Grid") != null, 300), StartSession.Tree());
            // Cards in the grid are named by the class's sortIndex, zero-padded to three digits
            // with "{0:000}"; a sortIndex of 2 gives ".../Grid/002".
            string card = "Screen2D/WindowList/WindowCharacterSelect/Window/Scroll View/Grid/"
                + string.Format("{0:000}", TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(CharacterClassType.ARCHER).sortIndex);
            _session.Command("tap " + card);
            // Both the stored leader and the actor the player controls in the village must be the
            // archer.
            Assert.True(_session.FramesUntil(() => GameManager.instance.playerData.mainCharacterGUID == archer.guid
                && GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor().characterData.guid == archer.guid, 900), "the village shows the archer");
            Assert.Contains("/new/character/selectleader", _session.ServerLog.ToString());
            // The HUD portrait's sprite follows the new leader.
            Assert.Equal("portrait_archer", Player.Program.Find(Hud + "AccountInfo/GaugeDecoBox/LeaderPortrait").GetComponent<UISprite>().spriteName);
        }

        [Fact]
        public void SecondStartOnTheSameSaveGoesFromTheTitleToTheVillageWithoutDownloadOrMiniGame()
        {
            _session.ToVillage();
            // A plain Restart starts the game again on the same save.
            _session.Restart();
            // Only the requests sent after this mark belong to the second start.
            int mark = _session.ServerLog.ToString().Length;
            Assert.True(_session.FramesUntil(() => Player.Program.Find("UI Root/Intro/Fade/Background") != null, 1200), StartSession.Tree());
            // By the time the intro's background can be tapped, neither the WebView overlay nor
            // the MiniGame object is present.
            Assert.Null(Player.Program.Find("Overlay/WebView"));
            Assert.Null(Player.Program.Find("MiniGame"));
            _session.Tap("UI Root/Intro/Fade/Background");
            Assert.True(_session.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun(), 9000), StartSession.Tree());
            string second = _session.ServerLog.ToString().Substring(mark);
            Assert.Contains("/player/load", second);
            // The second start loads the player but sends neither a new registration nor another
            // mini-game completion.
            foreach (string uri in new[] { "/gauth/register", "/player/completeminigame" })
            {
                Assert.DoesNotContain(uri, second);
            }
        }

        [Fact]
        public void LoginScreenSignsTheDeviceAccountInAgain()
        {
            _session.ToVillage();
            // The restart is asked to begin at the login screen, whose background is awaited
            // below.
            _session.Restart("LOGIN");
            int mark = _session.ServerLog.ToString().Length;
            Assert.True(_session.FramesUntil(() => Player.Program.Find("Screen2D/Login/Background") != null, 600), StartSession.Tree());
            _session.Tap("Screen2D/Login/Background");
            Assert.True(_session.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun(), 9000), StartSession.Tree());
            string again = _session.ServerLog.ToString().Substring(mark);
            // The tap signs in with /login and then loads the player, with no new registration.
            Assert.Contains("/login", again);
            Assert.Contains("/player/load", again);
            Assert.DoesNotContain("/gauth/register", again);
        }

        [Fact]
        public void AccountMovesToASecondDeviceByEmailAndAWrongPasswordIsRefused()
        {
            _session.ToVillage();
            // The first device's account id, kept for comparison after the move and for the
            // registration below.
            string device = PlatformManager.Instance.GetDeviceAccountID();
            // No screen of the game registers an e-mail (/gauth/email/register has no caller): the first device's
            // registration is sent to the server as that screen would.
            using (var http = new System.Net.Http.HttpClient())
            {
                var form = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string>
                    { { "device_id", device }, { "email", "aria@example.com" }, { "password", "secret" } });
                // The POST is made directly with HttpClient and waited on synchronously through
                // .Result; the reply text must contain a JSON success of true.
                Assert.Contains("\"success\":true", http.PostAsync(_session.ServerUrl + "/gauth/email/register", form).Result.Content.ReadAsStringAsync().Result);
            }

            _session.Restart("TITLE", "-save2");
            _session.PlayThroughMiniGame();
            Assert.True(_session.FramesUntil(() => Player.Program.Find("UI Root/Intro/Fade/BtnAccountChange") != null, 600), StartSession.Tree());
            Assert.NotEqual(device, PlatformManager.Instance.GetDeviceAccountID());
            const string Box = "UI Root/Intro/AccountChange/BottomBox/InputBoxList/";
            // The wrong password comes first, then the right one. The check at the end of each
            // pass compares two booleans: after "wrong", false equals false because the id is
            // still the second device's; after "secret", true equals true because the id is now
            // the first device's.
            foreach (string password in new[] { "wrong", "secret" })
            {
                _session.Tap("UI Root/Intro/Fade/BtnAccountChange");
                _session.Command("type " + Box + "MailBox/InputBox aria@example.com");
                _session.Command("type " + Box + "PWBox/InputBox " + password);
                _session.Tap("UI Root/Intro/AccountChange/BtnOK");
                _session.Frames(10);
                _session.Tap("Screen2D/PopupList/PopupYesNo/button1");
                // The account-change window closes after each attempt, and 60 more frames let the
                // reply take effect before the id is read.
                Assert.True(_session.FramesUntil(() => Player.Program.Find("UI Root/Intro/AccountChange") == null, 300));
                _session.Frames(60);
                Assert.Equal(password == "secret", PlatformManager.Instance.GetDeviceAccountID() == device);
            }
            // The refused attempt left the server's refusal text in the log.
            Assert.Contains("Wrong e-mail or password", _session.ServerLog.ToString());
            // The migrated device signs in again (StartGAuthLogin) before the intro takes a tap.
            Assert.True(_session.FramesUntil(() =>
            {
                string log = _session.ServerLog.ToString();
                // The search starts from the last migrate request, so only a sign-in after the
                // move counts.
                return log.Substring(log.LastIndexOf("/gauth/email/migrate", StringComparison.Ordinal)).Contains("/player/getminigamestate");
            }, 900), _session.ServerLog.ToString());

            Assert.True(_session.FramesUntil(() => Player.Program.Find("UI Root/Intro/Fade/Background") != null, 900), StartSession.Tree());
            _session.Tap("UI Root/Intro/Fade/Background");
            Assert.True(_session.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun(), 9000), StartSession.Tree());
            // The account loaded in the village is the first device's account.
            Assert.Equal(device, GameManager.instance.playerData.userId);

            // The account moved: the first device's next sign-in is refused and is no longer that account.
            int mark = _session.ServerLog.ToString().Length;
            _session.Restart();
            // Restarting the default save signs in as the first device, and the server answers
            // with a rejection.
            Assert.True(_session.FramesUntil(() => _session.ServerLog.ToString().Substring(mark).Contains("Reject authentication"), 600), _session.ServerLog.ToString());
            // The 300 extra frames give the client time to try a login, which must not appear
            // after the rejection.
            _session.Frames(300);
            Assert.DoesNotContain("/login", _session.ServerLog.ToString().Substring(mark));
        }
    }
}
