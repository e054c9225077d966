/*
 * Reads the mini-game settings table, a tab-separated text asset with an id, category string and
 * integer value per row, into a dictionary keyed by id. LoadTable or LoadTableAsync loads the
 * asset; the async path uses an asset bundle or Resources according to
 * GameManager.instance.useBundleData. Parse fills the dictionary, and GetMiniGameSettingDataByID
 * reads from it.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System.Collections.Generic;

public class MiniGameSettingData
{
	public	int			ID;
	public	string		Category;
	public	int			Value;
}

public class MiniGameSettingTable : Table {

	private const string TABLE_FILE_NAME = "Xmls/Tables/MiniGameSetting";

	private	Dictionary <int, MiniGameSettingData>	_minigameSettingList = new Dictionary <int, MiniGameSettingData>();
	public	Dictionary <int, MiniGameSettingData>	minigameSettingList						{get {return _minigameSettingList;}}

	public override void LoadTable()
	{
		TextAsset	taMiniGameSetting = Resources.Load(TABLE_FILE_NAME) as TextAsset;
		Parse (taMiniGameSetting);
	}
	
	public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync <TextAsset> (TABLE_FILE_NAME, false);
			yield return operation;
			Parse (operation.GetAsset <TextAsset> ());
		}
		else
		{
			ResourceRequest	async = Resources.LoadAsync(TABLE_FILE_NAME);
			yield return async;
			Parse (async.asset as TextAsset);
		}
	}

	public void Parse(TextAsset ta)
	{
		ByteReader	br = new ByteReader(ta);

		// Header 읽기
		string	header = br.ReadLine();

		StringBuilder	sb = new StringBuilder(header);
		sb.Append(" END");

		string	line;
		int		i;
		do
		{
		    line = br.ReadLine();
		    string[] words = line.Split('\t');

		    // Header 읽기 종료, Header단어가 "END" 면 Parsing 종료
			i = 0;
		    // i is not advanced here, so the same first word is both checked against the
		    // terminator and parsed as the ID.
		    if (string.Compare(words[i], sb.ToString()) == 0) break;

			MiniGameSettingData	data = new MiniGameSettingData();
			// Row layout: ID, Category, Value.
			data.ID							= int.Parse(words[i++]);
			data.Category					= words[i++];
			data.Value						= int.Parse(words[i++]);
			
			// Adds through the public property into the same backing dictionary; a repeated ID
			// throws.
			minigameSettingList.Add(data.ID, data);
		} while (br.canRead);
	}
	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public MiniGameSettingData GetMiniGameSettingDataByID(int id)
	{

		MiniGameSettingData data;
		if (minigameSettingList.TryGetValue(id, out data))
		{
			return data;
		}
		return null;
	}
}
