/*
 * Claims the clear reward for one dark lair id, passed as a string parameter; Parse fills response
 * and HandleResponse finishes without work.
 */
using System.Collections;
using Newtonsoft.Json;

public class PktDarkLairReceiveClearReward : APIRequest
{
	public JsonDarkLairReceiveClearReward response;
	public PktDarkLairReceiveClearReward(int DarkLairID)
	{
		this.uri = "/event/darklairquest/receiveclearreward";
		this.param["DarkLairID"] = DarkLairID.ToString();
	}
	
	public override void Parse( string json )
	{
		this.response = JsonConvert.DeserializeObject<JsonDarkLairReceiveClearReward>( json );  
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
