/*
 * Sets a jewel into an unworn piece through the socket window and removes it again, checking the
 * cost label, the piece's first gem option, the jewel and item 11001 counts and gold after each
 * step. A second unworn piece is broken first so that the jewels and item 11001 are in the
 * inventory. The socket window is then opened on the first piece, and JewelIcon finds the jewel's
 * cell in the jewel list by item id.
 */
using System.Linq;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // A jewel set into a piece's socket (EquipRankInfo's socket count) for its SocketGoldCost, then removed for
    // one iron ore (the jewel comes back); with no jewel chosen nothing is sent.
    public class SocketTests : VillageTest
    {
        private const string Socket = "Screen2D/WindowList/WindowSocketUpR/";
        private const string Slot = Socket + "BaseBox/MaterialBox/MeterialSlotBox/Slot1";

        [Fact]
        public void AJewelIsSetAndRemoved()
        {
            ToVillageWithWarrior();
            EquipData[] free = ItemsSteps.TakeOff(_s, 2);
            PlayerData player = GameManager.instance.playerData;
            ItemsSteps.Break(_s, free[1], 1); // two rubies and two iron ore
            // Gold is read after the break, so the 200 checked below is the cost of setting the
            // jewel alone.
            int gold = player.gold;

            ItemsSteps.Pick(_s, "ButtonSocket", Socket, free[0]);
            // With the slot still empty, the socket button must send nothing.
            _s.Tap(Socket + "BottomBox/ButtonSocketUp");
            _s.Frames(5);
            Assert.DoesNotContain("/new/equipment/stone/set", _s.ServerLog.ToString());

            // Tapping the slot opens the jewel list, where the jewel is chosen and confirmed with
            // Ok.
            _s.Tap(Slot);
            _s.Frames(5);
            UICamera.Tap(JewelIcon(8511));
            _s.Tap(Socket + "MaterialInventoryBox/ButtonOk");
            _s.Frames(5);
            Assert.Equal("200", QuestSteps.Label(Socket + "BaseBox/GoldCostBox/LabelNeedGold"));
            _s.Tap(Socket + "BottomBox/ButtonSocketUp");
            Assert.True(ItemsSteps.Answered(_s, "/new/equipment/stone/set", 1));
            Assert.Equal(8511, player.GetEquipData(free[0].guid).gemOptions[0].OptionId);
            // The set jewel leaves the inventory: two came from the break, one is set and one is
            // left.
            Assert.Equal(1, player.GetEtcItemData(8511).itemCount);
            Assert.Equal(gold - 200, player.gold);
            // The slot's core marker shows once the jewel sits in it.
            Assert.True(Player.Program.Find(Slot + "/MeterCore1").activeInHierarchy);

            _s.Tap(Slot + "/ButtonRemove1");
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(ItemsSteps.Answered(_s, "/new/equipment/stone/remove", 1));
            // Removal clears the option to 0, returns the jewel (1 + 1 = 2) and uses one of the
            // two item 11001 that the break gave.
            Assert.Equal(0, player.GetEquipData(free[0].guid).gemOptions[0].OptionId);
            Assert.Equal(2, player.GetEtcItemData(8511).itemCount);
            Assert.Equal(1, player.GetEtcItemData(11001).itemCount);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The jewel list's cell of that jewel.
        private static GameObject JewelIcon(int itemId)
        {
            // Walks every EtcListItem under the list and compares each icon's item id, passing
            // over cells with no icon or no item data. If none matches, it fails with the UI tree
            // in the message.
            foreach (EtcListItem item in Player.Program.Find(Socket + "MaterialInventoryBox/Scroll View").GetComponentsInChildren<EtcListItem>())
            {
                if (item.etcIcon != null && item.etcIcon.GetItemData() != null && item.etcIcon.GetItemData().itemId == itemId)
                {
                    return item.gameObject;
                }
            }
            throw new Xunit.Sdk.XunitException("no jewel " + itemId + "\n" + StartSession.Tree() + "\n");
        }
    }
}
