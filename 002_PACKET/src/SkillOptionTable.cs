/*
 * Loads skill option rows from a tab-separated text table into a dictionary keyed by the option id
 * in each row's first column, and GetSkillOptionData returns null for an id not present. LoadTable
 * reads the asset from Resources at once, while LoadTableAsync picks an asset bundle or Resources
 * by GameManager's useBundleData flag. Both hand the asset to Parse, which reads it line by line
 * through a ByteReader.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

public class SkillOptionData
{
	public int baseSkillId = 0;
	public SkillOptionType optionType;
	public float minValue = 0f;            //초기값
	public float maxValue = 0f;			   //초월값
	public float burningMaxValue = 0f;	   //폭주MAX값
	public float growStep = 0f;			   //성장시 증가량

}
public class CachedSkillOptionData
{
    public float[] _skillOptionValue = new float[8];
}
public class SkillOptionTable : Table
{
    const string SKILL_OPTION_TABLE_FILE_NAME = "Xmls/Tables/SkillOptionTable";

    Dictionary<int, SkillOptionData> _skillOptionList = new Dictionary<int, SkillOptionData>();
    public Dictionary<int, SkillOptionData> skillOptionList
    {
        get { return _skillOptionList; }
    }
    

    public SkillOptionData GetSkillOptionData(int id)
    {
        if (_skillOptionList.ContainsKey(id))
            return _skillOptionList[id];
        return null;
    }

    #region LoadTable
    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(SKILL_OPTION_TABLE_FILE_NAME) as TextAsset;
        Parse(ta);
    }

    public override IEnumerator LoadTableAsync()
    {
        // GameManager.instance is read here without a null check, so it has to exist before this
        // coroutine runs.
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation opSkillOptionList = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(SKILL_OPTION_TABLE_FILE_NAME, false);
            yield return opSkillOptionList;
            Parse(opSkillOptionList.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest asyncSkillOptionList = Resources.LoadAsync(SKILL_OPTION_TABLE_FILE_NAME);

            yield return asyncSkillOptionList;
            Parse(asyncSkillOptionList.asset as TextAsset);
        }
    }
    #endregion

    #region Parse
    public void Parse(TextAsset taSkillOptionList)
    {
        ByteReader reader = new ByteReader(taSkillOptionList);


        // The header line plus " END" is the marker that ends the loop when it appears as a row's
        // first field.
        string descLine = reader.ReadLine();
        StringBuilder checkText = new StringBuilder(descLine);
        checkText.Append(" END");

        string line = System.String.Empty;

        int cnt = 0;

        // DataTable에서 Data 뽑아서 Dictionary 에 넣는다.
        do
        {
            line = reader.ReadLine();
            string[] tokens = line.Split('\t');

            cnt = 0;
            // cnt is advanced for this comparison and stepped back on a data row, so the option id
            // below is read from column 0.
            if (String.Compare(tokens[cnt++], checkText.ToString()) == 0)
            {
                break;
            }
            else
                cnt--;

            int skillOptionId = int.Parse(tokens[cnt++]);

            SkillOptionData skillOptionData = new SkillOptionData();

            skillOptionData.baseSkillId = int.Parse(tokens[cnt++]);
            skillOptionData.optionType = (SkillOptionType)Enum.Parse(typeof(SkillOptionType), (tokens[cnt++]), true);
            skillOptionData.minValue = float.Parse(tokens[cnt++], CultureInfo.InvariantCulture);
            skillOptionData.maxValue = float.Parse(tokens[cnt++], CultureInfo.InvariantCulture);
            skillOptionData.burningMaxValue = float.Parse(tokens[cnt++], CultureInfo.InvariantCulture);
            // Column 6 is skipped, so growStep comes from column 7; full layout is id, base skill
            // id, option type matched ignoring case, min, max, burning max, unread column, grow
            // step.
            cnt++;
            skillOptionData.growStep = float.Parse(tokens[cnt++], CultureInfo.InvariantCulture);

            

            // A repeated option id makes Add throw and stops the parse.
            _skillOptionList.Add(skillOptionId, skillOptionData);
        }while (reader.canRead);
    }
    #endregion

}
