/*
 * Request packets for the mini game: one reads its state with no parameters, and the other reports
 * a finished step and whether it succeeded. Each constructor sets the endpoint, Parse fills the
 * typed response field from the reply JSON, and HandleResponse does nothing.
 */
using UnityEngine;
using System.Collections;

public class PktGetMiniGameState : APIRequest
{
    public JsonMiniGameState response;
    public PktGetMiniGameState()
    {
        this.uri = "/player/getminigamestate";
    }
    public override void Parse(string json)
    {
        this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonMiniGameState>(json);
    }
    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}

public class PktCompleteMiniGame : APIRequest
{
    public JsonCompleteMiniGame response;
    public PktCompleteMiniGame(int completeStep, bool success)
    {
        this.uri = "/player/completeminigame";
        this.param["CompleteStep"] = completeStep.ToString();
        // bool.ToString sends "True" or "False" with a capital first letter, not the lowercase
        // form JSON uses.
        this.param["SuccessMiniGame"] = success.ToString();
    }

    public override void Parse(string json)
    {
        this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonCompleteMiniGame>(json);
    }

    public override IEnumerator HandleResponse(ApiClient client)
    {
		yield break;
	}

}
