/*
 * Raises an equipment's rarity at /new/equipment/rarityup by sending its key, a Protect number and
 * ingredient IDs, and parses the reply into JsonRarityUP.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class RarityUP : APIRequest
{
    public RarityUP(EquipmentKeyType baseCard, List<int> ingredientList, int Protect) : base()
    {
        uri = "/new/equipment/rarityup";

        param["EquipmentGUID"] = baseCard;
        param["Protect"] = Protect.ToString();
        // Ingredients here are ints joined as decimal text, so 4 and 9 give "4,9"; a null or empty
        // list sends "".
        string tmp = string.Empty;
        if (ingredientList != null)
        {
            for (int i = 0; i < ingredientList.Count; i++)
            {
                tmp += ingredientList[i].ToString();
                if (i != ingredientList.Count - 1)
                    tmp += ",";
            }
        }
        param["IngredientEquipments"] = tmp;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonRarityUP>(json);
    }

    public JsonRarityUP response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
};
