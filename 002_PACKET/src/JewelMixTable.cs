/*
 * Reads the jewel-mix table, a tab-separated text asset, into jewel entries grouped by group id.
 * LoadTable reads it synchronously; LoadTableAsync reads it from an asset bundle or from
 * Resources, chosen by GameManager.instance.useBundleData. Both call ParseJewelMixTable, which
 * fills _dicJewelGroupData. GetJewelGroupData looks up one group, and GetJewelData scans every
 * group for an item id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class JewelData
{
	public int itemId = 0;
	public string iconName;
	public int goldCost = 0;
	public List<UpgradeIngredient> ingredientItemList = new List<UpgradeIngredient>();	
}

public class JewelGroupData
{
	public int groupId = 0;
	public List<JewelData> jewelDataList = new List<JewelData>();
}

public class JewelMixTable : Table
{
	private const string JEWEL_MIX_TABLE_FILE_NAME = "Xmls/Tables/JewelMixTable";
	private Dictionary<int, JewelGroupData> _dicJewelGroupData = new Dictionary<int, JewelGroupData>();

	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Returns the dictionary's own enumerator, so changing the dictionary while a caller iterates
	/// makes the next MoveNext throw.
	/// </summary>
	public Dictionary<int, JewelGroupData>.Enumerator GetJewelGroupDataEtor()
	{
		return _dicJewelGroupData.GetEnumerator();
	}
	
	/// <summary>
	/// TryGetValue leaves the local null on a miss, so an unknown group id returns null.
	/// </summary>
	public JewelGroupData GetJewelGroupData(int groupId)
	{
		JewelGroupData jewelGroupData = null;
		_dicJewelGroupData.TryGetValue(groupId, out jewelGroupData);
		return jewelGroupData;
	}
	
	/// <summary>
	/// Linear scan across every group's list; it returns the first jewel whose itemId matches, or
	/// null if none does.
	/// </summary>
	public JewelData GetJewelData(int itemId)
	{
		Dictionary<int, JewelGroupData>.Enumerator etor = _dicJewelGroupData.GetEnumerator();
		while(etor.MoveNext())
		{
			for (int i = 0; i < etor.Current.Value.jewelDataList.Count; i++)
			{
				if (etor.Current.Value.jewelDataList[i].itemId == itemId)
				{
					return etor.Current.Value.jewelDataList[i];
				}
			}
		}
		return null;
	}
	
	public override void LoadTable()
	{
		TextAsset ta = Resources.Load(JEWEL_MIX_TABLE_FILE_NAME) as TextAsset;
		ParseJewelMixTable(ta);
	}
	
	public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync <TextAsset> (JEWEL_MIX_TABLE_FILE_NAME, false);
			yield return operation;
			ParseJewelMixTable(operation.GetAsset<TextAsset>());
		}
		else
		{
			ResourceRequest async = Resources.LoadAsync(JEWEL_MIX_TABLE_FILE_NAME);
			yield return async;
			ParseJewelMixTable(async.asset as TextAsset);
		}
	}
	
	/// <summary>
	/// Each row has 17 columns: groupId, itemId, iconName, an ignored column, goldCost, then six
	/// id/quantity ingredient pairs in columns 5 to 16.
	/// </summary>
	private void ParseJewelMixTable(TextAsset ta)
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
				JewelData jewelData = new JewelData();
				int groupId = int.Parse(words[i++]);
				jewelData.itemId = int.Parse(words[i++]);
				jewelData.iconName = words[i++];
				// Column 3 is skipped by advancing the index without reading it.
				i++;		// JewelOptionId
				jewelData.goldCost = int.Parse(words[i++]);
				
				// 16mat 에서 12mat 으로 변경
				for (int n = 0; n < 6; n++)
				{
					// Each pass consumes two columns; the first pair is columns 5 and 6 and the
					// last is columns 15 and 16.
					UpgradeIngredient element = new UpgradeIngredient();
					element.upgradeIngrediant = int.Parse(words[i++]);
					element.upgradeIngrediantQuantity = int.Parse(words[i++]);
					jewelData.ingredientItemList.Add(element);
				}

				JewelGroupData jewelGroupData = null;
				// The first row seen for a group id creates the group; later rows append to it in
				// file order.
				if (!_dicJewelGroupData.TryGetValue(groupId, out jewelGroupData))
				{
					jewelGroupData = new JewelGroupData();
					jewelGroupData.groupId = groupId;
					jewelGroupData.jewelDataList.Add(jewelData);
					_dicJewelGroupData.Add(groupId, jewelGroupData);
				}
				else
				{
					jewelGroupData.jewelDataList.Add(jewelData);
				}
			}
		}
		while (br.canRead);
	}
}
