/*
 * Reads each row of the customizing sheet into a CharacterCustomizingData kept by its unique id,
 * with the TypeValue cell stored in the field that matches the row's type. Lookups then go by id,
 * by class (a sorted list), or by class, type and index. The class match uses
 * StaticFunction.CompareCharacterClassType, so a main class can match its jobs' rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Customizing choices of the CharacterCustomizingData sheet. TypeValue holds, by type: the hair
/// prefab, the hair colours ("#rrggbb|#rrggbb|#rrggbb"), the eye colour, the eyes form path or the
/// makeup path. Index 0 of each class and type is the default.
/// </summary>
public class CharacterCustomizingTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/CharacterCustomizingTable";

    private Dictionary<int, CharacterCustomizingData> _customizingDataList = new Dictionary<int, CharacterCustomizingData>();

    public override void LoadTable()
    {
        // The manifest's column lookup runs before any row is parsed, in the same order as in
        // LoadTableAsync.
        TableManager.instance.GetDataColumnIndices<CharacterCustomizingDataManifest>(CharacterCustomizingDataManifest.DATA_NAME);
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseCustomizingData);
    }

    public override IEnumerator LoadTableAsync()
    {
        TableManager.instance.GetDataColumnIndices<CharacterCustomizingDataManifest>(CharacterCustomizingDataManifest.DATA_NAME);
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseCustomizingData);
    }

    private void ParseCustomizingData(string[] data)
    {
        CharacterCustomizingData item = new CharacterCustomizingData();
        item.uniqueId = GetCell(data, CharacterCustomizingDataManifest.UniqueID, 0);
        item.classType = GetCell(data, CharacterCustomizingDataManifest.ClassType, CharacterClassType.NONE);
        item.type = GetCell(data, CharacterCustomizingDataManifest.Type, CustomizingType.HairStyle);
        item.index = GetCell(data, CharacterCustomizingDataManifest.Index, 0);
        item.iconName = GetCell(data, CharacterCustomizingDataManifest.IconName);
        item.costType = GetCell(data, CharacterCustomizingDataManifest.CostID, 0);
        item.costAmount = GetCell(data, CharacterCustomizingDataManifest.CostAmount, 0);
        item.isVisible = GetCell(data, CharacterCustomizingDataManifest.IsVisible, true);
        item.colorType = GetCell(data, CharacterCustomizingDataManifest.ColorType, CustomizingColorType.Single);
        item.hairShininess = GetCell(data, CharacterCustomizingDataManifest.HairShininess, 0f);
        item.hairIntensity = GetCell(data, CharacterCustomizingDataManifest.HairIntensity, 0f);

        string typeValue = GetCell(data, CharacterCustomizingDataManifest.TypeValue);
        // A type without a case here leaves every type-specific field at its default.
        switch (item.type)
        {
            case CustomizingType.HairStyle:
                item.hairPrefab = typeValue;
                break;
            case CustomizingType.HairColor:
                // Missing slots repeat the last colour given. For "#a|#b", slots 0 and 1 get "#a"
                // and "#b", and slot 2 gets colors[Min(2, 1)], which is "#b". A single colour
                // fills all three slots.
                string[] colors = typeValue.Split('|');
                for (int i = 0; i < item.hairColor.Length; i++)
                    item.hairColor[i] = colors[Mathf.Min(i, colors.Length - 1)];
                break;
            case CustomizingType.EyesColor:
                item.eyeColor = typeValue;
                break;
            case CustomizingType.EyesForm:
                item.eyesFormPath = typeValue;
                break;
            case CustomizingType.Makeup:
                item.makeupPath = typeValue;
                break;
        }

        // A repeated unique id overwrites the earlier row, so the last row read wins.
        _customizingDataList[item.uniqueId] = item;
    }

    public CharacterCustomizingData GetCharacterCustomizingData(int uniqueId)
    {
        CharacterCustomizingData item;
        // An unknown id leaves item null, and null is returned.
        _customizingDataList.TryGetValue(uniqueId, out item);
        return item;
    }

    /// <summary>
    /// Every choice of the class, ordered by type and index.
    /// </summary>
    public List<CharacterCustomizingData> GetCharacterCustomizingData(CharacterClassType classType)
    {
        List<CharacterCustomizingData> list = new List<CharacterCustomizingData>();
        foreach (CharacterCustomizingData item in _customizingDataList.Values)
        {
            if (item.classType == classType)
                list.Add(item);
        }
        // Sorts by type, then by index within a type, so the order does not depend on the
        // dictionary's order. For example, (HairColor, 0) and (HairStyle, 2) are placed in the
        // enum order of their types, whatever their indices.
        list.Sort((a, b) => a.type != b.type ? a.type.CompareTo(b.type) : a.index.CompareTo(b.index));
        return list;
    }

    /// <summary>
    /// Asked by job (101) or by main class (1, matching its jobs' rows).
    /// </summary>
    public CharacterCustomizingData GetCharacterCustomizingData(CharacterClassType classType, CustomizingType type, int index)
    {
        // A linear scan that returns the first match. When a main-class query matches rows of
        // several jobs, which row wins follows the dictionary's enumeration order.
        foreach (CharacterCustomizingData item in _customizingDataList.Values)
        {
            if (StaticFunction.CompareCharacterClassType(classType, item.classType) && item.type == type && item.index == index)
                return item;
        }
        return null;
    }

    /// <summary>
    /// The table id of a class's choice of one kind; 0 where no row holds it.
    /// </summary>
    public int GetUniqueId(CharacterClassType classType, CustomizingType type, int index)
    {
        CharacterCustomizingData item = GetCharacterCustomizingData(classType, type, index);
        // The caller cannot tell a missing row apart from a row whose id is 0.
        return item != null ? item.uniqueId : 0;
    }

    public CharacterCustomizingData GetDefaultCustomizingData(CharacterClassType classType, CustomizingType type)
    {
        // Index 0 is the default choice for each class and type, so a class with no index-0 row of
        // that type gets null.
        return GetCharacterCustomizingData(classType, type, 0);
    }
}
