using System;
using System.Linq;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Items
{
    // Job 20 (dismantle): two pieces broken from the item menu's break window into what EquipBreakRewardTable gives.
    public class BreakTests : IDisposable
    {
        private const string Break = "Screen2D/WindowList/WindowEquipBreak/";
        private readonly StartSession _session = new StartSession();

        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        [Fact]
        public void TwoPiecesAreBrokenIntoTheirTableItems()
        {
            _session.ToVillage();
            ItemsSteps.CreateCharacter(_session, "Brann");
            PlayerData player = GameManager.instance.playerData;
            ItemsSteps.TakeOff(_session, 2);
            int gold = player.gold;
            _session.Tap("Screen2D/WindowList/MainMenuButtonGroup/ButtonMenu");
            _session.Frames(10);
            _session.Tap("Screen2D/WindowList/MainMenuButtonGroup/Menu/ButtonItem");
            _session.Frames(10);
            _session.Tap("Screen2D/WindowList/WindowItemMenu/ButtonList/ButtonItemBreak");
            _session.Frames(10);

            // Nothing chosen: the break button is off and nothing is sent.
            _session.Tap(Break + "BottomBox/ButtonEquipBreak");
            Assert.DoesNotContain("/new/equipment/break", _session.ServerLog.ToString());

            EquipData[] free = player.inventoryEquipItemList.Where(e => !e.characterGUID.IsValid()).ToArray();
            for (int n = 1; n <= 2; n++)
            {
                UICamera.Tap(ItemsSteps.IconOf(Break + "InventoryBox/Scroll View", free[n - 1]));
                _session.Tap(Break + "BottomBox/ButtonEquipBreak");
                _session.Frames(5);
                _session.Tap("Screen2D/PopupList/PopupYesNo/button1");
                Assert.True(ItemsSteps.Answered(_session, "/new/equipment/break", n));
                Assert.True(WindowManager.instance.GetWindow<WindowReward>().gameObject.activeSelf, "the reward window shows");
            }
            Assert.Equal(4, player.inventoryEquipItemList.Count);
            Assert.Empty(free.Intersect(player.inventoryEquipItemList));
            Assert.Equal(4, player.GetEtcItemData(11001).itemCount);
            Assert.Equal(gold - 200, player.gold);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
