using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // Job 19: a free piece's rarity raised with RarityIngredient's Dranium and fire Mether and EquipRarityUpTable's gold
    // (refused without them; a piece broken gives them).
    public class RarityUpTests : IDisposable
    {
        private const string RarityUp = "Screen2D/WindowList/WindowRarityUp/";
        private readonly StartSession _session = new StartSession();

        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        [Fact]
        public void APieceRarityIsRaised()
        {
            _session.ToVillage();
            ItemsSteps.CreateCharacter(_session, "Brann");
            ItemsSteps.TakeOff(_session, 4);
            PlayerData player = GameManager.instance.playerData;
            EquipData[] free = player.inventoryEquipItemList.Where(e => !e.characterGUID.IsValid()).ToArray();

            // Below its rarity's highest level (EquipRarityInfo) a piece is refused as the base with the game's toast.
            ItemsSteps.OpenItemMenuButton(_session, "ButtonRarityUp");
            UICamera.Tap(ItemsSteps.IconOf(RarityUp + "InventoryBox/Scroll View", free[0]));
            _session.Frames(5);
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));
            Assert.Equal("0", ItemsSteps.Label(RarityUp + "BaseBox/GoldCostBox/LabelNeedGold"));
            ItemsSteps.LevelUp(_session, free[0], free[1], free[2]);

            // Without the materials: the game's toast, nothing sent.
            ItemsSteps.OpenItemMenuButton(_session, "ButtonRarityUp");
            UICamera.Tap(ItemsSteps.IconOf(RarityUp + "InventoryBox/Scroll View", player.GetEquipData(free[0].guid)));
            _session.Frames(5);
            Assert.Equal("300", ItemsSteps.Label(RarityUp + "BaseBox/GoldCostBox/LabelNeedGold"));
            _session.Tap(RarityUp + "BottomBox/ButtonRarityUp");
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));
            Assert.DoesNotContain("/new/equipment/rarityup", _session.ServerLog.ToString());

            // A piece broken gives them (EquipBreakRewardTable): the rarity rises for EquipRarityUpTable's gold.
            ItemsSteps.Break(_session, free[3], 1);
            int gold = player.gold;
            ItemsSteps.OpenItemMenuButton(_session, "ButtonRarityUp");
            UICamera.Tap(ItemsSteps.IconOf(RarityUp + "InventoryBox/Scroll View", player.GetEquipData(free[0].guid)));
            _session.Frames(5);
            Assert.Equal("( [4690ff]1[-] / 1 )", ItemsSteps.Label(RarityUp + "BaseBox/MaterialBox/MeterialSlotBox/Slot1/CountBox/Count"));
            _session.Tap(RarityUp + "BottomBox/ButtonRarityUp");
            Assert.True(ItemsSteps.Answered(_session, "/new/equipment/rarityup", 1));
            Assert.Equal(1, player.GetEquipData(free[0].guid).rarity);
            Assert.Equal(1, player.GetEquipData(free[0].guid).level);
            Assert.Equal(gold - 300, player.gold);
            Assert.Null(player.GetEtcItemData(8501));
            Assert.Null(player.GetEtcItemData(8502));
            _session.Frames(300);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
