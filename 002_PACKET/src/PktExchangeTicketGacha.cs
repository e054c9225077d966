/*
 * Sends a ticket id and a count as strings to the gacha ticket exchange path; Parse stores the
 * reply in response.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktExchangeTicketGacha : APIRequest
{
	public JsonExchangeTicketGacha response;

	public PktExchangeTicketGacha(int ticketID, int count)
	{
		this.uri = "/gacha/exchangeticket";
		this.param["TicketID"] = ticketID.ToString();
		this.param["Count"] = count.ToString();
	}

	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonExchangeTicketGacha>( json );
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
