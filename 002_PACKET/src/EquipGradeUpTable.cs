/*
 * Loads the equipment grade-up table from a tab-separated text asset into a flat list of
 * EquipGradeUpData rows, and answers lookups by rank and grade. LoadTable reads the asset
 * synchronously from Resources. LoadTableAsync reads it from asset bundles or from Resources,
 * depending on GameManager.instance.useBundleData. Both routes end in the same parser, which
 * appends rows to the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class EquipGradeUpTable : Table
{
    private const string EQUIP_GRADEUP_TABLE_FILE_NAME = "Xmls/Tables/EquipGradeUpTable";

    public List<EquipGradeUpData> listEquipGradeUpData
    {
        get
        {
            return _listEquipGradeUpData;
        }
    }

    private List<EquipGradeUpData> _listEquipGradeUpData = new List<EquipGradeUpData>();

    /// <summary>
    /// Linear scan that returns the first row whose rank and grade both match, or null when no row
    /// does, so callers must check for null.
    /// </summary>
    public EquipGradeUpData GetGradeUpData(int rank, int grade)
    {
        for (int i = 0; i < _listEquipGradeUpData.Count; i++)
        {
            if (_listEquipGradeUpData[i].rank == rank && _listEquipGradeUpData[i].grade == grade)
            {
                return _listEquipGradeUpData[i];
            }
        }

        return null;
    }

    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(EQUIP_GRADEUP_TABLE_FILE_NAME) as TextAsset;
        ParseEquipGradeUpTable(ta);
    }

    public override IEnumerator LoadTableAsync()
    {
        // The coroutine yields until the chosen load completes, so parsing only starts once the
        // text asset is available.
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(EQUIP_GRADEUP_TABLE_FILE_NAME, false);

            yield return operation;

            TextAsset ta = operation.GetAsset<TextAsset>();

            ParseEquipGradeUpTable(ta);
        }
        else
        {
            ResourceRequest async = Resources.LoadAsync(EQUIP_GRADEUP_TABLE_FILE_NAME);

            yield return async;

            TextAsset ta = async.asset as TextAsset;

            ParseEquipGradeUpTable(ta);
        }
    }

    private void ParseEquipGradeUpTable(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);

        // The header line is read only to build the end marker. A row whose first tab field equals
        // the entire header followed by " END" stops parsing, so a header "X" expects a terminator
        // row starting "X END".
        string firstLineStr = reader.ReadLine();

        StringBuilder endStr = new StringBuilder(firstLineStr);
        endStr.Append(" END");

        string line = string.Empty;
        int index = 0;

        // Runs before any row is read; each row is then read through EquipGradeUpDataManifest's
        // column fields rather than by fixed position.
        TableManager.instance.GetDataColumnIndices<EquipGradeUpDataManifest>("EquipGradeUpData");

        do
        {
            line = reader.ReadLine();

            string[] lines = line.Split('\t');

            index = 0;

            if (string.Compare(lines[index++], endStr.ToString()) == 0)
                break;

            index--;

            EquipGradeUpData equipGradeUpData = new EquipGradeUpData();
            equipGradeUpData.rank = int.Parse(lines[EquipGradeUpDataManifest.Rank]);
            equipGradeUpData.grade = int.Parse(lines[EquipGradeUpDataManifest.Grade]);
            // Only increaseWeight is parsed with the invariant culture, so a value such as "1.5"
            // reads the same on any device locale; effectId is kept as the raw cell text.
            equipGradeUpData.increaseWeight = float.Parse(lines[EquipGradeUpDataManifest.IncreaseWeight], System.Globalization.CultureInfo.InvariantCulture);
            equipGradeUpData.needGold = int.Parse(lines[EquipGradeUpDataManifest.NeedGold]);
            equipGradeUpData.ratio = int.Parse(lines[EquipGradeUpDataManifest.Ratio]);
            equipGradeUpData.materialItemId = int.Parse(lines[EquipGradeUpDataManifest.MaterialItemId]);
            equipGradeUpData.materialItemCount = int.Parse(lines[EquipGradeUpDataManifest.MaterialItemCount]);
            equipGradeUpData.jellyCount = int.Parse(lines[EquipGradeUpDataManifest.JellyCount]);
            equipGradeUpData.effectId = lines[EquipGradeUpDataManifest.EffectID];

            _listEquipGradeUpData.Add(equipGradeUpData);
        }
        while (reader.canRead);
    }
}
