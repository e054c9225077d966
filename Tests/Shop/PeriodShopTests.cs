/*
 * Opens the period shop from the HUD's left buttons and buys rows through ShopSteps with the
 * /shop/periodshop endpoint. The shop's item count starts at 10. Row #2 costs 5 and the first row
 * costs 3, so two purchases leave 2 (10 − 5 − 3). Refusals are checked with ShopSteps.Refused, and
 * the final call count of 2 shows the refused attempts never reached the server.
 */
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Shop
{
    // The period shop from the HUD's period shop button, paid with its item (period medals).
    public class PeriodShopTests : VillageTest
    {
        private const string Shop = "Screen2D/WindowList/WindowPeriodShop/";
        private const string Grid = Shop + "Window/Scroll View/Grid/";

        private void OpenShop()
        {
            _s.ToVillage();
            _s.Tap("Screen2D/VillageHud/VillageHud/LeftButton/ButtonPeriodShop");
            // Waiting for the second cloned row (suffix #2) means both rows exist before any tap.
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Grid + "PeriodShopItem(Clone)#2") != null, 300), StartSession.Tree());
            _s.Frames(30);
        }

        private void Buy(string item)
        {
            ShopSteps.Buy(_s, Shop, Grid + item, "/shop/periodshop");
        }

        [Fact]
        public void TwoPeriodShopItemsAreBoughtWithTheShopsItem()
        {
            OpenShop();
            Assert.Equal("Potion", QuestSteps.Label(Grid + "PeriodShopItem(Clone)/LabelName"));
            Assert.Equal("Warrior MainWeapon", QuestSteps.Label(Grid + "PeriodShopItem(Clone)#2/LabelName"));
            Assert.Equal("10", QuestSteps.Label(Shop + "Window/ItemCountBox/Count"));
            int equipment = GameManager.instance.playerData.inventoryEquipItemList.Count;

            Buy("PeriodShopItem(Clone)");
            Buy("PeriodShopItem(Clone)#2");
            Assert.Equal("2", QuestSteps.Label(Shop + "Window/ItemCountBox/Count"));
            // Row #2's limit is 1, so a single purchase shows it used up.
            Assert.Equal("1/1", QuestSteps.Label(Grid + "PeriodShopItem(Clone)#2/buyCountLabel"));
            Assert.Equal(2, GameManager.instance.playerData.GetEtcItemData(12001).itemCount);
            Assert.Equal(equipment + 1, GameManager.instance.playerData.inventoryEquipItemList.Count);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ASoldOutOrUnaffordableItemIsRefusedBeforeItIsSent()
        {
            OpenShop();
            Buy("PeriodShopItem(Clone)#2");
            ShopSteps.Refused(_s, Grid + "PeriodShopItem(Clone)#2", "Guild Shop Not Enough Count");   // its limit is 1
            Buy("PeriodShopItem(Clone)");
            ShopSteps.Refused(_s, Grid + "PeriodShopItem(Clone)", "Period Shop Not Enough Item");     // 3 medals, 2 left
            Assert.Equal(2, ShopSteps.Calls(_s, "/shop/periodshop"));
        }
    }
}
