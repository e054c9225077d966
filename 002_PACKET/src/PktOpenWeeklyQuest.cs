/*
 * Opens a weekly quest chapter by its id string and decodes the reply into the nested Response.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

public class PktOpenWeeklyQuest : APIRequest
{ 
	/// <summary>
	/// Json.NET fills Gold, Cash and Free_cash as integers, plus the weekly quest list, from
	/// matching JSON names.
	/// </summary>
	public class Response
    {
		public int Gold;
		public int Cash;
		public int Free_cash;
		public List<JsonWeeklyQuest> WeeklyQuest;
    }
	public PktOpenWeeklyQuest.Response response;
	public PktOpenWeeklyQuest(string chapterID)  
	{  
		this.uri = "/event/weeklyquest/open";
		this.param["ChapterID"] = chapterID;
	}
	
	public override void Parse(string json)  
	{   
		this.response = JsonConvert.DeserializeObject<PktOpenWeeklyQuest.Response>( json );  
	}
	
	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
