/*
 * Requests /player/create with the device type under the key Platform and deserializes the reply
 * into MyData, the same type LoadPlayer fills.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class CreatePlayer : APIRequest
{
	public CreatePlayer(string DeviceType) : base()
	{
		uri = "/player/create";
		param["Platform"] = DeviceType;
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
