/*
 * Loads two tab-separated tables, status effects and effect types, from Unity TextAssets and
 * indexes them by ID for lookup. LoadTable reads both assets synchronously through Resources.
 * LoadTableAsync fetches them one after the other, from asset bundles or from Resources. Either
 * way both assets end up in Parse, which fills the dictionaries and also builds per-group lists of
 * status effect IDs ordered by level. The two group queries read those lists to step from one
 * level to another. Lookups return null or an empty string for an ID that is not present, so they
 * only give results after a load has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class StatusEffectTable : Table
{
    private const string STATUS_EFFECT_TABLE_FILE_NAME = "Xmls/Tables/StatusEffectList";
    private const string EFFECT_TYPE_TABLE_FILE_NAME = "Xmls/Tables/EffectTypeData";

    /// <summary>
    /// Status effects keyed by StatusEffect_ID; when an ID repeats, the first row read is the one
    /// kept.
    /// </summary>
    private Dictionary<string, StatusEffectDataInfo> _statusEffectList = new Dictionary<string, StatusEffectDataInfo>();
	private Dictionary<string, EffectTypeData> _effectTypeList = new Dictionary<string, EffectTypeData>();
	/// <summary>
	/// Maps a group ID to status effect IDs, where list index i holds the entry of level i + 1.
	/// Parse only appends a level that directly follows the last one, so each list is gap-free and
	/// holds at least one ID.
	/// </summary>
	private Dictionary<string, List<string> > _statusEffectGroupList = new Dictionary<string, List<string>>();

	/// <summary>
	/// Returns the dictionary itself rather than a copy, so changes made by callers affect the
	/// table.
	/// </summary>
	public Dictionary<string, StatusEffectDataInfo> statusEffectList
    {
        get { return _statusEffectList; }
    }

	public Dictionary<string, EffectTypeData> effectTypeList
	{
		get { return _effectTypeList; }
	}

	/// <summary>
	/// Uses level directly as a list index, which lands one past that level's own entry, on the
	/// next level. For example, in a group of three, level 1 gives index 1, the level 2 ID, and
	/// level 5 is clamped to index 2, the top level. An unknown group gives an empty string.
	/// </summary>
	public string GetNextLevelStatusEffectIdInGroup(string groupId, int level)
	{
		if (_statusEffectGroupList.ContainsKey(groupId))
		{
			int listIndex = level;
			if( listIndex >= _statusEffectGroupList[groupId].Count )
			{
				listIndex = _statusEffectGroupList[groupId].Count - 1;
			}
			return _statusEffectGroupList[groupId][listIndex];
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Converts the 1-based findLevel to an index and shifts it by nextLevelOffset; for example,
	/// findLevel 3 with offset -1 gives index 1, the level 2 ID. Unlike the method above, a result
	/// outside the list returns an empty string instead of clamping.
	/// </summary>
	public string GetOffsetLevelStatusEffectIdInGroup(string groupId, int findLevel, int nextLevelOffset)
	{
		if (!_statusEffectGroupList.ContainsKey(groupId) )
			return string.Empty;

		int currentLevel_ListIndex = findLevel - 1;

		int offsetLevel_ListIndex = currentLevel_ListIndex + nextLevelOffset;

		if (offsetLevel_ListIndex < 0)
			return string.Empty;

		if (offsetLevel_ListIndex >= _statusEffectGroupList[groupId].Count)
			return string.Empty;

		return _statusEffectGroupList[groupId][offsetLevel_ListIndex];
	}

    public StatusEffectDataInfo GetStatusEffectData(string id)
    {
        if (_statusEffectList.ContainsKey(id))
        {
            return _statusEffectList[id];
        }
        return null;
    }

	public EffectTypeData GetEffectTypeData(string id)
	{
		if (_effectTypeList.ContainsKey(id))
		{
			return _effectTypeList[id];
		}
		return null;
	}


	public override void LoadTable()
    {
        // The as cast yields null when the asset is missing or is not a TextAsset, and Parse
        // receives that value as is.
        TextAsset ta = Resources.Load(STATUS_EFFECT_TABLE_FILE_NAME) as TextAsset;
		TextAsset ta2 = Resources.Load(EFFECT_TYPE_TABLE_FILE_NAME) as TextAsset;

		Parse(ta, ta2);
    }

	/// <summary>
	/// Waits on each request before starting the next, and parses only once both assets are
	/// available.
	/// </summary>
	public override IEnumerator LoadTableAsync()
	{
		if( GameManager.instance.useBundleData )
		{
			var opStatusEffectList = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(STATUS_EFFECT_TABLE_FILE_NAME, false);
			yield return opStatusEffectList;
			var opEffectTypeData   = ABDownloader.Instance.LoadDataAssetAsync<TextAsset> (EFFECT_TYPE_TABLE_FILE_NAME, false);
			yield return opEffectTypeData;

			Parse (opStatusEffectList.GetAsset<TextAsset> (), opEffectTypeData.GetAsset<TextAsset> ());
		}
		else
		{
			ResourceRequest asyncStatusEffectList = Resources.LoadAsync(STATUS_EFFECT_TABLE_FILE_NAME);
			yield return asyncStatusEffectList;
			ResourceRequest asyncEffectTypeData = Resources.LoadAsync(EFFECT_TYPE_TABLE_FILE_NAME);
			yield return asyncEffectTypeData;
			
			Parse(asyncStatusEffectList.asset as TextAsset, asyncEffectTypeData.asset as TextAsset);	
		}
	}

	public void Parse(TextAsset taStatusEffectList, TextAsset taEffectTypeData)
    {
		// The first line is the header; a row whose first column equals that header plus " END"
		// marks the end of the data.
		ByteReader reader = new ByteReader(taStatusEffectList);
		string header = reader.ReadLine();
		StringBuilder sb = new StringBuilder(header);
		sb.Append(" END");
		string line = string.Empty;

        // Called before any row is read, since every column below is located through
        // StatusEffectDataManifest fields.
        TableManager.instance.GetDataColumnIndices<StatusEffectDataManifest>("StatusEffectData");

        // Reads rows until the end marker or until the reader runs out; being a do-while, it reads
        // at least one row past the header.
        do
        {
            line = reader.ReadLine();

			string[] splitLine = line.Split('\t');

			if (string.Compare(splitLine[0], sb.ToString()) == 0)
                break;
            
			string key = splitLine[StatusEffectDataManifest.StatusEffect_ID];

			StatusEffectDataInfo item = new StatusEffectDataInfo();
			item.statusEffectID = key;
			item.statusEffectGroup = splitLine[StatusEffectDataManifest.StatusEffect_Group];
			if(!string.IsNullOrEmpty(splitLine[StatusEffectDataManifest.StatusEffect_Group_LV]) )
				item.statusEffectLevelInGroup = int.Parse(splitLine[StatusEffectDataManifest.StatusEffect_Group_LV]);
			item.buffType = (ActorStatusEffect.BuffType)int.Parse(splitLine[StatusEffectDataManifest.Type_Alignment]);
			item.casterType = (ActorStatusEffect.CasterType)int.Parse(splitLine[StatusEffectDataManifest.Type_Caster]);
			// Floats are parsed with the invariant culture, so a dot is the decimal separator
			// whatever the device locale.
			item.lifeTime = float.Parse(splitLine[StatusEffectDataManifest.Duration], System.Globalization.CultureInfo.InvariantCulture);
			item.maxLifeTimeWhenDuplicating = float.Parse(splitLine[StatusEffectDataManifest.Duration_MaxOverlap], System.Globalization.CultureInfo.InvariantCulture);
			item.coolTime = float.Parse(splitLine[StatusEffectDataManifest.CoolTime], System.Globalization.CultureInfo.InvariantCulture);
			item.nameStringId = splitLine[StatusEffectDataManifest.Text_NameID];
			item.descriptionStringId = splitLine[StatusEffectDataManifest.Text_DescID];
			item.textParam1 = splitLine[StatusEffectDataManifest.Text_Param1];
			item.textParam2 = splitLine[StatusEffectDataManifest.Text_Param2];
			item.textParam3 = splitLine[StatusEffectDataManifest.Text_Param3];
			item.textParam4 = splitLine[StatusEffectDataManifest.Text_Param4];
			item.textParam5 = splitLine[StatusEffectDataManifest.Text_Param5];
			item.iconSpriteName = splitLine[StatusEffectDataManifest.Icon_SpriteName];
			item.hideIcon = int.Parse(splitLine[StatusEffectDataManifest.Icon_Display]) == 1;
			item.effectPrefabName = splitLine[StatusEffectDataManifest.EffectPrefab];
			item.effectBoneName1 = splitLine[StatusEffectDataManifest.BoneName_1];
			item.effectBoneName2 = splitLine[StatusEffectDataManifest.BoneName_2];
			item.effectBoneName3 = splitLine[StatusEffectDataManifest.BoneName_3];
			item.effectOffsetY = float.Parse(splitLine[StatusEffectDataManifest.EffectOffsetY], System.Globalization.CultureInfo.InvariantCulture);
			item.loopEffect = int.Parse(splitLine[StatusEffectDataManifest.LoopEffect]) == 1;
			item.applyEffectRotation = int.Parse(splitLine[StatusEffectDataManifest.WithRotation]) == 1;
			item.destroyOnHitAction = int.Parse(splitLine[StatusEffectDataManifest.DestroyOnHitAction]) == 1;

			// Levels of a group must arrive in order: level 1 creates the list, and level n is
			// appended only when the list already holds n - 1 IDs. For example, with levels 1 and
			// 2 stored, a level 4 row is logged as an error and left out of the group, though it
			// is still added to the status effect dictionary.
			if(!string.IsNullOrEmpty(item.statusEffectGroup) )
			{
				if( _statusEffectGroupList.ContainsKey(item.statusEffectGroup) )
				{
					if( item.statusEffectLevelInGroup - 1 == _statusEffectGroupList[item.statusEffectGroup].Count )
						_statusEffectGroupList[item.statusEffectGroup].Add(item.statusEffectID);
					else
						GLog.Debug.LogError ("ERROR in StatusEffectTable: invalid group level = " + key);
				}
				else if( item.statusEffectLevelInGroup == 1 )
				{
					List<string> buffIdList = new List<string>();
					buffIdList.Add(item.statusEffectID);
					_statusEffectGroupList.Add (item.statusEffectGroup, buffIdList);
				}
				else
					GLog.Debug.LogError ("ERROR in StatusEffectTable: invalid group level = " + key);
			}

			// Collects the filled cells from EffectTypeID_COUNT consecutive columns starting at
			// EffectTypeID1, skipping blanks.
			for (int i = 0; i < StatusEffectDataManifest.EffectTypeID_COUNT; i++)
			{
				string addEffect = splitLine[StatusEffectDataManifest.EffectTypeID1+i];
				if (!string.IsNullOrEmpty(addEffect))
				{
					item.effectTypeList.Add(addEffect);
				}
			}
			for(int i=0; i< StatusEffectDataManifest.PVP_EffectTypeID_COUNT; i++)
			{
				string addEffect = splitLine[StatusEffectDataManifest.PVP_EffectTypeID1 + i];
				if (!string.IsNullOrEmpty(addEffect))
				{
					item.pvpEffectTypeList.Add(addEffect);
				}
			}
			// With no PVP effect types given, the PVP list takes the same entries as the normal
			// list.
			if(item.pvpEffectTypeList.Count == 0)
			{
				//as same as normal effect type
				item.pvpEffectTypeList.AddRange( item.effectTypeList );
			}

			// Comma-separated group IDs with empty pieces dropped, so "A,,B" gives A and B, and an
			// empty cell gives none.
			string[] seGroupIDs = splitLine[StatusEffectDataManifest.RemoveSEList].Split( ',' );
			for( int i = 0; i < seGroupIDs.Length; i++ )
			{
				if( !string.IsNullOrEmpty(seGroupIDs[i] ) )
				{
					item.removeStatusEffectGroupList.Add( seGroupIDs[ i ] );
				}
			}

			string[] noApplySeGroupIDs = splitLine[StatusEffectDataManifest.NoApplySEList].Split( ',' );
			for( int i = 0; i < noApplySeGroupIDs.Length; i++ )
			{
				if( !string.IsNullOrEmpty(noApplySeGroupIDs[i] ) )
				{
					item.noApplyStatusEffectGroupList.Add( noApplySeGroupIDs[ i ] );
				}
			}

            // A repeated ID is logged and the later row is discarded.
            if (!_statusEffectList.ContainsKey(key))
            {
                _statusEffectList.Add(key, item);
            }
            else
            {
				GLog.Debug.LogError("ERROR in StatusEffectTable: duplicated key in key = " + key);
            }

        } while (reader.canRead);


		// parse EffectTypeData
		reader = new ByteReader(taEffectTypeData);

		// The builder is cleared and refilled so that the end marker matches the second table's
		// header.
		sb.Remove(0, sb.Length);
		header = reader.ReadLine();
		sb.Append(header);
		sb.Append(" END");
		line = string.Empty;

        TableManager.instance.GetDataColumnIndices<EffectTypeDataManifest>("EffectTypeData");
        do
        {
            line = reader.ReadLine();

			string[] splitLine = line.Split('\t');

            if (string.Compare(splitLine[0], sb.ToString()) == 0)
                break;

            string key = splitLine[EffectTypeDataManifest.Effect_ID];

			EffectTypeData item = new EffectTypeData();
			item.effectType = splitLine[EffectTypeDataManifest.Effect_Type];
			for (int i = 0; i < EffectTypeDataManifest.Parameter__COUNT; i++)
			{
				string addEffect = splitLine[EffectTypeDataManifest.Parameter_1 + i];
				if (!string.IsNullOrEmpty(addEffect))
				{
					item.parameter.Add(addEffect);
				}
			}

			// Dictionary.Add throws on a repeated Effect_ID, which stops the parse, unlike the
			// logged check used for status effects.
			_effectTypeList.Add(key, item);

        } while (reader.canRead);
    }
}
