using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // The warrior's helmet, at its highest rarity and level, promoted into its PromotionTargetID with
    // EquipPromotionTable's iron ore and gold; below them the game refuses it as the base.
    public class PromotionTests : VillageTest
    {
        private const string Promotion = "Screen2D/WindowList/WindowPromotionUp/";
        private const string RarityUp = "Screen2D/WindowList/WindowRarityUp/";

        [Fact]
        public void AHelmetIsPromoted()
        {
            ToVillageWithWarrior();
            ItemsSteps.TakeOff(_s, 6);
            PlayerData player = GameManager.instance.playerData;
            EquipData helmet = player.inventoryEquipItemList.Single(e => e.equipmentId == 101001);
            EquipData[] others = player.inventoryEquipItemList.Where(e => e != helmet).ToArray();

            // Below its highest rarity and level: the game's toast, nothing chosen.
            ItemsSteps.Pick(_s, "ButtonItemPromotion", Promotion, helmet);
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));

            // Levelled to rarity 0's highest level, its rarity raised (a piece broken gives the materials), levelled again.
            ItemsSteps.LevelUp(_s, helmet, others[0], others[1]);
            ItemsSteps.Break(_s, others[2], 1);
            ItemsSteps.Pick(_s, "ButtonRarityUp", RarityUp, player.GetEquipData(helmet.guid));
            _s.Tap(RarityUp + "BottomBox/ButtonRarityUp");
            Assert.True(ItemsSteps.Answered(_s, "/new/equipment/rarityup", 1));
            _s.Frames(300);
            ItemsSteps.LevelUp(_s, player.GetEquipData(helmet.guid), others[3]);
            Assert.Equal(2, player.GetEquipData(helmet.guid).level);

            int gold = player.gold;
            ItemsSteps.Pick(_s, "ButtonItemPromotion", Promotion, player.GetEquipData(helmet.guid));
            _s.Tap(Promotion + "BottomBox/ButtonPromotionUp");
            Assert.True(ItemsSteps.Answered(_s, "/new/equipment/promotion", 1));
            Assert.Null(player.GetEquipData(helmet.guid));
            Assert.Single(player.inventoryEquipItemList, e => e.equipmentId == 850001);
            Assert.Equal(gold - 1000, player.gold);
            Assert.Equal(1, player.GetEtcItemData(11001).itemCount);
            _s.Frames(300);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
