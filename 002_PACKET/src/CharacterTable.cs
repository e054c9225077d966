using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The playable classes, one row each: class id, name, sort, open flag, attack type, voice, face,
/// default equipment ids ('|' separated, by slot), the five class ratings, difficulty and info text.
/// </summary>
public class CharacterTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/CharacterTable";

    private Dictionary<CharacterClassType, CharacterCreateData> _characterCreateDataList = new Dictionary<CharacterClassType, CharacterCreateData>();

    public Dictionary<CharacterClassType, CharacterCreateData> characterCreateDataList
    {
        get { return _characterCreateDataList; }
    }

    public override void LoadTable()
    {
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseCharacterCreateData);
    }

    public override IEnumerator LoadTableAsync()
    {
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseCharacterCreateData);
    }

    private void ParseCharacterCreateData(string[] data)
    {
        CharacterCreateData createData = new CharacterCreateData();
        if (ParseLine(data, createData,
                        new DataFieldDesc("classType"),
                        new DataFieldDesc("className"),
                        new DataFieldDesc("sortIndex"),
                        new DataFieldDesc("isCharOpen"),
                        new DataFieldDesc("attackAttrType"),
                        new DataFieldDesc("selectedVoice"),
                        new DataFieldDesc("facePrefab"),
                        new DataFieldDesc("defaultParts"),
                        new DataFieldDesc("classAttack"),
                        new DataFieldDesc("classDefence"),
                        new DataFieldDesc("classAssistant"),
                        new DataFieldDesc("classPartsbreak"),
                        new DataFieldDesc("classStunbreak"),
                        new DataFieldDesc("classDifficulty"),
                        new DataFieldDesc("characterInfoStringId")) == true)
        {
            _characterCreateDataList[createData.classType] = createData;
        }
    }

    /// <summary>
    /// Asked by job (101) or by main class (1, the row of that class). Null for a class without a row.
    /// </summary>
    public CharacterCreateData GetCharacterCreateData(CharacterClassType classType)
    {
        CharacterCreateData createData;
        if (_characterCreateDataList.TryGetValue(classType, out createData))
        {
            return createData;
        }
        foreach (KeyValuePair<CharacterClassType, CharacterCreateData> row in _characterCreateDataList)
        {
            if (StaticFunction.CompareCharacterClassType(classType, row.Key))
            {
                return row.Value;
            }
        }
        return null;
    }
}
