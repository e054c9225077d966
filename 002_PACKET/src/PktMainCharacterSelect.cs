/*
 * Selects a character as leader by sending its key, cast to a string, under GUID; Parse decodes
 * the reply into response.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections;

public class PktMainCharacterSelect : APIRequest
{
	public JsonMainCharacter response;

	public PktMainCharacterSelect(CharacterKeyType inGUID) : base() 
    {
		this.uri = "/new/character/selectleader";
        this.param["GUID"] = (string)inGUID;
    }

    public override void Parse(string json) 
    {
		this.response = JsonConvert.DeserializeObject<JsonMainCharacter>( json );
    }

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
