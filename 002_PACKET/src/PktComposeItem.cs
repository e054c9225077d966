/*
 * Asks for a material item to be composed a given number of times, sending the item id and the
 * count as strings; Parse stores the reply.
 */
using System.Collections;
using Newtonsoft.Json;

public class PktComposeItem : APIRequest
{
	public JsonComposeItem response;
	public PktComposeItem(int itemID, int count)
	{
		this.uri = "/new/item/compose";
		this.param["MaterialItemID"] = itemID.ToString();
		this.param["Times"] = count.ToString();
	}
	
	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonComposeItem>( json );
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
