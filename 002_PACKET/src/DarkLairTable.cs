/*
 * Loads two sheets: lair settings stored by lair id, and lair floors grouped by floor group. Both
 * loaders read the setting sheet first and then the mission sheet. Rows are filled by ParseLine
 * from field names given as strings, and a row is kept only when ParseLine returns true. The
 * floors of each group are kept sorted by floor number.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Dark lairs (DarkLairSettingTable: id, floor group, title, card image, reward icon, the lair
/// whose clear opens it) and their floors (DarkLairMissionTable).
/// </summary>
public class DarkLairTable : Table
{
    const string SETTING_TABLE_FILE_NAME = "Xmls/Tables/DarkLairSettingTable";
    const string MISSION_TABLE_FILE_NAME = "Xmls/Tables/DarkLairMissionTable";

    private Dictionary<int, DarkLairSettingData> _darkLairSettingList = new Dictionary<int, DarkLairSettingData>();
    private Dictionary<int, List<DarkLairMissionData>> _darkLairMissionList = new Dictionary<int, List<DarkLairMissionData>>();

    public override void LoadTable()
    {
        ParseTableNew(Resources.Load(SETTING_TABLE_FILE_NAME) as TextAsset, ParseDarkLairSetting);
        ParseTableNew(Resources.Load(MISSION_TABLE_FILE_NAME) as TextAsset, ParseDarkLairMission);
    }

    public override IEnumerator LoadTableAsync()
    {
        yield return LoadAsyncAndParse(SETTING_TABLE_FILE_NAME, ParseDarkLairSetting);
        yield return LoadAsyncAndParse(MISSION_TABLE_FILE_NAME, ParseDarkLairMission);
    }

    private void ParseDarkLairSetting(string[] data)
    {
        DarkLairSettingData item = new DarkLairSettingData();
        // The field names must match DarkLairSettingData's members. A row that ParseLine rejects
        // is dropped.
        if (ParseLine(data, item,
                        new DataFieldDesc("m_DarkLairID"),
                        new DataFieldDesc("m_DarkLairGroup"),
                        new DataFieldDesc("m_DarkLairTitleName"),
                        new DataFieldDesc("m_DarkLairCardImageName"),
                        new DataFieldDesc("m_RewardIcon"),
                        new DataFieldDesc("m_OpenQuest_Vol1")) == true)
        {
            // A later row with the same lair id replaces the earlier one.
            _darkLairSettingList[item.m_DarkLairID] = item;
        }
    }

    private void ParseDarkLairMission(string[] data)
    {
        DarkLairMissionData item = new DarkLairMissionData();
        // The field names must match DarkLairMissionData's members. A rejected row is not added to
        // any group.
        if (ParseLine(data, item,
                        new DataFieldDesc("m_DarkLairGroup"),
                        new DataFieldDesc("m_DarkLairFloor"),
                        new DataFieldDesc("m_DarkLairMissionID"),
                        new DataFieldDesc("m_DarkLairMissionName"),
                        new DataFieldDesc("m_DarkLairMissionDesc"),
                        new DataFieldDesc("m_DarkLairElementalType"),
                        new DataFieldDesc("m_MainMonID"),
                        new DataFieldDesc("m_MonsterLevel"),
                        new DataFieldDesc("m_DarkLairRewardID"),
                        new DataFieldDesc("m_RewardIcon"),
                        new DataFieldDesc("m_BossImgName")) == false)
        {
            return;
        }

        List<DarkLairMissionData> floors;
        if (_darkLairMissionList.TryGetValue(item.m_DarkLairGroup, out floors) == false)
        {
            floors = new List<DarkLairMissionData>();
            _darkLairMissionList.Add(item.m_DarkLairGroup, floors);
        }
        floors.Add(item);
        // The list is re-sorted after each floor is added, so floors read as 2, 1 end as 1, 2.
        floors.Sort((a, b) => a.m_DarkLairFloor.CompareTo(b.m_DarkLairFloor));
    }

    public Dictionary<int, DarkLairSettingData>.Enumerator GetDarkLairSettingEnumerator()
    {
        // Enumerates the live dictionary; changing it during enumeration makes the enumerator
        // throw InvalidOperationException.
        return _darkLairSettingList.GetEnumerator();
    }

    public DarkLairSettingData GetDarkLairSetting(int darkLairId)
    {
        DarkLairSettingData item;
        // Returns null for an unknown lair id.
        _darkLairSettingList.TryGetValue(darkLairId, out item);
        return item;
    }

    /// <summary>
    /// The floors of a group from the lowest; empty for an unknown group.
    /// </summary>
    public List<DarkLairMissionData> GetDarkLairMissionListOfGroup(int group)
    {
        List<DarkLairMissionData> floors;
        // A known group returns the table's own list. An unknown group gets a new empty list on
        // each call.
        if (_darkLairMissionList.TryGetValue(group, out floors))
            return floors;
        return new List<DarkLairMissionData>();
    }
}
