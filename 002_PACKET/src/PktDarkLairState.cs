/*
 * Uploads a save string built by the caller, unchanged, under DarkLairState to the player save
 * path; the reply is decoded into response.
 */
using System.Collections;
using Newtonsoft.Json;

public class PktDarkLairState : APIRequest
{
	public JsonDarkLairState response;
	public PktDarkLairState(string saveData)
	{
		this.uri = "/player/savedarklairstate";
		this.param["DarkLairState"] = saveData;
	}
	
	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonDarkLairState>( json );  
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
