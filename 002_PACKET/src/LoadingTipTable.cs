/*
 * Loads loading-screen tips from a tab-separated text asset, grouped by category. It then picks
 * one tip per request at random, weighted by each tip's ExposeRatio. LoadTable and LoadTableAsync
 * both end in ParseLoadingTipTable; the async path uses an asset bundle or Resources according to
 * GameManager.instance.useBundleData. GetLoadingTipData relies on GetTotalExposeRatio to size the
 * random roll over the same list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class LoadingTipTable : Table
{
	public enum CATEGORY
	{
		TOWN = 0,
		NORMALMISSION = 1,
		HARDMISSION = 2,
		PROMOTION = 3,
		WEEKDUNGEON = 4,
		EVENTDUNGEON = 5,
		DARKLAIR = 6,
		CHAPTERNEST = 7, 
		GUILDROOM = 8,
	}
	
	private const string LOADING_TIP_TABLE_FILE_NAME = "Xmls/Tables/LoadingTipTable";

	/// <summary>
	/// A category appears here only once at least one tip for it has been parsed; tips keep file
	/// order within their list.
	/// </summary>
	private Dictionary<CATEGORY, List<LoadingTipData>> loadingTipDataDic = new Dictionary<CATEGORY, List<LoadingTipData>>();
	
	public class LoadingTipData
	{
		public int Index;
		public string ImageName;
		public string TipTitleID;
		public string DescriptionID;
		/// <summary>
		/// Relative weight used in the random pick; a tip with 0 is never chosen.
		/// </summary>
		public int ExposeRatio;
	}
	
	public override void LoadTable()
	{
		TextAsset	taInfo = Resources.Load(LOADING_TIP_TABLE_FILE_NAME) as TextAsset;
		ParseLoadingTipTable (taInfo);
	}
	
	public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operationInfo = ABDownloader.Instance.LoadDataAssetAsync <TextAsset> (LOADING_TIP_TABLE_FILE_NAME, false);
			yield return operationInfo;
			ParseLoadingTipTable (operationInfo.GetAsset <TextAsset> ());
		}
		else
		{
			ResourceRequest	asyncInfo = Resources.LoadAsync(LOADING_TIP_TABLE_FILE_NAME);
			yield return asyncInfo;
			ParseLoadingTipTable (asyncInfo.asset as TextAsset);
		}
	}
	
	private void ParseLoadingTipTable(TextAsset taInfo)
	{
		ByteReader	br = new ByteReader(taInfo);
		
		// Header 읽기
		string	header = br.ReadLine();
		
		StringBuilder	sb = new StringBuilder(header);
		sb.Append(" END");
		
		string	line;
		TableManager.instance.GetDataColumnIndices <LoadingTipTableDataManifest>("LoadingTipTableData");
		do
		{
		    line = br.ReadLine();
		    string[] words = line.Split('\t');
		    
		    // Header 읽기 종료, Header단어가 "END" 면 Parsing 종료
		    if (string.Compare(words[0], sb.ToString()) == 0) break;
			// The category is parsed by enum name, ignoring case.
			LoadingTipTable.CATEGORY category = (LoadingTipTable.CATEGORY)System.Enum.Parse(typeof(LoadingTipTable.CATEGORY), words[LoadingTipTableDataManifest.Category], true);
			LoadingTipTable.LoadingTipData loadingTipData = new LoadingTipTable.LoadingTipData();
			loadingTipData.Index = int.Parse(words[LoadingTipTableDataManifest.Index]);
			loadingTipData.ImageName = words[LoadingTipTableDataManifest.ImageName];
			loadingTipData.TipTitleID = words[LoadingTipTableDataManifest.TipTitleID];
			loadingTipData.DescriptionID = words[LoadingTipTableDataManifest.DescriptionID];
			loadingTipData.ExposeRatio = int.Parse(words[LoadingTipTableDataManifest.ExposeRatio]);
			if (!loadingTipDataDic.ContainsKey(category))
			{
				loadingTipDataDic.Add(category, new List<LoadingTipData>());
			}
			loadingTipDataDic[category].Add(loadingTipData);
		}
		while (br.canRead);
	}
	
	/// <summary>
	/// Sums ExposeRatio over the category's tips; this is 0 for a category with no tips.
	/// </summary>
	private int GetTotalExposeRatio(CATEGORY category)
	{
		int ret = 0;
		if (loadingTipDataDic.ContainsKey(category))
		{
			for (int i = 0; i < loadingTipDataDic[category].Count; i++)
			{
				ret += loadingTipDataDic[category][i].ExposeRatio;
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Example: with ratios 3, 5 and 2 the total is 10 and the roll is 1 to 10. A roll of 4 fails
	/// the first tip's range (0, 3] and matches the second tip's range (3, 8]. Returns null for a
	/// category with no tips.
	/// </summary>
	public LoadingTipData GetLoadingTipData(CATEGORY category)
	{
		if (loadingTipDataDic.ContainsKey(category))
		{
			int totalRatio = GetTotalExposeRatio(category);
			// Unity's integer Random.Range excludes the upper bound, so this yields 1 through
			// totalRatio. When the total is 0 the roll is still at least 1, no range matches, and
			// the method returns null.
			int majorRatio = UnityEngine.Random.Range(1, totalRatio + 1);
			int sumRatio = 0;
			int lastRatio = 0;
			for (int i = 0; i < loadingTipDataDic[category].Count; i++)
			{
				LoadingTipData tipData = loadingTipDataDic[category][i]; 
				sumRatio += tipData.ExposeRatio;
				// Each tip owns the half-open range (lastRatio, sumRatio]; a zero ratio makes that
				// range empty.
				if (majorRatio > lastRatio && majorRatio <= sumRatio)
				{
					return tipData;
				}
				lastRatio += tipData.ExposeRatio;
			}
		}
		return null;
	}
	
}
