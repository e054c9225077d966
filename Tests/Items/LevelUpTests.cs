using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // Job 19: a free piece levelled up with two others as materials, for EquipLevelUpTable's gold; then graded up with
    // EquipGradeUpTable's material items (refused without them; a fourth piece broken gives them).
    public class LevelUpTests : IDisposable
    {
        private const string LevelUp = "Screen2D/WindowList/WindowLevelUp/";
        private readonly StartSession _session = new StartSession();

        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        [Fact]
        public void APieceIsLevelledUpAndGradedUp()
        {
            _session.ToVillage();
            ItemsSteps.CreateCharacter(_session, "Brann");
            ItemsSteps.TakeOff(_session, 4);
            PlayerData player = GameManager.instance.playerData;
            EquipData[] free = player.inventoryEquipItemList.Where(e => !e.characterGUID.IsValid()).ToArray();
            int gold = player.gold;
            OpenItemMenuButton("ButtonLevelUp");
            UICamera.Tap(ItemsSteps.IconOf(LevelUp + "InventoryBox/Scroll View", free[0]));
            _session.Frames(5);

            // No material chosen: the game's toast, nothing sent.
            _session.Tap(LevelUp + "BottomBox/ButtonLevelUp");
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));
            Assert.DoesNotContain("/new/equipment/levelup", _session.ServerLog.ToString());

            UICamera.Tap(ItemsSteps.IconOf(LevelUp + "InventoryBox/Scroll View", free[1]));
            _session.Frames(2);
            UICamera.Tap(ItemsSteps.IconOf(LevelUp + "InventoryBox/Scroll View", free[2]));
            _session.Frames(2);
            Assert.Equal("200", ItemsSteps.Label(LevelUp + "BaseBox/GoldCostBox/LabelNeedGold"));
            _session.Tap(LevelUp + "BottomBox/ButtonLevelUp");
            Assert.True(ItemsSteps.Answered(_session, "/new/equipment/levelup", 1));
            EquipData levelled = player.GetEquipData(free[0].guid);
            Assert.Equal(2, levelled.level);
            Assert.Equal(36, levelled.exp);
            Assert.Equal(gold - 200, player.gold);
            Assert.Equal(4, player.inventoryEquipItemList.Count);

            // Grade-up: without the material items the game's toast, nothing sent; with them (a piece broken) done.
            OpenItemMenuButton("ButtonGradeUp");
            UICamera.Tap(ItemsSteps.IconOf("Screen2D/WindowList/WindowGradeUp/InventoryBox/Scroll View", levelled));
            _session.Frames(5);
            _session.Tap("Screen2D/WindowList/WindowGradeUp/BottomBox/ButtonGradeUp");
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));
            Assert.DoesNotContain("/new/equipment/gradeup", _session.ServerLog.ToString());
            OpenItemMenuButton("ButtonItemBreak");
            UICamera.Tap(ItemsSteps.IconOf("Screen2D/WindowList/WindowEquipBreak/InventoryBox/Scroll View", free[3]));
            _session.Tap("Screen2D/WindowList/WindowEquipBreak/BottomBox/ButtonEquipBreak");
            _session.Frames(5);
            _session.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(ItemsSteps.Answered(_session, "/new/equipment/break", 1));
            gold = player.gold;
            OpenItemMenuButton("ButtonGradeUp");
            UICamera.Tap(ItemsSteps.IconOf("Screen2D/WindowList/WindowGradeUp/InventoryBox/Scroll View", player.GetEquipData(levelled.guid)));
            _session.Frames(5);
            _session.Tap("Screen2D/WindowList/WindowGradeUp/BottomBox/ButtonGradeUp");
            _session.Frames(5);
            _session.Tap("Screen2D/PopupList/PopupYesNo/button1"); // above grade 0 the game warns that it may fail
            Assert.True(ItemsSteps.Answered(_session, "/new/equipment/gradeup", 1));
            Assert.Equal(2, player.GetEquipData(levelled.guid).grade);
            Assert.Equal(gold - 500, player.gold);
            Assert.Equal(0, player.GetEtcItemData(11001) == null ? 0 : player.GetEtcItemData(11001).itemCount);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The HUD's folded menu, its item button, then the item menu's button.
        private void OpenItemMenuButton(string button)
        {
            _session.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _session.Frames(10);
            _session.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonItem");
            _session.Frames(10);
            _session.Tap("Screen2D/WindowList/WindowItemMenu/ButtonList/" + button);
            _session.Frames(10);
        }
    }
}
