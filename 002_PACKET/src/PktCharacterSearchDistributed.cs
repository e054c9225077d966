/*
 * Searches for a character by a user id and a character key string, and decodes the reply into the
 * nested Response type.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections;

public class PktCharacterSearchDistributed	: APIRequest
{
	/// <summary>
	/// Json.NET maps NeighborDataList, success and err by name, so renaming a field breaks the
	/// mapping unless the JSON changes too.
	/// </summary>
	public class Response
    {
        public List<JsonNeighbor> NeighborDataList;
		public bool success;
		public string err;
    }

	public PktCharacterSearchDistributed.Response response;

	public PktCharacterSearchDistributed(string userID, string characterGUID) : base() 
    {
		this.uri = "/search/character";
        this.param["UserID"] = userID;
		this.param["CharacterGUID"] = characterGUID;
    }

    public override void Parse(string json) 
    {
		this.response = JsonConvert.DeserializeObject<PktCharacterSearchDistributed.Response>( json );
    }

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
