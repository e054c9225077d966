/*
 * Reads the tutorial dialog sheet and sorts its rows into groups by their Group cell. Each group
 * keeps its rows in the order the sheet lists them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tutorial dialog lines of the TutorialDialogTable sheet, grouped by dialog group in id order.
/// Each line is kept as its cells.
/// </summary>
public class TutorialDialogTable : Table
{
    const string TABLE_FILE_NAME = "Xmls/Tables/TutorialDialogTable";

    /// <summary>
    /// Group name to the raw cell arrays of its lines.
    /// </summary>
    private Dictionary<string, List<string[]>> _dialogGroups = new Dictionary<string, List<string[]>>();

    public override void LoadTable()
    {
        TableManager.instance.GetDataColumnIndices<TutorialDialogTableManifest>(TutorialDialogTableManifest.DATA_NAME);
        ParseTableNew(Resources.Load(TABLE_FILE_NAME) as TextAsset, ParseDialogLine);
    }

    public override IEnumerator LoadTableAsync()
    {
        TableManager.instance.GetDataColumnIndices<TutorialDialogTableManifest>(TutorialDialogTableManifest.DATA_NAME);
        yield return LoadAsyncAndParse(TABLE_FILE_NAME, ParseDialogLine);
    }

    private void ParseDialogLine(string[] data)
    {
        string group = GetCell(data, TutorialDialogTableManifest.Group);
        List<string[]> lines;
        // The first row seen for a group creates its list. Later rows of that group append to it.
        if (_dialogGroups.TryGetValue(group, out lines) == false)
        {
            lines = new List<string[]>();
            _dialogGroups.Add(group, lines);
        }
        // The whole row array is stored as it is, so every column stays reachable by manifest
        // index.
        lines.Add(data);
    }
}
