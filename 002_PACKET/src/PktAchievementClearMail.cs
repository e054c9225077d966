/*
 * Sends one achievement id, as a decimal string, to the achievement mail-clear path and decodes
 * the reply into response. HandleResponse yields nothing.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktAchievementClearMail : APIRequest
{
	public JsonTutorialRewardMail response;
	public string rewardItemDesc;

	public PktAchievementClearMail(int achievementId)
	{
		this.uri = "/achievement/clear/mail";
		this.param["Achievements"] = achievementId.ToString();
	}

	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonTutorialRewardMail>( json );  
	}

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
