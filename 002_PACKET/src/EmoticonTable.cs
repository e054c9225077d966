using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Emoticon sets: each row names a set and one emoticon of it, in display order.
/// </summary>
public class EmoticonTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/EmoticonTable";

    private Dictionary<string, List<string>> _emoticonTables = new Dictionary<string, List<string>>();

    public override void LoadTable()
    {
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseEmoticon);
    }

    public override IEnumerator LoadTableAsync()
    {
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseEmoticon);
    }

    private void ParseEmoticon(string[] data)
    {
        if (data.Length < 2)
            return;

        List<string> list;
        if (_emoticonTables.TryGetValue(data[0], out list) == false)
        {
            list = new List<string>();
            _emoticonTables.Add(data[0], list);
        }
        list.Add(data[1].Trim());
    }

    /// <summary>
    /// The emoticons of a set; empty for an unknown set.
    /// </summary>
    public List<string> GetEmoticonTable(string tableName)
    {
        List<string> list;
        if (tableName != null && _emoticonTables.TryGetValue(tableName, out list))
            return list;
        return new List<string>();
    }
}
