/*
 * Tiers up one equipment at /new/equipment/tierup, where the ID is a long sent as decimal text
 * rather than the key type GradeUP and LevelUP take, and parses the reply into JsonTierUP.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class TierUP : APIRequest
{
    public TierUP(long baseCard) : base()
    {
        uri = "/new/equipment/tierup";

        param["EquipmentGUID"] = baseCard.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonTierUP>(json);
    }

    public JsonTierUP response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
};
