/*
 * Loads monster regen event rows and groups them by group id for spawn lookups. The parser splits
 * the asset text on CRLF and reads each row through EventMonsterDataManifest column positions. It
 * hands each row to AddEventMonsterData, which files it under an EventMonsterGroupData, creating
 * the group on its first row. Group-level settings come from that first row, and later rows only
 * join the group's monster list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 몬스터 리젠 이벤트 정보
/// </summary>
public class EventMonsterData
{
    public int m_GroupID;                               // [1], 몬스터 그룹 ID
    public string m_PrevRegen;                          // [2], 준비된 몬스터 ID
    public int m_DelayTime;                             // [3], 리젠 딜레이
    public bool m_RandomGroup;                          // [4], 랜덤 그룹 선택 여부
    public int m_Ratio;                                 // [5], 랜덤 출현 비율
    public string m_MonID;                              // [6], 생성 몬스터 ID
    public TriggerType m_TriggerType;                       // [7], 몬스터 생성 방법
    public int m_Count;                                 // [8], 몬스터 개수
    public string m_CustomAI;                           // [9], AI 커스터 마이징
    public string m_CustomAnimation;                    // [10], Ani 커스터 마이징
    public string m_RewardID;                           // [11] 보상 커스터 마이징
}

/// <summary>
/// 리젠 그룹 정보
/// </summary>
public class EventMonsterGroupData
{
    public int m_GroupID;                               // 몬스터 그룹 ID
    public bool m_RandomGroup;                          // 랜덤 그룹 on/off

    public string m_Category;                           // 카테고리 (리젠 시작점)
    public string m_PrevRegen;                          // 전 주기 생성 몬스터 ID
    public int m_DelayTime;                             // 소환 딜레이
    public List<EventMonsterData> m_MonsterDataList = new List<EventMonsterData>(); // 몬스터 그룹 리스트
}

public class EventMonsterTable : Table
{
    private const string EM_TABLE_FILE_NAME = "Xmls/Tables/MonsterTableEvent";

    // 몬스터 그룹 리스트
    private List<EventMonsterGroupData> m_listEventMonsterGroup = new List<EventMonsterGroupData>();
    
    /// <summary>
    /// Returns the first group with the given id, or null if none was loaded.
    /// </summary>
    public EventMonsterGroupData GetEventMonsterGroup(int groupID)
    {
        EventMonsterGroupData data = m_listEventMonsterGroup.Find(x => x.m_GroupID == groupID);

        return data;
    }

    /// <summary>
    /// Does nothing when GameManager.instance is null; otherwise it runs the loader as a coroutine
    /// on that instance and waits for it to finish.
    /// </summary>
    public override IEnumerator LoadTableAsync()
    {
        if (GameManager.instance != null)
        {
            yield return GameManager.instance.StartCoroutine(LoadEventMonsterTableAsync());
        }
    }

    public override void LoadTable()
    {
        LoadEventMonsterTable();
    }

    public void LoadEventMonsterTable()
    {
        TextAsset ta = Resources.Load(EM_TABLE_FILE_NAME) as TextAsset;

        ParseEventMonsterTable(ta);
    }

    public IEnumerator LoadEventMonsterTableAsync()
    {
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(EM_TABLE_FILE_NAME, false);

            yield return operation;

            TextAsset ta = operation.GetAsset<TextAsset>();

            ParseEventMonsterTable(ta);
        }
        else
        {
            ResourceRequest async = Resources.LoadAsync(EM_TABLE_FILE_NAME);

            yield return async;

            TextAsset ta = async.asset as TextAsset;

            ParseEventMonsterTable(ta);
        }
    }

    public void ParseEventMonsterTable(TextAsset ta)
    {
        int index = 0;

        // This parser reads ta.text directly and splits only on "\r\n", so a file with bare "\n"
        // line endings arrives as one line.
        string[] sArray = ta.text.Split(new string[] { "\r\n" }, System.StringSplitOptions.None);

        // Ignore first line.
        string firstLineStr = sArray[index++];

        StringBuilder endStr = new StringBuilder(firstLineStr);
        endStr.Append(" END");

        string line = string.Empty;

        TableManager.instance.GetDataColumnIndices<EventMonsterDataManifest>("EventMonsterData");

        // Stops at the terminator row or at the end of the array; the terminator is the full
        // header line plus " END" in the first field.
        while (index < sArray.Length)
        {
            // Trimming removes surrounding spaces and line breaks only; tabs are kept so that
            // empty first or last fields still count as columns.
            line = sArray[index++].Trim(' ', '\r', '\n');
            string[] lines = line.Split('\t');

            if (string.Compare(lines[0], endStr.ToString()) == 0)
                break;
            
            EventMonsterData emData = new EventMonsterData();
            
            emData.m_GroupID = int.Parse(lines[EventMonsterDataManifest.GroupID]);
            emData.m_PrevRegen = lines[EventMonsterDataManifest.PrevRegen];
            emData.m_DelayTime = int.Parse(lines[EventMonsterDataManifest.DelayTime]);
            // bool.Parse accepts "True" or "False" in any letter case, with surrounding whitespace
            // allowed; anything else throws.
            emData.m_RandomGroup = bool.Parse(lines[EventMonsterDataManifest.RandomGroup]);
            emData.m_Ratio = int.Parse(lines[EventMonsterDataManifest.Ratio]);
            emData.m_MonID = lines[EventMonsterDataManifest.MonID];
            // Enum.IsDefined with a string matches member names exactly, including case. An
            // unmatched cell leaves m_TriggerType at its default value rather than throwing.
            if (System.Enum.IsDefined(typeof(TriggerType), lines[EventMonsterDataManifest.TriggerType]))
            {
                emData.m_TriggerType = (TriggerType)System.Enum.Parse(typeof(TriggerType), lines[EventMonsterDataManifest.TriggerType]);
            }
            emData.m_Count = int.Parse(lines[EventMonsterDataManifest.Count]);
            emData.m_CustomAI = lines[EventMonsterDataManifest.CustomAI];
            emData.m_CustomAnimation = lines[EventMonsterDataManifest.CustomAnimation];
            emData.m_RewardID = lines[EventMonsterDataManifest.RewardID];

            AddEventMonsterData(emData);
        }
    }

    private void AddEventMonsterData(EventMonsterData data)
    {
        // Groups keep the order in which their ids first appear in the table.
        EventMonsterGroupData groupData = m_listEventMonsterGroup.Find(x => x.m_GroupID == data.m_GroupID);
        
        if (groupData == null)
        {
            // A new group copies m_RandomGroup, m_PrevRegen and m_DelayTime from its first row;
            // later rows of the same group do not change these values.
            groupData = new EventMonsterGroupData();

            groupData.m_GroupID = data.m_GroupID;
            groupData.m_RandomGroup = data.m_RandomGroup;

            groupData.m_PrevRegen = data.m_PrevRegen;
            groupData.m_DelayTime = data.m_DelayTime;

            m_listEventMonsterGroup.Add(groupData);
        }
        else
        {
            if (groupData.m_RandomGroup != data.m_RandomGroup)
            {
                
            }
        }

        // Every row, the first included, is appended to its group's monster list in table order.
        groupData.m_MonsterDataList.Add(data);
    }
}
