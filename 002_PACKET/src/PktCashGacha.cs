/*
 * Sends a gacha id and a draw count as decimal strings to the cash gacha path; the reply is
 * decoded into response, and HandleResponse does nothing.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktCashGacha : APIRequest
{
	public JsonPandoraBoxData response;

	public PktCashGacha(int gachaID, int count)
	{
		this.uri = "/gacha/cash";
		this.param["GachaID"] = gachaID.ToString();
		this.param["Count"] = count.ToString();
	}

	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonPandoraBoxData>( json );
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
