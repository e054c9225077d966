/*
 * Clears one event achievement by sending the event id and the event achievement id as strings;
 * the reply is decoded as a clear-reward object into response.
 */
using System.Collections;
using Newtonsoft.Json;

public class PktEventInfoClear : APIRequest
{
	public JsonEventReceiveClearReward response;
	public PktEventInfoClear(int eventUniqueId, int eventAchievementUniqueId)
	{
		this.uri = "/event/eventinfo/clear";
		this.param["EventID"] = eventUniqueId.ToString();
		this.param["EventAchievementID"] = eventAchievementUniqueId.ToString();
	}
	
	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonEventReceiveClearReward>( json );  
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
