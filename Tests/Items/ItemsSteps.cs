using System.IO;
using Tests.Start;
using Xunit;

namespace Tests.Items
{
    // The steps the items jobs share after the README's start.
    internal static class ItemsSteps
    {
        // A new account has no character: the call of the character menu's create button, as StartChainTests makes it.
        public static void CreateCharacter(StartSession s, string name)
        {
            GameManager.instance.ChangeMode(GameManager.GameMode.CREATE_CHARACTER);
            Assert.True(s.FramesUntil(() => Player.Program.Find("CharacterCreate/CharacterNameInput") != null, 600), "creation shows");
            Player.Program.Run("type CharacterCreate/CharacterNameInput " + name, TextWriter.Null);
            s.Tap("CharacterCreate/Anchor_Bottom/Button_Create");
            Assert.True(s.FramesUntil(() => StartSession.VillageBegun() && StartSession.HudBegun(), 9000), "back in the village");
        }

        public static void Type(string path, string text)
        {
            Player.Program.Run("type " + path + " " + text, TextWriter.Null);
        }

        public static string Label(string path)
        {
            UnityEngine.GameObject go = Player.Program.Find(path);
            Assert.True(go != null, "no object at " + path + "\n" + StartSession.Tree());
            return go.GetComponent<UILabel>().text;
        }
    }
}
