using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // A free piece levelled up with two others as materials, for EquipLevelUpTable's gold; then graded up with
    // EquipGradeUpTable's material items (refused without them; a fourth piece broken gives them), by its grade-1 step's
    // chance of 1000 tenths of a percent (sure).
    public class LevelUpTests : VillageTest
    {
        private const string LevelUp = "Screen2D/WindowList/WindowLevelUp/";
        private const string GradeUp = "Screen2D/WindowList/WindowGradeUp/";

        [Fact]
        public void APieceIsLevelledUpAndGradedUp()
        {
            ToVillageWithWarrior();
            EquipData[] free = ItemsSteps.TakeOff(_s, 4);
            PlayerData player = GameManager.instance.playerData;
            int gold = player.gold;
            ItemsSteps.Pick(_s, "ButtonLevelUp", LevelUp, free[0]);

            // No material chosen: the game's toast, nothing sent.
            _s.Tap(LevelUp + "BottomBox/ButtonLevelUp");
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));
            Assert.DoesNotContain("/new/equipment/levelup", _s.ServerLog.ToString());

            UICamera.Tap(ItemsSteps.IconOf(LevelUp + "InventoryBox/Scroll View", free[1]));
            _s.Frames(2);
            UICamera.Tap(ItemsSteps.IconOf(LevelUp + "InventoryBox/Scroll View", free[2]));
            _s.Frames(2);
            Assert.Equal("200", QuestSteps.Label(LevelUp + "BaseBox/GoldCostBox/LabelNeedGold"));
            _s.Tap(LevelUp + "BottomBox/ButtonLevelUp");
            Assert.True(ItemsSteps.Answered(_s, "/new/equipment/levelup", 1));
            EquipData levelled = player.GetEquipData(free[0].guid);
            Assert.Equal(2, levelled.level);
            Assert.Equal(36, levelled.exp);
            Assert.Equal(gold - 200, player.gold);
            Assert.Equal(4, player.inventoryEquipItemList.Count);

            // Grade-up: without the material items the game's toast, nothing sent; with them (a piece broken) done.
            ItemsSteps.Pick(_s, "ButtonGradeUp", GradeUp, levelled);
            _s.Tap(GradeUp + "BottomBox/ButtonGradeUp");
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));
            Assert.DoesNotContain("/new/equipment/gradeup", _s.ServerLog.ToString());
            ItemsSteps.Break(_s, free[3], 1);
            gold = player.gold;
            ItemsSteps.Pick(_s, "ButtonGradeUp", GradeUp, player.GetEquipData(levelled.guid));
            Assert.Equal("100%", QuestSteps.Label(GradeUp + "BaseBox/MaterialBox/Ratio"));
            _s.Tap(GradeUp + "BottomBox/ButtonGradeUp");
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1"); // above grade 0 the game warns that it may fail
            Assert.True(ItemsSteps.Answered(_s, "/new/equipment/gradeup", 1));
            Assert.Equal(2, player.GetEquipData(levelled.guid).grade);
            Assert.Equal(gold - 500, player.gold);
            Assert.Equal(0, player.GetEtcItemData(11001) == null ? 0 : player.GetEtcItemData(11001).itemCount);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
