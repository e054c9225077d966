/*
 * Crafts equipment at /new/equipment/make from a category, group and make ID plus a list of
 * material equipments, and parses the reply into JsonEquipMake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class PktEquipMake : APIRequest
{
    public PktEquipMake(EquipMakeCategory category, int groupID, int makeId, List<EquipmentKeyType> materialEquipmentID) : base()
    {
        uri = "/new/equipment/make";
        // Enum ToString sends the member's name, not its number, unlike the integer cast used for
        // the class in PktCreateCharacter.
        param["Category"] = category.ToString();
        param["GroupID"] = groupID.ToString();
        param["MakeID"] = makeId.ToString();

        // Materials are joined with commas and no trailing one; a null or empty list sends "".
        string materialList = string.Empty;
        if (materialEquipmentID != null)
        {
            for (int i = 0; i < materialEquipmentID.Count; i++)
            {
                materialList += materialEquipmentID[i];
                if (i != materialEquipmentID.Count - 1)
                    materialList += ",";
            }
        }
        param["MaterialEquipmentID"] = materialList.ToString();


    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonEquipMake>(json);
    }

    public JsonEquipMake response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
};
