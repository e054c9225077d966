/*
 * Receives one mail item, identified by a mail id string passed straight through; Parse decodes
 * the reply.
 */
using System.Collections;
using Newtonsoft.Json;

public class PktMailReceive : APIRequest
{
	public JsonMailReceive response;

	public PktMailReceive(string mailID)
	{
		this.uri = "/mail/receive";
		this.param["MailID"] = mailID;
	}

	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonMailReceive>( json );  
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
