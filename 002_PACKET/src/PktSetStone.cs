/*
 * Sets stones on one equipment item by sending the equipment key and four stone keys, each cast to
 * a string under its own numbered parameter; Parse decodes the reply into response.
 */
using System.Collections;
using Newtonsoft.Json;

public class PktSetStone : APIRequest
{
	public JsonSetStone response;
	public PktSetStone( EquipmentKeyType baseCard, ItemKeyType StoneGUID1, ItemKeyType StoneGUID2, ItemKeyType StoneGUID3, ItemKeyType StoneGUID4 )
	{
		this.uri = "/new/equipment/stone/set";
		this.param["EquipmentGUID"] = (string)baseCard;
		this.param["StoneGUID1"] = (string)StoneGUID1;
		this.param["StoneGUID2"] = (string)StoneGUID2;
		this.param["StoneGUID3"] = (string)StoneGUID3;
		this.param["StoneGUID4"] = (string)StoneGUID4;
	}
	
	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonSetStone>( json );
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
