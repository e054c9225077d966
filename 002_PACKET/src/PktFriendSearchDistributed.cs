/*
 * Looks up players by a friend code string and decodes the reply into the nested Response.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections;

public class PktFriendSearchDistributed	: APIRequest
{
	/// <summary>
	/// These fields mirror the reply JSON: a list of neighbor records, a success flag and an error
	/// string, each read by Json.NET by name.
	/// </summary>
	public class Response
    {
        public List<JsonNeighbor> NeighborDataList;
		public bool success;
		public string err;
    }

	public PktFriendSearchDistributed.Response response;

	public PktFriendSearchDistributed(string friendCode) : base() 
    {
		this.uri = "/search/friend";
		this.param ["FriendCode"] = friendCode;
    }

    public override void Parse(string json) 
    {
		this.response = JsonConvert.DeserializeObject<PktFriendSearchDistributed.Response>( json );
    }

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
