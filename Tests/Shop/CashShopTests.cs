/*
 * Drives the shop menu by tapping UI paths, then checks the results against player data, HUD
 * labels and the server log. Each test first calls OpenMenu. Open switches to a tab and waits for
 * one of its rows. BuyCrystal taps a row and answers the confirm popup, then the result popup,
 * through Answer. Event purchases are matched to the server by counting /shop/eventshop calls
 * before and after each tap. The diamond pack flow fills the payment popup's age prompt, then
 * checks that no diamond purchase call was ever made.
 */
using System.IO;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Shop
{
    // The shop menu from the HUD menu's shop button; crystal and event shops sell for the player's currencies,
    // the diamond packs go through PaymentKitManager to the billing stand-in, which takes no payment.
    public class CashShopTests : VillageTest
    {
        private const string Menu = "Screen2D/WindowList/WindowShopMenu/Window/ShopItemBox/Scroll View/Grid/";
        private const string Cash = "Screen2D/WindowList/WindowCashShop/";
        private const string Money = "Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/";

        /// <summary>
        /// Every test starts here, so each begins in the village with the shop menu open and 30
        /// frames for it to settle.
        /// </summary>
        private void OpenMenu()
        {
            _s.ToVillage();
            ShopSteps.OpenMenuButton(_s, "ButtonShop");
            _s.Frames(30);
        }

        /// <summary>
        /// Waits up to 300 frames for the row under WindowCashShop to appear; on timeout the
        /// failure message carries the row path and the whole UI tree.
        /// </summary>
        private void Open(string button, string item)
        {
            _s.Tap(Menu + button);
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Cash + item) != null, 300), item + "\n" + StartSession.Tree());
            _s.Frames(30);
        }

        /// <summary>
        /// Waiting for the popup and then 10 more frames covers the 6-frame delay before a message
        /// popup takes taps; a tap sent sooner would not press the button and the next wait would
        /// time out.
        /// </summary>
        private void Answer(string popupButton)
        {
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/" + popupButton) != null, 300), popupButton);
            _s.Frames(10); // a message popup takes taps 0.2 s (6 frames) after it opens
            _s.Tap("Screen2D/PopupList/" + popupButton);
            _s.Frames(30);
        }

        /// <summary>
        /// Two popups in order: the yes/no question, then the result window's OK.
        /// </summary>
        private void BuyCrystal(string id)
        {
            _s.Tap(Cash + "Shop_Crystal/Scroll View/Grid/CrystalShop" + id);
            Answer("PopupYesNo/button1");
            Answer("PopupWindow0/Window/BtnOk");
        }

        [Fact]
        public void CrystalAndEventShopsSellForCurrenciesAndADiamondPackIsNotPaid()
        {
            OpenMenu();
            Open("BtnCrystal", "Shop_Crystal/Scroll View/Grid/CrystalShop5002");
            Assert.Equal("Potion x3", QuestSteps.Label(Cash + "Shop_Crystal/Scroll View/Grid/CrystalShop5002/LabelName"));
            BuyCrystal("5001");
            // 200 crystals remain after the 5001 purchase, and the server log line shows the
            // request body followed by its successful reply.
            Assert.Equal(200, GameManager.instance.playerData.crystal);
            Assert.Contains("\"ShopId\":\"5001\",\"Amount\":\"5\",\"ItemInfo\":\"11001\"} -> {\"success\":true", _s.ServerLog.ToString());

            Open("BtnEvent", "Shop_Event/Scroll View/Grid/5002");
            // The call count is read before each tap, so the wait ends only when this purchase's
            // request has reached the server, not an earlier one.
            foreach (string id in new[] { "5001", "5002" })
            {
                int bought = ShopSteps.Calls(_s, "/shop/eventshop");
                _s.Tap(Cash + "Shop_Event/Scroll View/Grid/" + id);
                _s.Tap(Cash + "PopupBuyInfo/Window/BtnYes");
                Assert.True(_s.FramesUntil(() => ShopSteps.Calls(_s, "/shop/eventshop") > bought, 300), "bought " + id);
                _s.Frames(30);
            }
            // Across both event purchases crystals fall from 200 to 150 and the gold label reads
            // 9,500; the 5001 row shows one of its three buys used.
            Assert.Equal("1/3", QuestSteps.Label(Cash + "Shop_Event/Scroll View/Grid/5001/buyCountLabel"));
            Assert.Equal("Inventory ticket", QuestSteps.Label(Cash + "Shop_Event/Scroll View/Grid/5001/LabelName"));
            Assert.Equal("9,500", QuestSteps.Label(Money + "GoldBox/LabelGoldCount"));
            Assert.Equal(150, GameManager.instance.playerData.crystal);
            Assert.Equal(2, GameManager.instance.playerData.GetEtcItemData(11021).itemCount);
            Assert.Equal(1, GameManager.instance.playerData.GetEtcItemData(11023).itemCount);

            // A diamond pack: the age prompt, the age and monthly limit calls, then the store, which takes no payment.
            Open("BtnDia", "Shop_Dia/Scroll View/Grid/DiaShop1");
            _s.Tap(Cash + "Shop_Dia/Scroll View/Grid/DiaShop1");
            _s.Frames(5);
            // The age entry is typed straight into the popup's input box through the player
            // program; its console output is discarded.
            Player.Program.Run("type Screen2D/PopupList/PopupPayment/Window/InputBox 1990/4", TextWriter.Null);
            _s.Tap("Screen2D/PopupList/PopupPayment/Window/BtnOk");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupWindow0") != null, 300), StartSession.Tree());
            Assert.Equal("The payment failed; nothing was charged.", QuestSteps.Label("Screen2D/PopupList/PopupWindow0/Window/LabelMessage"));
            // One age call and one monthly limit check (the Jpy 120 request) are made, yet
            // /payment/diashop never is, and the cash label stays 0.
            Assert.Equal(1, ShopSteps.Calls(_s, "/gacct/setage"));
            Assert.Contains("\"currency\":\"Jpy\",\"price\":\"120\"} -> {\"events\":[],\"rs\":0", _s.ServerLog.ToString());
            Assert.Equal(0, ShopSteps.Calls(_s, "/payment/diashop"));
            Assert.Equal("0", QuestSteps.Label(Money + "CashBox/LabelCashCount"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void PurchasesWithoutThePriceAreRefused()
        {
            // Two 5002 purchases bring crystals to exactly 0, so the third attempt below has
            // nothing to pay with.
            OpenMenu();
            Open("BtnCrystal", "Shop_Crystal/Scroll View/Grid/CrystalShop5002");
            BuyCrystal("5002");
            BuyCrystal("5002");
            Assert.Equal(0, GameManager.instance.playerData.crystal);

            // The crystal shop asks the server, which refuses; the game shows its message.
            _s.Tap(Cash + "Shop_Crystal/Scroll View/Grid/CrystalShop5002");
            Answer("PopupYesNo/button1");
            // This refusal comes from the server's reply after the yes, and its toast text differs
            // in case from the event shop's own check below.
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Overlay/Toast") != null, 300), "the refusal shows");
            Assert.Equal("Not enough crystal", QuestSteps.Label("Overlay/Toast"));

            // The event shop checks the crystals itself: a toast, nothing sent.
            Open("BtnEvent", "Shop_Event/Scroll View/Grid/5002");
            _s.Tap(Cash + "Shop_Event/Scroll View/Grid/5002");
            _s.Tap(Cash + "PopupBuyInfo/Window/BtnYes");
            // The toast is read right after the taps with no frame wait, and zero eventshop calls
            // confirm the client refused before sending anything.
            Assert.Equal("Not Enough Crystal", QuestSteps.Label("Overlay/Toast"));
            Assert.Equal(0, ShopSteps.Calls(_s, "/shop/eventshop"));
        }
    }
}
