using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // Job 18: pieces taken off and put on in the character's equipment window, one locked (its sale refused), two sold
    // from the character menu's equipment sale for their table price.
    public class InventoryTests : IDisposable
    {
        private const string Equip = "Screen2D/WindowList/WindowCharacterEquip_New/EquipInventoryBox/";
        private const string Popup = Equip + "PopEquipInfoR/Window/";
        private readonly StartSession _session = new StartSession();

        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        [Fact]
        public void PiecesAreTakenOffPutOnLockedAndSold()
        {
            _session.ToVillage();
            ItemsSteps.CreateCharacter(_session, "Brann");
            PlayerData player = GameManager.instance.playerData;
            ItemsSteps.OpenCharacterMenu(_session);
            _session.Tap("Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonCharacter");
            _session.Tap("Screen2D/WindowList/WindowCharacterSelect/Window/Scroll View/Grid/001");
            _session.Frames(10);

            // Four pieces taken off (the worn ones list first), one put back on.
            for (int i = 0; i < 4; i++)
            {
                _session.Tap(Equip + "Scroll View/EquipIcon_0");
                _session.Tap(Popup + "BottomBtnBox/BtnEquipClear");
                Assert.True(ItemsSteps.Answered(_session, "/new/character/equip", i + 1));
            }
            Assert.Equal(4, player.inventoryEquipItemList.Count(e => !e.characterGUID.IsValid()));
            _session.Tap(Equip + "Scroll View/EquipIcon_2");
            _session.Tap(Popup + "BottomBtnBox/BtnEquip");
            Assert.True(ItemsSteps.Answered(_session, "/new/character/equip", 5));
            Assert.Equal(3, player.inventoryEquipItemList.Count(e => !e.characterGUID.IsValid()));

            // A free piece locked: its sale is refused with the game's toast, nothing sent.
            _session.Tap(Equip + "Scroll View/EquipIcon_3");
            _session.Tap(Popup + "ItemLock");
            Assert.True(ItemsSteps.Answered(_session, "/new/equipment/lock", 1));
            EquipData locked = player.inventoryEquipItemList.Single(e => e.IsLock);
            _session.Tap(Popup + "BottomBtnBox/BtnSell");
            Assert.NotNull(Player.Program.Find("Overlay/Toast"));

            // The other two free pieces sold from the equipment sale: gold up by their SellingPrice.
            int gold = player.gold;
            EquipData[] free = player.inventoryEquipItemList.Where(e => !e.characterGUID.IsValid() && !e.IsLock).ToArray();
            int price = free.Sum(e => e.equipBaseTable.sellingPrice);
            ItemsSteps.OpenCharacterMenu(_session);
            _session.Tap("Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonEquipInventory");
            string sell = "Screen2D/WindowList/WindowEquipInventory/";
            foreach (EquipData e in free)
            {
                UICamera.Tap(ItemsSteps.IconOf(sell + "InventoryBox/Scroll View", e));
                _session.Frames(1);
            }
            Assert.Equal(price.ToString("N0"), ItemsSteps.Label(sell + "Button/SellPriceBox/SellGoldPrice/LabelSellGoldPrice"));
            _session.Tap(sell + "Button/SellPriceBox");
            Assert.True(ItemsSteps.Answered(_session, "/new/equipment/multisell", 1));
            Assert.Equal(gold + price, player.gold);
            Assert.Equal(4, player.inventoryEquipItemList.Count);
            Assert.Contains(locked, player.inventoryEquipItemList);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
