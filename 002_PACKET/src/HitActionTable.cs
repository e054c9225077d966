using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Hit reactions and their chains, one row per hit action; the first cell is its id.
/// </summary>
public class HitActionTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/HitActionTable";

    private Dictionary<string, string[]> _rows = new Dictionary<string, string[]>();

    public override void LoadTable()
    {
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseRow);
    }

    public override IEnumerator LoadTableAsync()
    {
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseRow);
    }

    private void ParseRow(string[] data)
    {
        _rows[data[0]] = data;
    }
}
