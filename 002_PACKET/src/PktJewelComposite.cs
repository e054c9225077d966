/*
 * Sends a jewel type number, as a string, to the stone composite path and decodes the reply into
 * response.
 */
using System.Collections;
using Newtonsoft.Json;

public class PktJewelComposite : APIRequest
{
	public JsonJewelComposite response;
	public PktJewelComposite( int jewelType)
	{
		this.uri = "/new/item/stone/composite";
		this.param["JewelType"] = jewelType.ToString();
	}
	
	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonJewelComposite>( json );
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
