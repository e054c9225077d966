using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // Pieces taken off and put on in the character's equipment window, one locked (its sale refused), two sold
    // from the character menu's equipment sale for their table price, the item and equipment bags expanded for their price.
    public class InventoryTests : VillageTest
    {
        private const string Equip = "Screen2D/WindowList/WindowCharacterEquip_New/EquipInventoryBox/";
        private const string Popup = Equip + "PopEquipInfoR/Window/";

        [Fact]
        public void PiecesAreTakenOffPutOnLockedAndSold()
        {
            ToVillageWithWarrior();
            PlayerData player = GameManager.instance.playerData;

            // Four pieces taken off, one put back on.
            ItemsSteps.TakeOff(_s, 4);
            Assert.Equal(4, player.inventoryEquipItemList.Count(e => !e.characterGUID.IsValid()));
            _s.Tap(Equip + "Scroll View/EquipIcon_2");
            _s.Tap(Popup + "BottomBtnBox/BtnEquip");
            Assert.True(ItemsSteps.Answered(_s, "/new/character/equip", 5));
            Assert.Equal(3, player.inventoryEquipItemList.Count(e => !e.characterGUID.IsValid()));

            // A free piece locked: its sale is refused with the game's toast, nothing sent.
            _s.Tap(Equip + "Scroll View/EquipIcon_3");
            _s.Tap(Popup + "ItemLock");
            Assert.True(ItemsSteps.Answered(_s, "/new/equipment/lock", 1));
            EquipData locked = player.inventoryEquipItemList.Single(e => e.IsLock);
            _s.Tap(Popup + "BottomBtnBox/BtnSell");
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));

            // The other two free pieces sold from the equipment sale: gold up by their SellingPrice.
            int gold = player.gold;
            EquipData[] free = player.inventoryEquipItemList.Where(e => !e.characterGUID.IsValid() && !e.IsLock).ToArray();
            int price = free.Sum(e => e.equipBaseTable.sellingPrice);
            ItemsSteps.OpenCharacterMenu(_s);
            _s.Tap("Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonEquipInventory");
            string sell = "Screen2D/WindowList/WindowEquipInventory/";
            foreach (EquipData e in free)
            {
                UICamera.Tap(ItemsSteps.IconOf(sell + "InventoryBox/Scroll View", e));
                _s.Frames(1);
            }
            Assert.Equal(price.ToString("N0"), QuestSteps.Label(sell + "Button/SellPriceBox/SellGoldPrice/LabelSellGoldPrice"));
            _s.Tap(sell + "Button/SellPriceBox");
            Assert.True(ItemsSteps.Answered(_s, "/new/equipment/multisell", 1));
            Assert.Equal(gold + price, player.gold);
            Assert.Equal(4, player.inventoryEquipItemList.Count);
            Assert.Contains(locked, player.inventoryEquipItemList);

            // The bags expanded for the inventory shop's gold, each by its own record as loaded: first the item bag (the
            // dismantle window's buy button), then the equipment bag (the upgrade windows'); the popup shows the bag, the
            // step's slots and price.
            gold = player.gold;
            int etcMax = player.GetMaxEtcInventoryCnt();
            string buy = "Screen2D/PopupList/PopupBuyInventory/Window/";
            ItemsSteps.OpenItemMenuButton(_s, "ButtonItemBreak");
            _s.Tap("Screen2D/WindowList/WindowEquipBreak/BottomBox/ButtonBuyInven");
            _s.Frames(10);
            Assert.Equal("ETC", QuestSteps.Label(buy + "LabelType"));
            _s.Tap(buy + "BtnOk");
            Assert.True(ItemsSteps.Answered(_s, "/shop/inventoryshop", 1));
            Assert.Equal(etcMax + 10, player.GetMaxEtcInventoryCnt());
            _s.Command("back");
            _s.Command("back");
            ItemsSteps.OpenItemMenuButton(_s, "ButtonGradeUp");
            Assert.Equal("4/100", QuestSteps.Label("Screen2D/WindowList/WindowGradeUp/BottomBox/InvenCountBox/Count"));
            _s.Tap("Screen2D/WindowList/WindowGradeUp/BottomBox/ButtonBuyInven");
            _s.Frames(10);
            Assert.Equal("+10", QuestSteps.Label(buy + "LabelSlot"));
            Assert.Equal("Gold 1,000", QuestSteps.Label(buy + "LabelPay"));
            _s.Tap(buy + "BtnOk");
            Assert.True(ItemsSteps.Answered(_s, "/shop/inventoryshop", 2));
            Assert.Equal("4/110", QuestSteps.Label("Screen2D/WindowList/WindowGradeUp/BottomBox/InvenCountBox/Count"));
            Assert.Equal(gold - 2000, player.gold);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
