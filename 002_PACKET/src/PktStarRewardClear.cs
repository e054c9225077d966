/*
 * Claims a star reward by its id string, passed through unchanged; Parse decodes the reply, and
 * HandleResponse does nothing.
 */
using Newtonsoft.Json;
using System.Collections;

public class PktStarRewardClear : APIRequest
{
	public JsonStarRewardData response;

	public PktStarRewardClear(string _starRewardID)
	{
		this.uri = "/starreward/clear";
		this.param["StarRewardID"] = _starRewardID;
	}
	
	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonStarRewardData>( json );  
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
