/*
 * Sells several avatars at /avatar/multisell by joining the given ID strings with commas into
 * AvatarData, and parses the reply into JsonMultiAvatarItem.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PktSellAvatars : APIRequest
{
    public PktSellAvatars(List<string> itemIdList) : base()
    {
        uri = "/avatar/multisell";

        string itemlist = string.Empty;
        // IDs are appended unchanged, so "x" and "y" give "x,y"; a null or empty list sends an
        // empty string.
        if (itemIdList != null)
        {
            for (int i = 0; i < itemIdList.Count; i++)
            {
                itemlist += itemIdList[i];
                if (i != itemIdList.Count - 1)
                    itemlist += ",";
            }
        }
        param["AvatarData"] = itemlist;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonMultiAvatarItem>(json);
    }

    public JsonMultiAvatarItem response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
};
