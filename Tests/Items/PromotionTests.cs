using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // Job 19: the warrior's helmet, at its highest rarity and level, promoted into its PromotionTargetID with
    // EquipPromotionTable's iron ore and gold; below them the game refuses it as the base.
    public class PromotionTests : IDisposable
    {
        private const string Promotion = "Screen2D/WindowList/WindowPromotionUp/";
        private const string RarityUp = "Screen2D/WindowList/WindowRarityUp/";
        private readonly StartSession _session = new StartSession();

        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        [Fact]
        public void AHelmetIsPromoted()
        {
            _session.ToVillage();
            ItemsSteps.CreateCharacter(_session, "Brann");
            ItemsSteps.TakeOff(_session, 6);
            PlayerData player = GameManager.instance.playerData;
            EquipData helmet = player.inventoryEquipItemList.Single(e => e.equipmentId == 101001);
            EquipData[] others = player.inventoryEquipItemList.Where(e => e != helmet).ToArray();

            // Below its highest rarity and level: the game's toast, nothing chosen.
            ItemsSteps.OpenItemMenuButton(_session, "ButtonItemPromotion");
            UICamera.Tap(ItemsSteps.IconOf(Promotion + "InventoryBox/Scroll View", helmet));
            _session.Frames(5);
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));

            // Levelled to rarity 0's highest level, its rarity raised (a piece broken gives the materials), levelled again.
            ItemsSteps.LevelUp(_session, helmet, others[0], others[1]);
            ItemsSteps.Break(_session, others[2], 1);
            ItemsSteps.OpenItemMenuButton(_session, "ButtonRarityUp");
            UICamera.Tap(ItemsSteps.IconOf(RarityUp + "InventoryBox/Scroll View", player.GetEquipData(helmet.guid)));
            _session.Frames(5);
            _session.Tap(RarityUp + "BottomBox/ButtonRarityUp");
            Assert.True(ItemsSteps.Answered(_session, "/new/equipment/rarityup", 1));
            _session.Frames(300);
            ItemsSteps.LevelUp(_session, player.GetEquipData(helmet.guid), others[3]);
            Assert.Equal(2, player.GetEquipData(helmet.guid).level);

            int gold = player.gold;
            ItemsSteps.OpenItemMenuButton(_session, "ButtonItemPromotion");
            UICamera.Tap(ItemsSteps.IconOf(Promotion + "InventoryBox/Scroll View", player.GetEquipData(helmet.guid)));
            _session.Frames(5);
            _session.Tap(Promotion + "BottomBox/ButtonPromotionUp");
            Assert.True(ItemsSteps.Answered(_session, "/new/equipment/promotion", 1));
            Assert.Null(player.GetEquipData(helmet.guid));
            Assert.Single(player.inventoryEquipItemList, e => e.equipmentId == 850001);
            Assert.Equal(gold - 1000, player.gold);
            Assert.Equal(1, player.GetEtcItemData(11001).itemCount);
            _session.Frames(300);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
