/*
 * Requests /player/ap with no parameters and deserializes the reply into JsonPlayerAP;
 * HandleResponse ends at once.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class PktPlayerAP : APIRequest
{
	public PktPlayerAP() : base()
	{
		uri = "/player/ap";
	}

	public override void Parse(string json)
	{
        response = JsonConvert.DeserializeObject<JsonPlayerAP>(json);
    }

    public JsonPlayerAP response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
};
