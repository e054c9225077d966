/*
 * Loads two equipment gold-cost tables from tab-separated text assets and answers cost lookups
 * from them. Level-up rows map a level to a list of costs indexed by rarity, and rarity-up rows
 * map a rarity to one cost. LoadTable and LoadTableAsync both fill the two dictionaries, level-up
 * table first. The getters only read the dictionaries and return 0 when a key or column is
 * missing.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using GLog;

public class LevelUpGoldCostData
{
    /// <summary>
    /// Costs are kept in column order after the level column, and the index in this list is the
    /// rarity passed to GetLevelUpGoldCost.
    /// </summary>
    public List<int> levelUpGoldCost = new List<int>();
}

public class GoldCostTable : Table 
{
	private const string	LEVELUP_GOLDCOST_TABLE_FILE_NAME = "Xmls/Tables/EquipLevelUpTable";
	private const string	RARITYUP_GOLDCOST_TABLE_FILE_NAME = "Xmls/Tables/EquipRarityUpTable";

    private Dictionary< int, LevelUpGoldCostData > _dicLevelUpGoldCostData = new Dictionary< int, LevelUpGoldCostData >();
	public Dictionary<int, LevelUpGoldCostData> dicLevelUpGoldCostData{ get{ return _dicLevelUpGoldCostData;} }
	
	private Dictionary< int, int > _dicRarityUpGoldCostData = new Dictionary< int, int >();
	public Dictionary<int, int> dicRarityUpGoldCostData{ get{ return _dicRarityUpGoldCostData;} }

	public int GetLevelUpGoldCost( int level, int rarity )
	{
        if (dicLevelUpGoldCostData.ContainsKey(level))
        {
            LevelUpGoldCostData at = dicLevelUpGoldCostData[level];
            // For example, a row "3\t100\t200" gives two costs, so rarity 1 returns 200, while
            // rarity 2 logs an error and returns 0.
            if (at.levelUpGoldCost.Count <= rarity)
            {
                GLog.Debug.LogError("### EquipLevelUpTable ERROR !");
                return 0;
            }

            return at.levelUpGoldCost[rarity];
        }

        return 0;
	}
	
	public int GetRarityUpGoldCost( int rarity )
	{
		if( dicRarityUpGoldCostData.ContainsKey( rarity ) == false )
			return 0;
		
		return dicRarityUpGoldCostData[rarity];
	}
	
	
	
	
	
	#region 테이블 로딩, 파싱
	
	public override void LoadTable()
	{
		TextAsset ta = Resources.Load( LEVELUP_GOLDCOST_TABLE_FILE_NAME ) as TextAsset;
		
		ParseLevelUpGoldCostTable( ta );
		
		
		
		
		
		ta = Resources.Load( RARITYUP_GOLDCOST_TABLE_FILE_NAME ) as TextAsset;
		
		ParseRarityUpGoldCostTable( ta );
	}

	public override IEnumerator LoadTableAsync()
	{
		// Both branches load and parse the level-up table before the rarity-up table; they differ
		// only in whether the text comes from an asset bundle or from Resources.
		if( GameManager.instance.useBundleData == true )
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>( LEVELUP_GOLDCOST_TABLE_FILE_NAME , false );
			yield return operation;
			ParseLevelUpGoldCostTable( operation.GetAsset<TextAsset>() );
		
			AssetBundleLoadAssetOperation operation2 = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>( RARITYUP_GOLDCOST_TABLE_FILE_NAME , false );
			yield return operation2;
			ParseRarityUpGoldCostTable( operation2.GetAsset<TextAsset>() );
		}
		else
		{
			ResourceRequest async1 = Resources.LoadAsync( LEVELUP_GOLDCOST_TABLE_FILE_NAME );
			yield return async1;
			ParseLevelUpGoldCostTable( async1.asset as TextAsset );

			ResourceRequest async2 = Resources.LoadAsync( RARITYUP_GOLDCOST_TABLE_FILE_NAME );
			yield return async2;
			ParseRarityUpGoldCostTable( async2.asset as TextAsset );
		}
	}
	
	private void ParseLevelUpGoldCostTable( TextAsset ta )
	{
		ByteReader reader = new ByteReader( ta );
		
		// The first line is a header that is never stored. The row whose first field equals that
		// header plus " END" stops the loop, so a header of "LEVEL" ends at a row starting "LEVEL
		// END".
		string line = reader.ReadLine();
		StringBuilder finishLine = new StringBuilder( line );
		finishLine.Append( " END" );
		
		string oneLine = string.Empty;
		
		int index = 0;

		do
		{			
			oneLine = reader.ReadLine();
			string[] aOneData = oneLine.Split('\t');
			index = 0;
	
			if( string.Compare( aOneData[index++], finishLine.ToString() ) == 0 ) break;

			// Undo the increment from the terminator check so the level is read from column 0.
			index--;
			
			int nLevel = int.Parse(aOneData[index++]);
			
			LevelUpGoldCostData ld = new LevelUpGoldCostData();
			
			while(aOneData.Length > index)
			{
				ld.levelUpGoldCost.Add(int.Parse(aOneData[index++]));
			}
			
			// Dictionary.Add throws if the same level appears twice, so each level may have only
			// one row.
			dicLevelUpGoldCostData.Add(nLevel, ld);
		}
		while( reader.canRead == true );
	}
	
	void ParseRarityUpGoldCostTable( TextAsset ta )
	{
		ByteReader reader = new ByteReader( ta );
		
		string line = reader.ReadLine();
		StringBuilder finishLine = new StringBuilder( line );
		finishLine.Append( " END" );
		
		string oneLine = string.Empty;
		
		int index = 0;

		do
		{			
			oneLine = reader.ReadLine();
			string[] aOneData = oneLine.Split('\t');
			index = 0;
	
			if( string.Compare( aOneData[index++], finishLine.ToString() ) == 0 ) break;

			index--;
			
			// Only the first two columns are read; any further columns in a row are ignored.
			int rarity = int.Parse(aOneData[index++]);
			int cost = int.Parse(aOneData[index++]);

			dicRarityUpGoldCostData.Add( rarity, cost );
		}
		while( reader.canRead == true );
	}
	
	#endregion
}
