/*
 * Asks /item/create to make one item by its integer ID, sent as decimal text, and deserializes the
 * reply into JsonMakeStorageItem.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PktMakeStorageItem : APIRequest
{
	public PktMakeStorageItem(int itemID)
	{
		uri = "/item/create";
		param["ItemID"] = itemID.ToString();
	}

	public override void Parse(string json)
	{
		response = JsonConvert.DeserializeObject<JsonMakeStorageItem>(json);
	}

	public JsonMakeStorageItem response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
};
