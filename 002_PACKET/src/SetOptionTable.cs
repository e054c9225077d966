/*
 * Maps each set ID string to a name string ID and six option IDs, read from a tab-separated table.
 * Lookups return null for unknown IDs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

/// <summary>
/// Parse always creates setOptionIdList and always gives it six entries.
/// </summary>
public class SetOptionData
{
    public string setOptionNameStringId;
    public List<int> setOptionIdList;
}

public class SetOptionTable : Table
{
    private const string SET_OPTION_TABLE_FILE_NAME = "Xmls/Tables/SetOptionTable";

    private Dictionary<string, SetOptionData> _setOptionList = new Dictionary<string, SetOptionData>();

    public Dictionary<string, SetOptionData> setOptionList
    {
        get { return _setOptionList; }
    }

    /// <summary>
    /// Returns null for an ID that was not loaded.
    /// </summary>
    public SetOptionData GetSetOptionData(string id)
    {
        if (_setOptionList.ContainsKey(id))
        {
            return _setOptionList[id];
        }

        return null;
    }

    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(SET_OPTION_TABLE_FILE_NAME) as TextAsset;
        Parse(ta);
    }

    public override IEnumerator LoadTableAsync()
    {
        /// 로컬로 할 경우
        if (GameManager.instance.useBundleData == false)
        {
            ResourceRequest asyncSetOptionList = Resources.LoadAsync(SET_OPTION_TABLE_FILE_NAME);
            yield return asyncSetOptionList;

            Parse(asyncSetOptionList.asset as TextAsset);
        }
        else
        {
            AssetBundleLoadAssetOperation opSetOptionList = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(SET_OPTION_TABLE_FILE_NAME);
            yield return opSetOptionList;
            Parse(opSetOptionList.GetAsset<TextAsset>());
        }
    }

    public void Parse(TextAsset taSetOptionList)
    {
        ByteReader reader = new ByteReader(taSetOptionList);
        string firstline = reader.ReadLine();

        StringBuilder sb = new StringBuilder(firstline);
        sb.Append(" END");

        string readline = string.Empty;
        int parser = 0;

        do
        {
            readline = reader.ReadLine();

            string[] split = readline.Split('\t');
            parser = 0;

            // The compare advances parser, and the decrement below rewinds it so the ID is read
            // from column 0.
            if (string.Compare(split[parser++], sb.ToString()) == 0)
                break;
            parser--;

            string id = split[parser++];

            SetOptionData setOptionData = new SetOptionData();;
            setOptionData.setOptionNameStringId = split[parser++];
            if (setOptionData.setOptionIdList == null)
            {
                setOptionData.setOptionIdList = new List<int>();
            }
            // Six option columns are read in order and zeros are kept, so every entry holds
            // exactly six values.
            setOptionData.setOptionIdList.Add(int.Parse(split[parser++]));
            setOptionData.setOptionIdList.Add(int.Parse(split[parser++]));
            setOptionData.setOptionIdList.Add(int.Parse(split[parser++]));
            setOptionData.setOptionIdList.Add(int.Parse(split[parser++]));
            setOptionData.setOptionIdList.Add(int.Parse(split[parser++]));
            setOptionData.setOptionIdList.Add(int.Parse(split[parser++]));

            // A repeated set ID makes Dictionary.Add throw ArgumentException.
            _setOptionList.Add(id, setOptionData);

        } while (reader.canRead);
    }
}
