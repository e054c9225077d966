/*
 * Loads two tab-separated tables, social achievements and leaderboards, into dictionaries.
 * Achievements are keyed by ID and leaderboards by SocialLeaderBoradType. LoadTable loads
 * achievements and then leaderboards directly. LoadTableAsync runs the two async loaders one after
 * the other as coroutines on GameManager.instance. Each async loader takes its text from an asset
 * bundle or from Resources, depending on useBundleData, and hands it to its parser. Each
 * achievement row becomes one entry. Leaderboard rows are grouped by board type, and each row adds
 * one score entry to that board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// One achievement row: ID, mission type (None when the name is unknown), market key and count.
/// </summary>
public class SocialAchievementInfo
{
	public int					id;
	public DailyMissionType		missionType;
	public string				marketKey;
	public int					termscount;
}

/// <summary>
/// One leaderboard score row: the mission type and its point value.
/// </summary>
public class SocialLeaderBoradScoreInfo
{
	public DailyMissionType		missionType;
	public int					point;
}

/// <summary>
/// One leaderboard. The market key comes from the first row seen for this type, and scoreInfoList
/// keeps every row for the type in file order.
/// </summary>
public class SocialLeaderBoradInfo
{
	public SocialLeaderBoradType	id;
	public string					marketKey;
	public List<SocialLeaderBoradScoreInfo>	scoreInfoList = new List<SocialLeaderBoradScoreInfo>();
}


public class SocialTable : Table
{
	private const string SOCIAL_ACHIEVEMENT_TABLE_FILE_NAME = "Xmls/Tables/SocialAchievementTable";
	private const string SOCIAL_LEADERBOARD_TABLE_FILE_NAME = "Xmls/Tables/SocialLeaderBoardTable";

	private Dictionary<int, SocialAchievementInfo>	_socialAchievementDict = new Dictionary<int, SocialAchievementInfo>();
	private Dictionary<SocialLeaderBoradType, SocialLeaderBoradInfo> _socialLeaderBoradDict = new Dictionary<SocialLeaderBoradType, SocialLeaderBoradInfo>();

	/// <summary>
	/// Returns the live dictionary, not a copy.
	/// </summary>
	public Dictionary<int, SocialAchievementInfo> GetAchievementDict()
	{
		return _socialAchievementDict;
	}

	public Dictionary<SocialLeaderBoradType, SocialLeaderBoradInfo> GetLeaderBoradDict()
	{
		return _socialLeaderBoradDict;
	}
	
	/// <summary>
	/// Scans linearly with an exact, case-sensitive string match. It returns the first hit in
	/// dictionary enumeration order, or null when no entry matches.
	/// </summary>
	public SocialAchievementInfo GetAchievementInfo(string marketKey)
	{
		SocialAchievementInfo retInfo = null;

		foreach( KeyValuePair<int, SocialAchievementInfo> pair in _socialAchievementDict )
		{
			if( pair.Value.marketKey == marketKey )
			{
				retInfo = pair.Value;
                break;
			}
		}

		return retInfo;
	}

	#region override Table Method : Load Table Data. Sync, Asyncronous
	/// <summary>
	/// 상속한 class 에 정의된 내용을 이용하여 동기형식으로 자료를 읽어들인다.
	/// </summary>
	public override void LoadTable()
	{
		LoadAchievementTable();
		LoadLeaderBoardTable();
	}

	/// <summary>
	/// 상속한 class 에 정의된 내용을 이용하여 비동기형식으로 자료를 읽어들인다.
	/// </summary>
	/// <returns></returns>
	public override IEnumerator LoadTableAsync()
	{
		// Without a GameManager instance nothing is loaded and the coroutine ends at once.
		if (GameManager.instance != null)
		{
			// Yielding on the started coroutine waits until it finishes, so leaderboards are
			// parsed only after achievements.
			yield return GameManager.instance.StartCoroutine(LoadAchievementTableAsync());
			yield return GameManager.instance.StartCoroutine(LoadLeaderBoardTableAsync());
		}
	}
	#endregion //override method
	
	
	private void LoadAchievementTable()
	{
		TextAsset taSocialAchievement = Resources.Load(SOCIAL_ACHIEVEMENT_TABLE_FILE_NAME) as TextAsset;
		ParseAchievementTable(taSocialAchievement);
	}
	
	public IEnumerator LoadAchievementTableAsync()
	{
		if (GameManager.instance.useBundleData)
		{
			// 테이블을 asset bundle 로 부터 loading 하도록 한다.
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(SOCIAL_ACHIEVEMENT_TABLE_FILE_NAME);
			yield return operation;
			ParseAchievementTable(operation.GetAsset<TextAsset>());
		}
		else
		{
			ResourceRequest info = Resources.LoadAsync( SOCIAL_ACHIEVEMENT_TABLE_FILE_NAME );
			yield return info;
			ParseAchievementTable( info.asset as TextAsset );
		}
	}
	
	/// <summary>
	/// 텍스스를 읽어들여 Data 를 구성한다.
	/// </summary>
	/// <param name="ta">Table Asset</param>
	public void ParseAchievementTable(TextAsset ta)
	{
		ByteReader reader = new ByteReader(ta);
		// The header line plus " END" becomes the marker row that stops the loop.
		string data = reader.ReadLine();
		StringBuilder endChecker = new StringBuilder(data);
		endChecker.Append(" END");
		string[] splArg = { "\t" };
		string temp = string.Empty;
		int index = 0;
		var manifestField = TableManager.instance.GetDataColumnIndices<SocialAchievementDataManifest>("SocialAchievementData");
		do
		{
			temp = reader.ReadLine();
			string[] strSplit = temp.Split(splArg, System.StringSplitOptions.None);
			index = 0;
			// Only the first cell is compared with the end marker; other rows continue to the
			// field reads.
			if (string.Compare(strSplit[index], endChecker.ToString()) == 0)
				break;

			// 각 필드를 작성한다.
			SocialAchievementInfo info = new SocialAchievementInfo();
			
			// Column positions come from fields of SocialAchievementDataManifest. A duplicate ID,
			// including one from parsing the same table twice, makes the dictionary Add below
			// throw.
			info.id				= int.Parse(strSplit[SocialAchievementDataManifest.IndexId]);

			// Falls back to None when the name is not an exact enum name. IsDefined compares
			// case-sensitively, so a name that differs only in case also ends up as None.
			info.missionType = DailyMissionType.None;
			string enumStr = strSplit[SocialAchievementDataManifest.Enum];
			if (System.Enum.IsDefined(typeof(DailyMissionType), enumStr))
			{
				info.missionType	= (DailyMissionType)System.Enum.Parse(typeof(DailyMissionType), enumStr, true);
			}

			info.marketKey		= strSplit[SocialAchievementDataManifest.aOSMarketKey];
			// An empty or non-numeric count cell throws.
			info.termscount		= int.Parse(strSplit[SocialAchievementDataManifest.Count]);
			
			// 읽은 정보를 추가 한다.
			// 각 field index 가 아닌 외부에서 사용하기 쉽게 추가했다.
			_socialAchievementDict.Add(info.id, info);
		} while (reader.canRead);
	}

	private void LoadLeaderBoardTable()
	{
		TextAsset taSocialLeaderBoard = Resources.Load( SOCIAL_LEADERBOARD_TABLE_FILE_NAME ) as TextAsset;
		ParseLeaderBoardTable(taSocialLeaderBoard);
	}
	
	public IEnumerator LoadLeaderBoardTableAsync()
	{
		if (GameManager.instance.useBundleData)
		{
			// 테이블을 asset bundle 로 부터 loading 하도록 한다.
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(SOCIAL_LEADERBOARD_TABLE_FILE_NAME);
			yield return operation;
			ParseLeaderBoardTable(operation.GetAsset<TextAsset>());
		}
		else
		{
			ResourceRequest info = Resources.LoadAsync( SOCIAL_LEADERBOARD_TABLE_FILE_NAME );
			yield return info;
			ParseLeaderBoardTable( info.asset as TextAsset );
		}
	}
	
	/// <summary>
	/// 텍스스를 읽어들여 Data 를 구성한다.
	/// </summary>
	/// <param name="ta">Table Asset</param>
	public void ParseLeaderBoardTable(TextAsset ta)
	{	
		ByteReader reader = new ByteReader(ta);
		// Same header-plus-" END" marker as the achievement parser.
		string data = reader.ReadLine();
		StringBuilder endChecker = new StringBuilder(data);
		endChecker.Append(" END");
		string[] splArg = { "\t" };
		string temp = string.Empty;
		int index = 0;
		var manifestField = TableManager.instance.GetDataColumnIndices<SocialLeaderBoardDataManifest>("SocialLeaderBoardData");
		do
		{
			temp = reader.ReadLine();
			string[] strSplit = temp.Split(splArg, System.StringSplitOptions.None);
			index = 0;
			if (string.Compare(strSplit[index], endChecker.ToString()) == 0)
				break;
			
			// The board name matches case-insensitively; a name not in SocialLeaderBoradType
			// throws.
			SocialLeaderBoradType boardType = 
					(SocialLeaderBoradType)System.Enum.Parse(typeof(SocialLeaderBoradType), strSplit[SocialLeaderBoardDataManifest.LeaderBoardId], true);
			
			SocialLeaderBoradInfo info = null;
			
			// Later rows for a known board reuse its entry, so their market key cell is ignored.
			if( _socialLeaderBoradDict.ContainsKey(boardType) == true )
			{
				info = _socialLeaderBoradDict[boardType];
			}
			else
			{
				info = new SocialLeaderBoradInfo();
				info.id			= boardType;
				info.marketKey	= strSplit[SocialLeaderBoardDataManifest.aOSLeaderBoardkey];

				_socialLeaderBoradDict.Add(boardType, info);
			}
			
			SocialLeaderBoradScoreInfo scoreInfo = new SocialLeaderBoradScoreInfo();
			scoreInfo.missionType	= DailyMissionType.None;

			// Same exact-name fallback to None as in the achievement parser.
			string enumStr = strSplit[SocialLeaderBoardDataManifest.Enum];
			if (System.Enum.IsDefined(typeof(DailyMissionType), enumStr))
			{
				scoreInfo.missionType = (DailyMissionType)System.Enum.Parse(typeof(DailyMissionType), enumStr, true);
			}

			scoreInfo.point				= int.Parse(strSplit[SocialLeaderBoardDataManifest.Point]);

			// Each row adds one score entry, so a board with three rows ends up with three
			// entries.
			info.scoreInfoList.Add(scoreInfo);
		} while (reader.canRead);
	}
}
