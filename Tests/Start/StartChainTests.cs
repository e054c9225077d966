using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    // The start as a person drives it: the server stand-in on 127.0.0.1, the first scene's GameManager from the start
    // program, and the typed commands of the README's example session.
    public class StartChainTests : IDisposable
    {
        private readonly GameServer _server = new GameServer();
        private readonly StringWriter _log = new StringWriter();
        private readonly StringWriter _serverLog = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        public StartChainTests()
        {
            // The game finds its server through BuildSettings: a copy of the data names this test's server.
            string data = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
            CopyTree(Path.Combine(AppContext.BaseDirectory, "Resources"), data);
            Console.SetOut(TextWriter.Synchronized(_serverLog));
            _server.Verbose = true; // each request it serves, on the console
            _server.Start(0, data);
            File.WriteAllText(Path.Combine(data, "Settings", "BuildSettings.txt"),
                "localeType: INT\nbaseHost: http://127.0.0.1:" + _server.Port + "\nrelayHost: 127.0.0.1\nrelayGameHost: 127.0.0.1\n");
            EngineLoop.Reset();
            EngineLoop.LogWriter = _log;
            Player.Program.Boot(data, data + "-save");
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            EngineLoop.LogWriter = null;
            _server.Stop();
            Console.SetOut(_console);
        }

        [Fact]
        public void DeviceAccountSignsInAndPlaysThroughThePrologueMiniGame()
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
            Player.Program.Run("touch 20", TextWriter.Null);
            Frames(3400);
            // Its timer has run out; the result shows once its sounds have played (audio keeps real time).
            for (int i = 0; i < 10 && Player.Program.Find("MiniGame/2DRoot/Result_Fail") == null; i++)
            {
                Player.Program.RunFrames(30);
            }
            Tap("MiniGame/2DRoot/Result_Fail/Window/BtnOk");
            Frames(100);

            string log = _serverLog.ToString();
            foreach (string uri in new[] { "/gauth/register", "/login", "/player/create", "/version", "/player/completeminigame" })
            {
                Assert.Contains(uri, log);
            }
            Assert.Empty(EngineLoop.Exceptions);
        }

        // Frames as fast as the replies allow: the game waits for HTTP within frames, so each frame gives the network a moment.
        private static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                EngineLoop.RunFrame();
                Thread.Sleep(1);
            }
        }

        private static void Tap(string path)
        {
            GameObject target = Player.Program.Find(path);
            var tree = new StringWriter();
            Player.Program.Run("tree", tree);
            Assert.True(target != null, "no object at " + path + "\n" + tree);
            UICamera.Tap(target);
            Frames(1);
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
