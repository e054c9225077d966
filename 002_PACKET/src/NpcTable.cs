/*
 * Reads the NPC table, a tab-separated text asset, into NpcData keyed by NPC id. It also answers
 * whether an NPC is currently available, by checking its optional Start/End strings against server
 * time. LoadTable and LoadTableAsync both end in ParseNpcTable; the async path uses an asset
 * bundle or Resources according to GameManager.instance.useBundleData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class NpcData
{
	public string	npcNameStringId;
	public string	npcPrefab;
	public int		LookAtTarget;
	public string	Start;
	/// <summary>
	/// Start and End are kept as raw strings and converted with DateTime.Parse, using the current
	/// culture, each time IsNpcOpened runs.
	/// </summary>
	public string	End;
}

public class NpcTable : Table
{
	private	Dictionary <int, NpcData>	_npcDataList = new Dictionary<int, NpcData>();
	private	string			TABLE_FILE_NAME			= "Xmls/Tables/NpcTable";

	public NpcData GetNpcData(int npcId)
	{
		if (_npcDataList.ContainsKey(npcId))
		{
			return _npcDataList[npcId];
		}
		return null;
	}
	
	/// <summary>
	/// An unknown NPC is closed, and an NPC with either bound empty is always open. Otherwise it is
	/// open only strictly between the two bounds: with Start at 10:00 and End at 12:00, a server
	/// time of exactly 10:00 returns false.
	/// </summary>
	public bool IsNpcOpened(int npcId)
	{
		NpcData npcData = GetNpcData(npcId);
		if (npcData == null)
		{
			return false;
		}
		
		if (string.IsNullOrEmpty(npcData.Start) || string.IsNullOrEmpty(npcData.End))
		{
			return true;
		}

		System.DateTime		serverTime = TimerManager.instance.GetServerTime();				
		// Compares Ticks, so both bounds are exclusive.
		if (serverTime.Ticks > System.DateTime.Parse(npcData.Start).Ticks)
		{
			if (serverTime.Ticks < System.DateTime.Parse(npcData.End).Ticks)
			{
				return true;
			}
		}
		return false;
	}

	public override void LoadTable()
	{
		TextAsset	ta = Resources.Load(TABLE_FILE_NAME) as TextAsset;
		ParseNpcTable (ta);
	}

	public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync <TextAsset> (TABLE_FILE_NAME, false);
			yield return operation;
			ParseNpcTable(operation.GetAsset<TextAsset>());
		}
		else
		{
			ResourceRequest	async = Resources.LoadAsync(TABLE_FILE_NAME);
			yield return async;
			ParseNpcTable(async.asset as TextAsset);
		}
	}

	private void ParseNpcTable(TextAsset ta)
	{
		ByteReader br = new ByteReader(ta);

		// Header 읽기
		string header = br.ReadLine();
		
		StringBuilder sb = new StringBuilder(header);
		sb.Append(" END");
		
		// Data 읽기
		string	line = string.Empty;
		do
		{
			line = br.ReadLine();
			string[]	words = line.Split('\t');
			int i = 0;

			// Header 읽기 종료, Header단어가 "END" 면 Parsing 종료
		    if (string.Compare(words[i++], sb.ToString()) == 0) 
				break;
			// i returns to 0 so the first word, which was not the terminator, is parsed as the NPC
			// id.
			i--;

			{
				NpcData npcData = new NpcData();

				// Row layout: id, npcNameStringId, npcPrefab, LookAtTarget, Start, End; a repeated
				// id makes Add throw.
				int id = int.Parse(words[i++]);

				npcData.npcNameStringId	= words[i++];
				npcData.npcPrefab		= words[i++];
				npcData.LookAtTarget	= int.Parse(words[i++]);
				npcData.Start			= words[i++];
				npcData.End				= words[i++];

				_npcDataList.Add(id, npcData);
			}
		} while (br.canRead);
	}
}
