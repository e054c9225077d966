/*
 * Builds a request to /player/changenickname carrying the account name, deserializes the reply
 * into JsonChangeNickname, and does no work in HandleResponse.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class ChangeNickname : APIRequest
{
	public ChangeNickname(string AccountName) : base()
	{
		uri = "/player/changenickname";
		param["AccountName"] = AccountName;
	}

	public override void Parse(string json)
	{
		response = JsonConvert.DeserializeObject<JsonChangeNickname>(json);
	}

	public JsonChangeNickname response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
};
