/*
 * Fetches the event quest list with no parameters; Parse decodes the reply into response, and
 * HandleResponse ends immediately.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktEventQuestList : APIRequest 
{
	public JsonEventQuestData response;
	
	public PktEventQuestList()  
	{  
		this.uri = "/event/eventquest/list";
	}
	
	public override void Parse(string json)  
	{  
		this.response = JsonConvert.DeserializeObject<JsonEventQuestData>( json );  
	}
	
	public override IEnumerator HandleResponse(ApiClient client)  
	{   
		yield break;
	}  
}
