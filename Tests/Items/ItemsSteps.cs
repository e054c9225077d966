using System.IO;
using System.Linq;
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

        // The HUD's folded menu, then its character button.
        public static void OpenCharacterMenu(StartSession s)
        {
            s.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            s.Frames(10);
            s.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonCharCter");
            s.Frames(10);
        }

        // Frames until the server has answered the call n times (and the game a few frames more).
        public static bool Answered(StartSession s, string uri, int n)
        {
            string needle = "GameServer: " + uri + " ";
            bool done = s.FramesUntil(() => s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith(needle)) >= n, 600);
            s.Frames(20);
            return done;
        }

        // The list icon showing this piece.
        public static UnityEngine.GameObject IconOf(string listPath, EquipData e)
        {
            foreach (UnityEngine.Transform t in Player.Program.Find(listPath).transform)
            {
                InventoryEquipListItem item = t.GetComponent<InventoryEquipListItem>();
                if (item != null && item.equipIcon != null && item.equipIcon.GetEquipData() == e)
                {
                    return t.gameObject;
                }
            }
            throw new Xunit.Sdk.XunitException("no icon of " + e.guid);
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
