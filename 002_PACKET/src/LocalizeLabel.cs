using UnityEngine;

/// <summary>
/// Keeps a label on its string-table text: the string ID and the format arguments are kept, so
/// the text can be rebuilt (after a locale change, or new arguments).
/// </summary>
public class LocalizeLabel : MonoBehaviour
{
    public string StringID = string.Empty;

    private object[] _args = new object[0];
    private UILabel _label;

    private UILabel label
    {
        get
        {
            if (_label == null)
            {
                _label = GetComponent<UILabel>();
            }

            return _label;
        }
    }

    void Start()
    {
        RefreshLocalizedLabel();
    }

    /// <summary>Text of a string-table ID; the ID itself when the tables are not loaded.</summary>
    public static string GetString(string stringID)
    {
        if (string.IsNullOrEmpty(stringID))
        {
            return string.Empty;
        }

        if (TableManager.instance == null)
        {
            return stringID;
        }

        return TableManager.instance.GetStringData(stringID);
    }

    /// <summary>New format arguments for the label's string; the text is rebuilt.</summary>
    public void SetStringData(params object[] args)
    {
        _args = args ?? new object[0];
        RefreshLocalizedLabel();
    }

    public string GetLabelString()
    {
        string text = GetString(StringID);
        if (_args.Length == 0)
        {
            return text;
        }

        try
        {
            return string.Format(text, _args);
        }
        catch (System.FormatException)
        {
            return text;
        }
    }

    public void RefreshLocalizedLabel()
    {
        if (label != null && !string.IsNullOrEmpty(StringID))
        {
            label.text = GetLabelString();
        }
    }
}
