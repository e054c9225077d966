/*
 * Creates a character at /character/create from a CharacterData by flattening its name, class,
 * colors, hair values and prefab names into string parameters, and parses the reply into
 * JsonCharacter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Newtonsoft.Json;

public class PktCreateCharacter : APIRequest
{
	public PktCreateCharacter(CharacterData data) : base()
	{
		uri = "/character/create";

		param["GUID"] = data.guid;
		param["CharacterName"] = data.name;
		// The class enum is sent as its integer value, not its name.
		param["Class"] = ((int)data.classType).ToString();
        // ToHtmlStringRGBA returns eight hex digits with alpha last and no leading #, so the # is
        // added here; opaque red becomes "#FF0000FF".
        param["EyeColor"] = string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(data.eyeColor));
        param["HairColor1"] = string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(data.hairColor1));
        param["HairColor2"] = string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(data.hairColor2));
        param["HairColor3"] = string.Format("#{0}", ColorUtility.ToHtmlStringRGBA(data.hairColor3));
        // Floats are formatted with the invariant culture, so the decimal separator is the same on
        // every device.
        param["HairShininess"] = data.hairShininess.ToString(CultureInfo.InvariantCulture);
        param["HairIntensity"] = data.hairIntensity.ToString(CultureInfo.InvariantCulture);
        param["FaceType"] = data.facePrefab;
        param["HairType"] = data.hairPrefab;
	}

	public override void Parse(string json)
	{
		response = JsonConvert.DeserializeObject<JsonCharacter>(json);
	}

	public JsonCharacter response;

	public override IEnumerator HandleResponse(ApiClient client)
	{
		yield break;
	}
}
