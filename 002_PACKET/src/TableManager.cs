using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Holds the loaded data tables by type, the column manifest of the sheets and the event scripts.
/// </summary>
public class TableManager
{
    public const string MANIFEST_FILE_NAME = "Xmls/Tables/DataManifest";
    public const string EVENT_SCRIPT_PATH = "Xmls/EventScripts/";

    private static TableManager _instance;

    public static TableManager instance
    {
        get
        {
            if (_instance == null)
                _instance = new TableManager();
            return _instance;
        }
    }

    private Dictionary<Type, Table> _tables = new Dictionary<Type, Table>();

    // Sheet name -> column names, in file order.
    private Dictionary<string, string[]> _manifest = new Dictionary<string, string[]>();

    private Dictionary<string, EventScriptObject> _eventScripts = new Dictionary<string, EventScriptObject>();

    public T GetTable<T>() where T : Table
    {
        Table table;
        if (_tables.TryGetValue(typeof(T), out table))
            return (T)table;
        return null;
    }

    /// <summary>
    /// Loads and keeps a table; one already held is kept as it is.
    /// </summary>
    public T AddTable<T>() where T : Table, new()
    {
        T table = GetTable<T>();
        if (table != null)
            return table;

        table = new T();
        table.LoadTable();
        _tables[typeof(T)] = table;
        return table;
    }

    /// <summary>
    /// Coroutine form of AddTable; the table is held once it has loaded.
    /// </summary>
    public IEnumerator AddTableAsync<T>() where T : Table, new()
    {
        if (GetTable<T>() != null)
            yield break;

        T table = new T();
        yield return table.LoadTableAsync();
        _tables[typeof(T)] = table;
    }

    public void DeleteTable<T>() where T : Table
    {
        _tables.Remove(typeof(T));
    }

    public void ClearTable()
    {
        _tables.Clear();
        _eventScripts.Clear();
    }

    public void ClearTableExceptStringTable()
    {
        String2Table stringTable = GetTable<String2Table>();
        ClearTable();
        if (stringTable != null)
            _tables[typeof(String2Table)] = stringTable;
    }

    public void Dispose()
    {
        ClearTable();
        ClearManifest();
    }

    public void ClearManifest()
    {
        _manifest.Clear();
    }

    /// <summary>
    /// Reads the column names of every sheet. fromResources reads the copy shipped with the
    /// client, else the data bundle's copy is used when bundles are in use.
    /// </summary>
    public void LoadManifest(bool fromResources)
    {
        TextAsset ta = null;
        if (fromResources == false && GameManager.instance != null && GameManager.instance.useBundleData)
            ta = ABDownloader.Instance.GetLoadedAsset<TextAsset>(MANIFEST_FILE_NAME, false);
        if (ta == null)
            ta = Resources.Load(MANIFEST_FILE_NAME) as TextAsset;
        if (ta == null)
        {
            GLog.Debug.LogError("data manifest missing: " + MANIFEST_FILE_NAME);
            return;
        }

        foreach (string[] row in Table.ReadRows(ta.text))
        {
            string[] columns = new string[row.Length - 1];
            Array.Copy(row, 1, columns, 0, columns.Length);
            _manifest[row[0]] = columns;
        }
    }

    /// <summary>
    /// Sets each public static int field of T (the *_COUNT constants aside) to the position of
    /// the column of that name in the sheet, or -1. Returns the name to position map.
    /// </summary>
    public Dictionary<string, int> GetDataColumnIndices<T>(string sheetName)
    {
        Dictionary<string, int> indices = new Dictionary<string, int>();

        string[] columns;
        if (_manifest.TryGetValue(sheetName, out columns) == false)
        {
            GLog.Debug.LogError("sheet not in data manifest: " + sheetName);
            columns = new string[0];
        }

        for (int i = 0; i < columns.Length; i++)
        {
            if (indices.ContainsKey(columns[i]) == false)
                indices.Add(columns[i], i);
        }

        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (field.FieldType != typeof(int) || field.IsLiteral || field.IsInitOnly || field.Name.EndsWith("_COUNT"))
                continue;

            int index;
            if (indices.TryGetValue(field.Name, out index) == false
                && indices.TryGetValue(field.Name.TrimStart('_'), out index) == false)
            {
                index = -1;
            }
            field.SetValue(null, index);
        }

        return indices;
    }

    /// <summary>
    /// Text of a UI string id, formatted with args when given; the id itself when there is no such
    /// string. The string table is read on first use when the tables are not loaded yet (the title's
    /// download popups come before them), as MiniGame adds it.
    /// </summary>
    public string GetStringData(string id, params object[] args)
    {
        string text = AddTable<String2Table>().GetStringData(id);
        return args.Length == 0 || text == null ? text : string.Format(text, args);
    }

    /// <summary>
    /// Name of an item string id.
    /// </summary>
    public string GetItemStringData(string id)
    {
        String2Table stringTable = GetTable<String2Table>();
        if (stringTable == null)
            return id;
        return stringTable.GetItemStringData(id)[(int)String2Table.ItemField.name];
    }

    /// <summary>
    /// Event script read from Xmls/EventScripts/&lt;name&gt; (a JSON list of triggers), kept once read.
    /// Null when there is no such script.
    /// </summary>
    public EventScriptObject GetEventScriptObject(string scriptName)
    {
        EventScriptObject script;
        if (_eventScripts.TryGetValue(scriptName, out script))
            return script;

        TextAsset ta = null;
        if (GameManager.instance != null && GameManager.instance.useBundleData)
            ta = ABDownloader.Instance.GetLoadedAsset<TextAsset>(EVENT_SCRIPT_PATH + scriptName, false);
        if (ta == null)
            ta = Resources.Load(EVENT_SCRIPT_PATH + scriptName) as TextAsset;
        if (ta == null)
            return null;

        List<object> triggers = MiniJSON.Json.Deserialize(ta.text) as List<object>;
        if (triggers == null)
            return null;

        script = new EventScriptObject();
        script.m_scriptName = scriptName;
        script.m_dataDic = new Dictionary<int, BaseEventTrigger>();
        for (int i = 0; i < triggers.Count; i++)
        {
            Dictionary<string, object> dic = triggers[i] as Dictionary<string, object>;
            if (dic == null)
                continue;

            EventTriggerType type = EventTriggerType.NormalEventTrigger;
            object typeValue;
            if (dic.TryGetValue("dataType", out typeValue) && typeValue != null)
            {
                object parsed;
                if (Table.TryConvert(typeValue.ToString(), typeof(EventTriggerType), out parsed))
                    type = (EventTriggerType)parsed;
            }

            BaseEventTrigger trigger;
            if (type == EventTriggerType.FirstEventTrigger)
                trigger = new FirstEventTrigger();
            else
                trigger = new NormalEventTrigger();
            trigger.Deserialize(dic);
            script.m_dataDic[trigger.id] = trigger;
        }
        script.SetTriggerOwner();

        _eventScripts[scriptName] = script;
        return script;
    }
}
