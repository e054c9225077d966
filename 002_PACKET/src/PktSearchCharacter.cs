/*
 * Searches characters by a user id and a character class string; the reply goes into the nested
 * Response.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections;

public class PktSearchCharacter	: APIRequest
{
	/// <summary>
	/// Unlike the other search replies, the neighbor list here is read from PlayerDataList, so the
	/// JSON must use that name.
	/// </summary>
	public class Response
    {
        public List<JsonNeighbor> PlayerDataList;
		public bool success;
		public string err;
    }

	public PktSearchCharacter.Response response;

	public PktSearchCharacter(string userID, string characterClass) : base() 
    {
		this.uri = "/new/character/search";
        this.param["UserID"] = userID;
		this.param["CharacterClass"] = characterClass;
    }

    public override void Parse(string json) 
    {
		this.response = JsonConvert.DeserializeObject<PktSearchCharacter.Response>( json );
    }

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
