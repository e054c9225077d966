using System;
using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // The jewel mix as the game offers it: the item menu's jewel mix button (ButtonSocketMix, OnJewelMix) opens
    // WindowCompose, whose first tab is the jewels (ComposeTable's Jewel rows: two rubies and 300 gold make a great ruby,
    // as JewelMixTable says). Two pieces broken give four rubies; they make two great rubies; with no ruby left the
    // game's toast, nothing sent.
    public class JewelComposeTests : VillageTest
    {
        private const string Compose = "Screen2D/WindowList/WindowCompose/";
        private const string Row = Compose + "ComposeListBox/Scroll View/Grid/ComposItemList(Clone)/";

        [Fact]
        public void RubiesAreMixedIntoGreatRubies()
        {
            ToVillageWithWarrior();
            EquipData[] free = ItemsSteps.TakeOff(_s, 2);
            PlayerData player = GameManager.instance.playerData;
            ItemsSteps.Break(_s, free[0], 1);
            ItemsSteps.Break(_s, free[1], 2);
            Assert.Equal(4, player.GetEtcItemData(8511).itemCount);
            int gold = player.gold;

            ItemsSteps.OpenItemMenuButton(_s, "ButtonSocketMix");
            _s.Tap(Compose + "ComposeListBox/CategoryBox/Jewel");
            Assert.Equal("4", QuestSteps.Label(Row + "Box1/EtcIcon/itemCountLabel"));
            _s.Tap(Row + "Box1/EtcIcon");
            Assert.Equal("Great ruby", QuestSteps.Label(Compose + "ComposeReward/RewardItem/TitleBox/ItemName"));
            for (int n = 1; n <= 2; n++)
            {
                // The ruby stays chosen after a compose (its mark hidden), as the window keeps it.
                _s.Tap(Compose + "BottomBox/ButtonCompose");
                _s.Frames(10);
                _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
                Assert.True(ItemsSteps.Answered(_s, "/new/item/compose", n));
            }
            Assert.Null(player.GetEtcItemData(8511));
            Assert.Equal(2, player.GetEtcItemData(8512).itemCount);
            Assert.Equal("2", QuestSteps.Label(Row + "Box2/EtcIcon/itemCountLabel"));
            Assert.Equal(gold - 600, player.gold);

            // No ruby left: the game's toast, nothing sent.
            _s.Tap(Compose + "BottomBox/ButtonCompose");
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));
            Assert.Equal(2, QuestSteps.Count(_s, "/new/item/compose"));
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
