using System.Linq;
using Newtonsoft.Json.Linq;
using Tests.Start;
using Xunit;

namespace Tests.Items
{
    // The jewel mix's rule, as the game's client sends it (/new/item/stone/composite; no window of the game opens
    // WindowJewelMix): JewelMixTable's great ruby takes two rubies and 300 gold; without them it is refused.
    public class JewelMixTests : VillageTest
    {
        [Fact]
        public void TwoRubiesMixIntoAGreatRuby()
        {
            var dana = new OtherPlayer(_s.ServerPort, "dana", "Dana");
            dana.AddCharacter(101, "Dora", 100, 100);
            Assert.False((bool)dana.Call("/new/item/stone/composite", "JewelType", "8512")["success"]);

            JObject load = dana.Call("/player/load");
            string piece = (string)load["EquipmentData"][0]["_guid"];
            dana.Call("/new/equipment/break", "EquipmentGUID", piece); // two rubies
            int gold = (int)dana.Call("/player/load")["Gold"];
            JObject mix = dana.Call("/new/item/stone/composite", "JewelType", "8512");
            Assert.True((bool)mix["success"]);
            Assert.Equal(gold - 300, (int)mix["Gold"]);
            Assert.Equal(1, (int)mix["UpdateItemList"].Single(i => (int)i["ItemID"] == 8512)["ItemCount"]);
            Assert.Equal(0, (int)mix["UpdateItemList"].Single(i => (int)i["ItemID"] == 8511)["ItemCount"]);
        }
    }
}
