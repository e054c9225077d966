/*
 * Requests a skill purchase for one character, passing the character key cast to a string and the
 * skill id; Parse stores the decoded reply.
 */
using Newtonsoft.Json;
using System.Collections;

public class PktBuySkill : APIRequest
{
	public JsonBuySkill response;

	public PktBuySkill(CharacterKeyType GUID, int skillID)
	{
		this.uri = "/skill/buy";
		this.param["GUID"]		= (string)GUID;
		this.param["SkillID"]	= skillID.ToString();
	}


	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonBuySkill>( json );  
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
