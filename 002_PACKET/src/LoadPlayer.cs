/*
 * Requests /player/load with no parameters and deserializes the reply into MyData, the same shape
 * CreatePlayer receives.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class LoadPlayer : APIRequest
{
	public LoadPlayer() : base()
	{
		uri = "/player/load";
	}

	public override void Parse(string json)
	{
        response = JsonConvert.DeserializeObject<MyData>(json);
    }

	public MyData response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
};
