/*
 * Fetches the nest quest list with no parameters; Parse decodes the reply into response, and
 * HandleResponse yields nothing.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktNestQuestList : APIRequest 
{
	public JsonNestQuestData response;

	public PktNestQuestList()  
	{  
		this.uri = "/event/nestquest/list";
	}

	public override void Parse(string json)  
	{  
		this.response = JsonConvert.DeserializeObject<JsonNestQuestData>( json );  
	}

	public override IEnumerator HandleResponse(ApiClient client)  
	{   
		yield break;
	}  
}
