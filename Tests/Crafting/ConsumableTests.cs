using System;
using Newtonsoft.Json.Linq;
using Tests.Items;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Crafting
{
    // Job 21 (consumables): books of experience (EtcItemTable 8621, 500 exp each for the warrior; a new account holds
    // 3) used from the item inventory on the warrior; the count held bounds the use.
    public class ConsumableTests : IDisposable
    {
        private const string Book = "Screen2D/PopupList/PopupUseExpBook/Window/";
        private readonly StartSession _session = new StartSession();

        public void Dispose()
        {
            _session.Dispose();
            VillageHud.ResetForLogout();
        }

        [Fact]
        public void TwoExpBooksRaiseTheWarriorsLevel()
        {
            _session.ToVillage();
            ItemsSteps.CreateCharacter(_session, "Brann");
            ItemsSteps.OpenCharacterMenu(_session);
            _session.Tap("Screen2D/WindowList/WindowCharacterMenu/MenuButtonList/Scroll View/Grid/ButtonEtcInventory");
            _session.Frames(10);
            _session.Tap("Screen2D/WindowList/WindowEtcInventory_New/Window/InventoryBox/Scroll View/EtcIcon_3");
            _session.Frames(10);
            Assert.Equal("Book of experience", ItemsSteps.Label(Book + "LabelMessage"));
            Assert.Equal("3", ItemsSteps.Label(Book + "SliderBox/maxCount"));
            _session.Tap(Book + "SliderBox/plusObj");
            _session.Frames(60);
            Assert.Equal("2", ItemsSteps.Label(Book + "SliderBox/makeCount"));
            _session.Tap(Book + "BtnOk");
            Assert.True(ItemsSteps.Answered(_session, "/new/item/useticket", 1));

            CharacterData warrior = GameManager.instance.playerData.GetCharacterDataByClassType(CharacterClassType.WARRIOR);
            Assert.Equal(5, warrior.level);
            Assert.Equal(1000, warrior.realExp);
            Assert.Equal(1, GameManager.instance.playerData.GetEtcItemData(8621).itemCount);
            // The popup shows again for the one book left: its slider holds at the count held.
            Assert.Equal("1", ItemsSteps.Label(Book + "SliderBox/maxCount"));
            _session.Tap(Book + "SliderBox/plusObj");
            _session.Frames(10);
            Assert.Equal("1", ItemsSteps.Label(Book + "SliderBox/makeCount"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void UsingMoreBooksThanHeldIsRefused()
        {
            var bob = new OtherPlayer(_session.ServerPort, "bob", "Bob");
            bob.AddCharacter(101, "Bobby", 1, 1);
            JObject refused = bob.Call("/new/item/useticket", "ItemID", "8621", "Count", "4", "UniqueID", "0");
            Assert.False((bool)refused["success"]);
            Assert.Equal("Not enough item", (string)refused["err"]);
            JObject used = bob.Call("/new/item/useticket", "ItemID", "8621", "Count", "3", "UniqueID", "0");
            Assert.True((bool)used["success"]);
            Assert.Equal(0, (int)used["ItemData"][0]["ItemCount"]);
            Assert.Equal(1500, (int)used["CharacterData"]["EXP"]);
            Assert.Equal(6, (int)used["CharacterData"]["Level"]);
        }
    }
}
