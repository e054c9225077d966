using System;
using System.IO;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Realtime
{
    public class ColosseumTests : IDisposable
    {
        private const string Window = "Screen2D/WindowList/WindowColosseum/";
        private readonly StartSession _session = new StartSession();
        private readonly ITestOutputHelper _out;

        public ColosseumTests(ITestOutputHelper output)
        {
            _out = output;
        }

        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        // A character from the creation mode (as the start chain test reaches it), back in the village.
        private void CreateCharacter(string name)
        {
            GameManager.instance.ChangeMode(GameManager.GameMode.CREATE_CHARACTER);
            Assert.True(_session.FramesUntil(() => Player.Program.Find("CharacterCreate/CharacterNameInput") != null, 600), "creation shows");
            Player.Program.Run("type CharacterCreate/CharacterNameInput " + name, TextWriter.Null);
            _session.Tap("CharacterCreate/Anchor_Bottom/Button_Create");
            Assert.True(_session.FramesUntil(() => StartSession.VillageBegun() && GameManager.instance.playerData.characterDataList.Any(c => c.name == name), 9000), "back in the village");
        }

        [Fact]
        public void Explore()
        {
            _session.ToVillage();
            CreateCharacter("Brann");
            _session.Frames(100);
            var bob = new OtherPlayer(_session.ServerPort, "bob", "Bob");
            bob.AddCharacter(101, "Bors", 900, 700);
            bob.AddCharacter(201, "Bree", 500, 400);
            bob.AddCharacter(301, "Bea", 500, 400);
            UIHelper.instance.PushColosseumWindow(true);
            _session.Frames(120);
            _session.Tap(Window + "Right/BatchBox/ButtonBattle");
            _session.Frames(60);
            Transform grid = Player.Program.Find("Screen2D/WindowList/WindowTeam/Window/SelectBox/CharacterList/Scroll View/Grid").transform;
            UICamera.Tap(grid.GetChild(0).gameObject);
            _session.Frames(5);
            _out.WriteLine(StartSession.Tree());
            _session.Tap("Screen2D/WindowList/WindowTeam/Window/BtnBattle");
            _session.Frames(3000);
            _out.WriteLine(StartSession.Tree());
            _out.WriteLine(_session.ServerLog.ToString().Split('\n').Where(l => l.Contains("/pvp")).Aggregate("", (a, b) => a + b.Substring(0, Math.Min(400, b.Length)) + "\n"));
            _out.WriteLine(string.Join("\n", EngineLoop.Exceptions));
            string log = _session.Log.ToString(); _out.WriteLine(log.Substring(Math.Max(0, log.Length - 6000)));
        }
    }
}
