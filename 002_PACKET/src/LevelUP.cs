/*
 * Levels up one base equipment at /new/equipment/levelup, sends the consumed equipments as one
 * comma-separated string under IngredientEquipments, and parses the reply into JsonLevelUP.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class LevelUP : APIRequest
{
    public LevelUP(EquipmentKeyType baseCard, List<EquipmentKeyType> expCardList) : base()
    {
        uri = "/new/equipment/levelup";

        param["EquipmentGUID"] = baseCard;
        // Each key's ToString text is appended, with a comma between entries but none after the
        // last, so keys printing as 7, 8 and 9 give "7,8,9"; a null or empty list sends "".
        string tmp = string.Empty;
        if (expCardList != null)
        {
            for (int i = 0; i < expCardList.Count; i++)
            {
                tmp += expCardList[i];
                if (i != expCardList.Count - 1)
                    tmp += ",";
            }
        }
        param["IngredientEquipments"] = tmp;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonLevelUP>(json);
    }

    public JsonLevelUP response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
};
