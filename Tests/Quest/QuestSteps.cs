using System;
using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Quest
{
    // The steps the quest jobs share after the README's start: the world map, a stage, its team and battle in auto mode,
    // the result window; and a server of a test's own over HTTP.
    internal static class QuestSteps
    {
        public const string QuestButton = "Screen2D/VillageHud/VillageHud/RightButton/MainbuttonList/Scroll View/Grid/Button_Quest/ButtonOn";
        public const string Map = "Screen2D/WindowList/WindowWorldMapR/";
        public const string Chapter = Map + "MapIllust/WorldMapBox/WorldMap01/1/WorldMapChapter(Clone)";
        public const string Stage = "Screen2D/WindowList/WindowStage/";
        public const string TeamWindow = "Screen2D/WindowList/WindowTeam/Window/";
        public const string Result = "Screen2D/WindowList/WindowResult_Mission/";

        public static string Label(string path)
        {
            GameObject go = Player.Program.Find(path);
            Assert.True(go != null, go == null ? "no " + path + "\n" + StartSession.Tree() : null);
            return go.GetComponent<UILabel>().text;
        }

        // How many times the server has answered the call.
        public static int Count(StartSession s, string uri)
        {
            return s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("GameServer: " + uri + " "));
        }

        // The HUD's quest button: the world map.
        public static void OpenMap(StartSession s)
        {
            s.Tap(QuestButton);
            Assert.True(s.FramesUntil(() => Player.Program.Find(Chapter) != null, 300), "the world map shows chapter 1");
        }

        // From the world map: chapter 1's stage window, and the stage's popup.
        public static void OpenStage(StartSession s, int stage)
        {
            s.Tap(Chapter);
            Assert.True(s.FramesUntil(() => Player.Program.Find(Stage + "QuestBox/Chapter1(Clone)/Stage/" + stage) != null, 300), "the stage window");
            s.Tap(Stage + "QuestBox/Chapter1(Clone)/Stage/" + stage);
        }

        // The team window (the warrior chosen if asked; the game keeps it after), the battle; once it has begun the
        // inBattle steps, then auto play on (it stays on from one mission to the next).
        public static void Battle(StartSession s, bool chooseWarrior, Action inBattle = null)
        {
            Team(s, chooseWarrior);
            Auto(s, inBattle);
        }

        // The team window, the warrior chosen if asked, its battle button.
        public static void Team(StartSession s, bool chooseWarrior)
        {
            Assert.True(s.FramesUntil(() => Player.Program.Find(TeamWindow + "BtnBattle") != null, 300), "the team window\n" + StartSession.Tree());
            if (chooseWarrior)
            {
                s.Tap(TeamWindow + "SelectBox/CharacterList/Scroll View/Grid/CharIconWARRIOR");
            }
            s.Tap(TeamWindow + "BtnBattle");
        }

        // The mission begun, then auto play on.
        public static void Auto(StartSession s, Action inBattle = null)
        {
            Assert.True(s.FramesUntil(() => Player.Program.Find("Screen2D/Screen_Auto") != null && Player.Program.Find("Screen2D/Screen_Mission") != null, 3000), "the mission begins\n" + s.ServerLog);
            s.Frames(100);
            if (inBattle != null)
            {
                inBattle();
            }
            if (Player.Program.Find("Screen2D/Screen_Auto/Auto_Off") != null)
            {
                s.Tap("Screen2D/Screen_Auto");
            }
        }

        // The stage's start from its popup, the battle, and its result window.
        public static void Play(StartSession s, bool chooseWarrior, Action inBattle = null)
        {
            s.Tap(Stage + "PopUpStageInfo/ButtonStart/GameStart");
            Battle(s, chooseWarrior, inBattle);
            WaitResult(s);
        }

        public static void WaitResult(StartSession s)
        {
            Assert.True(s.FramesUntil(() => Player.Program.Find(Result + "Step1/GoldBox/GetGold") != null, 20000), "the result window\n" + StartSession.Tree());
        }

        // Touches on the result window step it through its pages to its buttons.
        public static void TouchResult(StartSession s)
        {
            for (int i = 0; i < 10 && Player.Program.Find(Result + "ResultButton/Container/ExitButton") == null; i++)
            {
                s.Tap(Result + "Background");
                s.Frames(100);
            }
            Assert.True(Player.Program.Find(Result + "ResultButton/Container/ExitButton") != null, "the result's buttons");
        }

        // The result's exit button, back to the village.
        public static void ExitResult(StartSession s, string sign = QuestButton)
        {
            TouchResult(s);
            s.Tap(Result + "ResultButton/Container/ExitButton");
            BackInVillage(s, sign);
        }

        // The village and its HUD begun again, showing the sign.
        public static void BackInVillage(StartSession s, string sign = QuestButton)
        {
            Assert.True(s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun() && Player.Program.Find(sign) != null, 9000), "back in the village");
            s.Frames(60);
        }

        // A server stand-in of the test's own, stopped after the body.
        public static void WithServer(Action<GameServer> body)
        {
            var server = new GameServer();
            server.Start(0, Path.Combine(AppContext.BaseDirectory, "Resources"));
            try
            {
                body(server);
            }
            finally
            {
                server.Stop();
            }
        }

        // A new account signed in on the server: its calls (path, form) give the reply's text.
        public static Func<string, string, string> Client(GameServer server, string userId)
        {
            var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { CookieContainer = new System.Net.CookieContainer() });
            Func<string, string, string> post = (path, form) => http.PostAsync("http://127.0.0.1:" + server.Port + path,
                new System.Net.Http.StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
            post("/login", "UserID=" + userId);
            post("/player/create", "");
            return post;
        }

        // A quest started over HTTP: its key.
        public static string StartQuest(Func<string, string, string> post, string form)
        {
            return (string)Newtonsoft.Json.Linq.JObject.Parse(post("/quest/start", form))["QuestKey"];
        }
    }
}
