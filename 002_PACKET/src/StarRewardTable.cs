/*
 * Keeps star reward definitions parsed from a tab-separated table, grouped by chapter in separate
 * MAIN and HARD maps. It also keeps a dictionary of StarRewardData keyed by reward ID, which Parse
 * never fills and which is set only through SetStarRewardData. UpdateStarRewardData marks rewards
 * complete once a chapter's star count reaches their threshold, and GetStarRewardClearCount counts
 * the completed ones. Both join a definition's _uniqueID to a StarRewardData key and skip
 * definitions that have no data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// One definition row; _uniqueID is the key used to find the matching StarRewardData.
/// </summary>
public class StarRewardInfo
{
	public int							_uniqueID;
	public int							_chapterID;
	public int		                    _starAmount;
	public string							_iconName;
	public DailyMissionRewardType	_rewardType;
	public int			_rewardID;
	public int							_rewardAmount;
}

public class StarRewardTable : Table
{

	#region variable

	private const string TABLE_FILE_NAME = "Xmls/Tables/StarRewardTable";

	/// <summary>
	/// Reward state keyed by StarRewardID, filled only through SetStarRewardData.
	/// </summary>
	private Dictionary<int, StarRewardData> _StarRewardDataList = new Dictionary<int, StarRewardData>();

	/// <summary>
	/// Chapter ID mapped to that chapter's MAIN definitions, in file order; the HARD map below has
	/// the same shape.
	/// </summary>
	private Dictionary<int, List<StarRewardInfo>>	_mainStarRewardTableInfoMap = 
			new Dictionary<int, List<StarRewardInfo>>();

	private Dictionary<int, List<StarRewardInfo>>	_hardStarRewardTableInfoMap = 
			new Dictionary<int, List<StarRewardInfo>>();
	#endregion variable

	#region Property

	public Dictionary<int, StarRewardData> StarRewardDataList
	{
		get { return _StarRewardDataList; }
	}

	#endregion Property

	#region public method

	/// <summary>
	/// Replaces the entry for an existing ID, or adds a new one.
	/// </summary>
	public void SetStarRewardData(StarRewardData rewardData)
	{
		if(StarRewardDataList.ContainsKey(rewardData.StarRewardID))
		{
			StarRewardDataList[rewardData.StarRewardID] = rewardData;
		}
		else 
		{
			StarRewardDataList.Add(rewardData.StarRewardID, rewardData);
		}
	}

	/// <summary>
	/// Returns null when no data is stored for the ID.
	/// </summary>
	public StarRewardData GetStarRewardData(int uniqueID)
	{
		if(StarRewardDataList.ContainsKey(uniqueID))
		{
			return StarRewardDataList[uniqueID];	
		}
		return null;		
	}

	/// <summary>
	/// Unknown categories or chapters do nothing. Each definition whose threshold is at most
	/// rankClearCount is marked complete, for example thresholds 10, 20 and 30 with a count of 20
	/// mark the first two. Completion is never cleared here, so a lower count later undoes nothing.
	/// </summary>
	public void UpdateStarRewardData(QuestCategory category, int chapterID, int rankClearCount)
	{
		List<StarRewardInfo> starRewardInfoList = GetStarRewardInfoList(category, chapterID);

		if(null == starRewardInfoList)
		{
			return;
		}
		StarRewardData rewardData = null;
		for(int i = 0; i < starRewardInfoList.Count; ++i)
		{
			if(starRewardInfoList[i]._starAmount <= rankClearCount)
			{
				rewardData = GetStarRewardData(starRewardInfoList[i]._uniqueID);
				// A definition with no stored data is skipped instead of creating one.
				if(null == rewardData)
				{
					continue;				
				}
				rewardData.Complated = true;
			}
		}	
	}

	#endregion public method

	#region override Table Method : Load Table Data. Sync, Asyncronous


	/// <summary>
	/// 상속한 class 에 정의된 내용을 이용하여 동기형식으로 자료를 읽어들인다.
	/// </summary>
	public override void LoadTable()
	{
		// Resource path shared with the async loader.
		TextAsset bdDungeonMap = Resources.Load(TABLE_FILE_NAME) as TextAsset;
		Parse(bdDungeonMap);
	}

	/// <summary>
	/// 상속한 class 에 정의된 내용을 이용하여 비동기형식으로 자료를 읽어들인다.
	/// </summary>
	/// <returns></returns>
	public override IEnumerator LoadTableAsync()
	{
		if (GameManager.instance.useBundleData)
		{
			// 테이블을 asset bundle 로 부터 loading 하도록 한다.
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(TABLE_FILE_NAME);
			yield return operation;
			Parse(operation.GetAsset<TextAsset>());
		}
		else
		{
			ResourceRequest info = Resources.LoadAsync(TABLE_FILE_NAME);
			yield return info;
			Parse(info.asset as TextAsset);
		}
	}

	/// <summary>
	/// 텍스스를 읽어들여 Data 를 구성한다.
	/// </summary>
	/// <param name="ta">Table Asset</param>
	public void Parse(TextAsset ta)
	{
		ByteReader reader = new ByteReader(ta);
		// The header line plus " END" becomes the marker row that stops parsing.
		string data = reader.ReadLine();
		StringBuilder endChecker = new StringBuilder(data);
		endChecker.Append(" END");
		string[] splArg = { "\t" };
		string temp = string.Empty;
		int index = 0;
		var manifestField = TableManager.instance.GetDataColumnIndices<StarRewardTableManifest>("StarRewardTable");
		do
		{
			temp = reader.ReadLine();
			string[] strSplit = temp.Split(splArg, System.StringSplitOptions.None);
			index = 0;
			if (string.Compare(strSplit[index], endChecker.ToString()) == 0)
				break;

			StarRewardInfo info = new StarRewardInfo();

			info._uniqueID = int.Parse(strSplit[StarRewardTableManifest.UniqueID]);

			// The category matches case-insensitively but is not stored on the definition; it only
			// picks the map below.
			QuestCategory category = (QuestCategory)System.Enum.Parse(typeof(QuestCategory), 
					strSplit[StarRewardTableManifest.Category], true);

			info._chapterID = int.Parse(strSplit[StarRewardTableManifest.ChapterID]);
			info._starAmount = int.Parse(strSplit[StarRewardTableManifest.StarCount]);
			info._iconName = strSplit[StarRewardTableManifest.IconName];
			info._rewardType = (DailyMissionRewardType)System.Enum.Parse(typeof(DailyMissionRewardType), strSplit[StarRewardTableManifest.RewardType], true);
			info._rewardID = int.Parse(strSplit[StarRewardTableManifest.RewardID]);
			info._rewardAmount = int.Parse(strSplit[StarRewardTableManifest.RewardCount]);
			
			// There is no default branch, so rows whose category is neither MAIN nor HARD are
			// parsed and then dropped.
			switch(category)
			{
			case QuestCategory.MAIN:
			
			    // The list for a chapter is created on its first row, and later rows append to it.
			    if(!_mainStarRewardTableInfoMap.ContainsKey(info._chapterID))
			    {
				    List<StarRewardInfo> starRewardInfoList = new List<StarRewardInfo>();
			        _mainStarRewardTableInfoMap.Add(info._chapterID, starRewardInfoList);	
			    }
			    _mainStarRewardTableInfoMap[info._chapterID].Add(info);
			    break;
			    
			case QuestCategory.HARD:
			
			    if(!_hardStarRewardTableInfoMap.ContainsKey(info._chapterID))
			    {
				    List<StarRewardInfo> starRewardInfoList = new List<StarRewardInfo>();
			        _hardStarRewardTableInfoMap.Add(info._chapterID, starRewardInfoList);	
			    }
			    _hardStarRewardTableInfoMap[info._chapterID].Add(info);
			    break;
			
			}
			
		} while (reader.canRead);
	}
	
	/// <summary>
	/// Returns the stored list itself, or null for an unknown chapter or a category other than MAIN
	/// or HARD.
	/// </summary>
	public List<StarRewardInfo> GetStarRewardInfoList(QuestCategory category, int chapterID)
    {
        switch(category)
		{
		case QuestCategory.MAIN:
		    if(_mainStarRewardTableInfoMap.ContainsKey(chapterID))
		    {
		        return _mainStarRewardTableInfoMap[chapterID];
		    }
            break;
		case QuestCategory.HARD:
		    if(_hardStarRewardTableInfoMap.ContainsKey(chapterID))
		    {
		        return _hardStarRewardTableInfoMap[chapterID];
		    }
            break;
		}
		return null;
    }

    /// <summary>
    /// Searches the chapter's list linearly by _uniqueID and returns null when the chapter or the
    /// ID is not found.
    /// </summary>
    public StarRewardInfo GetStarRewardInfo(QuestCategory category, int chapterID, int starRewardID)
    {
        switch(category)
		{
		case QuestCategory.MAIN:
		    if(_mainStarRewardTableInfoMap.ContainsKey(chapterID))
		    {
		        for(int i = 0; i < _mainStarRewardTableInfoMap[chapterID].Count; ++i)
		        {
		            if(_mainStarRewardTableInfoMap[chapterID][i]._uniqueID == starRewardID)
		            {
		                return _mainStarRewardTableInfoMap[chapterID][i];
		            }
		        }
		    }
            break;
		case QuestCategory.HARD:
		    if(_hardStarRewardTableInfoMap.ContainsKey(chapterID))
		    {
		        for(int i = 0; i < _hardStarRewardTableInfoMap[chapterID].Count; ++i)
		        {
		            if(_hardStarRewardTableInfoMap[chapterID][i]._uniqueID == starRewardID)
		            {
		                return _hardStarRewardTableInfoMap[chapterID][i];
		            }
		        }
		    }
            break;
		}
		return null;
    }

	/// <summary>
	/// Counts the chapter's definitions whose data exists and is complete. For example, three
	/// definitions where two have completed data and one has none give 2.
	/// </summary>
	public int GetStarRewardClearCount(QuestCategory category, int chapterID)
	{
		int count = 0;

		StarRewardData rewardData = null;	
		
		switch(category)
		{
		case QuestCategory.MAIN:
		    if(_mainStarRewardTableInfoMap.ContainsKey(chapterID))
		    {
		        for(int i = 0; i < _mainStarRewardTableInfoMap[chapterID].Count; ++i)
		        {
		            rewardData =
					        GetStarRewardData(_mainStarRewardTableInfoMap[chapterID][i]._uniqueID);
		
			        if(null == rewardData)
			        {
						continue;
			        }
		                
			        if(false == rewardData.Complated)
			        {
						continue;
			        }
			        count += 1;
		        }
		    }
            break;
		case QuestCategory.HARD:
		    if(_hardStarRewardTableInfoMap.ContainsKey(chapterID))
		    {
		        for(int i = 0; i < _hardStarRewardTableInfoMap[chapterID].Count; ++i)
		        {
		            rewardData =
					        GetStarRewardData(_hardStarRewardTableInfoMap[chapterID][i]._uniqueID);
		
			        if(null == rewardData)
			        {
						continue;
			        }
		                
			        if(false == rewardData.Complated)
			        {
						continue;
			        }
			        count += 1;
		        }
		    }
            break;
		}
		return count;
	}

	#endregion //override method
}
