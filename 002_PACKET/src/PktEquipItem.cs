/*
 * Sends an equipment ID, slot index and item ID to /equipment/equipitem as decimal strings and
 * parses the reply into JsonEquipItem. No explicit base() call is written, but C# still runs the
 * parameterless base constructor.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PktEquipItem : APIRequest
{
	public PktEquipItem(int equipID, int slotIndex, int itemID)
	{
		uri = "/equipment/equipitem";
		param["EquipmentID"] = equipID.ToString();
		param["SlotIndex"] = slotIndex.ToString();
		param["ItemID"] = itemID.ToString();
	}

	public override void Parse(string json)
	{
		response = JsonConvert.DeserializeObject<JsonEquipItem>(json);
	}

	public JsonEquipItem response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
};
