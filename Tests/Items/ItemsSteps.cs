using System.IO;
using System.Linq;
using Tests.Start;
using Xunit;

namespace Tests.Items
{
    // The steps the items jobs share after the README's start.
    internal static class ItemsSteps
    {
        // The HUD's folded menu, then its character button.
        public static void OpenCharacterMenu(StartSession s)
        {
            s.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            s.Frames(10);
            s.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonCharCter");
            s.Frames(10);
        }

        // The character's equipment window (menu, equipment, its card), then n pieces taken off (the worn ones list first);
        // the pieces worn by nobody.
        public static EquipData[] TakeOff(StartSession s, int n)
        {
            const string equip = "Screen2D/WindowList/WindowCharacterEquip_New/EquipInventoryBox/";
            OpenCharacterMenu(s);
            s.Tap("Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonCharacter");
            s.Tap("Screen2D/WindowList/WindowCharacterSelect/Window/Scroll View/Grid/001");
            s.Frames(10);
            for (int i = 1; i <= n; i++)
            {
                s.Tap(equip + "Scroll View/EquipIcon_0");
                s.Tap(equip + "PopEquipInfoR/Window/BottomBtnBox/BtnEquipClear");
                Assert.True(Answered(s, "/new/character/equip", i));
            }
            return GameManager.instance.playerData.inventoryEquipItemList.Where(e => !e.characterGUID.IsValid()).ToArray();
        }

        // The HUD's folded menu, its item button, then the item menu's button.
        public static void OpenItemMenuButton(StartSession s, string button)
        {
            s.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            s.Frames(10);
            s.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonItem");
            s.Frames(10);
            s.Tap("Screen2D/WindowList/WindowItemMenu/ButtonList/" + button);
            s.Frames(10);
        }

        // The item menu's button, then the piece picked from its window's list.
        public static void Pick(StartSession s, string button, string window, EquipData piece)
        {
            OpenItemMenuButton(s, button);
            UICamera.Tap(IconOf(window + "InventoryBox/Scroll View", piece));
            s.Frames(5);
        }

        // The break window: a free piece broken for its EquipBreakRewardTable items.
        public static void Break(StartSession s, EquipData e, int n)
        {
            const string window = "Screen2D/WindowList/WindowEquipBreak/";
            Pick(s, "ButtonItemBreak", window, e);
            s.Tap(window + "BottomBox/ButtonEquipBreak");
            s.Frames(10);
            s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(Answered(s, "/new/equipment/break", n));
        }

        // The level-up window: a base piece levelled with the materials.
        public static void LevelUp(StartSession s, EquipData piece, params EquipData[] materials)
        {
            const string window = "Screen2D/WindowList/WindowLevelUp/";
            Pick(s, "ButtonLevelUp", window, piece);
            foreach (EquipData m in materials)
            {
                UICamera.Tap(IconOf(window + "InventoryBox/Scroll View", m));
                s.Frames(2);
            }
            int n = s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith("GameServer: /new/equipment/levelup "));
            s.Tap(window + "BottomBox/ButtonLevelUp");
            Assert.True(Answered(s, "/new/equipment/levelup", n + 1));
        }

        // Frames until the server has answered the call n times (and the game a few frames more).
        public static bool Answered(StartSession s, string uri, int n)
        {
            string needle = "GameServer: " + uri + " ";
            bool done = s.FramesUntil(() => s.ServerLog.ToString().Split('\n').Count(l => l.StartsWith(needle)) >= n, 600);
            s.FramesUntil(() => !Overlay.instance.IsActiveLoadingIndicator(), 600);
            s.Frames(5);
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
    }
}
