using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

/// <summary>
/// Fetches the ids of equipment and avatars the player has gained, for the showroom (salon).
/// </summary>
public class PktMyShowRoom : APIRequest
{
	public PktMyShowRoom() : base()
	{
		uri = "/player/showroom";
	}

	public override void Parse(string json)
	{
        response = JsonConvert.DeserializeObject<JsonMyShowRoomList>(json);
    }

    public JsonMyShowRoomList response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
};
