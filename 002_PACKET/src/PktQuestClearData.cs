/*
 * Holds two requests. PktQuestClearData fetches /quest/cleardata with no parameters. PktQuestStart
 * starts a quest at /quest/start with chapter and quest IDs, three comma-separated lists and a
 * participant flag. Each parses its reply into its own type, and neither does work in
 * HandleResponse.
 */
using System.Collections;
using System.Collections.Generic;

using Newtonsoft.Json;

public class PktQuestClearData : APIRequest
{
    public PktQuestClearData() : base()
    {
        uri = "/quest/cleardata";
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonQuestClearData>(json);
    }

    public JsonQuestClearData response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
};



public class PktQuestStart : APIRequest
{
    /// <summary>
    /// IsParticipant defaults to false when callers leave it out.
    /// </summary>
    public PktQuestStart(int chapterID, long questID, List<CharacterKeyType> characterData, List<ItemKeyType> boostItemData, List<string> hardEffectData, bool IsParticipant = false) : base()
    {
        uri = "/quest/start";

		param["ChapterID"] = chapterID.ToString();
		// questID is a long, so values beyond the int range still go out unchanged as decimal
		// text.
		param["QuestID"] = questID.ToString();

        // One buffer is reused for all three lists and reset to empty before each, so no list
        // carries into the next; a null list sends "".
        var characterKeyTypeList = string.Empty;
        if (characterData != null)
        {
            for (int i = 0; i < characterData.Count; i++)
            {
                characterKeyTypeList += characterData[i];
                if (i != characterData.Count - 1)
                    characterKeyTypeList += ",";
            }
        }
        param["CharacterData"] = characterKeyTypeList;

        characterKeyTypeList = string.Empty;
        if (boostItemData != null)
        {
            for (int i = 0; i < boostItemData.Count; i++)
            {
                characterKeyTypeList += boostItemData[i];
                if (i != boostItemData.Count - 1)
                    characterKeyTypeList += ",";
            }
        }
        param["BoostItemData"] = characterKeyTypeList;

        characterKeyTypeList = string.Empty;
        if (hardEffectData != null)
        {
            for (int i = 0; i < hardEffectData.Count; i++)
            {
                characterKeyTypeList += hardEffectData[i];
                if (i != hardEffectData.Count - 1)
                    characterKeyTypeList += ",";
            }
        }

        param["HardEffectData"] = characterKeyTypeList;
		// bool.ToString gives "True" or "False" with a capital first letter, not lowercase
		// JSON-style text.
		param["IsParticipant"] = IsParticipant.ToString();
    }

    public override void Parse(string json)
    {
        response = JsonConvert.DeserializeObject<JsonQuestStart>(json);
    }

    public JsonQuestStart response;

    public override IEnumerator HandleResponse(ApiClient client)
    {
        yield break;
    }
}
