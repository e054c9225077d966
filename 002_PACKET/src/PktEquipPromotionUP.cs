/*
 * Promotes equipment at /new/equipment/promotion by sending the single given key as
 * MaterialEquipmentID, with no other parameters, and parses the reply into JsonEquipPromotionUP.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class PktEquipPromotionUP : APIRequest
{

    public PktEquipPromotionUP(EquipmentKeyType baseCard) : base()
    {
        uri = "/new/equipment/promotion";

        param["MaterialEquipmentID"] = baseCard;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonEquipPromotionUP>(json);

    }

    public JsonEquipPromotionUP response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
};
