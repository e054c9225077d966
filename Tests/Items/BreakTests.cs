/*
 * Breaks two unworn pieces one at a time through the item menu's break window, answering yes on
 * the confirm popup each time. It then checks the player's data: both pieces leave the inventory,
 * item 11001 is added and gold falls. Before any piece is chosen, the break button is tapped, and
 * the server log must then hold no break call.
 */
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // Dismantling: two pieces broken from the item menu's break window into what EquipBreakRewardTable gives.
    public class BreakTests : VillageTest
    {
        private const string Break = "Screen2D/WindowList/WindowEquipBreak/";

        [Fact]
        public void TwoPiecesAreBrokenIntoTheirTableItems()
        {
            ToVillageWithWarrior();
            PlayerData player = GameManager.instance.playerData;
            // These two pieces are the ones broken below, and the Intersect check at the end looks
            // for them in the inventory.
            EquipData[] free = ItemsSteps.TakeOff(_s, 2);
            int gold = player.gold;
            ItemsSteps.OpenItemMenuButton(_s, "ButtonItemBreak");

            // Nothing chosen: the break button is off and nothing is sent.
            _s.Tap(Break + "BottomBox/ButtonEquipBreak");
            Assert.DoesNotContain("/new/equipment/break", _s.ServerLog.ToString());

            for (int n = 1; n <= 2; n++)
            {
                UICamera.Tap(ItemsSteps.IconOf(Break + "InventoryBox/Scroll View", free[n - 1]));
                _s.Tap(Break + "BottomBox/ButtonEquipBreak");
                _s.Frames(10);
                _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
                // n is the running count, so the second round expects a second break call and not
                // the first one again.
                Assert.True(ItemsSteps.Answered(_s, "/new/equipment/break", n));
                Assert.True(WindowManager.instance.GetWindow<WindowReward>().gameObject.activeSelf, "the reward window shows");
            }
            // Four pieces remain after the two breaks, which between them yield four of item 11001
            // and cost 200 gold.
            Assert.Equal(4, player.inventoryEquipItemList.Count);
            Assert.Empty(free.Intersect(player.inventoryEquipItemList));
            Assert.Equal(4, player.GetEtcItemData(11001).itemCount);
            Assert.Equal(gold - 200, player.gold);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
