/*
 * Takes no arguments and adds no parameters; it only sets the reset path, and Parse decodes the
 * reply into response.
 */
using System.Collections;
using Newtonsoft.Json;
using System.Collections.Generic;

public class PktDarkLairReset : APIRequest
{
	public JsonDarkLairReset response;
	public PktDarkLairReset()
	{
		this.uri = "/event/darklairquest/reset";
	}
	
	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonDarkLairReset>( json );  
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
