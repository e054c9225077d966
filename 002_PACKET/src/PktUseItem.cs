/*
 * Uses an item during a running quest, sending the chapter, quest, quest key, item id and count,
 * with numbers as decimal strings and the key as given. Parse stores the decoded reply.
 */
using Newtonsoft.Json;
using System.Collections;

public class PktUseItem : APIRequest
{
	public JsonUseItem response;
	public PktUseItem(int ChapterID, int QuestID, string QuestKey, int ItemID, int Count)
	{
		this.uri = "/quest/useitem";
		this.param["ChapterID"]	= ChapterID.ToString();
		this.param["QuestID"]	= QuestID.ToString();
		this.param["QuestKey"]	= QuestKey;
		this.param["ItemID"]	= ItemID.ToString();
		this.param["Count"]		= Count.ToString();
	}
	
	public override void Parse(string json)
	{
		this.response = JsonConvert.DeserializeObject<JsonUseItem>( json );
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
