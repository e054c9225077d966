/*
 * Loads the gacha box table, keeps each box whose end date is still ahead of server time, and
 * groups the kept boxes by GachaType. While parsing it collects each distinct item-table name the
 * boxes refer to. Once every row is read, it starts one coroutine per name to load that item
 * table. Each loaded item table is attached to every box with the same gachaTable value.
 * GetGachaBoxList then filters the stored boxes against the current server time. Parse must finish
 * before the item tables load, because the name list they are matched against is built there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

/// <summary>
/// Parse fills the scalar fields of one box row in fixed column order. GachaTableParse fills the
/// two item lists later, once the named item table arrives.
/// </summary>
public class GachaBoxData
{
    public GachaType gachaType;
    public int gachaID                                = 0;
    public string gachaTable;
    public string illustName;
    public string bookletDesc;
    public string dropRateDesc;
    public int useTicketID                            = 0;

    public int diaPrice1EA                            = 0;
    public int diaPrice10EA                           = 0;

    /// <summary>
    /// Kept as raw strings. GetGachaBoxList parses them with DateTime.Parse on every call, and
    /// Parse parses endDate while loading.
    /// </summary>
    public string startDate;
    public string endDate;

    public bool discountDailyReset                    = false;
    public int discountDiaPrice1EA                    = 0;
    public int discountDiaPrice10EA                   = 0;
    public string discountStartDate;
    public string discountEndDate;
    public int discountCount1EA                       = 0;
    public int discountCount10EA                      = 0;

    /// <summary>
    /// Holds only the entries of randomBoxItemData whose IsPreview is true, appended by
    /// GachaTableParse.
    /// </summary>
    public List<RandomBoxItemData> previewItemData    = new List<RandomBoxItemData>();
    public List<RandomBoxItemData> randomBoxItemData  = new List<RandomBoxItemData>();
}
public class RandomBoxInfoTable : Table 
{
    private const string RANDOMBOX_TABLE_FILE_NAME  = "Xmls/Tables/RandomBoxInfoTable";
    /// <summary>
    /// Holds only boxes whose endDate was later than server time when Parse ran. Boxes that have
    /// not started yet are still stored here.
    /// </summary>
    private Dictionary <GachaType, List<GachaBoxData>> _gachaBoxList = new Dictionary <GachaType, List<GachaBoxData>>();
    /// <summary>
    /// Holds distinct gachaTable names in order of first appearance. LoadGachaTables starts one
    /// load per entry, and GachaTableParse only attaches a file whose first line is in this list.
    /// </summary>
    private List <string> _gachaTableNameList = new List<string>();
	
	public // handles : _gachaBoxList
    Dictionary <GachaType, List<GachaBoxData>> gachaBoxList
    {
        set { _gachaBoxList = value; }
        get { return _gachaBoxList; }
    }

	/// <summary>
	/// Always returns a new list, never null. GemTicket merges the Weapon, Armor and PandoraChest
	/// lists, in that order. A type with no entry leaves boxList null, so the result is empty. Both
	/// time bounds are strict. With start 10:00, end 18:00 and server time 10:00 the box is left
	/// out; at 12:00 it is returned.
	/// </summary>
	public List<GachaBoxData> GetGachaBoxList (GachaType type)
    {
        List<GachaBoxData> boxList = null;

        if (GachaType.GemTicket == type)
        {
            boxList = new List<GachaBoxData>();

            if (_gachaBoxList.ContainsKey(GachaType.Weapon))
            {
                boxList.AddRange(_gachaBoxList[GachaType.Weapon]);
            }

            if (_gachaBoxList.ContainsKey(GachaType.Armor))
            {
                boxList.AddRange(_gachaBoxList[GachaType.Armor]);
            }
            
            if (_gachaBoxList.ContainsKey(GachaType.PandoraChest))
            {
                boxList.AddRange(_gachaBoxList[GachaType.PandoraChest]);
            }
        }
		else
		{
			// On a miss TryGetValue sets boxList to null, and the loop condition below treats null
			// as zero boxes.
			_gachaBoxList.TryGetValue(type, out boxList);
		}
		List<GachaBoxData> gachaList = new List<GachaBoxData>();
        DateTime serverTime = TimerManager.instance.GetServerTime();
        for (int i = 0; boxList != null && i < boxList.Count; i++)
        {
            DateTime startTime = DateTime.Parse(boxList[i].startDate);
            DateTime endTime = DateTime.Parse(boxList[i].endDate);
            if( startTime.Ticks < serverTime.Ticks && serverTime.Ticks < endTime.Ticks )
            {
                gachaList.Add(boxList[i]);
            }
        }
		return gachaList;
	}

    /// <summary>
    /// Scans every type's list and returns the first box whose gachaTable matches exactly. Returns
    /// null when no box matches. The order across types follows dictionary enumeration.
    /// </summary>
    public GachaBoxData GetGachaBox (string gachaTable)
	{
        var iter = _gachaBoxList.GetEnumerator();
        
        while (iter.MoveNext())
        {
            List<GachaBoxData> boxlist = iter.Current.Value;
            
            for(int i = 0 ; i < boxlist.Count ; i++)
            {
                if (boxlist[i].gachaTable == gachaTable)
                {
                    return boxlist[i];
                }
            }
        }
        
        return null;
	}

	void Start ()
    {
	
	}

	void Update ()
    {
	
	}
	
    /// <summary>
    /// Loads the table synchronously from Resources and parses it at once.
    /// </summary>
    public override void LoadTable()
	{
		TextAsset ta =  Resources.Load(RANDOMBOX_TABLE_FILE_NAME) as TextAsset;
        Parse(ta);
	}

    /// <summary>
    /// Reads from Resources or from an asset bundle, depending on GameManager.useBundleData. Either
    /// branch passes the TextAsset to Parse after the load completes.
    /// </summary>
    public override IEnumerator LoadTableAsync()
    {
        /// 로컬로 할 경우
        if (GameManager.instance.useBundleData == false)
        {
            ResourceRequest req = Resources.LoadAsync(RANDOMBOX_TABLE_FILE_NAME);
            yield return req;

            Parse(req.asset as TextAsset);
        }
        else
        {
            AssetBundleLoadAssetOperation op = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(RANDOMBOX_TABLE_FILE_NAME);
            yield return op;
            Parse(op.GetAsset<TextAsset>());
        }
    }

	/// <summary>
	/// Splits on CRLF only. The first line is kept as the table's marker, and parsing stops at the
	/// first row whose first column equals that marker followed by " END". Rows after the END row
	/// are ignored.
	/// </summary>
	public void Parse(TextAsset ta)
	{
        int index = 0;

		string[] pages = ta.text.Split(new string[]{"\r\n"}, StringSplitOptions.None);

		string firstLine = pages[index++];

		StringBuilder sb = new StringBuilder(firstLine);
		sb.Append(" END");

		string readLine = string.Empty;
        int parser = 0;

		while (index < pages.Length)
		{			
			// Surrounding whitespace is trimmed before the tab split, so columns are counted from
			// the trimmed text.
			readLine = pages[index++].Trim();
			string[] split = readLine.Split('\t');
            parser = 0;
			
			if (string.Compare(split[parser], sb.ToString ()) == 0)
				break;
		
			GachaBoxData data = new GachaBoxData();
            // Eighteen columns are read in this exact order. A row with fewer columns throws
            // IndexOutOfRangeException.
            data.gachaID = int.Parse(split[parser++]);
            data.gachaType = (GachaType)Enum.Parse(typeof(GachaType), split[parser++]);
            data.gachaTable = split[parser++];
            data.illustName = split[parser++];
            data.bookletDesc = split[parser++];
            data.dropRateDesc = split[parser++];
            data.useTicketID = int.Parse(split[parser++]);
            data.diaPrice1EA = int.Parse(split[parser++]);
            // The price columns run 1EA, discounted 1EA, 10EA, discounted 10EA, which differs from
            // the field declaration order.
            data.discountDiaPrice1EA = int.Parse(split[parser++]);
            data.diaPrice10EA = int.Parse(split[parser++]);
            data.discountDiaPrice10EA = int.Parse(split[parser++]);
            data.discountDailyReset = bool.Parse(split[parser++]);
            data.startDate = split[parser++];
            data.endDate = split[parser++];
            data.discountStartDate = split[parser++];
            data.discountEndDate = split[parser++];
            data.discountCount1EA = int.Parse(split[parser++]);
            data.discountCount10EA = int.Parse(split[parser++]);

            // Only the end date is checked here. A box already ended is dropped for good, while a
            // future box is kept and left for GetGachaBoxList to filter by start time.
            DateTime serverTime = TimerManager.instance.GetServerTime();
            DateTime endTime = DateTime.Parse(data.endDate);
            if( serverTime.Ticks < endTime.Ticks )
            {
                // The first box of a type creates that type's list, and later boxes of the same
                // type append to it.
                if (!gachaBoxList.ContainsKey(data.gachaType))
                {
                    List<GachaBoxData> boxlist = new List<GachaBoxData>();
                    
                    boxlist.Add(data);
                    gachaBoxList.Add(data.gachaType, boxlist);
                }
                else
                {
                    gachaBoxList[data.gachaType].Add(data);
                }
				// Several boxes may share one item table. The name is recorded once, so each table
				// is loaded only once.
				if( _gachaTableNameList.Contains(data.gachaTable) == false )
				{
					_gachaTableNameList.Add(data.gachaTable);
				}
			}
		}

		// Runs after the whole box list is built, so every kept box is found when the item tables
		// arrive.
		LoadGachaTables();
	}
	/// <summary>
	/// Loads "Xmls/Tables/" plus the name from Resources or from a bundle, following the same
	/// switch as LoadTableAsync. It then hands the asset to GachaTableParse.
	/// </summary>
	public IEnumerator LoadGachaTablesAsync(string tableName)
	{
		/// 로컬로 할 경우
		if( GameManager.instance.useBundleData == false )
		{
			ResourceRequest req = Resources.LoadAsync("Xmls/Tables/" + tableName);
			yield return req;
			
			GLog.Debug.Log("TABLE : "  + tableName);
			GachaTableParse(req.asset as TextAsset);
		}
		else
		{
			AssetBundleLoadAssetOperation op = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>("Xmls/Tables/" + tableName);
			yield return op;
			GachaTableParse(op.GetAsset<TextAsset>());
		}
	}
	/// <summary>
	/// Starts each load as its own coroutine on GameManager and returns at once. The loads run side
	/// by side and may finish in any order.
	/// </summary>
	public void LoadGachaTables ()
	{
		for (int i=0 ; i<_gachaTableNameList.Count ; i++)
		{
			GameManager.instance.StartCoroutine(LoadGachaTablesAsync( _gachaTableNameList[i] ));
		}
	}
	/// <summary>
	/// Builds one item list from the file, then attaches it to the matching boxes. The file's first
	/// line acts both as the END marker base and as the table name matched against
	/// _gachaTableNameList.
	/// </summary>
	public void GachaTableParse(TextAsset ta)
	{
        int index = 0;
		string[] pages = ta.text.Split(new string[]{"\r\n"}, StringSplitOptions.None);
        string firstline = pages[index++];
        StringBuilder sb = new StringBuilder(firstline);
        sb.Append(" END");

        string readline = string.Empty;
        int parser = 0;

		List<RandomBoxItemData> randomItemList = new List<RandomBoxItemData>();
        while (index < pages.Length)
        {
            readline = pages[index++].Trim();
            string[] split = readline.Split('\t');
            parser = 0;

            if (string.Compare(split[parser], sb.ToString()) == 0)
                break;

			RandomBoxItemData data = new RandomBoxItemData();

            // The first column of each item row is skipped.
            parser++;

            data.RewardType = (PandoraChestRewardType)Enum.Parse(typeof(PandoraChestRewardType), split[parser++]);
            data.RewardID = Convert.ToInt32(split[parser++]);
            data.Count = Convert.ToInt32(split[parser++]);
            data.Ratio = Convert.ToInt32(split[parser++]);
            data.IsPreview = bool.Parse(split[parser++]);
			data.pickUpType = (PickUpType)Enum.Parse(typeof(PickUpType), split[parser++]);
            // Nine columns are consumed per row: one skipped, six read, the SortSlot column
            // skipped, then Rate.
            parser++; // SortSlot Column

			// The invariant culture makes a rate such as "0.25" parse the same on every device
			// locale.
			data.Rate = float.Parse(split[parser++], System.Globalization.CultureInfo.InvariantCulture);
			randomItemList.Add(data);
		}

		// A file whose first line is not a recorded table name is parsed but attached to no box.
		if (_gachaTableNameList.Contains(firstline))
		{
			foreach (List<GachaBoxData> boxlist in _gachaBoxList.Values)
			{
				foreach (GachaBoxData item in boxlist)
				{
					if (item.gachaTable != firstline)
						continue;
					// Every box using this table gets the same list instance, so a change through
					// one box is seen by all of them.
					item.randomBoxItemData = randomItemList;

					for (int i = 0; i < randomItemList.Count; i++)
					{
						if (randomItemList[i].IsPreview == true )
						{
							item.previewItemData.Add( randomItemList[i] );
						}
					}
				}
			}
		}
	}
}
