/*
 * Sends a whole equipment set for one character to /new/character/equipset, made up of the
 * character key, the set index and the equipment keys as one comma-separated string. The reply is
 * parsed into JsonEquipSet, the type PktEquipSet and PktUnEquipSet also use.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PktEquipSetAll : APIRequest
{
    public PktEquipSetAll(CharacterKeyType characterGUID, int equipSetIndex, List<EquipmentKeyType> equipItemSet) : base()
    {
        uri = "/new/character/equipset";

        param["GUID"] = characterGUID;
        param["EquipmentSetIndex"] = equipSetIndex.ToString();
        string itemSet = string.Empty;
        // A null list sends an empty string; keys a, b and c become "a,b,c" with no trailing
        // comma.
        if (equipItemSet != null)
        {
            for (int i = 0; i < equipItemSet.Count; i++)
            {
                itemSet += equipItemSet[i];
                if (i != equipItemSet.Count - 1)
                    itemSet += ",";
            }
        }
        param["EquipItemSet"] = itemSet;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonEquipSet>(json);
    }

    public JsonEquipSet response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
};
