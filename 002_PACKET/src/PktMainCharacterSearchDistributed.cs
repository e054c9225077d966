/*
 * Looks up the main character of one user id. Json.NET decodes the reply into the nested Response,
 * which holds neighbor data, a success flag and an error string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections;

public class PktMainCharacterSearchDistributed	: APIRequest
{
	public class Response
    {
        public List<JsonNeighbor> NeighborDataList;
		public bool success;
		public string err;
    }

	public PktMainCharacterSearchDistributed.Response response;

	public PktMainCharacterSearchDistributed(string userID) : base() 
    {
		this.uri = "/search/character/main";
        this.param["UserID"] = userID;
    }

    public override void Parse(string json) 
    {
		this.response = JsonConvert.DeserializeObject<PktMainCharacterSearchDistributed.Response>( json );
    }

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
