/*
 * Reads the jewel option table, a tab-separated text asset, into one JewelOptionData per item id,
 * each with two weapon and two armor elemental options. LoadTable loads it synchronously;
 * LoadTableAsync loads it from an asset bundle or from Resources according to
 * GameManager.instance.useBundleData. Both pass the asset to ParseJewelOptionTable, which fills
 * _dicJewelOptionData for GetJewelOptionData.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;

public class JewelOption
{
	public ElementalType	elementalType = ElementalType.ELEMENTAL_NONE;
	public int				value = 0;
}

public class JewelOptionData
{
	public int					itemId = 0;
	public List<JewelOption>	weaponOptionList = new List<JewelOption>();
	public List<JewelOption>	armorOptionList = new List<JewelOption>();
}

public class JewelOptionTable : Table
{
	private const string JEWEL_OPTION_TABLE_FILE_NAME = "Xmls/Tables/JewelOptionTable";
	private Dictionary<int, JewelOptionData> _dicJewelOptionData = new Dictionary<int, JewelOptionData>();
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Returns null when the item id has no row.
	/// </summary>
	public JewelOptionData GetJewelOptionData(int itemId)
	{
		JewelOptionData jewelOptionData = null;
		_dicJewelOptionData.TryGetValue(itemId, out jewelOptionData);
		return jewelOptionData;
	}
	
	public override void LoadTable()
	{
		TextAsset ta = Resources.Load(JEWEL_OPTION_TABLE_FILE_NAME) as TextAsset;
		ParseJewelOptionTable(ta);
	}
	
	public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync <TextAsset> (JEWEL_OPTION_TABLE_FILE_NAME, false);
			yield return operation;
			ParseJewelOptionTable(operation.GetAsset<TextAsset>());
		}
		else
		{
			ResourceRequest async = Resources.LoadAsync(JEWEL_OPTION_TABLE_FILE_NAME);
			yield return async;
			ParseJewelOptionTable(async.asset as TextAsset);
		}
	}
	
	/// <summary>
	/// Each row has 9 columns: itemId, two elemental-type/value pairs for weapons, then two pairs
	/// for armor.
	/// </summary>
	private void ParseJewelOptionTable(TextAsset ta)
	{
		ByteReader br = new ByteReader(ta);
		
		// Header 읽기
		string header = br.ReadLine();
		
		StringBuilder sb = new StringBuilder(header);
		sb.Append(" END");
		
		string line = string.Empty;
		int i = 0;
		do
		{
			line = br.ReadLine();
			string[] words = line.Split('\t');
			i = 0;
			// Header 읽기 종료, Header단어가 "END" 면 Parsing 종료
			if (string.Compare(words[i++], sb.ToString()) == 0) 
				break;
			i--;
			{
				JewelOptionData jewelOption = new JewelOptionData();
				
				jewelOption.itemId = int.Parse(words[i++]);
				// weaponOption
				for (int n = 0; n < 2; n++)
				{
					JewelOption element = new JewelOption();
					// The elemental type is parsed by enum name with ignoreCase set to true, so
					// the column's letter case does not matter.
					element.elementalType = (ElementalType)Enum.Parse(typeof(ElementalType), words[i++], true);
					element.value = int.Parse(words[i++]);
					jewelOption.weaponOptionList.Add(element);
				}
				// armorOption
				for (int n = 0; n < 2; n++)
				{
					JewelOption element = new JewelOption();
					element.elementalType = (ElementalType)Enum.Parse(typeof(ElementalType), words[i++], true);
					element.value = int.Parse(words[i++]);
					jewelOption.armorOptionList.Add(element);
				}
				// A second row with the same itemId makes Dictionary.Add throw.
				_dicJewelOptionData.Add(jewelOption.itemId, jewelOption);
			}
		}
		while (br.canRead);
	}
}
