/*
 * Resets a character's skills by sending its key, cast to a string, as CharacterGUID; the reply is
 * decoded into response.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktSkillReset : APIRequest
{
	public JsonSkillReset response;

	public PktSkillReset(CharacterKeyType GUID)
	{
		this.uri = "/skill/reset";
		this.param["CharacterGUID"] = (string)GUID;
	}

	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonSkillReset>( json );  
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
