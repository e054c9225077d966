/*
 * Queries /version for a given server type and parses the reply into JsonVersionInfo, which
 * carries server state, version bounds, patch entries and service URLs. The host is not sent as a
 * parameter; it is kept in hostURL on the request.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class PktVersionInfo : APIRequest
{
	public PktVersionInfo(string host, string servertype) : base()
	{
		uri = "/version";
		param["server"] = servertype;
		hostURL = host;
	}

	public override void Parse(string json)
	{
        response = JsonConvert.DeserializeObject<JsonVersionInfo>(json);
	}

	public string hostURL;
	public JsonVersionInfo response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
	
	public class JsonPatchURL
	{
		public int version;
		public string revision;
	};
	
	/// <summary>
	/// Field names match the reply's snake_case JSON keys, so a renamed field is no longer filled
	/// and keeps its default value.
	/// </summary>
	public class JsonVersionInfo
	{
		public int server_state;
		public string service_message;
		public int version_min;
		public int version_current;
		public int version_review;

		public List<JsonPatchURL> patch_url;
		public string game_server;
		public string chat_server;
		public string relay_server;
		public string notice_url;
		public string faq_url;
		public string site_url;
		public string player_url;
		public string android_store_url;
		public string apple_store_url;
	}
};
