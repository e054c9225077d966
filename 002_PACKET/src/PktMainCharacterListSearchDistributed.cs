/*
 * Searches main characters for one user id or for several. Both constructors write the same
 * UserIDList parameter and path, and the reply lands in the nested Response.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections;

public class PktMainCharacterListSearchDistributed	: APIRequest
{
	public class Response
    {
        public List<JsonNeighbor> NeighborDataList;
		public bool success;
		public string err;
    }

	public PktMainCharacterListSearchDistributed.Response response;

	/// <summary>
	/// A single id is sent as the whole list, the same text the list constructor produces for a
	/// one-item list.
	/// </summary>
	public PktMainCharacterListSearchDistributed(string userID) : base() 
    {
		this.uri = "/search/characterlist";
        this.param["UserIDList"] = userID;
    }

	public PktMainCharacterListSearchDistributed(List<string> userIDList) : base()
	{
		string sendList = string.Empty;
		// Ids are joined with commas only between them, so ["a","b"] becomes "a,b"; an empty list
		// sends an empty string.
		for( int i = 0; i < userIDList.Count ; ++i )
		{
			sendList += userIDList[ i ];
			if( i != userIDList.Count - 1)
				sendList += ",";
		}

		this.uri = "/search/characterlist";
		this.param["UserIDList"] = sendList;
	}

    public override void Parse(string json) 
    {
		this.response = JsonConvert.DeserializeObject<PktMainCharacterListSearchDistributed.Response>( json );
    }

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
