using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // A free piece's rarity raised with RarityIngredient's Dranium and fire Mether and EquipRarityUpTable's gold
    // (refused without them; a piece broken gives them).
    public class RarityUpTests : VillageTest
    {
        private const string RarityUp = "Screen2D/WindowList/WindowRarityUp/";

        [Fact]
        public void APieceRarityIsRaised()
        {
            ToVillageWithWarrior();
            EquipData[] free = ItemsSteps.TakeOff(_s, 4);
            PlayerData player = GameManager.instance.playerData;

            // Below its rarity's highest level (EquipRarityInfo) a piece is refused as the base with the game's toast.
            ItemsSteps.Pick(_s, "ButtonRarityUp", RarityUp, free[0]);
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));
            Assert.Equal("0", QuestSteps.Label(RarityUp + "BaseBox/GoldCostBox/LabelNeedGold"));
            ItemsSteps.LevelUp(_s, free[0], free[1], free[2]);

            // Without the materials: the game's toast, nothing sent.
            ItemsSteps.Pick(_s, "ButtonRarityUp", RarityUp, player.GetEquipData(free[0].guid));
            Assert.Equal("300", QuestSteps.Label(RarityUp + "BaseBox/GoldCostBox/LabelNeedGold"));
            _s.Tap(RarityUp + "BottomBox/ButtonRarityUp");
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));
            Assert.DoesNotContain("/new/equipment/rarityup", _s.ServerLog.ToString());

            // A piece broken gives them (EquipBreakRewardTable): the rarity rises for EquipRarityUpTable's gold.
            ItemsSteps.Break(_s, free[3], 1);
            int gold = player.gold;
            ItemsSteps.Pick(_s, "ButtonRarityUp", RarityUp, player.GetEquipData(free[0].guid));
            Assert.Equal("( [4690ff]1[-] / 1 )", QuestSteps.Label(RarityUp + "BaseBox/MaterialBox/MeterialSlotBox/Slot1/CountBox/Count"));
            _s.Tap(RarityUp + "BottomBox/ButtonRarityUp");
            Assert.True(ItemsSteps.Answered(_s, "/new/equipment/rarityup", 1));
            Assert.Equal(1, player.GetEquipData(free[0].guid).rarity);
            Assert.Equal(1, player.GetEquipData(free[0].guid).level);
            Assert.Equal(gold - 300, player.gold);
            Assert.Null(player.GetEtcItemData(8501));
            Assert.Null(player.GetEtcItemData(8502));
            _s.Frames(300);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
