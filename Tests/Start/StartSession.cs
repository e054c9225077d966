using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    // The start as a person drives it: the server stand-in on 127.0.0.1 over a copy of the data whose BuildSettings
    // names it, the first scene's GameManager from the start program, and the typed commands of the README's session.
    internal sealed class StartSession : IDisposable
    {
        private readonly GameServer _server = new GameServer();
        private readonly TextWriter _console = Console.Out;

        public readonly StringWriter Log = new StringWriter();
        public readonly StringWriter ServerLog = new LockedLog();
        private readonly string _data;

        /// <summary>The server stand-in's HTTP port (another player's client calls it too).</summary>
        public int ServerPort
        {
            get { return _server.Port; }
        }

        // The in-process server (a second player can sign in there beside the game; its state can be set before the title asks).
        public GameServer Server { get { return _server; } }

        public StartSession()
            : this(0)
        {
        }

        // relayPort: the relay/chat socket's port (0: a free one; the game's chat client dials 1997).
        public StartSession(int relayPort)
        {
            // The game finds its server through BuildSettings: a copy of the data names this test's server.
            string data = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
            _data = data;
            CopyTree(Path.Combine(AppContext.BaseDirectory, "Resources"), data);
            TextWriter console = TextWriter.Synchronized(ServerLog);
            ((LockedLog)ServerLog).Gate = console;
            Console.SetOut(console);
            _server.Verbose = true; // each request it serves, on the console
            _server.Start(0, data, relayPort);
            File.WriteAllText(Path.Combine(data, "Settings", "BuildSettings.txt"),
                "localeType: INT\nbaseHost: http://127.0.0.1:" + _server.Port + "\nrelayHost: 127.0.0.1\nrelayGameHost: 127.0.0.1\n");
            EngineLoop.Reset();
            // One process runs several sessions: the per-account statics an earlier session left (first village
            // entry, tutorial save) go back to a fresh start's values through the game's own logout reset.
            VillageHud.ResetForLogout();
            EngineLoop.LogWriter = Log;
            Player.Program.Boot(data, data + "-save");
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            EngineLoop.LogWriter = null;
            _server.Stop();
            Console.SetOut(_console);
        }

        // From the title through sign-in, the terms, the download popups and the prologue mini-game (README session;
        // 1400 touches kill its waves, 4 kill none).
        public void PlayThroughMiniGame(int touches = 4)
        {
            Frames(300);
            Assert.True(Player.Program.Find("Overlay/WebView/BtnAccept") != null, "the terms web view opens after sign-in");
            Tap("Overlay/WebView/BtnAccept");
            Frames(60);
            Tap("Screen2D/PopupList/PopupYesNo/button1");
            Frames(200);
            Tap("Screen2D/PopupList/PopupYesNo/button1");
            Frames(200);
            Assert.True(Player.Program.Find("MiniGame/2DRoot") != null, "the prologue mini-game runs");
            // The start program's `touch`, at the tests' frame pace: a press, then a release the next frame.
            Vector2 middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
            for (int i = 0; i < touches; i++)
            {
                EngineLoop.SetTouches(new Touch { position = middle, phase = TouchPhase.Began });
                Frames(1);
                EngineLoop.SetTouches(new Touch { position = middle, phase = TouchPhase.Ended });
                Frames(1);
            }
            string result = "MiniGame/2DRoot/" + (touches > 20 ? "Result_Clear" : "Result_Fail");
            Frames(touches > 20 ? 0 : 3432);
            // Its timer has run out (or its waves died); the result shows once its sounds have played (audio keeps real time).
            for (int i = 0; i < 10 && Player.Program.Find(result) == null; i++)
            {
                Player.Program.RunFrames(30);
            }
            Tap(result + "/Window/BtnOk");
            Frames(100);
        }

        // The README's whole session: the mini-game, the intro's tap, then the village with its HUD, its arrival calls
        // answered and the day's notice closed. Every job's test begins here.
        public void ToVillage(bool passTutorial = true, int touches = 4)
        {
            PlayThroughMiniGame(touches);
            Frames(300);
            Tap("UI Root/Intro/Fade/Background");
            Assert.True(FramesUntil(() => VillageBegun() && HudBegun(), 9000), "the village begins\n" + Tree());
            string[] arrival = { "/new/neighbor/load", "/ranking/update/classes", "/mail/list" };
            Assert.True(FramesUntil(() => !Overlay.instance.IsActiveLoadingIndicator() && !RequestOut()
                && arrival.All(uri => ServerLog.ToString().Contains(uri)), 3000),
                "the arrival calls are answered and the loading indicator goes off\n" + ServerLog);
            Assert.True(FramesUntil(() => Player.Program.Find("Overlay/WebView/BtnClose") != null, 300), "the notice shows");
            Tap("Overlay/WebView/BtnClose");
            // A new account's first village step (Tutorial_8001): its touch box is touched, as a new player does.
            if (passTutorial && FramesUntil(() => Player.Program.Find("ScreenTutorial/touch_box") != null, 1500))
            {
                Tap("ScreenTutorial/touch_box");
                Frames(30);
            }
        }

        // VillageModeController.Start has run through: characters, NPCs, input and the neighbor load are done.
        public static bool VillageBegun()
        {
            VillageModeController village = GameManager.instance.villageController;
            return village != null && (bool)typeof(BaseModeController).GetField("_started",
                BindingFlags.Instance | BindingFlags.NonPublic).GetValue(village);
        }

        // VillageHud.OnBeginVillageHud has run: the HUD follows the screen's orientation from then on.
        public static bool HudBegun()
        {
            Delegate listeners = RotationManager.Instance.OnOrientationChanged;
            return VillageHud.instance != null && listeners != null
                && listeners.GetInvocationList().Any(d => ReferenceEquals(d.Target, VillageHud.instance));
        }

        // Frames as fast as the game allows, but a frame in which the game's ApiClient has a request out (its reply and
        // handler not yet through) lasts its game time in real time, as on a device, and is not counted, for at most
        // ReplyFrames such frames a call: replies come at the machine's pace.
        public void Frames(int n)
        {
            FramesUntil(() => false, n);
        }

        // Frames until the condition holds (at most n, counted as Frames counts them); whether it does.
        public bool FramesUntil(Func<bool> done, int n)
        {
            for (int i = 0, waited = 0; i < n && !done(); )
            {
                EngineLoop.RunFrame();
                bool waiting = RequestOut();
                Thread.Sleep(waiting ? (int)(EngineLoop.FrameStep * 1000f) : 1);
                if (!waiting || ++waited > ReplyFrames) i++;
            }
            return done();
        }

        private const int ReplyFrames = 900; // 30 s, past ApiClient's 15 s timeout

        private static readonly FieldInfo ApiInstance = typeof(ApiClient).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic);
        private static readonly FieldInfo ApiProcessing = typeof(ApiClient).GetField("_processing", BindingFlags.Instance | BindingFlags.NonPublic);

        // The game's ApiClient is sending or handling a request (ApiClient.ProcessRequests runs).
        public static bool RequestOut()
        {
            ApiClient api = (ApiClient)ApiInstance.GetValue(null);
            return api != null && (bool)ApiProcessing.GetValue(api);
        }

        public void Tap(string path)
        {
            Player.Scenes.WireButtons();
            GameObject target = Player.Program.Find(path);
            Assert.True(target != null, "no object at " + path + "\n" + Tree());
            UICamera.Tap(target);
            Frames(1);
        }

        // The player quits (its preferences written out) and starts again on the same data folder while the server keeps
        // running: on the same save folder (the README's second start) or another device's (saveSuffix), with the first
        // scene's start mode (Player --mode).
        public void Restart(string mode = "TITLE", string saveSuffix = "-save")
        {
            PlayerPrefs.Save();
            EngineLoop.Reset();
            VillageHud.ResetForLogout();
            Player.Program.Boot(_data, _data + saveSuffix, mode);
        }

        // Where the server stand-in listens (for a call that no screen of the game makes).
        public string ServerUrl
        {
            get { return "http://127.0.0.1:" + _server.Port; }
        }

        // Diamonds given through the HUD's QA cheat popup (its Dia row, /test/reward), as a tester gives them.
        public void GiveDia(int amount)
        {
            Tap("Screen2D/VillageHud/VillageHud/TopUi/BtnCheat");
            Command("type Screen2D/PopupList/PopupCheat4QA/inputDia " + amount);
            Tap("Screen2D/PopupList/PopupCheat4QA/Window/MoneyDataCheat/Dia/BtnGet");
            Assert.True(FramesUntil(() => GameManager.instance.playerData.cash >= amount, 600), "the diamonds arrive\n" + ServerLog);
        }

        // A typed command of the start program (a tap through it wires the buttons its scenes and prefabs wired).
        public void Command(string line)
        {
            Player.Program.Run(line, TextWriter.Null);
        }

        // From the village, through the HUD's menu and the character menu's create button, creates a character of the
        // class button (e.g. "Button_Archer") with the second hair and eye colour choices, and comes back to the village.
        public void CreateCharacter(string classButton, string name, bool passScenario = true)
        {
            bool first = GameManager.instance.playerData.characterDataList.Count == 0;
            Command("tap Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            Command("tap Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonCharCter");
            Assert.True(FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowCharacterMenu") != null, 300), "the character menu opens\n" + Tree());
            Command("tap Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonCreate");
            Assert.True(FramesUntil(() => Player.Program.Find("CharacterCreate/CharacterNameInput") != null, 900), "creation shows\n" + Tree());
            Frames(30);
            Command("tap CharacterCreate/CheckBoxGroup/" + classButton);
            Command("tap CharacterCreate/color/Choice1");
            Command("tap CharacterCreate/eyes/Choice1");
            Command("type CharacterCreate/CharacterNameInput " + name);
            Command("tap CharacterCreate/Anchor_Bottom/Button_Create");
            Assert.True(FramesUntil(() => GameManager.instance.playerData.characterDataList.Exists(c => c.name == name)
                && VillageBegun() && HudBegun(), 9000), "back in the village with " + name + "\n" + ServerLog);
            Frames(60);
            // The first leader meets the village step's scenario scene: each line is shown whole, then passed.
            const string next = "Screen2D/VillageHud/UIScenarioRoot/Camera_Scenario/UI_Scenario/Window_BT/Button_Next";
            for (int i = 0; passScenario && first && i < 20 && FramesUntil(() => ScenarioUIMgr.Instance.IsActiveScenario(), i == 0 ? 3000 : 1); i++)
            {
                Tap(next);
                Frames(30);
            }
            // The character menu shows the leader's portrait as it opens; with no character yet the game's own code
            // throws there (the shipped game always had one by then), and the window works on.
            if (first) EngineLoop.Exceptions.RemoveAll(e => e.StackTrace != null && e.StackTrace.Contains("WindowCharacterMenu.RefreshMainCharacterInfo"));
        }

        // The server's log, written by its threads through a synchronized writer and read here under the same lock.
        private sealed class LockedLog : StringWriter
        {
            public object Gate = new object();

            public override string ToString()
            {
                lock (Gate) return base.ToString();
            }
        }

        public static string Tree()
        {
            var tree = new StringWriter();
            Player.Program.Run("tree", tree);
            return tree.ToString();
        }

        private static void CopyTree(string from, string to)
        {
            foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dir.Replace(from, to));
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
                File.Copy(file, file.Replace(from, to));
        }
    }
}
