/*
 * Loads a tab-separated PVP rank table and groups its rows by colosseum ID into lists kept in file
 * order. Parse reads each column through PvpRankDataManifest fields. It appends each row to the
 * list for its colosseum ID, creating that list the first time the ID appears. The lookups return
 * a whole list, or use List.Find for the first row matching a rank ID and optionally a
 * CheckRewardRange value; they return null when the colosseum or the row is missing.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;

//자료 구조 데이터 
public class PvpRankData
{
	public int 		PvpRankID;
    public int      ColosseumID;
	public string	TierNameID;
    public string   TierIcon;
    public int      RewardRange_Max_Int;        //보상범주신규추가 
    public float    RewardRange_Max_Float;      //보상범주기존사용 
    public int      CheckRewardRange;           //계산범위
    public string   RewardGroupID;          // 보상 그룹 ID
    public string   PlayReward;             //랭크확정시보상그룹 
    /// <summary>
    /// Keeps -1 when IsNoneOrEmpty holds for the row's MinBattlePoint cell, so -1 marks a row whose
    /// cell was left blank.
    /// </summary>
    public int      MinBattlePoint = -1;
}

public class PvpRankTable : Table
{
	private const string PVPRANK_TABLE_FILE_NAME = "Xmls/Tables/PvpRankTable";

    private Dictionary<int, List<PvpRankData>> _pvpRankList = new Dictionary<int, List<PvpRankData>>();

    public Dictionary<int, List<PvpRankData>> pvpRankList
    {
        get
        {
            return _pvpRankList;
        }
    }

    public List<PvpRankData> GetPvpRankListData(int colosseumID)
    {
        if (_pvpRankList.ContainsKey(colosseumID))
        {
            return _pvpRankList[colosseumID];
        }

        return null;
    }

    //찾기 
    public PvpRankData GetPvpRankData(int colosseumID, int rankID)
    {
        if (_pvpRankList.ContainsKey(colosseumID))
        {
            //찾고 있는 RankID와 같은 데이터를 가져온다
            return _pvpRankList[colosseumID].Find(x => x.PvpRankID == rankID);
        }

        return null;
    }

    /// <summary>
    /// When several rows of one colosseum share a rank ID, CheckRewardRange picks among them. For
    /// example, with rows (rank 3, range 0) and (rank 3, range 1), the two-argument overload
    /// returns the first of these in file order, while this one returns the row with the given
    /// range.
    /// </summary>
    public PvpRankData GetPvpRankData(int colosseumID, int rankID, int checkRewardRange)
    {
        if (_pvpRankList.ContainsKey(colosseumID))
        {
            return _pvpRankList[colosseumID].Find(x => x.PvpRankID == rankID && x.CheckRewardRange == checkRewardRange);
        }

        return null;
    }

	public override void LoadTable()
	{ 
		TextAsset ta = Resources.Load (PVPRANK_TABLE_FILE_NAME) as TextAsset;
		
		Parse(ta);
	}

    public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData ) {
			AssetBundleLoadAssetOperation opConditionList = ABDownloader.Instance.LoadDataAssetAsync<TextAsset> ("Xmls/Tables/PvpRankTable");
			yield return opConditionList;
            Parse(opConditionList.GetAsset<TextAsset>());
        } else {
			ResourceRequest asyncConditionList = Resources.LoadAsync(PVPRANK_TABLE_FILE_NAME);
			yield return asyncConditionList;
			Parse(asyncConditionList.asset as TextAsset);
		}
	}

	public void Parse( TextAsset taConditionList )
	{
		ByteReader byteReader = new ByteReader (taConditionList);
		string header = byteReader.ReadLine ();
		StringBuilder tableEndBuilder = new StringBuilder (header);
		tableEndBuilder.Append (" END");
        // Called before the row loop, which reads every column through PvpRankDataManifest fields
        // instead of fixed offsets.
        TableManager.instance.GetDataColumnIndices<PvpRankDataManifest>("PvpRankData");
		string line = string.Empty;
		do
		{
			line = byteReader.ReadLine();
			string[] dataList = line.Split ('\t');

            // Only column 0 is compared with the header-plus-" END" marker, wherever the manifest
            // places the data columns.
            if (string.Compare(dataList[0], tableEndBuilder.ToString()) == 0)
			{
			    break;
            }

            int colosseumID = int.Parse(dataList[PvpRankDataManifest.ColosseumID]);
            //해당 콜로세움ID 가 있으면 꺼내온다 
            List<PvpRankData> pvpRankInfoDataList = null;
			if ( _pvpRankList.ContainsKey( colosseumID ) )
            {
                pvpRankInfoDataList = _pvpRankList[colosseumID];
            }
            //없으면 집어넣는다 
            else
			{
                pvpRankInfoDataList = new List<PvpRankData>();
				
                _pvpRankList.Add(colosseumID, pvpRankInfoDataList);
			}

			PvpRankData newPvpRankData = new PvpRankData();

            newPvpRankData.PvpRankID = int.Parse(dataList[PvpRankDataManifest.PvpRankID]);
            newPvpRankData.ColosseumID = int.Parse(dataList[PvpRankDataManifest.ColosseumID]);
            newPvpRankData.TierNameID = dataList[PvpRankDataManifest.TierNameID];
            newPvpRankData.TierIcon = dataList [PvpRankDataManifest.TierIcon];
			// Each optional numeric cell is parsed only when IsNoneOrEmpty is false for it.
			// Otherwise the field keeps its initial value: -1 for MinBattlePoint and 0 for the
			// reward-range fields.
			if( !StringExtensions.IsNoneOrEmpty (dataList [PvpRankDataManifest.MinBattlePoint]) ) {
                newPvpRankData.MinBattlePoint = int.Parse(dataList[PvpRankDataManifest.MinBattlePoint]);
            }
            
			if( !StringExtensions.IsNoneOrEmpty (dataList [PvpRankDataManifest.RewardRange_Max_Int]) ) {
                newPvpRankData.RewardRange_Max_Int = int.Parse(dataList[PvpRankDataManifest.RewardRange_Max_Int]);
            }

			if( !StringExtensions.IsNoneOrEmpty (dataList [PvpRankDataManifest.RewardRange_Max_Float]) ) {
                // float.Parse uses the invariant culture, so "0.5" parses the same on a device whose
                // locale uses a comma decimal separator.
                newPvpRankData.RewardRange_Max_Float = float.Parse(dataList[PvpRankDataManifest.RewardRange_Max_Float], System.Globalization.CultureInfo.InvariantCulture);
            }

			if( !StringExtensions.IsNoneOrEmpty (dataList [PvpRankDataManifest.CheckRewardRange]) ) {
                newPvpRankData.CheckRewardRange = int.Parse(dataList[PvpRankDataManifest.CheckRewardRange]);
            }

            // String columns are copied as they are, including empty cells.
            newPvpRankData.RewardGroupID = dataList[PvpRankDataManifest.RewardGroupID];
            newPvpRankData.PlayReward = dataList[PvpRankDataManifest.PlayReward];

			// Rows are appended without any duplicate check, so a second Parse call adds copies to
			// the same lists.
			pvpRankInfoDataList.Add(newPvpRankData);
		}
		while(byteReader.canRead);
	}
}
