/*
 * Asks to receive all mail at once; no parameters are set, and Parse decodes the reply into
 * response.
 */
using System.Collections;
using Newtonsoft.Json;

public class PktMailAllReceive : APIRequest
{
	public JsonMailAllReceive response;

	public PktMailAllReceive()
	{
		this.uri = "/mail/receive/all";
	}

	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonMailAllReceive>( json );  
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
