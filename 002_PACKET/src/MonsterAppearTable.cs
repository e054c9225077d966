/*
 * Loads a tab-separated table from Resources or an asset bundle and parses it into one dictionary
 * keyed by each row's Monster_ID cell. SearchMonsterAppearInfo looks up a "missionID,zoneInfoName"
 * key first, then the monster id. Both lookups read the same dictionary, so a mission-zone entry
 * exists only if its Monster_ID cell holds that composite text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class MonsterAppearTable : Table
{
    private const string MONSTER_APPEAR_TABLE_FILE_NAME = "Xmls/Tables/MonsterAppearTable";

    private Dictionary<string, MonsterAppearInfo> _monsterAppearInfos = new Dictionary<string, MonsterAppearInfo>();

    /// <summary>
    /// One parsed row; fields are the raw cell strings, empty when the cell is empty.
    /// </summary>
    public class MonsterAppearInfo
    {
        public string monsterId;
        public string cameraName;
        public string appearText;
        public string uiPrefabName;
    }

    /// <summary>
    /// Returns null when no row has this key.
    /// </summary>
    public string GetCameraName(string monsterId)
    {
        var monsterAppearInfo = null as MonsterAppearInfo;

        if(this._monsterAppearInfos.TryGetValue(monsterId, out monsterAppearInfo) == true)
        {
            return monsterAppearInfo.cameraName;
        }

        return null;
    }

    //미션번호와 존번호를 통해서 몬스터 어피어 데이터가 있는지, 있다면 리턴.
    public MonsterAppearInfo GetMissionMonsterAppearInfo(int missionID, string zoneInfoName)
    {
        // Simulation mode, mission 0 or an empty zone all skip the lookup and return null.
        if( GameTestProperty.bSimulationMode == false )
        {
            if(missionID != 0 
               && string.IsNullOrEmpty(zoneInfoName) == false)
            {
                // For example, mission 12 and zone "A" give the key "12,A".
                string key = missionID + "," + zoneInfoName;

                MonsterAppearInfo cameraName = null;

                if(this._monsterAppearInfos.TryGetValue(key, out cameraName) == true)
                {
                    return cameraName;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the mission-zone row when present, else the row keyed by monsterID, else null.
    /// </summary>
    public MonsterAppearInfo SearchMonsterAppearInfo(int missionID, string zoneInfoName, string monsterID)
    {
        MonsterAppearInfo monsterAppearInfo = GetMissionMonsterAppearInfo(missionID, zoneInfoName);

        if(monsterAppearInfo != null)
        {
            return monsterAppearInfo;
        }

        var monsterKey = monsterID;
        
        if(this._monsterAppearInfos.TryGetValue(monsterKey, out monsterAppearInfo) == true)
        {
            return monsterAppearInfo;
        }

        return null;
    }

    public override void LoadTable()
    {
        TextAsset tableData;

        tableData = Resources.Load(MONSTER_APPEAR_TABLE_FILE_NAME) as TextAsset;

        Parse(tableData);
    }

    // Asynchronous load
    public override IEnumerator LoadTableAsync()
    {
        // useBundleData picks the asset bundle; otherwise the same path is loaded from Resources.
        if( GameManager.instance.useBundleData )
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(MONSTER_APPEAR_TABLE_FILE_NAME);
            yield return operation;
            
            this.Parse(operation.GetAsset<TextAsset>() as TextAsset);
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(MONSTER_APPEAR_TABLE_FILE_NAME);
            yield return request;
            
            this.Parse(request.asset as TextAsset);
        }
    }

    /// <summary>
    /// The first line is read only to build the terminator. Reading stops at a row whose first cell
    /// equals that whole line followed by " END", or when the reader can no longer read. Entries
    /// accumulate in the dictionary and are not cleared here.
    /// </summary>
    public void Parse(TextAsset ta)
    {
        ByteReader byteReader = new ByteReader(ta);

        string firstLine;

        // Read the first line.
        firstLine = byteReader.ReadLine();

        StringBuilder combinedKey = new StringBuilder(firstLine);
        combinedKey.Append(" END");

        string aLine = string.Empty;

        // Check this row's data and parse them.
        var columnInfo = TableManager.instance.GetDataColumnIndices<MonsterAppearTableManifest>("MonsterAppearTable");

        do
        {
            aLine = byteReader.ReadLine();
            // Column positions come from the MonsterAppearTableManifest constants, so each row
            // needs at least as many tab-separated cells as the largest of those indices.
            string[] aLineSplit = aLine.Split('\t');

            // First, check if it is the end of the table.
            if (string.Compare(aLineSplit[0], combinedKey.ToString()) == 0)
            {
                break;
            }

            MonsterAppearInfo monsterAppearInfo = new MonsterAppearInfo();

            monsterAppearInfo.monsterId = aLineSplit[MonsterAppearTableManifest.Monster_ID];
            monsterAppearInfo.cameraName = aLineSplit[MonsterAppearTableManifest.Camera_Name];
            monsterAppearInfo.uiPrefabName = aLineSplit[MonsterAppearTableManifest.UI_Prefab];
            monsterAppearInfo.appearText = aLineSplit[MonsterAppearTableManifest.Appear_Text];

            // Dictionary.Add throws on a key already present, so each Monster_ID must be unique.
            _monsterAppearInfos.Add(monsterAppearInfo.monsterId, monsterAppearInfo);

        } while (byteReader.canRead == true);
    }
}
