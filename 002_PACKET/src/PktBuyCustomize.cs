/*
 * Buys customizing entries for one character at /new/character/customize/buy, sending the
 * character key and the chosen entries' uniqueId values, and parses the reply into
 * JsonBuyCustomize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class PktBuyCustomize : APIRequest
{
    public PktBuyCustomize(CharacterKeyType characterGUID, List<CharacterCustomizingData> listBuyCustomize) : base()
    {
        uri = "/new/character/customize/buy";

        param["GUID"] = characterGUID;

        // 쉼표로 구분해서 보낸다
        string customizeID = string.Empty;
        // The list is read without a null check, so listBuyCustomize must not be null; entries
        // with uniqueId 3 and 5 give "3,5", and an empty list sends "".
        for (var i = 0; i < listBuyCustomize.Count; i++)
        {
            customizeID += listBuyCustomize[i].uniqueId;

            if (i < listBuyCustomize.Count - 1)
            {
                customizeID += ",";
            }
        }
        param["CustomizeID"] = customizeID;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonBuyCustomize>(json);
    }

    public JsonBuyCustomize response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}
