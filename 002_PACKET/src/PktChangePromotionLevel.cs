/*
 * Carries a character key and a quest id to the promotion-level change path. The constructor only
 * fills uri and param; Parse decodes the reply into response, and HandleResponse ends at once.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections;

public class PktChangePromotionLevel : APIRequest
{
	public JsonChangePromotionLevel response;

	public PktChangePromotionLevel(CharacterKeyType charGUID, int questID) : base() 
    {
		this.uri = "/new/character/changepromotionlevel";
        this.param["CharacterGUID"] = (string)charGUID;
		this.param["QuestID"] = questID.ToString();
    }

    public override void Parse(string json) 
    {
		this.response = JsonConvert.DeserializeObject<JsonChangePromotionLevel>( json );
    }

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
