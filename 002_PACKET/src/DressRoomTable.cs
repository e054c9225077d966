/*
 * Loads dress-room sets into a list and returns either the equipment sets or the costume sets that
 * apply to a class. A set applies when its class is the asked class, that class's main class, or
 * ALL_CLASS.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dress-room sets: id, class (a job, a main class or ALL_CLASS), equipment (true) or costume
/// (false) set, name, visibility and the item ids ('|' separated).
/// </summary>
public class DressRoomTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/DressRoomTable";

    /// <summary>
    /// A list rather than a dictionary, so rows with the same id are all kept, in sheet order.
    /// </summary>
    private List<DressRoomData> _dressRoomDataList = new List<DressRoomData>();

    public override void LoadTable()
    {
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseDressRoomData);
    }

    public override IEnumerator LoadTableAsync()
    {
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseDressRoomData);
    }

    private void ParseDressRoomData(string[] data)
    {
        DressRoomData item = new DressRoomData();
        // ParseLine fills fields by these names, and a row is kept only when it returns true.
        if (ParseLine(data, item,
                        new DataFieldDesc("id"),
                        new DataFieldDesc("classType"),
                        new DataFieldDesc("equipItem"),
                        new DataFieldDesc("dressNameStringId"),
                        new DataFieldDesc("isVisible"),
                        new DataFieldDesc("listItemId")) == true)
        {
            _dressRoomDataList.Add(item);
        }
    }

    public List<DressRoomData> GetEquipDressRoomDataList(CharacterClassType classType)
    {
        return GetDressRoomDataList(classType, true);
    }

    public List<DressRoomData> GetAvatarDressRoomDataList(CharacterClassType classType)
    {
        return GetDressRoomDataList(classType, false);
    }

    private List<DressRoomData> GetDressRoomDataList(CharacterClassType classType, bool equipItem)
    {
        // For a job this adds its main class's sets, so asking for a job also returns its main
        // class and ALL_CLASS rows.
        CharacterClassType mainClass = StaticFunction.GetMainClassType(classType);
        // FindAll returns a new list in load order, and rows are returned whatever their isVisible
        // value.
        return _dressRoomDataList.FindAll(x => x.equipItem == equipItem
            && (x.classType == classType || x.classType == mainClass || x.classType == CharacterClassType.ALL_CLASS));
    }
}
