/*
 * Plays through the item inventory with taps on the village session, checking the player's data,
 * the labels and the server log after each server call. Icons are found by the item id their list
 * entry holds, and each call is awaited as the nth answer of its URI, so these counts add up over
 * the whole test. The second test skips the game client and calls the server as a second account,
 * checking the refusal and the result of a use.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tests.Items;
using Tests.Quest;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Crafting
{
    // Consumables and tickets, from the item inventory: books of experience (EtcItemTable 8621, 500 exp each for
    // the warrior; a new account holds 3) used on the warrior, the count held bounding the use; a choice box (8631)
    // opened into the reward chosen; a weapon ticket (8641) exchanged for a gacha ticket (8642).
    public class ConsumableTests : VillageTest
    {
        /// <summary>
        /// Paths of the exp-book popup, the choice popup and the inventory window; the taps and
        /// label reads below are built from them.
        /// </summary>
        private const string Book = "Screen2D/PopupList/PopupUseExpBook/Window/";
        private const string Choice = "Screen2D/PopupList/PopSelectItem/";
        private const string Inventory = "Screen2D/WindowList/WindowEtcInventory_New/";

        [Fact]
        public void BooksAreUsedABoxOpenedAndATicketExchanged()
        {
            ToVillageWithWarrior();
            ItemsSteps.OpenCharacterMenu(_s);
            _s.Tap("Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonEtcInventory");
            _s.Frames(10);
            UICamera.Tap(IconOf(8621));
            _s.Frames(10);
            Assert.Equal("Book of experience", QuestSteps.Label(Book + "LabelMessage"));
            // The slider's maximum is the number of books held, 3 for a new account.
            Assert.Equal("3", QuestSteps.Label(Book + "SliderBox/maxCount"));
            _s.Tap(Book + "SliderBox/plusObj");
            _s.Frames(60);
            // One tap of plus takes the count from 1 to 2, which the 60 frames allow to show.
            Assert.Equal("2", QuestSteps.Label(Book + "SliderBox/makeCount"));
            _s.Tap(Book + "BtnOk");
            Assert.True(ItemsSteps.Answered(_s, "/new/item/useticket", 1));

            CharacterData warrior = GameManager.instance.playerData.GetCharacterDataByClassType(CharacterClassType.WARRIOR);
            Assert.Equal(5, warrior.level);
            // Two books at 500 exp each give 1000.
            Assert.Equal(1000, warrior.realExp);
            // 3 held minus the 2 used leaves 1.
            Assert.Equal(1, GameManager.instance.playerData.GetEtcItemData(8621).itemCount);
            // The popup shows again for the one book left: its slider holds at the count held.
            Assert.Equal("1", QuestSteps.Label(Book + "SliderBox/maxCount"));
            _s.Tap(Book + "SliderBox/plusObj");
            _s.Frames(10);
            // With one book held, plus cannot take the count past 1.
            Assert.Equal("1", QuestSteps.Label(Book + "SliderBox/makeCount"));

            // A choice box (8631): its rewards listed, the second chosen and sent to the mailbox.
            _s.Tap(Book + "BtnClose");
            _s.Frames(10);
            UICamera.Tap(IconOf(8631));
            _s.Frames(10);
            _s.Tap(Choice + "Window/Scroll View/Grid/EtcIcon8601");
            _s.Tap(Choice + "Window/BtnBuy");
            // The second useticket answer, counting the book use before it.
            Assert.True(ItemsSteps.Answered(_s, "/new/item/useticket", 2));
            Assert.Equal(1, GameManager.instance.playerData.GetEtcItemData(8631).itemCount);
            Assert.True(ItemsSteps.Answered(_s, "/mail/list", 2));
            // Only the last /mail/list line is checked, and it must hold the chosen reward, item
            // 8601 with count 2.
            Assert.Contains("\"Items\":[{\"ItemID\":8601,\"ItemCount\":2}]", _s.ServerLog.ToString().Split('\n').Last(l => l.StartsWith("GameServer: /mail/list")));

            // A weapon ticket (8641) exchanged for the gacha ticket (GeneralSetting default_gacha_ticket_id 8642).
            UICamera.Tap(IconOf(8641));
            _s.Frames(10);
            _s.Tap(Inventory + "PopEtcItemInfo/Window/BottomBtnBox/BtnChangeTicket");
            _s.Frames(10);
            _s.Tap(Inventory + "PopChangeTicket/Window/BottomBtnBox/BtnChange");
            Assert.True(ItemsSteps.Answered(_s, "/gacha/exchangeticket", 1));
            Assert.Equal(1, GameManager.instance.playerData.GetEtcItemData(8641).itemCount);
            // After the exchange, one weapon ticket remains and one gacha ticket is held.
            Assert.Equal(1, GameManager.instance.playerData.GetEtcItemData(8642).itemCount);
            Assert.Empty(EngineLoop.Exceptions);
        }

        // The item inventory's icon of that item.
        private static GameObject IconOf(int itemId)
        {
            // The icon's item is found through the EtcItemData of its list entry, and entries
            // without data or info are skipped.
            foreach (Transform t in Player.Program.Find("Screen2D/WindowList/WindowEtcInventory_New/Window/InventoryBox/Scroll View").transform)
            {
                EtcListItem item = t.GetComponent<EtcListItem>();
                if (item != null && item.GetData() is EtcItemData && ((EtcItemData)item.GetData()).info != null
                    && ((EtcItemData)item.GetData()).info.itemId == itemId)
                {
                    return t.gameObject;
                }
            }
            // The test fails with the id if no icon matches.
            throw new Xunit.Sdk.XunitException("no icon of " + itemId);
        }

        [Fact]
        public void UsingMoreBooksThanHeldIsRefused()
        {
            // A second account on the same server, made with a character so that books can be used
            // on it.
            var bob = new OtherPlayer(_s.ServerPort, "bob", "Bob");
            bob.AddCharacter(101, "Bobby", 1, 1);
            // 4 is one more than the 3 held, so the server refuses the whole use.
            JObject refused = bob.Call("/new/item/useticket", "ItemID", "8621", "Count", "4", "UniqueID", "0");
            Assert.False((bool)refused["success"]);
            Assert.Equal("Not enough item", (string)refused["err"]);
            JObject used = bob.Call("/new/item/useticket", "ItemID", "8621", "Count", "3", "UniqueID", "0");
            Assert.True((bool)used["success"]);
            Assert.Equal(0, (int)used["ItemData"][0]["ItemCount"]);
            // All 3 books at 500 exp each give 1500 exp, and the refusal above used none.
            Assert.Equal(1500, (int)used["CharacterData"]["EXP"]);
            Assert.Equal(6, (int)used["CharacterData"]["Level"]);
        }
    }
}
