/*
 * Sells several storage items at /item/multisell, sending item keys and counts as two separate
 * comma-separated strings, and parses the reply into JsonMultiStorageItem.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PktMultiSellStorageItem : APIRequest
{
	public PktMultiSellStorageItem(List<ItemKeyType> itemIdList, List<int> countList) : base()
	{
		uri = "/item/multisell";

        string tmp = string.Empty;
        if (itemIdList != null)
        {
            for (int i = 0; i < itemIdList.Count; i++)
            {
                tmp += itemIdList[i];
                if (i != itemIdList.Count - 1)
                    tmp += ",";
            }
        }

        param["ItemData"] = tmp;

        // The buffer is reset so that CountData does not begin with the item list. The two lists'
        // lengths are never compared, so the caller keeps them aligned, for example items a,b with
        // counts 2,5.
        tmp = string.Empty;
        if (countList != null)
        {
            for (int i = 0; i < countList.Count; i++)
            {
                tmp += countList[i];
                if (i != countList.Count - 1)
                    tmp += ",";
            }
        }

        param["CountData"] = tmp;
    }

	public override void Parse(string json)
	{
		response = JsonConvert.DeserializeObject<JsonMultiStorageItem>(json);
	}

	public JsonMultiStorageItem response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
};
