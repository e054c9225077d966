using Xunit;
namespace Tests.Quest
{
    public class ProbeTmp
    {
        [Fact]
        public void CharacterLoad()
        {
            GameManager gm = GameWorld.OpenWithTables();
            var load = new LoadPlayer();
            load.Parse("{\"GUID\":\"p-1\",\"AccountName\":\"Rin\",\"AccountLevel\":4,\"CharacterData\":[{\"GUID\":\"c-1\",\"Class\":101,\"Level\":1,\"PromotionLevel\":1,\"PartyPos\":0}]}");
            gm.playerData.LoadPlayerData(load.response);
        }
    }
}
