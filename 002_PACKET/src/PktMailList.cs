/*
 * Fetches the mail list with no parameters and stores the decoded reply in response.
 */
using Newtonsoft.Json;
using System.Collections;

public class PktMailList : APIRequest
{
	public JsonMailList response;

	public PktMailList()
	{
		this.uri = "/mail/list";
	}

	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonMailList>( json );  
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
