using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Localized text: UI strings (id, text), item strings (id, name, description) and scenario
/// strings (id, text). A written "\n" in a cell becomes a line break.
/// </summary>
public class String2Table : Table
{
    public const string STRING_TABLE_FILE_NAME = "Xmls/Tables/StringTable";
    public const string ITEM_STRING_TABLE_FILE_NAME = "Xmls/Tables/ItemStringTable";
    public const string SCENARIO_STRING_TABLE_FILE_NAME = "Xmls/Tables/ScenarioStringTable";

    /// <summary>
    /// Positions in the array GetItemStringData returns.
    /// </summary>
    public enum ItemField
    {
        name = 0,
        desc = 1,
        MAX
    }

    private Dictionary<string, string> _stringData = new Dictionary<string, string>();
    private Dictionary<string, string[]> _itemStringData = new Dictionary<string, string[]>();
    private Dictionary<string, string> _scenarioStringData = new Dictionary<string, string>();

    public override void LoadTable()
    {
        ParseTableNew(Resources.Load(STRING_TABLE_FILE_NAME) as TextAsset, ParseStringLine);
        ParseTableNew(Resources.Load(ITEM_STRING_TABLE_FILE_NAME) as TextAsset, ParseItemStringLine);
        ParseTableNew(Resources.Load(SCENARIO_STRING_TABLE_FILE_NAME) as TextAsset, ParseScenarioStringLine);
    }

    public override IEnumerator LoadTableAsync()
    {
        yield return LoadAsyncAndParse(STRING_TABLE_FILE_NAME, ParseStringLine);
        yield return LoadAsyncAndParse(ITEM_STRING_TABLE_FILE_NAME, ParseItemStringLine);
        yield return LoadAsyncAndParse(SCENARIO_STRING_TABLE_FILE_NAME, ParseScenarioStringLine);
    }

    /// <summary>
    /// The id itself when there is no such string.
    /// </summary>
    public string GetStringData(string id)
    {
        string text;
        if (id != null && _stringData.TryGetValue(id, out text))
            return text;
        return id;
    }

    /// <summary>
    /// { name, description } of an item string id; the id and an empty description when unknown.
    /// </summary>
    public string[] GetItemStringData(string id)
    {
        string[] texts;
        if (id != null && _itemStringData.TryGetValue(id, out texts))
            return texts;
        return new string[] { id, string.Empty };
    }

    public string GetScenarioStringData(string id)
    {
        string text;
        if (id != null && _scenarioStringData.TryGetValue(id, out text))
            return text;
        return id;
    }

    /// <summary>
    /// Adds (or replaces) UI strings from a table file's bytes (UTF-8).
    /// </summary>
    public void ParseLocalizeStringData(byte[] bytes)
    {
        ParseBytes(bytes, ParseStringLine);
    }

    public void ParseItemStringData(byte[] bytes)
    {
        ParseBytes(bytes, ParseItemStringLine);
    }

    public void ParseScenarioStringData(byte[] bytes)
    {
        ParseBytes(bytes, ParseScenarioStringLine);
    }

    private void ParseBytes(byte[] bytes, FunctionParseLineAndAddTableData func)
    {
        foreach (string[] row in ReadRows(Encoding.UTF8.GetString(bytes)))
            func(row);
    }

    private static string Cell(string[] data, int index)
    {
        if (index >= data.Length)
            return string.Empty;
        return data[index].Replace("\\n", "\n");
    }

    private void ParseStringLine(string[] data)
    {
        _stringData[data[0]] = Cell(data, 1);
    }

    private void ParseItemStringLine(string[] data)
    {
        _itemStringData[data[0]] = new string[] { Cell(data, 1), Cell(data, 2) };
    }

    private void ParseScenarioStringLine(string[] data)
    {
        _scenarioStringData[data[0]] = Cell(data, 1);
    }
}
