/*
 * Loads neighbor data for one friend id or for a list of them. Both constructors fill FriendIDList
 * for the same path, and Parse decodes the reply into the nested Response.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections;

public class PktNeighborLoad : APIRequest
{
	public class Response
	{
		public List<JsonNeighbor> NeighborDataList;
    }
	public PktNeighborLoad.Response response;

	/// <summary>
	/// With no argument, FriendIDList is sent as an empty string.
	/// </summary>
	public PktNeighborLoad (string inFriendID = "")
    {
		this.uri = "/new/neighbor/load";
		this.param["FriendIDList"] = inFriendID;
    }

	public PktNeighborLoad (System.Collections.Generic.List<string> inFriendIdList)
	{
		string sendList = string.Empty;
		// Commas go only between ids, so ["x","y","z"] becomes "x,y,z", and an empty list gives an
		// empty string.
		for (int i = 0; i < inFriendIdList.Count ; i++) 
		{
			sendList += inFriendIdList[i];
			if( i != inFriendIdList.Count - 1 )
				sendList += ",";
		}

		this.uri = "/new/neighbor/load";
		this.param["FriendIDList"] = sendList;
	}

	void PacketSetting(System.Collections.Generic.List<string> inFriendList)
	{
	}

    public override void Parse(string json)
    {
		this.response = JsonConvert.DeserializeObject<PktNeighborLoad.Response>( json );
    }

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
