/*
 * Loads event buff descriptions keyed by integer id and returns them by id. Each row holds the id
 * followed by event name, icon image name and description, in that column order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class EventBuffData
{
    public string EventName;
    public string IconImg;
    public string Desc;
}

public class EventBuffTable : Table
{
    private const string TABLE_FILE_NAME = "Xmls/Tables/EventBuffTable";

    public Dictionary<int, EventBuffData> eventBuffDataList
    {
        get
        {
            return _eventBuffDataList;
        }
    }

    private Dictionary<int, EventBuffData> _eventBuffDataList = new Dictionary<int, EventBuffData>();

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public EventBuffData GetEventBuffData(int uniqueID)
    {
        if(eventBuffDataList.ContainsKey(uniqueID))
        {
            return eventBuffDataList[uniqueID];
        }

        return null;
    }

    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(TABLE_FILE_NAME) as TextAsset;
        Parse(ta);
    }

    public override IEnumerator LoadTableAsync()
    {
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(TABLE_FILE_NAME, false);

            yield return operation;

            Parse(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest async = Resources.LoadAsync(TABLE_FILE_NAME);

            yield return async;

            TextAsset ta = async.asset as TextAsset;

            Parse(ta);
        }
    }

    public void Parse(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);

        // Ignore first line.
        string firstLineStr = reader.ReadLine();

        // A row whose first field equals the full header line plus " END" ends the parse before
        // that field would be read as an integer id.
        StringBuilder endStr = new StringBuilder(firstLineStr);
        endStr.Append(" END");

        string line = string.Empty;
        int index = 0;

        do
        {
            line = reader.ReadLine();

            string[] lines = line.Split('\t');

            index = 0;

            if (string.Compare(lines[index], endStr.ToString()) == 0)
                break;

            EventBuffData data = new EventBuffData();
            int uniqueID = int.Parse(lines[index++]);
            data.EventName = lines[index++];
            data.IconImg = lines[index++];
            data.Desc = lines[index++];

            // Dictionary.Add throws on a repeated id, so each id must appear once in the table;
            // the exception stops the parse.
            _eventBuffDataList.Add(uniqueID, data);
        }
        while (reader.canRead);
    }
}
