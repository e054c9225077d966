/*
 * Sends a list of final daily mission ids to the final-clear path and decodes the reply into
 * response.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktDailyFinalMissionClear : APIRequest
{
	public JsonDailyFinalMissionClearData response;

	public PktDailyFinalMissionClear(List<int> listMissionID)
	{
		this.uri = "/dailymission/finalclear";
		string idList = string.Empty;
		// Each id gets a "final_" prefix and commas go only between entries, so [2, 5] becomes
		// "final_2,final_5"; an empty list sends an empty string.
		for (int i = 0; i < listMissionID.Count ; i++)
		{
			idList += string.Format("final_{0}", listMissionID[i]);
			if (i != listMissionID.Count - 1)
				idList += ",";
		}

		this.param["FinalMissionIDs"] = idList;
	}

	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonDailyFinalMissionClearData>( json );
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
