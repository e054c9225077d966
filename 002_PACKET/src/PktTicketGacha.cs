/*
 * Draws from the gacha with a ticket, sending the ticket id and count as strings; the reply is
 * decoded into the same type as the cash gacha uses.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktTicketGacha : APIRequest
{
	public JsonPandoraBoxData response;

	public PktTicketGacha(int ticketID, int count)
	{
		this.uri = "/gacha/ticket";
		this.param["TicketID"] = ticketID.ToString();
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
