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

        // The window (pushed by its type) sends the chosen look by its table ids when it is confirmed.
        [Fact]
        public void TheChosenLookIsSent()
        {
            const string Window = "Screen2D/WindowList/WindowCustomizeR/";
            ToVillageWithWarrior();
            WindowManager.instance.PushWindow<WindowCustomizeR>();
            _s.Frames(10);
            UICamera.Tap(Player.Program.Find(Window + "hairColorGrid").transform.GetChild(0).gameObject);
            _s.Tap(Window + "customizeOKButton");
            _s.Frames(10);
            _s.Tap("Screen2D/PopupList/PopupYesNo/button1");
            Assert.True(_s.FramesUntil(() => _s.ServerLog.ToString().Contains("/new/character/decorate {\"GUID\":"), 600));
            Assert.Contains("\"CustomizeIDs\":\"1,2,102,0,0\"} -> {\"GUID\"", _s.ServerLog.ToString());
        }
    }
}
