/*
 * Asks /new/equipment/gradeup to upgrade one equipment, given by its key, and parses the reply
 * into JsonGradeUP.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class GradeUP : APIRequest
{
    public GradeUP(EquipmentKeyType baseCard, int useJelly) : base()
    {
        uri = "/new/equipment/gradeup";

        param["EquipmentGUID"] = baseCard;
        // The jelly count travels as decimal text, so 3 is sent as "3".
        param["UseJelly"] = useJelly.ToString();       
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonGradeUP>(json);
    }

    public JsonGradeUP response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
};
