using System.Linq;
using Newtonsoft.Json.Linq;
using Tests.Start;
using Xunit;

namespace Tests.Crafting
{
    // The customise window's buy button (WindowCustomizeR.OnClickBuyOk) sends /new/character/customize/buy: the server
    // opens a locked look (CharacterCustomizingTable 4901, the warrior's third hair colour, 300 diamonds) for its price.
    public class CustomizeBuyTests : VillageTest
    {
        [Fact]
        public void ALockedLookIsBoughtForItsDiamondsOnly()
        {
            var bob = new OtherPlayer(_s.ServerPort, "bob", "Bob");
            string warrior = bob.AddCharacter(101, "Bobby", 1, 1);
            JObject refused = bob.Call("/new/character/customize/buy", "GUID", warrior, "CustomizeID", "4901");
            Assert.Equal("Not enough dia", (string)refused["err"]);
            Assert.Equal("Invalid customize", (string)bob.Call("/new/character/customize/buy", "GUID", warrior, "CustomizeID", "4902")["err"]);

            bob.Call("/test/reward", "Type", "Cash", "Amount", "300");
            JObject bought = bob.Call("/new/character/customize/buy", "GUID", warrior, "CustomizeID", "4901");
            Assert.True((bool)bought["success"]);
            Assert.Equal(0, (int)bought["Free_cash"]);
            Assert.Contains(4901, bought["OpenCustomizeIDs"].Select(t => (int)t));
        }
    }
}
