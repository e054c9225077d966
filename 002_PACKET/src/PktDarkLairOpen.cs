/*
 * Opens a dark lair entry by its numeric id, sent as a decimal string; the reply is decoded into
 * response with Json.NET.
 */
using System.Collections;
using Newtonsoft.Json;

public class PktDarkLairOpen : APIRequest
{
	public JsonDarkLairOpen response;
	public PktDarkLairOpen(int DarkLairID)
	{
		this.uri = "/event/darklairquest/open";
		this.param["DarkLairID"] = DarkLairID.ToString();
	}
	
	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonDarkLairOpen>( json );  
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
