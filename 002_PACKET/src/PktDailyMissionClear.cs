/*
 * Sends one daily mission id string, unchanged, to the daily mission clear path; Parse decodes the
 * reply and HandleResponse does nothing.
 */
using Newtonsoft.Json;
using System.Collections;

public class PktDailyMissionClear : APIRequest
{
	public JsonDailyMissionClearData response;

	public PktDailyMissionClear(string _missionID)
	{
		this.uri = "/dailymission/clear";
		this.param["DailyMissionID"] = _missionID;
	}

	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonDailyMissionClearData>( json );  
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
