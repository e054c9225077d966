/*
 * Joins the given equipment ID strings with commas, with no trailing comma, into EquipmentData for
 * /new/equipment/multisell and parses the reply into JsonMultiEquipItem; a null or empty list
 * sends "".
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PktSellEquipments : APIRequest
{
	public PktSellEquipments(List<string> itemIdList) : base()
	{
		uri = "/new/equipment/multisell";

		string itemlist = string.Empty;
		if (itemIdList != null)
		{
			for (int i = 0; i < itemIdList.Count; i++)
			{
				itemlist += itemIdList[i];
				if (i != itemIdList.Count - 1)
					itemlist += ",";
			}
		}
		param["EquipmentData"] = itemlist;
	}

	public override void Parse(string json)
	{
		response = JsonConvert.DeserializeObject<JsonMultiEquipItem>(json);
	}

	public JsonMultiEquipItem response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
};
