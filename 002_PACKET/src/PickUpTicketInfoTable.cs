/*
 * Loads a two-level set of tab-separated tables. Each row of the index table names a pickup ticket
 * table. Each named table is loaded in its own coroutine and parsed into a list of reward entries.
 * The lists are stored in a shared dictionary keyed by the first line of each sub-table, and
 * GetPickupTicketInfoList matches its argument against that key. The coroutines run on
 * GameManager.instance, so the lists arrive after Parse returns, even when Parse is called from
 * the synchronous LoadTable.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class PickupTicketData
{
	public int UniqueID;
	public DailyMissionRewardType RewardType;
	public int RewardID;
	public int RewardCount;
}

public class PickUpTicketInfoTable : Table
{
	private const string PICKUP_TICKET_INFO_TABLE_FILE_NAME = "Xmls/Tables/PickUpTicketInfoTable";

	private Dictionary<string, List<PickupTicketData>> _pickupTicketInfoList = new Dictionary<string, List<PickupTicketData>>();

	public List<PickupTicketData> GetPickupTicketInfoList(string tableName)
	{
		if (_pickupTicketInfoList.ContainsKey (tableName))
		{
			return _pickupTicketInfoList[tableName];
		}
		
		return null;
	}

	public override void LoadTable()
	{ 
		TextAsset ta = Resources.Load (PICKUP_TICKET_INFO_TABLE_FILE_NAME) as TextAsset;

        Parse(ta);
    }

    public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData ) {
			AssetBundleLoadAssetOperation coroutine = ABDownloader.Instance.LoadDataAssetAsync<TextAsset> (PICKUP_TICKET_INFO_TABLE_FILE_NAME);
			yield return coroutine;
			Parse(coroutine.GetAsset<TextAsset>());
		} else {
			ResourceRequest req = Resources.LoadAsync (PICKUP_TICKET_INFO_TABLE_FILE_NAME);
			yield return req;
            Parse(req.asset as TextAsset);
		}
	}

	public void Parse(TextAsset ta)
	{
        var dataIndex = 0;
		// Splits on "\r\n" with StringSplitOptions.None, which keeps empty entries. Each line is
		// trimmed before it is split on tabs.
		string[] lineByArray = ta.text.Split (new string[] {"\r\n"} ,StringSplitOptions.None);
		string header = lineByArray[dataIndex++];

		StringBuilder tableEndBuilder = new StringBuilder (header);
		tableEndBuilder.Append (" END");

		//데이터행 읽기
		string line = string.Empty;
		int dataOffset = 0;

		// Called before the loop, which takes each sub-table name from the column index held in
		// PickUpTicketInfoTableManifest.Table.
		TableManager.instance.GetDataColumnIndices<PickUpTicketInfoTableManifest>("PickUpTicketInfoTable");

		// Stops at the marker row (the header line plus " END") or at the end of the line array.
		while (dataIndex < lineByArray.Length)
		{
			line = lineByArray[dataIndex++].Trim();
			string[] dataList = line.Split ('\t');
			dataOffset = 0; //초기화
			
			if (string.Compare(dataList[dataOffset], tableEndBuilder.ToString()) == 0)
			{
				break;
			}

			// Each row starts a separate coroutine, so several sub-tables can be loading at once
			// and can finish in any order.
			GameManager.instance.StartCoroutine(LoadPickupTicketTablesAsync(dataList[PickUpTicketInfoTableManifest.Table]));
		}
	}

	/// <summary>
	/// Makes the same bundle-or-Resources choice as LoadTableAsync, with the path built from the
	/// folder prefix and the row's table name.
	/// </summary>
	private IEnumerator LoadPickupTicketTablesAsync(string tableName) {
		if ( GameManager.instance.useBundleData ) {
			AssetBundleLoadAssetOperation coroutine = ABDownloader.Instance.LoadDataAssetAsync<TextAsset> ("Xmls/Tables/" + tableName);
			yield return coroutine;
			PickupTicketTableParse(coroutine.GetAsset<TextAsset>());
		} else {
			ResourceRequest req = Resources.LoadAsync ("Xmls/Tables/" + tableName);
			yield return req;
			PickupTicketTableParse(req.asset as TextAsset);
		}
	}

	private void PickupTicketTableParse(TextAsset ta)
	{
        var dataIndex = 0;
		string[] lineByArray = ta.text.Split (new string[] {"\r\n"} ,StringSplitOptions.None);
		string header = lineByArray[dataIndex++];
		
		StringBuilder tableEndBuilder = new StringBuilder (header);
		tableEndBuilder.Append (" END");

		//데이터행 읽기
		string line = string.Empty;
		int dataOffset = 0;

		List<PickupTicketData> pickupTicketDataList = new List<PickupTicketData>();

		while (dataIndex < lineByArray.Length)
		{
			line = lineByArray[dataIndex++].Trim();
			string[] dataList = line.Split ('\t');
			dataOffset = 0; //초기화
			
			if (string.Compare(dataList[dataOffset], tableEndBuilder.ToString()) == 0)
			{
				break;
			}

			var newPickuptTicketInfo = new PickupTicketData();

			// Columns: 0 is the unique ID, 1 the reward type name, 2 the reward ID and 3 the
			// reward count.
			newPickuptTicketInfo.UniqueID = Int32.Parse(dataList[dataOffset++]);
			// The index is read and advanced before Enum.Parse runs. An unrecognised type name
			// therefore leaves RewardType at the enum's default value, while RewardID still reads
			// column 2.
			try
			{
				newPickuptTicketInfo.RewardType = (DailyMissionRewardType)Enum.Parse(typeof(DailyMissionRewardType), dataList[dataOffset++], true);
			}
			catch {
			}
			newPickuptTicketInfo.RewardID = Int32.Parse(dataList[dataOffset++]);
			newPickuptTicketInfo.RewardCount = Int32.Parse(dataList[dataOffset++]);

			pickupTicketDataList.Add (newPickuptTicketInfo);
		}

		// Keyed by the sub-table's own header line, not by the name passed to
		// LoadPickupTicketTablesAsync. Add throws if two sub-tables share a header line.
		_pickupTicketInfoList.Add(lineByArray[0], pickupTicketDataList);
	}
}
