/*
 * Removes the stone at a given index from one piece of equipment, sending the equipment key as a
 * string and the index as a decimal string.
 */
using System;
using System.Collections;
using Newtonsoft.Json;

public class PktRemoveStone : APIRequest
{
	public JsonRemoveStone response;
	public PktRemoveStone( EquipmentKeyType baseCard, int index )
	{
		this.uri = "/new/equipment/stone/remove";
		this.param["EquipmentGUID"] = (string)baseCard;
		this.param["Index"] = index.ToString();
	}
	
	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonRemoveStone>( json );
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
