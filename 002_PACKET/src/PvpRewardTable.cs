/*
 * Loads a tab-separated PVP reward table and groups its rows, in file order, into lists keyed by
 * the reward group ID string. Parse asks TableManager for PvpRewardDataManifest's column indices
 * and reads every cell through that manifest's fields. It appends each row to its group's list,
 * creating the list on the group's first row. GetPvpRankListData returns a group's list, or null
 * for an unknown group.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

//자료 구조 데이터 
public class PvpRewardData
{
    public string RewardGroupID;
    public DailyMissionRewardType RewardType;
    public int RewardID;
    public int RewardCount;
}

public class PvpRewardTable : Table
{
	private const string PVPREWARD_TABLE_FILE_NAME = "Xmls/Tables/PvpRewardTable";

    private Dictionary<string, List<PvpRewardData>> _pvpRewardList = new Dictionary<string, List<PvpRewardData>>();

    public Dictionary<string, List<PvpRewardData>> pvpRewardList
    {
        get
        {
            return _pvpRewardList;
        }
    }

    public List<PvpRewardData> GetPvpRankListData(string rewardGroupID)
    {
        if (_pvpRewardList.ContainsKey(rewardGroupID))
        {
            return _pvpRewardList[rewardGroupID];
        }

        return null;
    }

	public override void LoadTable()
	{ 
		TextAsset ta = Resources.Load (PVPREWARD_TABLE_FILE_NAME) as TextAsset;
		
		Parse(ta);
	}

    public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData ) {
			AssetBundleLoadAssetOperation opConditionList = ABDownloader.Instance.LoadDataAssetAsync<TextAsset> ("Xmls/Tables/PvpRewardTable");
			yield return opConditionList;
            Parse(opConditionList.GetAsset<TextAsset>());
        } else {
			ResourceRequest asyncConditionList = Resources.LoadAsync(PVPREWARD_TABLE_FILE_NAME);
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
        TableManager.instance.GetDataColumnIndices<PvpRewardDataManifest>("PvpRewardData");
		string line = string.Empty;
		do
		{
			line = byteReader.ReadLine();
			string[] dataList = line.Split ('\t');

            // The marker row is the header line plus " END", compared with column 0 only.
            if (string.Compare(dataList[0], tableEndBuilder.ToString()) == 0)
			{
			    break;
            }

            string rewardGroupID = dataList[PvpRewardDataManifest.RewardGroupID];
            List<PvpRewardData> pvpRewardDataList = null;
			// Rows of one group need not be adjacent; they are gathered into the same list
			// wherever they appear.
			if ( _pvpRewardList.ContainsKey( rewardGroupID ) )
            {
                pvpRewardDataList = _pvpRewardList[rewardGroupID];
            }
            else
			{
                pvpRewardDataList = new List<PvpRewardData>();
				
                _pvpRewardList.Add(rewardGroupID, pvpRewardDataList);
			}

			PvpRewardData newPvpRewardData = new PvpRewardData();
			newPvpRewardData.RewardGroupID = dataList[PvpRewardDataManifest.RewardGroupID];
			// The match is case-insensitive. Unlike the pickup ticket parser, there is no catch
			// here, so an unknown type name throws out of Parse and the remaining rows are not
			// loaded.
			newPvpRewardData.RewardType = (DailyMissionRewardType)Enum.Parse(typeof(DailyMissionRewardType), dataList[PvpRewardDataManifest.RewardType], true);
			newPvpRewardData.RewardID = int.Parse(dataList[PvpRewardDataManifest.RewardID]);
			// int.Parse throws on an empty or non-numeric cell, because no numeric cell in this
			// table is treated as optional.
			newPvpRewardData.RewardCount = int.Parse(dataList[PvpRewardDataManifest.RewardCount]);

			pvpRewardDataList.Add(newPvpRewardData);
		}
		while(byteReader.canRead);
	}
}
