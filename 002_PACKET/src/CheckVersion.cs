/*
 * Sends the client version to /meta/check and reads back a Response holding the server's client
 * version, a redirect URL and a list of kind and version pairs.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class CheckVersion : APIRequest
{
	public CheckVersion(string apiVersion) : base()
	{
		uri = "/meta/check";
		param["ClientVersion"] = apiVersion;
	}

	public override void Parse(string json)
	{
        response = JsonConvert.DeserializeObject<Response>(json);
	}

	public Response response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}

    /// <summary>
    /// One entry of AssetVersionData, filled from the reply's JSON by field name.
    /// </summary>
    public class VersionInfo
    {
        public string kind;
        public string version;
    }

    public class Response
    {
        public string ClientVersion;
        public string RedirectUrl;
        public List<VersionInfo> AssetVersionData;
    }
};
