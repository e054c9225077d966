/*
 * Sets a new account name at /player/updatenickname along with a UseItem flag sent as "True" or
 * "False", and parses the reply into JsonUpdateNickname.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class UpdateNickname : APIRequest
{
	public UpdateNickname(string AccountName, bool useItem) : base()
	{
		uri = "/player/updatenickname";
		param["AccountName"] = AccountName;
		param["UseItem"] = useItem.ToString();
	}

	public override void Parse(string json)
	{
        response = JsonConvert.DeserializeObject<JsonUpdateNickname>(json);
    }

	public JsonUpdateNickname response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
};
