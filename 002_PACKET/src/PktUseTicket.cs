/*
 * Request packet that uses a ticket item: item ID, count and unique ID go out as decimal strings.
 * Parse fills the typed response, and HandleResponse does nothing.
 */
using UnityEngine;
using System.Collections;

public class PktUseTicket : APIRequest
{
	public JsonUseTicket response;

	public PktUseTicket(int etcItemId, int count, int uniqueID)
	{
		this.uri = "/new/item/useticket";
		this.param["ItemID"] = etcItemId.ToString();
		this.param["Count"] = count.ToString();
		this.param["UniqueID"] = uniqueID.ToString();
	}

	public override void Parse(string json)
	{
		this.response = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonUseTicket>(json);
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
