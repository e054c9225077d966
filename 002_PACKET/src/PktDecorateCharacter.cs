/*
 * Applies five customizing choices to an existing character at /new/character/decorate and parses
 * the updated character from the reply into JsonCharacter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class PktDecorateCharacter : APIRequest
{
    public PktDecorateCharacter(CharacterData data, int hairUniqueId, int hairColorUniqueId, int eyeColorUniqueId, int eyesFormUniqueId, int makeupUniqueId) : base()
    {
        uri = "/new/character/decorate";

        param["GUID"] = data.guid;

        // The five IDs are always joined in this fixed order (hair, hair color, eye color, eye
        // form, makeup), so only their position tells them apart; 10, 20, 30, 40 and 50 give
        // "10,20,30,40,50".
        string customizingUniqueIDs = hairUniqueId.ToString();
        customizingUniqueIDs += ",";
        customizingUniqueIDs += hairColorUniqueId.ToString();
        customizingUniqueIDs += ",";
        customizingUniqueIDs += eyeColorUniqueId.ToString();
        customizingUniqueIDs += ",";
        customizingUniqueIDs += eyesFormUniqueId.ToString();
        customizingUniqueIDs += ",";
        customizingUniqueIDs += makeupUniqueId.ToString();

        param["CustomizeIDs"] = customizingUniqueIDs;
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonCharacter>(json);
    }

    public JsonCharacter response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}
