/*
 * Records a floor index for a dark lair, sending both the lair id and the floor as strings; Parse
 * stores the decoded reply.
 */
using System.Collections;
using Newtonsoft.Json;

public class PktDarkLairSaveFloor : APIRequest
{
	public JsonDarkLairSaveFloor response;
	public PktDarkLairSaveFloor(int DarkLairID, int floorIndex)
	{
		this.uri = "/event/darklairquest/savefloor";
		this.param["DarkLairID"] = DarkLairID.ToString();
		this.param["Floor"] = floorIndex.ToString();
	}
	
	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonDarkLairSaveFloor>( json );  
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
