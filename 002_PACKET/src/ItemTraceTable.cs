/*
 * Loads and saves a tab-separated text table that maps an integer key to three lists of trace
 * entries: quest, nest and dark-lair records. LoadTable reads the asset synchronously from
 * Resources. LoadTableAsync reads it from an asset bundle or from Resources, depending on
 * GameManager.instance.useBundleData. Both hand the TextAsset to Parse, which appends into
 * _itemTraceList. Save writes the layout Parse reads: a header line, then for each key a key line
 * and three count-prefixed blocks, and finally the header followed by " END".
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class TraceQuestInfo
{
	/// <summary>
	/// Stored in the file by enum name: Save writes category.ToString() and Parse reads it back
	/// with a case-sensitive Enum.Parse.
	/// </summary>
	public QuestCategory	category;
	public int		chapterId;
	public int		questId;
	public string		subjectId;
	public string		descriptionId;
	public int		missionId;
}

public class TraceNestInfo
{
	public int		nestId;
	public int		questId;
	public string		subjectId;
	public string		descriptionId;
	public int		missionId;
}

public class TraceDarkLairInfo
{
	public int		groupId;
	public int		floor;
	public int		missionId;
	public string		missionStringId;
}

public class ItemTraceData
{
	/// <summary>
	/// The lists start empty, so Parse can append and Save can count without null checks; an empty
	/// list round-trips as a count line of 0.
	/// </summary>
	public List<TraceQuestInfo> listTraceQuestInfo = new List<TraceQuestInfo>();
	public List<TraceNestInfo>	listTraceNestInfo = new List<TraceNestInfo>();
	public List<TraceDarkLairInfo>	listTraceDarkLairInfo = new List<TraceDarkLairInfo>();
}

public class ItemTraceTable : Table
{
	private const string		ITEM_TRACE_TABLE_FILE_NAME = "Xmls/Tables/ItemTraceTable";
	/// <summary>
	/// Filled only by Parse and never cleared, so parsing twice adds to the same dictionary; a key
	/// that is already present makes Dictionary.Add throw.
	/// </summary>
	private Dictionary<int, ItemTraceData>	_itemTraceList = new Dictionary<int, ItemTraceData>();

	public	Dictionary<int, ItemTraceData> itemTraceList	{ get { return _itemTraceList; } }

	/// <summary>
	/// Returns null for an unknown id instead of throwing.
	/// </summary>
	public ItemTraceData GetItemTraceData(int id)
	{
		if (_itemTraceList.ContainsKey(id))
		{
			return _itemTraceList[id];
		}
		return null;
	}

	public override void LoadTable()
	{
		TextAsset	taItemTraceList = Resources.Load(ITEM_TRACE_TABLE_FILE_NAME) as TextAsset;
		Parse (taItemTraceList);
	}

	public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation opItemTraceList = ABDownloader.Instance.LoadDataAssetAsync <TextAsset> (ITEM_TRACE_TABLE_FILE_NAME, false);
			yield return opItemTraceList;
			Parse (opItemTraceList.GetAsset <TextAsset> ());
		}
		else
		{
			ResourceRequest	asyncItemTraceList = Resources.LoadAsync(ITEM_TRACE_TABLE_FILE_NAME);
			yield return asyncItemTraceList;
			Parse (asyncItemTraceList.asset as TextAsset);
		}
	}

	/// <summary>
	/// A record is a key line, then a quest count line and that many quest lines, then the same for
	/// nests and for dark lairs; parsing stops at the terminator line or when the reader runs out.
	/// </summary>
	public void Parse(TextAsset taItemTraceList)
	{
		ByteReader	br = new ByteReader(taItemTraceList);

		// Header 읽기
		string	header = br.ReadLine();

		// The terminator is the header text plus " END"; for example, "ItemTraceData" becomes
		// "ItemTraceData END", which is exactly the last line Save writes.
		StringBuilder	sb = new StringBuilder(header);
		sb.Append(" END");

		string[]	words;
		string		line;
		int			i;
		do
		{
		    line = br.ReadLine();
		    words = line.Split('\t');
			i = 0;
		    if (string.Compare(words[i++], sb.ToString()) == 0) break;

			// On a non-terminator line, i is stepped back to 0 so the same first word is parsed as
			// the record key.
			i--;
		    int itemQualityTypeId = int.Parse(words[i++]);

			ItemTraceData	itemTraceData = new ItemTraceData();

			// Quest List 읽기 시작
			line = br.ReadLine();
		    // A count of 0 skips the loop, and the very next line is read as the nest count.
		    int iQuestListCount = int.Parse(line);

			for (int j = 0; j < iQuestListCount; j++) {
				line = br.ReadLine();
				words = line.Split('\t');

				i = 0;
				TraceQuestInfo		traceQuestInfo = new TraceQuestInfo();
				// Quest line fields in order: category name, chapterId, questId, subjectId,
				// descriptionId, missionId.
				traceQuestInfo.category = (QuestCategory)System.Enum.Parse(typeof(QuestCategory), words[i++]);
				traceQuestInfo.chapterId = int.Parse(words[i++]);
				traceQuestInfo.questId = int.Parse(words[i++]);
				traceQuestInfo.subjectId = words[i++];
				traceQuestInfo.descriptionId = words[i++];
				traceQuestInfo.missionId = int.Parse(words[i++]);
				itemTraceData.listTraceQuestInfo.Add(traceQuestInfo);
			}
			// Quest List 읽기 종료


			// Nest List 읽기 시작
			line = br.ReadLine();
		    // The same counter variable is reused for the nest block and then for the dark-lair
		    // block.
		    iQuestListCount = int.Parse(line);

			for (int j = 0; j < iQuestListCount; j++) {
				line = br.ReadLine();
				words = line.Split('\t');

				i = 0;
				TraceNestInfo		traceQuestInfo = new TraceNestInfo();
				traceQuestInfo.nestId = int.Parse(words[i++]);
				traceQuestInfo.questId = int.Parse(words[i++]);
				traceQuestInfo.subjectId = words[i++];
				traceQuestInfo.descriptionId = words[i++];
				traceQuestInfo.missionId = int.Parse(words[i++]);
				itemTraceData.listTraceNestInfo.Add(traceQuestInfo);
			}
			// Nest List 읽기 종료


			// DarkLair List 읽기 시작
			line = br.ReadLine();
		    iQuestListCount = int.Parse(line);

			for (int j = 0; j < iQuestListCount; j++) {
				line = br.ReadLine();
				words = line.Split('\t');

				i = 0;
				TraceDarkLairInfo		traceQuestInfo = new TraceDarkLairInfo();
				// Dark-lair line fields in order: groupId, floor, missionId, missionStringId.
				traceQuestInfo.groupId = int.Parse(words[i++]);
				traceQuestInfo.floor = int.Parse(words[i++]);
				traceQuestInfo.missionId = int.Parse(words[i++]);
				traceQuestInfo.missionStringId = words[i++];
				itemTraceData.listTraceDarkLairInfo.Add(traceQuestInfo);
			}
			// DarkLair List 읽기 종료

			_itemTraceList.Add(itemQualityTypeId, itemTraceData);
		} while (br.canRead);
	}

	/// <summary>
	/// The relative path resolves against the process working directory, and FileMode.Create
	/// truncates any existing file; in the Unity editor that directory is the project root, so this
	/// file is the one ITEM_TRACE_TABLE_FILE_NAME loads.
	/// </summary>
	static public void Save(Dictionary<int, ItemTraceData> dicItemTraceData)
	{
		// file 생성
		FileStream		fs = new FileStream("Assets/Resources/Xmls/Tables/ItemTraceTable.txt", FileMode.Create, FileAccess.Write);
		StreamWriter	sw = new StreamWriter(fs, Encoding.UTF8);

		sw.WriteLine("ItemTraceData");

		foreach (var data in dicItemTraceData)
		{
			// The key goes on its own line, matching Parse, which reads the key line before the
			// quest count.
			sw.WriteLine(data.Key.ToString());

			sw.WriteLine(data.Value.listTraceQuestInfo.Count.ToString());
			for (int i = 0; i < data.Value.listTraceQuestInfo.Count; i++)
			{
				string		line;

				TraceQuestInfo	info = data.Value.listTraceQuestInfo[i];
				// Field order must mirror Parse exactly, because Parse reads by position, not by
				// name.
				line = info.category.ToString();
				line += "\t" + info.chapterId;
				line += "\t" + info.questId;
				line += "\t" + info.subjectId;
				line += "\t" + info.descriptionId;
				line += "\t" + info.missionId;

				sw.WriteLine(line);
			}

			sw.WriteLine(data.Value.listTraceNestInfo.Count.ToString());
			for (int i = 0; i < data.Value.listTraceNestInfo.Count; i++)
			{
				string		line;

				TraceNestInfo	info = data.Value.listTraceNestInfo[i];
				line = info.nestId.ToString();
				line += "\t" + info.questId;
				line += "\t" + info.subjectId;
				line += "\t" + info.descriptionId;
				line += "\t" + info.missionId;

				sw.WriteLine(line);
			}

			sw.WriteLine(data.Value.listTraceDarkLairInfo.Count.ToString());
			for (int i = 0; i < data.Value.listTraceDarkLairInfo.Count; i++)
			{
				string		line;

				TraceDarkLairInfo	info = data.Value.listTraceDarkLairInfo[i];
				line = info.groupId.ToString();
				line += "\t" + info.floor;
				line += "\t" + info.missionId;
				line += "\t" + info.missionStringId;

				sw.WriteLine(line);
			}
		}

		// Matches the header + " END" terminator that ends Parse's loop.
		sw.WriteLine("ItemTraceData END");

		// file close
		sw.Close();
	}
}
