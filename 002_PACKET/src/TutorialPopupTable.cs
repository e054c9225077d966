using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tutorial popups, one row each; the first cell is its id.
/// </summary>
public class TutorialPopupTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/TutorialPopupTable";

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
