/*
 * Loads, for each class ID, six SP weights and a list of combo bonus ratios. The number of ratio
 * columns is taken from GameSetupTable.ComboCheckCount at parse time, so GameSetupTable must load
 * first. GetWeight reads the weights by index. GetComboBonusRatio picks a ratio by comparing a
 * combo count with the thresholds in GameManager's gameSetupTable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class SpWeightInfo
{
    public List<int> SpWeightList = new List<int>();
}

public class ComboBonusRatioInfo
{
    public List<float> ComboBonusRatioList = new List<float>();
}

public class SPClassWeightTable : Table
{
    private const string SPCLASS_WEIGHT_TABLE_FILE_NAME = "Xmls/Tables/SPClassWeightTable";

    private Dictionary<int, SpWeightInfo> _spWeightInfoList = new Dictionary<int, SpWeightInfo>();
    private Dictionary<int, ComboBonusRatioInfo> _comboBonusInfoList = new Dictionary<int, ComboBonusRatioInfo>();

    /// <summary>
    /// Index 0 holds the padding zero, and indexes 1 through 6 hold the six weight columns. An
    /// unknown ID or an index at or past the end returns 0.
    /// </summary>
    public int GetWeight(int id, int weightIndex)
    {
        if (_spWeightInfoList.ContainsKey(id) && weightIndex < _spWeightInfoList[id].SpWeightList.Count)
        {
            return _spWeightInfoList[id].SpWeightList[weightIndex];
        }
        
        return 0;
    }

    /// <summary>
    /// Returns the ratio for the first threshold that the combo count does not exceed. With
    /// thresholds [10, 30, 50], a count of 25 picks the second ratio, and 60 matches none and
    /// returns 1f. An unknown ID also returns 1f.
    /// </summary>
    public float GetComboBonusRatio(int id, int comboCount)
    {
        if (_comboBonusInfoList.ContainsKey(id))
        {
            for (int i = 0; i < GameManager.instance.gameSetupTable.ComboCheckCount; i++)
            {
                if (comboCount <= GameManager.instance.gameSetupTable.ComboCheckList[i])
                    return  _comboBonusInfoList[id].ComboBonusRatioList[i];
            }
        }

        return 1f;
    }

    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(SPCLASS_WEIGHT_TABLE_FILE_NAME) as TextAsset;
        Parse(ta);
    }

    public override IEnumerator LoadTableAsync()
    {
        /// 로컬로 할 경우
        if (GameManager.instance.useBundleData == false)
        {
            ResourceRequest req = Resources.LoadAsync(SPCLASS_WEIGHT_TABLE_FILE_NAME);
            yield return req;

            Parse(req.asset as TextAsset);
        }
        else
        {
            AssetBundleLoadAssetOperation op = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(SPCLASS_WEIGHT_TABLE_FILE_NAME);
            yield return op;
            Parse(op.GetAsset<TextAsset>());
        }
    }

    public void Parse(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);
        string firstline = reader.ReadLine();

        StringBuilder sb = new StringBuilder(firstline);
        sb.Append(" END");

        string readline = string.Empty;
        int parser = 0;

        GameSetupTable gameSetupTable = TableManager.instance.GetTable<GameSetupTable>();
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

            int id = int.Parse(split[parser++]);

            SpWeightInfo weightInfo = new SpWeightInfo();
            // The leading 0 makes the list 1-based, so weight column n sits at index n.
            weightInfo.SpWeightList.Add(0);
            for (int i = 1; i < 7; i++)
            {
                weightInfo.SpWeightList.Add(int.Parse(split[parser++]));
            }

            // A repeated ID makes Dictionary.Add throw ArgumentException.
            _spWeightInfoList.Add(id, weightInfo);

            ComboBonusRatioInfo comboBonusInfo = new ComboBonusRatioInfo();
            // The number of columns read depends on ComboCheckCount, so a count different from the
            // file's layout shifts or overruns the columns.
            for (int i = 0; i < gameSetupTable.ComboCheckCount; i++)
            {
                // The invariant culture makes ratios such as "1.5" parse the same on every locale.
                comboBonusInfo.ComboBonusRatioList.Add(float.Parse(split[parser++], System.Globalization.CultureInfo.InvariantCulture));
            }

            _comboBonusInfoList.Add(id, comboBonusInfo);
        } while (reader.canRead);
    }
}
