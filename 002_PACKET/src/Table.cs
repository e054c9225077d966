using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Base of the data tables. A table file is TAB separated text split on CRLF: the first line is a
/// single cell naming the sheet, the data rows follow, and a row whose first cell is that name
/// plus " END" closes it.
/// </summary>
public abstract class Table
{
    public abstract void LoadTable();

    /// <summary>
    /// Tables without their own asynchronous loader read synchronously.
    /// </summary>
    public virtual IEnumerator LoadTableAsync()
    {
        LoadTable();
        yield break;
    }

    /// <summary>
    /// Calls func once per data row, up to the END row. A missing asset is read as empty.
    /// </summary>
    protected void ParseTableNew(TextAsset ta, FunctionParseLineAndAddTableData func)
    {
        if (ta == null)
        {
            GLog.Debug.LogWarning("table asset missing");
            return;
        }

        foreach (string[] row in ReadRows(ta.text))
        {
            func(row);
        }
    }

    /// <summary>
    /// Loads path from the data bundle when bundles are in use, else from Resources, and parses it.
    /// </summary>
    protected IEnumerator LoadAsyncAndParse(string path, FunctionParseLineAndAddTableData func)
    {
        TextAsset ta = null;
        if (GameManager.instance != null && GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(path, false);
            yield return operation;
            ta = operation.GetAsset<TextAsset>();
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(path);
            yield return request;
            ta = request.asset as TextAsset;
        }

        ParseTableNew(ta, func);
    }

    /// <summary>
    /// Fills the named fields of target from the row, in the order given. Returns false when the
    /// row is too short or a value does not parse; target may then be partly filled.
    /// </summary>
    protected bool ParseLine(string[] data, object target, params DataFieldDesc[] fields)
    {
        if (data == null || target == null || data.Length < fields.Length)
            return false;

        Type type = target.GetType();
        for (int i = 0; i < fields.Length; i++)
        {
            FieldInfo field = type.GetField(fields[i].fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (field == null)
            {
                GLog.Debug.LogError(string.Format("{0} has no field {1}", type.Name, fields[i].fieldName));
                return false;
            }

            object value;
            if (TryConvert(data[i].Trim(), field.FieldType, out value) == false)
                return false;

            field.SetValue(target, value);
        }

        return true;
    }

    /// <summary>
    /// The cell at a manifest column index; empty when the column is missing (-1) or the row is
    /// shorter.
    /// </summary>
    protected static string GetCell(string[] data, int index)
    {
        if (index < 0 || index >= data.Length)
            return string.Empty;
        return data[index].Trim();
    }

    /// <summary>
    /// The cell converted to T; def when it is empty or does not convert.
    /// </summary>
    protected static T GetCell<T>(string[] data, int index, T def)
    {
        string text = GetCell(data, index);
        object value;
        if (text.Length == 0 || TryConvert(text, typeof(T), out value) == false)
            return def;
        return (T)value;
    }

    /// <summary>
    /// Data rows of a table text, END row and blank lines excluded.
    /// </summary>
    public static List<string[]> ReadRows(string text)
    {
        List<string[]> rows = new List<string[]>();
        if (string.IsNullOrEmpty(text))
            return rows;

        string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        string endCheck = lines[0] + " END";
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Length == 0)
                continue;

            string[] values = lines[i].Split('\t');
            if (string.Compare(values[0], endCheck) == 0)
                break;

            rows.Add(values);
        }

        return rows;
    }

    /// <summary>
    /// Text values to field types: numbers (invariant culture), bool as true/false or 0/1, enums
    /// by name or number, lists and arrays as '|' or ',' separated items.
    /// </summary>
    public static bool TryConvert(string text, Type type, out object value)
    {
        value = null;
        try
        {
            if (type == typeof(string))
            {
                value = text;
            }
            else if (type == typeof(int))
            {
                value = string.IsNullOrEmpty(text) ? 0 : int.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (type == typeof(long))
            {
                value = string.IsNullOrEmpty(text) ? 0L : long.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (type == typeof(float))
            {
                value = string.IsNullOrEmpty(text) ? 0f : float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (type == typeof(double))
            {
                value = string.IsNullOrEmpty(text) ? 0d : double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (type == typeof(bool))
            {
                value = text == "1" || string.Compare(text, "true", StringComparison.OrdinalIgnoreCase) == 0;
            }
            else if (type.IsEnum)
            {
                value = string.IsNullOrEmpty(text) ? Enum.ToObject(type, 0) : Enum.Parse(type, text, true);
            }
            else if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                string[] parts = string.IsNullOrEmpty(text) ? new string[0] : text.Split('|', ',');
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                for (int i = 0; i < parts.Length; i++)
                {
                    object item;
                    if (TryConvert(parts[i].Trim(), itemType, out item) == false)
                        return false;
                    list.Add(item);
                }

                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(itemType, list.Count);
                    list.CopyTo(array, 0);
                    value = array;
                }
                else
                {
                    value = list;
                }
            }
            else
            {
                value = Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }
}
