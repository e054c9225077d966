/*
 * Loads a tab-separated text table of PVP bots into a dictionary keyed by bot ID, and
 * GetPvpBotData returns null for unknown IDs. LoadTable reads synchronously from Resources.
 * LoadTableAsync chooses an asset bundle or Resources by GameManager.instance.useBundleData. Both
 * hand the asset to Parse, which fills the one shared dictionary.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System;

//자료 구조 데이터 
public class PvpBotData
{
	public int 		BotID;
    public string   BotNameString;
    public string   BotFileName;
	public int 		BotTier;
    public int      BotDataBattlePoint;
}

public class PvpBotTable : Table
{
	private const string PVPBOT_TABLE_FILE_NAME = "Xmls/Tables/PvpBotTable";

	private Dictionary<int, PvpBotData> _pvpBotList = new Dictionary<int, PvpBotData>();

	public Dictionary<int, PvpBotData> pvpBotList {
		get {
			return _pvpBotList;
		}
	}


	public PvpBotData GetPvpBotData( int id )
	{
		if ( _pvpBotList.ContainsKey( id ) )
		{
			return _pvpBotList[id];
		}

		return null;
	}

	public override void LoadTable()
	{ 
		TextAsset ta = Resources.Load (PVPBOT_TABLE_FILE_NAME) as TextAsset;
		
		Parse(ta);
	}

    public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData ) {
			AssetBundleLoadAssetOperation opConditionList = ABDownloader.Instance.LoadDataAssetAsync<TextAsset> ("Xmls/Tables/PvpBotTable");
			yield return opConditionList;
            Parse(opConditionList.GetAsset<TextAsset>());
        } else {
			ResourceRequest asyncConditionList = Resources.LoadAsync(PVPBOT_TABLE_FILE_NAME);
			yield return asyncConditionList;
			Parse(asyncConditionList.asset as TextAsset);
		}
	}

	// PvpBotData
	public void Parse( TextAsset taConditionList )
	{
		//테이블 헤더 읽기
		//문자열 읽기
		//tab으로 스플릿 해서 

		ByteReader byteReader = new ByteReader (taConditionList);
		string header = byteReader.ReadLine ();
		
		StringBuilder tableEndBuilder = new StringBuilder (header);
		tableEndBuilder.Append (" END");
		
		//데이터행 읽기
		string line = string.Empty;
		int dataOffset = 0;
		// The loop ends on the row whose first field equals the header line plus " END", or when
		// the reader has no more lines.
		do
		{
			line = byteReader.ReadLine();
			string[] dataList = line.Split ('\t');
			dataOffset = 0; //초기화
			
            // The post-increment in this check is undone by the decrement below, so the ID is read
            // again from column 0.
            if (string.Compare(dataList[dataOffset++], tableEndBuilder.ToString()) == 0)
			{
			    break;
			}
			dataOffset--;

            // Column layout traced through the offsets: 0 is the ID, 1 the name, 2 and 3 are
            // skipped, 4 is the tier and 5 the battle point.
            int botID = int.Parse(dataList[dataOffset++]);

			PvpBotData newPvpBotData = new PvpBotData();
			newPvpBotData.BotID = botID;
			newPvpBotData.BotNameString = dataList[dataOffset++];
			dataOffset += 2; // BattlePowerRankMin, BattlePowerRankMax (PvpBotTableManifest)
			newPvpBotData.BotTier = int.Parse(dataList[dataOffset++]);
			newPvpBotData.BotDataBattlePoint = int.Parse(dataList[dataOffset++]);

			// Add throws on a repeated bot ID, and the dictionary is not cleared between parses.
			_pvpBotList.Add(botID, newPvpBotData);
		}
		while(byteReader.canRead);
	}
}
