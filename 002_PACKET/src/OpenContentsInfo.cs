/*
 * Loads a tab-separated text table of content-unlock entries into a dictionary keyed by integer
 * ID, and looks entries up by an OpenContentID enum value. LoadTable reads the asset synchronously
 * from Resources. LoadTableAsync picks an asset bundle or Resources depending on
 * GameManager.instance.useBundleData. Both end in Parse, which fills the one shared dictionary.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class OpenContentsInfo
{
    public string openContentName;
	public int preQuestID;
	public string stringTableId; //오픈에 특이한 조건
}

public class OpenContentsInfoTable : Table
{
	private const string TABLE_FILE_NAME = "Xmls/Tables/OpenContentTable";

	private Dictionary<int, OpenContentsInfo> _openContentsInfoList = new Dictionary<int, OpenContentsInfo>();

    public Dictionary<int, OpenContentsInfo> openContentsInfoList { get { return _openContentsInfoList;} }

    /// <summary>
    /// Casts the enum to int to match the keys Parse stored, and returns null instead of throwing
    /// when the ID has no row.
    /// </summary>
    public OpenContentsInfo GetOpenContentInfo(OpenContentID openContentID)
    {
        if (openContentsInfoList.ContainsKey((int)openContentID))
        {
            return openContentsInfoList[(int)openContentID];
        }
        return null;
    }

	public override void LoadTable()
	{ 
		TextAsset ta = Resources.Load (TABLE_FILE_NAME) as TextAsset;

        Parse(ta);
    }

    public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData ) {
			AssetBundleLoadAssetOperation coroutine = ABDownloader.Instance.LoadDataAssetAsync<TextAsset> (TABLE_FILE_NAME);
			yield return coroutine;
			Parse(coroutine.GetAsset<TextAsset>());
		} else {
			ResourceRequest req = Resources.LoadAsync (TABLE_FILE_NAME);
			yield return req;
            Parse(req.asset as TextAsset);
		}
	}

	/// <summary>
	/// Reads the first line as the header, then one row per line until a row's first field equals
	/// the header plus " END"; a header "X" gives the marker "X END". Columns are positional: 0 is
	/// the ID, 1 the name and 2 the prerequisite quest ID. The dictionary is never cleared, so Add
	/// throws on a repeated ID, including when the same table is parsed twice.
	/// </summary>
	public void Parse(TextAsset ta)
	{
		//테이블 헤더 읽기
		//문자열 읽기
		//tab으로 스플릿 해서 

		ByteReader byteReader = new ByteReader (ta);
		string header = byteReader.ReadLine ();
		
		StringBuilder tableEndBuilder = new StringBuilder (header);
		tableEndBuilder.Append (" END");
		
		//데이터행 읽기
		string line = string.Empty;
		int dataOffset = 0;
		do
		{
			line = byteReader.ReadLine();
			string[] dataList = line.Split ('\t');
			// Reset on every row so that each row's columns are read from index 0.
			dataOffset = 0; //초기화

            if (string.Compare(dataList[dataOffset], tableEndBuilder.ToString()) == 0)
			{
			    break;
            }

            OpenContentsInfo newOpenContentsInfo = new OpenContentsInfo();

            int openContentID = int.Parse(dataList[dataOffset++]);
			newOpenContentsInfo.openContentName = dataList[dataOffset++];
			newOpenContentsInfo.preQuestID = int.Parse(dataList[dataOffset++]);
			_openContentsInfoList.Add(openContentID, newOpenContentsInfo);
		}
		while(byteReader.canRead);
	}
}
