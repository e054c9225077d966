/*
 * Maps each rune item ID to a weapon option ID and an armor option ID, read from a tab-separated
 * table. For a repeated item ID only the first row is kept. Lookups return null for an unknown ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class RuneOptionData
{
    public int itemId = 0;
    public int weaponOptionId = 0;
    public int armorOptionId = 0;
}
public class RuneOptionTable : Table
{
    private const string RUNE_OPTION_TABLE_FILE_NAME = "Xmls/Tables/RuneOptionTable";

    private Dictionary<int, RuneOptionData> _dicRuneOptionData = new Dictionary<int, RuneOptionData>();

    void Start()
    {
    
    }

    void Update()
    {
    
    }

    /// <summary>
    /// Returns null when the item ID was not loaded, because TryGetValue leaves data at its
    /// default.
    /// </summary>
    public RuneOptionData GetRuneOptionData(int itemId)
    {
        RuneOptionData data = null;

        _dicRuneOptionData.TryGetValue(itemId, out data);

        return data;
    }

    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(RUNE_OPTION_TABLE_FILE_NAME) as TextAsset;
        ParseRuneOptionTable(ta);
    }

    public override IEnumerator LoadTableAsync()
    {
        /// 로컬로 할 경우
        if (GameManager.instance.useBundleData == false)
        {
            ResourceRequest req = Resources.LoadAsync(RUNE_OPTION_TABLE_FILE_NAME);
            yield return req;

            ParseRuneOptionTable(req.asset as TextAsset);
        }
        else
        {
            AssetBundleLoadAssetOperation op = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(RUNE_OPTION_TABLE_FILE_NAME);
            yield return op;
            ParseRuneOptionTable(op.GetAsset<TextAsset>());
        }
    }

    /// <summary>
    /// Reads rows until the one whose first column is the first line plus " END".
    /// </summary>
    private void ParseRuneOptionTable(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);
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

            // The compare advances parser past column 0, and the decrement below rewinds it so
            // itemId is read from column 0.
            if (string.Compare(split[parser++], sb.ToString()) == 0)
                break;
            parser--;

            RuneOptionData data = new RuneOptionData();
            // Three integer columns are read per row. A non-numeric value makes int.Parse throw.
            data.itemId = int.Parse(split[parser++]);
            data.weaponOptionId = int.Parse(split[parser++]);
            data.armorOptionId = int.Parse(split[parser++]);

            // A repeated item ID is ignored, so the earlier row wins.
            if (!_dicRuneOptionData.ContainsKey(data.itemId))
            {
                _dicRuneOptionData.Add(data.itemId, data);
            }

        } while (reader.canRead);
    }
}
