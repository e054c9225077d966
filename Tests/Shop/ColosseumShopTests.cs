using Tests.Rewards;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Shop
{
    // The colosseum shop from the colosseum's shop button, paid with honor medals (the village elder's request
    // job gives them); its goods are mailed. The level package's reward is refused (the package is never bought).
    public class ColosseumShopTests : VillageTest
    {
        private const string Hud = "Screen2D/VillageHud/VillageHud/";
        private const string Shop = "Screen2D/WindowList/WindowColosseumShop/";
        private const string Grid = Shop + "Window/Scroll View/Grid/";

        // The elder's job cleared (300 honor medals), then the HUD's colosseum item and the colosseum's shop button.
        private void OpenShop()
        {
            RequestJobStageTests.ElderJobDoneByStageClear(_s);
            _s.Tap(Hud + "TopButton/Home/ButtonRequestJob");
            _s.Frames(30);
            _s.Tap("Screen2D/WindowList/WindowRequestJob/Window/Category/Tab02");
            _s.Tap("Screen2D/WindowList/WindowRequestJob/Window/QuestBox/Grid/RequestJobList(Clone)/BtnComplete");
            Assert.True(_s.FramesUntil(() => GameManager.instance.playerData.honorMedal == 300, 300), "the medals");
            _s.Tap(Hud + "TopButton/Sub/ButtonMenu");
            _s.Frames(30);
            _s.Tap(Hud + "RightButton/MainbuttonList/Scroll View/Grid/Button_Colosseum/ButtonOn");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/WindowList/WindowColosseum/Right/BtnColosseumShop") != null, 600), StartSession.Tree());
            _s.Frames(30);
            _s.Tap("Screen2D/WindowList/WindowColosseum/Right/BtnColosseumShop");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Grid + "ColosseumShopItem(Clone)#3") != null, 300), StartSession.Tree());
        }

        private void Buy(string item)
        {
            ShopSteps.Buy(_s, Shop, Grid + item, "/shop/colosseumshop");
        }

        [Fact]
        public void TwoColosseumShopItemsAreBoughtWithHonorMedalsAndMailed()
        {
            OpenShop();
            Assert.Equal("Potion", QuestSteps.Label(Grid + "ColosseumShopItem(Clone)/LabelName"));
            Assert.Equal("Iron ore", QuestSteps.Label(Grid + "ColosseumShopItem(Clone)#2/LabelName"));
            Assert.Equal("300", QuestSteps.Label(Shop + "Window/ItemCountBox/Count"));

            Buy("ColosseumShopItem(Clone)");
            Buy("ColosseumShopItem(Clone)#2");
            Assert.Equal("50", QuestSteps.Label(Shop + "Window/ItemCountBox/Count"));
            Assert.Equal("1/1", QuestSteps.Label(Grid + "ColosseumShopItem(Clone)#2/buyCountLabel"));
            Assert.Equal(50, GameManager.instance.playerData.honorMedal);
            Assert.Contains("/shop/colosseumshop {\"ShopId\":\"8702\"} -> {\"success\":true,\"err\":\"\",\"HonorMedal\":50,", _s.ServerLog.ToString());
            Assert.Empty(EngineLoop.Exceptions);

            // Sold out (limit 1) and too dear (500 medals): the game refuses both with its popup, and sends nothing.
            ShopSteps.Refused(_s, Grid + "ColosseumShopItem(Clone)#2", "Guild Shop Not Enough Count");
            ShopSteps.Refused(_s, Grid + "ColosseumShopItem(Clone)#3", "Colosseum Shop Not Enough Hornor");
            Assert.Equal(2, ShopSteps.Calls(_s, "/shop/colosseumshop"));
        }

        // The level package: the package shop's level tab offers it for real money; the store takes no payment, so it is
        // never bought, and a level's reward, asked for, is refused with the diamonds as they were.
        [Fact]
        public void TheLevelPackageIsNotPaidAndItsRewardIsRefused()
        {
            const string Package = "Screen2D/WindowList/WindowCashShop/Shop_Package/Window/";
            _s.ToVillage();
            ShopSteps.OpenMenuButton(_s, "ButtonShop");
            _s.Frames(30);
            _s.Tap("Screen2D/WindowList/WindowShopMenu/Window/ShopItemBox/Scroll View/Grid/BtnPackage");
            Assert.True(_s.FramesUntil(() => _s.ServerLog.ToString().Contains("/shop/packageshopinfo"), 300));
            _s.Frames(30);
            _s.Tap(Package + "CategoryBox/Category05");
            Assert.NotNull(Player.Program.Find(Package + "PackageList/Scroll View/Grid/8711"));
            Assert.Equal("1,200", QuestSteps.Label(Package + "RightBox/ButtonBuy/Label"));
            _s.Tap(Package + "RightBox/ButtonBuy");
            _s.Frames(5);
            Player.Program.Run("type Screen2D/PopupList/PopupPayment/Window/InputBox 1990/4", System.IO.TextWriter.Null);
            _s.Tap("Screen2D/PopupList/PopupPayment/Window/BtnOk");
            Assert.True(_s.FramesUntil(() => Player.Program.Find("Screen2D/PopupList/PopupWindow0") != null, 300), StartSession.Tree());
            Assert.Equal("The payment failed; nothing was charged.", QuestSteps.Label("Screen2D/PopupList/PopupWindow0/Window/LabelMessage"));
            Assert.DoesNotContain("/payment/packageshop", _s.ServerLog.ToString());
            Assert.Null(GameManager.instance.playerData.packageReward.LevelReward);

            int cash = GameManager.instance.playerData.cash;
            PktLevelPackage reply = null;
            MetaNetworkManager.SendLevelUpPackage((req, client) => reply = (PktLevelPackage)req, "8711", 1);
            Assert.True(_s.FramesUntil(() => reply != null, 300));
            Assert.Contains("/shop/levelpackagesend {\"ID\":\"8711\",\"SequenceID\":\"1\"} -> {\"success\":false,\"err\":\"Package not purchased\",\"_cash\":0,\"_free_cash\":0}",
                _s.ServerLog.ToString());
            Assert.True(reply.IsError());
            Assert.Equal(cash, GameManager.instance.playerData.cash);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
