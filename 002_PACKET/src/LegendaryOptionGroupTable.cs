/*
 * Reads the legendary option group table, a tab-separated text asset, into entries keyed by
 * legendary option id. Each entry holds a string id and a map from character class to a
 * trust-option value. LoadTable loads it synchronously; LoadTableAsync loads it from an asset
 * bundle or from Resources according to GameManager.instance.useBundleData. Parse looks up columns
 * through static indices on LegendaryOptionGroupListManifest rather than fixed positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class LegendaryOptionGroupData
{
	public	string	legendaryOptionStringId;

	/// <summary>
	/// Maps each character class listed in a row to the value in its paired trust-option column.
	/// </summary>
	public Dictionary<CharacterClassType, int>	dicTrustOption = new Dictionary<CharacterClassType, int>();
}

public class LegendaryOptionGroupTable : Table
{
	private const string	LEGENDARY_OPTION_GROUP_TABLE_FILE_NAME = "Xmls/Tables/LegendaryOptionGroupTable";

	private Dictionary<int, LegendaryOptionGroupData>	_legendaryOptionGroupList = new Dictionary<int, LegendaryOptionGroupData>();

	public Dictionary<int, LegendaryOptionGroupData> legendaryOptionGroupList {get{return _legendaryOptionGroupList;}}

	public LegendaryOptionGroupData GetLegendaryOptionGroupData(int id)
	{
		if (_legendaryOptionGroupList.ContainsKey(id))
		{
			return _legendaryOptionGroupList[id];
		}
		return null;
	}
		
	public override void LoadTable()
	{
		TextAsset	taLegendaryOptionGroupList = Resources.Load(LEGENDARY_OPTION_GROUP_TABLE_FILE_NAME) as TextAsset;
		Parse (taLegendaryOptionGroupList);
	}
	
	public override System.Collections.IEnumerator LoadTableAsync()
	{
		if ( GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation opLegendaryOptionGroupList = ABDownloader.Instance.LoadDataAssetAsync <TextAsset> (LEGENDARY_OPTION_GROUP_TABLE_FILE_NAME, false);
			yield return opLegendaryOptionGroupList;
			Parse (opLegendaryOptionGroupList.GetAsset <TextAsset> ());
		}
		else
		{
			ResourceRequest	asyncLegendaryOptionGroupList = Resources.LoadAsync(LEGENDARY_OPTION_GROUP_TABLE_FILE_NAME);
			yield return asyncLegendaryOptionGroupList;
			Parse (asyncLegendaryOptionGroupList.asset as TextAsset);
		}
	}

	public void Parse(TextAsset taLegendaryOptionGroupList)
	{
		ByteReader	br = new ByteReader(taLegendaryOptionGroupList);

		// Header 읽기
		string	header = br.ReadLine();

		StringBuilder	sb = new StringBuilder(header);
		sb.Append(" END");

		string	line;
		// The return value is discarded; the loop below reads column positions from static members
		// of LegendaryOptionGroupListManifest, and this call comes first.
		TableManager.instance.GetDataColumnIndices <LegendaryOptionGroupListManifest>("LegendaryOptionGroupList");
		do
		{
		    line = br.ReadLine();
		    string[] words = line.Split('\t');

		    // Header 읽기 종료, Header단어가 "END" 면 Parsing 종료
		    if (string.Compare(words[0], sb.ToString()) == 0) break;

		    // The key comes from the LegendaryOptionId column; a repeated key makes the Add at the
		    // end of the row throw.
		    int id = int.Parse(words[LegendaryOptionGroupListManifest.LegendaryOptionId]);

			LegendaryOptionGroupData	legendaryOptionGroupData = new LegendaryOptionGroupData();
			legendaryOptionGroupData.legendaryOptionStringId = words[LegendaryOptionGroupListManifest.LegendaryOptionStringId];

			// Class columns and trust-option columns are paired by offset: slot i reads
			// CharacterClassId1 + i together with TrustOptionClassId1 + i.
			for (int i = 0; i < LegendaryOptionGroupListManifest.CharacterClassId_COUNT; ++i)
			{
				CharacterClassType	characterClassId = (CharacterClassType)int.Parse(words[LegendaryOptionGroupListManifest.CharacterClassId1 + i]);
				// A slot whose class is CHARACTER_CLASS_TYPE_NONE is skipped, along with its
				// trust-option column.
				if (characterClassId != CharacterClassType.CHARACTER_CLASS_TYPE_NONE)
				{
					// If a class appears in more than one slot, only the first slot's value is
					// kept.
					if (!legendaryOptionGroupData.dicTrustOption.ContainsKey(characterClassId))
					{
						legendaryOptionGroupData.dicTrustOption.Add(characterClassId, int.Parse(words[LegendaryOptionGroupListManifest.TrustOptionClassId1 + i]));
					}
				}
			}

			_legendaryOptionGroupList.Add(id, legendaryOptionGroupData);
		} while (br.canRead);
	}
}
