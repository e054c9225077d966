/*
 * Builds a request to the achievement-clear path from a list of achievement ids. The ids are
 * joined into one comma-separated parameter, and a copy is kept in achivementIds. Parse fills
 * response from the reply JSON, and HandleResponse ends without doing anything.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktAchievementClear : APIRequest
{
	public JsonDailyMissionClearData response;
	public string rewardItemDesc;
	public bool isTutorialReward = false;
	public List<int> achivementIds = new List<int>();

	public PktAchievementClear(List<int> listAchievementId)
	{
		this.uri = "/achievement/clear";
		string idList = string.Empty;
		// The comma goes only between items, so [3, 7, 12] becomes "3,7,12", and an empty list
		// sends an empty string.
		for (int i = 0; i < listAchievementId.Count ; i++)
		{
			idList += string.Format("{0}", listAchievementId[i]);
			if (i != listAchievementId.Count - 1)
				idList += ",";
		}
		this.achivementIds.AddRange(listAchievementId);
		this.param["Achievements"] = idList;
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
