/*
 * Defines the record types for the shop catalogs and loads two of them, the dia shop and crystal
 * shop tables, from tab-separated text assets. ShopTable loads both synchronously through
 * Resources, or as a coroutine pair that finishes the dia table before starting the crystal one,
 * each choosing between asset bundle and Resources by GameManager's useBundleData flag. Dia rows
 * are grouped by OS type and then keyed by shop id, so GetDiaShopData sees only entries for the
 * running OS, while crystal rows are keyed by shop id alone. Both parsers stop at a marker row
 * built from the header line.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

public class PackageItem
{
	public string NameString;
	public ItemType ItemType;
	public int ItemId;	
	public int ItemCount;
	
}

public class PackageShopTable
{
	public string Category;
	/// <summary>
	/// Computed on every read from Category: a value for which IsNoneOrEmpty holds gives None, any
	/// other is parsed case-insensitively into PACKAGE_TYPE, and a name that is not a member
	/// throws.
	/// </summary>
	public PACKAGE_TYPE packageType {
		get
		{
	        if (Category.IsNoneOrEmpty())
	        	return PACKAGE_TYPE.None;
			return (PACKAGE_TYPE)Enum.Parse(typeof(PACKAGE_TYPE), Category, true);
		}
	}
	public PACKAGE_SALETYPE saleType;
	public int ShopId;
	public MoneyType MoneyType;
	public string ProductId;
	public int PreClearedShopId;
	public string BannerName;
	public string IllustName;
	public string GroupType;
	public string NameString;
	public string OpenTime;
	public string CloseTime;
	public int Buylimit;
	public int BuyPrice;
	public int BuyProductCnt;
	public List<PackageItem> package = new List<PackageItem>();
}

public class DiaShopTable
{
	public OSType OsType;
	public string ProductId;
	public int ShopId;
	public string ShopIcon;
	public int CashCount;
	public int BonusCashCount;
	public float ViewPrice;
	public float BuyPrice;
	public MoneyType MoneyType;
	public bool EventChack = false;
}

public class DiaShopTableGroup
{
	/// <summary>
	/// Keyed by ShopId; one instance holds the rows of a single OS type, so ids need to be unique
	/// only within that OS.
	/// </summary>
	public Dictionary<int, DiaShopTable> diaShopTableGroup = new Dictionary<int, DiaShopTable>();
}

public class CrystalShopTable
{
	public int ShopId;
	public string NameString;
	public string ShopIcon;
	public ItemType ItemType;
	public string ItemId;	
	public int ItemCount;
	public int buyPrice;
    public int Buylimit;
    public int BuyProductCnt;
}

public class ShopTable : Table 
{
	const string DIASHOP_TABLE_FILE_NAME = "Xmls/Tables/DiaShopTable";
	const string CRYSTALSHOP_TABLE_FILE_NAME = "Xmls/Tables/CrystalShopTable";

	/// <summary>
	/// Outer key is a row's OS type and inner key its ShopId; the getter below returns this same
	/// dictionary, not a copy.
	/// </summary>
	Dictionary<OSType, DiaShopTableGroup> _dictDiaShopTable = new Dictionary<OSType, DiaShopTableGroup>();
	public Dictionary<OSType, DiaShopTableGroup> dictDiaShopTable
	{
		get { return _dictDiaShopTable; }
	}
	
	Dictionary<int, CrystalShopTable> _dictCrystalTable = new Dictionary<int, CrystalShopTable>();
	public Dictionary<int, CrystalShopTable> dictCrystalTable
	{
		get { return _dictCrystalTable; }
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public override IEnumerator LoadTableAsync()
	{
		if (GameManager.instance != null)
		{
			// Yielding on each started coroutine makes the crystal load begin only after the dia
			// table has been parsed.
			yield return GameManager.instance.StartCoroutine(LoadDiaShopTableAsync());
			yield return GameManager.instance.StartCoroutine(LoadCrystalShopTableAsync());
		}
	}
	
	public override void LoadTable()
	{
		LoadDiaShopTable();
		LoadCrystalShopTable();
	}

	#region DiaShop

	public DiaShopTable GetDiaShopData(int shopId)
	{
		// Looks up the group for GameManager's current OS type, then the shop id inside it;
		// returns null if either level is missing, e.g. an id present only under another OS type.
		if (_dictDiaShopTable.ContainsKey(GameManager.instance.GetOSType()) && _dictDiaShopTable[GameManager.instance.GetOSType()].diaShopTableGroup.ContainsKey(shopId))
	    	return _dictDiaShopTable[GameManager.instance.GetOSType()].diaShopTableGroup[shopId];
		return null;
	}
	
	public void LoadDiaShopTable()
	{
		TextAsset ta = Resources.Load (DIASHOP_TABLE_FILE_NAME) as TextAsset; 
		ParseDiaShopTable (ta);
	}

	public IEnumerator LoadDiaShopTableAsync()
	{
		// Bundle mode loads through ABDownloader, otherwise through Resources.LoadAsync; either
		// way the TextAsset goes to the same parser.
		if(GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(DIASHOP_TABLE_FILE_NAME, false);
			yield return operation;
			ParseDiaShopTable(operation.GetAsset<TextAsset>());	
		}
		else
		{
			ResourceRequest async = Resources.LoadAsync (DIASHOP_TABLE_FILE_NAME);
			yield return async;
			ParseDiaShopTable (async.asset as TextAsset);
		}
	}
	
	public void ParseDiaShopTable(TextAsset ta)
	{
		int lineNum = 0;
		string[] lineTokens = ta.text.Split(new string[] {"\r\n"}, System.StringSplitOptions.None);
		
		// Header line; its text plus " END" forms the first-field marker that ends the row loop,
		// so rows after it are never parsed.
		string descLine = lineTokens[lineNum++];
		StringBuilder checkText = new StringBuilder(descLine);
		checkText.Append(" END");
		
		string line = System.String.Empty;
		
		// Called before any row is read; each field below is then located through a
		// DiaShopDataManifest column index rather than a fixed position.
		TableManager.instance.GetDataColumnIndices<DiaShopDataManifest>("DiaShopData");

		// DataTable에서 Data 뽑아서 Dictionary 에 넣는다.
		while(lineNum < lineTokens.Length)
		{
			line = lineTokens[lineNum++].Trim();
			string[] tokens = line.Split('\t');
			
			if (String.Compare(tokens[0], checkText.ToString()) == 0)
			{
				break;
			}
            
			DiaShopTable diaShopTable = new DiaShopTable();
			diaShopTable.OsType = (OSType)Enum.Parse(typeof(OSType), (tokens[DiaShopDataManifest.OsType] as string).ToUpper(), true);
			diaShopTable.ProductId = tokens[DiaShopDataManifest.ProductID];
			diaShopTable.ShopId = int.Parse(tokens[DiaShopDataManifest.ShopId]);
			diaShopTable.ShopIcon = tokens[DiaShopDataManifest.ShopIcon];
			diaShopTable.CashCount = int.Parse(tokens[DiaShopDataManifest.CashCount]);
			diaShopTable.BonusCashCount = int.Parse(tokens[DiaShopDataManifest.BonusCashCount]);
			// Prices parse with the invariant culture, so a field such as 1.99 reads the same
			// under any device locale.
			diaShopTable.ViewPrice = float.Parse(tokens[DiaShopDataManifest.ViewPrice], System.Globalization.CultureInfo.InvariantCulture);
			diaShopTable.BuyPrice = float.Parse(tokens[DiaShopDataManifest.BuyPrice], System.Globalization.CultureInfo.InvariantCulture);
			diaShopTable.MoneyType = (MoneyType)Enum.Parse(typeof(MoneyType), (tokens[DiaShopDataManifest.MoneyType] as string).ToUpper(), true);
			// Boolean.Parse accepts only true or false in any letter case; any other text, such as
			// 1, throws.
			diaShopTable.EventChack = Boolean.Parse(tokens[DiaShopDataManifest.EventChack]);
			
			// The first row seen for an OS type creates its group; e.g. rows (OS A, id 1), (OS A,
			// id 2), (OS B, id 1) yield two groups, while a repeated id under one OS makes Add
			// throw.
			if(dictDiaShopTable.ContainsKey(diaShopTable.OsType))
			{
				dictDiaShopTable[diaShopTable.OsType].diaShopTableGroup.Add(diaShopTable.ShopId, diaShopTable);
			}
			else
			{
				DiaShopTableGroup diaShopTableGroup = new DiaShopTableGroup();
				diaShopTableGroup.diaShopTableGroup.Add(diaShopTable.ShopId, diaShopTable);
				dictDiaShopTable.Add(diaShopTable.OsType, diaShopTableGroup);
			}
		}
	}

	#endregion

	#region CrystalShop

	public void LoadCrystalShopTable()
	{
		TextAsset ta = Resources.Load (CRYSTALSHOP_TABLE_FILE_NAME) as TextAsset;
		ParseCrystalShopTable (ta);
	}
	
	public IEnumerator LoadCrystalShopTableAsync()
	{
		if(GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(CRYSTALSHOP_TABLE_FILE_NAME, false);
			yield return operation;
			ParseCrystalShopTable(operation.GetAsset<TextAsset>());	
		}
		else
		{
			ResourceRequest async = Resources.LoadAsync (CRYSTALSHOP_TABLE_FILE_NAME);
			yield return async;
			ParseCrystalShopTable (async.asset as TextAsset);
		}
	}
	
	public void ParseCrystalShopTable(TextAsset ta)
	{
		int lineNum = 0;
		// Lines are split only on CRLF, so a file with bare LF endings arrives as a single header
		// line and yields no rows.
		string[] lineTokens = ta.text.Split(new string[] {"\r\n"}, System.StringSplitOptions.None);
		
		string descLine = lineTokens[lineNum++];
		StringBuilder checkText = new StringBuilder(descLine);
		checkText.Append(" END");
		
		string line = System.String.Empty;
		
		int cnt = 0;
		
		// DataTable에서 Data 뽑아서 Dictionary 에 넣는다.
		while(lineNum < lineTokens.Length)
		{
			line = lineTokens[lineNum++].Trim();
			string[] tokens = line.Split('\t');
			
			// This parser uses a fixed column order instead of manifest indices: shop id, name,
			// icon, item type, item id kept as text, item count, then price, with cnt advancing
			// one field per assignment.
			cnt = 0;
			if (String.Compare(tokens[cnt], checkText.ToString()) == 0)
			{
				break;
			}
            
			CrystalShopTable crystalShopTable = new CrystalShopTable();
			crystalShopTable.ShopId = int.Parse(tokens[cnt++]);
			crystalShopTable.NameString = tokens[cnt++];
			crystalShopTable.ShopIcon = tokens[cnt++];
			crystalShopTable.ItemType = (ItemType)Enum.Parse(typeof(ItemType), (tokens[cnt++] as string).ToUpper(), true);
			crystalShopTable.ItemId = tokens[cnt++];
			crystalShopTable.ItemCount = int.Parse(tokens[cnt++]);
			crystalShopTable.buyPrice = int.Parse(tokens[cnt++]);
			// Keyed by ShopId; a duplicate id, including one from parsing the same table again
			// into this instance, makes Add throw.
			dictCrystalTable.Add(crystalShopTable.ShopId, crystalShopTable);
		}
	}

	#endregion
}
