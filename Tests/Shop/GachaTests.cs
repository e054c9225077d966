/*
 * Opens the gacha shop holding 3,000 diamonds, draws through the confirm popup, skips the reveal
 * and counts the cards shown. Draw ties each step to the server by comparing /gacha/cash call
 * counts before and after the tap. Icons counts result entries under resultTransformRoot. A single
 * draw costs 300 and box 1's ten draw costs 1,800, and the label and cash assertions follow those
 * prices.
 */
using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Shop
{
    // The gacha shop from the HUD menu's gacha button; the server draws from the box's table.
    public class GachaTests : VillageTest
    {
        private const string Shop = "Screen2D/WindowList/WindowGachaShop/";
        private const string Grid = Shop + "Window/RightBox/Scroll View/Grid/";
        private const string Result = Shop + "gachaResult/";

        private void OpenShop()
        {
            _s.ToVillage();
            _s.GiveDia(3000);
            ShopSteps.OpenMenuButton(_s, "ButtonGacha");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Grid + "1/Button10EA") != null, 300), "the boxes show\n" + StartSession.Tree());
            _s.Frames(60);
        }

        private void Draw(string button)
        {
            int sent = Sent();
            _s.Tap(Grid + button);
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            // Both conditions are needed: a new /gacha/cash call proves the draw was sent, and the
            // directing flag shows the result animation has begun before skip is tapped.
            Assert.True(_s.FramesUntil(() => Sent() > sent && UIHelper.instance.isPlayingDirecting, 600), "the draw is shown");
            _s.Frames(60);
            _s.Tap(Result + "skipButton");
            Assert.True(_s.FramesUntil(() => Player.Program.Find(Result + "backButton") != null, 300), "every card is open");
            _s.Frames(60);
        }

        private int Sent()
        {
            return ShopSteps.Calls(_s, "/gacha/cash");
        }

        /// <summary>
        /// Counts grandchildren named Equip across every child of the result root, one per shown
        /// card; Find returning nothing would throw here, so it is called only after Draw.
        /// </summary>
        private static int Icons()
        {
            Transform root = Player.Program.Find(Result + "resultTransformRoot").transform;
            return Enumerable.Range(0, root.childCount).Sum(i => Enumerable.Range(0, root.GetChild(i).childCount)
                .Count(j => root.GetChild(i).GetChild(j).name == "Equip"));
        }

        [Fact]
        public void OneSingleAndOneTenDrawTakeTheirPriceAndShowEachCard()
        {
            OpenShop();
            Assert.Equal("x 300", QuestSteps.Label(Grid + "0/Button1EA/Count"));
            Assert.Equal("x 1,800", QuestSteps.Label(Grid + "1/Button10EA/Count"));
            int equipment = GameManager.instance.playerData.inventoryEquipItemList.Count;

            Draw("0/Button1EA");
            Assert.Equal(1, Icons());
            _s.Tap(Result + "backButton");
            Draw("1/Button10EA");
            Assert.True(Icons() == 10, StartSession.Tree()); // the single draw's icon is gone

            string log = _s.ServerLog.ToString();
            Assert.Contains("/gacha/cash {\"GachaID\":\"5001\",\"Count\":\"1\"}", log);
            Assert.Contains("/gacha/cash {\"GachaID\":\"5002\",\"Count\":\"10\"}", log);
            // 3,000 − 300 − 1,800 leaves 900 on the cash label, and 11 equipment items were added,
            // one per card over both draws.
            Assert.Equal(equipment + 11, GameManager.instance.playerData.inventoryEquipItemList.Count);
            Assert.Equal("900", QuestSteps.Label("Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/CashBox/LabelCashCount"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ADrawWithoutThePriceIsRefusedBeforeItIsSent()
        {
            OpenShop();
            Draw("1/Button10EA");
            _s.Tap(Result + "backButton");
            _s.Tap(Grid + "0/Button10EA");   // 2,700 with 1,200 left
            _s.Frames(10);
            // After box 1's ten draw, 3,000 − 1,800 = 1,200 remain, below box 0's 2,700, so the
            // client offers to buy diamonds instead; button2 declines and no second draw call is
            // sent.
            Assert.True("Gacha Buy Dia" == QuestSteps.Label("Screen2D/PopupList/PopupYesNo/messageLabel"), StartSession.Tree());
            _s.Tap("Screen2D/PopupList/PopupYesNo/button2");
            Assert.Equal(1, Sent());
            Assert.Equal("1,200", QuestSteps.Label("Screen2D/VillageHud/VillageHud/TopUi/MoneyBox/CashBox/LabelCashCount"));
        }
    }
}
