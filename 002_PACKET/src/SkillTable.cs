/*
 * Loads four tab-separated skill tables (base, attribute, special and conditional) from text
 * assets, taken from Resources or from an asset bundle, and turns each row into a data object.
 * Base, attribute and special rows are grouped by character class; conditional rows are grouped by
 * skill id. Every lookup scans those lists in file order and returns null or an empty list when
 * nothing matches. LoadTable, or a finished LoadTableAsync, must run before any lookup. Each parse
 * call appends its rows to the dictionaries it already holds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

#region----------- 기본 스킬 만들기 테이블 --------------
/// <summary>
/// One row of the base skill table, filled field by field in ParseBaseSkillTable.
/// </summary>
public class BaseSkillTableData
{
	public int 					skillId;
	/// <summary>
	/// Read from the ChangeAniAttributeSkill column, and set to 0 when that cell is blank.
	/// </summary>
	public int 					skillProperty; // 보조속성 변경
	/// <summary>
	/// GetBaseSkillData(ActionKind) compares these names with ActionKind.ToString(); empty comma
	/// entries are dropped during parsing.
	/// </summary>
	public List<string> 		aniKindList = new List<string>();	// 발동대기, 주문, 다단
	public List<string> 		aniKindListForConditionalSkill = new List<string>(); 	// 발동대기, 주문, 다단

	public List<string>			previewAniName = new List<string>();
	/// <summary>
	/// Parsed with the invariant culture, so a period is always the decimal separator.
	/// </summary>
	public List<float>			previewBreakTimeList = new List<float>();

	public string				skillName;
	public SkillCategory		category = SkillCategory.NONE;
	public CharacterClassType 	classType = CharacterClassType.None;
	public int					promotionLevel;
	public int 					requireLevel;
	/// <summary>
	/// Set to 0 when the cell does not parse as an integer; GetPromotionBaseSkillData treats 0 as
	/// "no quest".
	/// </summary>
	public int					promotionQuestID;

	/// <summary>
	/// Always holds exactly Skill_Attribute_COUNT ids, one for each attribute column.
	/// GetBaseSkillData_Attr matches them against an attribute id rounded down to a multiple of 10.
	/// </summary>
	public List<int>			attributeSkillList = new List<int>();
	public string				skillExplanation;
	public string				commandImg;

	public string				skillCondition;
	public string				skillDamageGrade;
	public string				skillStunGrade;

	/// <summary>
	/// Kept as raw strings; parsing only splits on commas and drops empty entries.
	/// </summary>
	public List<string>			staminaConsumption = new List<string>();
};

#endregion

#region----------- 특성 스킬 테이블 --------------
/// <summary>
/// One row of the attribute skill table. Rows with the same baseSkillID and skillAttributeId are
/// levels of one attribute skill, told apart by skillLevel.
/// </summary>
public class AttributeSkillTableData
{
	public int 					skillId;
	public int 					skillAttributeId;
	/// <summary>
	/// Read from the Base_Skill_ID column, and matched only by GetAttributeSkillDataList. Do not
	/// confuse it with baseSkillID, which is derived from skillId.
	/// </summary>
	public int 					baseSkillId;

	public string				skillName;
	public string				skillExplanation;
	public string				skillIconImg;
	public CharacterClassType	classType = CharacterClassType.None;
	public int					skillLevel;
	public int					maxAttribute;
	public int					promotionLevel;
	public int					requireLevel;
	public int					consumGold;
	public int					consumeSp;
	/// <summary>
	/// Derived during parsing as skillId / 100 * 100; for example, 20315 gives 20300.
	/// GetNextAttributeSkillData, GetHighLevelAttributeSkillData and IsSkillGroup group levels by
	/// this value.
	/// </summary>
	public int 					baseSkillID;
	public string				changeAniName;
	public string				commandImg;

	public string				skillCondition;
	public string				skillDamageGrade;
	public string				skillStunGrade;

	public List<string>			staminaConsumption = new List<string>();
	
	public List<string>			previewAniName = new List<string>();
	public List<float>			previewBreakTimeList = new List<float>();
	public AniEffectType 		effectType = AniEffectType.None;
	/// <summary>
	/// Sized by AniEffectParam.Count, but the parser fills only indices 0 and 1 (EffectValue1 and
	/// EffectValue2).
	/// </summary>
	public string[]				effectValue = new string[(int)AniEffectParam.Count];

	public string				statusEffect;

	public string				perHitStatusEffect;
	/// <summary>
	/// Parsed with float.Parse, so a blank or non-numeric cell stops parsing with an exception.
	/// </summary>
	public float				perHitStatusEffectRatio;

	public string				perKillStatusEffect;

	public string				perDamageStatusEffect;
	public float				perDamageStatusEffectRatio;


	public int GetSkillLevel()
	{
		return skillLevel;
	}

	// The levels of one attribute skill share its attribute id.
	public int GetDefaultID()
	{
		return skillAttributeId;
	}

	// True when skillId is a level of this attribute skill.
	public bool IsSkillGroup(int skillId)
	{
		// The lookup runs only within this row's classType, so an id that belongs to another class
		// returns false. A skill id compared with itself returns true.
		AttributeSkillTableData other = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(classType, skillId);
		return other != null && other.skillAttributeId == skillAttributeId && other.baseSkillID == baseSkillID;
	}
};

#endregion

#region------------------- 스페셜 스킬 -----------------------
/// <summary>
/// One row of the special skill table; the category field here is a plain int and not a
/// SkillCategory.
/// </summary>
public class SpecialSkillData
{
	public int					skillId;

	public string				skillNameStringId;
	public string				skillExplanationStringId;

	public string				iconImg;
	public string				aniKind;
	public CharacterClassType	classType;
	public int					skillLevel;
	public int					category;
	public int					promotionLevel;
	public string				introAniKind;
	public string				introCamPrefab;
	public string				introCamAni;
	public string				faceMat1;
	/// <summary>
	/// The -1 default is always replaced by the parsed FaceTime1 cell when the row comes from
	/// ParseSpecialSkillTable.
	/// </summary>
	public float				faceTime1 = -1;
	public string				faceMat2;
	public List<float>			previewBreakTimeList = new List<float> ();
	public List<string>			previewAniName = new List<string> ();
}

#endregion



#region----------- 조건부 스킬 테이블 --------------
/// <summary>
/// One row of the conditional skill table. Several rows may share baseOrAttributeSkillId and are
/// returned together by GetConditionalSkillData.
/// </summary>
public class ConditionalSkillTableData
{
	public int					baseOrAttributeSkillId;
	public float				criticalRate;
	public float				elementalDamageRate;
	public float				skillDamageRate;
	public string				buffStatusEffect;
	public string				debuffStatusEffect;
	/// <summary>
	/// Left at 0 when the cell does not parse as an integer.
	/// </summary>
	public int					conditionId;
};
#endregion



/// <summary>
/// Holds all skill table rows after loading and answers lookups by class and id with linear scans.
/// </summary>
public class SkillTable : Table
{
	const string				BASE_SKILL_TABLE_FILE_NAME = "Xmls/Tables/BaseSkill";
	const string				ATTRIBUTE_SKILL_TABLE_FILE_NAME = "Xmls/Tables/AttributeSkill";
	const string				SPECIAL_SKILL_TABLE_FILE_NAME = "Xmls/Tables/SpecialSkill";
	const string				CONDITIONAL_SKILL_TABLE_FILE_NAME = "Xmls/Tables/ConditionalSkill";

	/// <summary>
	/// Maps each class to its base skill rows in file order; that order decides which row wins in
	/// first-match lookups.
	/// </summary>
	Dictionary<CharacterClassType, List<BaseSkillTableData>>		_dictBaseSkillDataList = new Dictionary<CharacterClassType, List<BaseSkillTableData>>();

	Dictionary<CharacterClassType, List<AttributeSkillTableData>>	_dictAttributeSkillDatalList = new Dictionary<CharacterClassType, List<AttributeSkillTableData>>();

	Dictionary<CharacterClassType, List<SpecialSkillData>>			_dictSpecialSkillDataList = new Dictionary<CharacterClassType, List<SpecialSkillData>>();

	Dictionary<CharacterClassType, List<BaseSkillTableData>>		_dictPassiveSkillDataList = new Dictionary<CharacterClassType, List<BaseSkillTableData>>();

	/// <summary>
	/// Keyed by the skill id in the first column, not by class.
	/// </summary>
	Dictionary<int, List<ConditionalSkillTableData>>	_dicConditionalSkillDataList = new Dictionary<int, List<ConditionalSkillTableData>>();

	/// <summary>
	/// Returns the live dictionary, so changes a caller makes affect every later lookup.
	/// </summary>
	public Dictionary<CharacterClassType, List<BaseSkillTableData>> dictBaseSkillDataList
	{
		get { return _dictBaseSkillDataList; }
	}

	public Dictionary<CharacterClassType, List<AttributeSkillTableData>> dictAttributeSkillDatalList
	{
		get { return _dictAttributeSkillDatalList; }
	}

	public Dictionary<CharacterClassType, List<SpecialSkillData>> dictSpecialSkillDataList
	{
		get { return _dictSpecialSkillDataList; }
	}

	public Dictionary<CharacterClassType, List<BaseSkillTableData>> dictPassiveSkillDataList
	{
		get { return _dictPassiveSkillDataList; }
	}

	/// <summary>
	/// Base rows are checked before attribute rows, and id 0 is rejected before any scan.
	/// </summary>
	public bool FindSkillData(CharacterClassType characterClass, int skillId)
	{
		if (skillId == 0) return false;
		if (GetBaseSkillData(characterClass, skillId) != null) return true;
		else if (GetAttributeSkillData(characterClass, skillId) != null) return true;
		return false;
	}

	/// <summary>
	/// Returns the first row, in file order, whose aniKindList contains the action's name. Only the
	/// normal list is searched, not aniKindListForConditionalSkill. Returns null when the class has
	/// no rows.
	/// </summary>
	public BaseSkillTableData GetBaseSkillData(CharacterClassType characterClass, ActionKind actionKind)
	{
		if (_dictBaseSkillDataList.ContainsKey(characterClass))
		{
			List<BaseSkillTableData> list = _dictBaseSkillDataList[characterClass];
			for (int i = 0; i < list.Count; ++i )
			{
				for (int j = 0; j < list[i].aniKindList.Count; ++j )
				{
					if(list[i].aniKindList[j] == actionKind.ToString())
					{
						return list[i];
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Id 0 returns null right away; otherwise this is a linear search of the class's rows for an
	/// exact skillId.
	/// </summary>
	public BaseSkillTableData GetBaseSkillData(CharacterClassType characterClass, int skillId)
	{
		if(skillId == 0) return null;

		if (_dictBaseSkillDataList.ContainsKey(characterClass))
		{
			List<BaseSkillTableData> list = _dictBaseSkillDataList[characterClass];
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].skillId == skillId)
				{
					return list[i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Finds the base skill whose attribute slots hold the given attribute id, with its last digit
	/// cleared.
	/// </summary>
	public BaseSkillTableData GetBaseSkillData_Attr(CharacterClassType characterClass, int attributeId)
	{
		if (attributeId == 0) 
			return null;

		if (_dictBaseSkillDataList.ContainsKey(characterClass))
		{
			List<BaseSkillTableData> list = _dictBaseSkillDataList[characterClass];
			for (int i = 0; i < list.Count; ++i)
			{
				BaseSkillTableData data = list[i];
				for(int j = 0; j < data.attributeSkillList.Count; ++j)
				{
					// The units digit is dropped by integer division; for example, 12345 becomes
					// 12340 and matches a slot holding 12340. This value is the same on every
					// pass.
					int baseSkillId = (attributeId / 10) * 10;
					if (data.attributeSkillList[j] == baseSkillId)
					{
						return data;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null for quest id 0, but an empty list when the class or the quest has no rows.
	/// Callers must handle both.
	/// </summary>
	public List<BaseSkillTableData> GetPromotionBaseSkillData(CharacterClassType characterClass, int promotionQuestID)
	{
		if (promotionQuestID == 0) 
			return null;

		List<BaseSkillTableData> dataList = new List<BaseSkillTableData>();
		if (_dictBaseSkillDataList.ContainsKey(characterClass))
		{
			List<BaseSkillTableData> list = _dictBaseSkillDataList[characterClass];
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].promotionQuestID == promotionQuestID)
				{
					dataList.Add(list[i]);
				}
			}
		}
		return dataList;
	}

	/// <summary>
	/// Exact skillId match within one class; id 0 is rejected early, like in GetBaseSkillData.
	/// </summary>
	public AttributeSkillTableData GetAttributeSkillData(CharacterClassType characterClass, int skillId)
	{
		if(skillId == 0) return null;

		int issk = skillId;
		if (_dictAttributeSkillDatalList.ContainsKey(characterClass))
		{
			List<AttributeSkillTableData> list = _dictAttributeSkillDatalList[characterClass];
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].skillId == issk)
				{
					return list[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Matches on the baseSkillId column, not on the derived baseSkillID. Returns a new list, empty
	/// when nothing matches or the class is missing.
	/// </summary>
	public List<AttributeSkillTableData> GetAttributeSkillDataList(CharacterClassType characterClass, int baseSkillId)
	{
		List<AttributeSkillTableData> returnList = new List<AttributeSkillTableData>();
		if (_dictAttributeSkillDatalList.ContainsKey(characterClass))
		{
			List<AttributeSkillTableData> list = _dictAttributeSkillDatalList[characterClass];
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].baseSkillId == baseSkillId)
				{
					returnList.Add(list[i]);
				}
			}
		}
		
		return returnList;
	}

	/// <summary>
	/// Finds the row with the same baseSkillID and skillAttributeId and a skillLevel exactly one
	/// higher. Returns null at the top level or when a level number is skipped. The argument must
	/// not be null.
	/// </summary>
	public AttributeSkillTableData GetNextAttributeSkillData(AttributeSkillTableData attributeSkillData)
	{
		CharacterClassType characterClass = attributeSkillData.classType;
		if (_dictAttributeSkillDatalList.ContainsKey(characterClass))
		{
			List<AttributeSkillTableData> list = _dictAttributeSkillDatalList[characterClass];
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].baseSkillID == attributeSkillData.baseSkillID && list[i].skillAttributeId == attributeSkillData.skillAttributeId && list[i].skillLevel == attributeSkillData.skillLevel + 1)
				{
					return list[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the highest-level row of the same attribute skill, or the argument itself when no
	/// higher level exists.
	/// </summary>
	public AttributeSkillTableData GetHighLevelAttributeSkillData(AttributeSkillTableData attributeSkillData)
	{
		CharacterClassType characterClass = attributeSkillData.classType;
		AttributeSkillTableData resultData = attributeSkillData;

		if (_dictAttributeSkillDatalList.ContainsKey(characterClass))
		{
			List<AttributeSkillTableData> list = _dictAttributeSkillDatalList[characterClass];
			for (int i = 0; i < list.Count; ++i)
			{
				// Only rows matching the original baseSkillID are ever assigned, so comparing with
				// resultData still tests the original group. For levels 1, 3, 2 in file order,
				// starting from level 1 keeps 3, and 2 is then rejected.
				if (list[i].baseSkillID == resultData.baseSkillID &&
					list[i].skillAttributeId == attributeSkillData.skillAttributeId &&
					list[i].skillLevel > resultData.skillLevel)
				{
					resultData = list[i];
				}
			}
		}
		return resultData;
	}

	/// <summary>
	/// Unlike the base and attribute lookups, id 0 is not rejected here; it is searched like any
	/// other id.
	/// </summary>
	public SpecialSkillData GetSpecialSkillData(CharacterClassType characterClass, int skillId)
	{
		int issk = skillId;
		if (_dictSpecialSkillDataList.ContainsKey(characterClass))
		{
			List<SpecialSkillData> list = _dictSpecialSkillDataList[characterClass];
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].skillId == issk)
				{
					return list[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Compares the single aniKind string with the action's name and returns the first row that
	/// matches.
	/// </summary>
	public SpecialSkillData GetSpecialSkillData(CharacterClassType characterClass, ActionKind actionKind)
	{
		if (_dictSpecialSkillDataList.ContainsKey(characterClass))
		{
			List<SpecialSkillData> list = _dictSpecialSkillDataList[characterClass];
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i].aniKind == actionKind.ToString())
				{
					return list[i];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the stored list itself, not a copy, or null when the class has no special skills.
	/// </summary>
	public List<SpecialSkillData> GetSpecialSkillDataList(CharacterClassType characterClass)
	{
		if (_dictSpecialSkillDataList.ContainsKey(characterClass))
		{
			return _dictSpecialSkillDataList[characterClass];
		}
		return null;
	}

	/// <summary>
	/// Conditional rows are shared by all classes; the result is the stored list, or null when the
	/// id has no rows.
	/// </summary>
	public List<ConditionalSkillTableData> GetConditionalSkillData(int baseOrAtrributeSkillId)
	{
		if (_dicConditionalSkillDataList.ContainsKey(baseOrAtrributeSkillId))
		{
			return _dicConditionalSkillDataList[baseOrAtrributeSkillId];
		}

		return null;
	}

	/// <summary>
	/// Same as reading dictBaseSkillDataList for the class, but null instead of an exception when
	/// the class is missing.
	/// </summary>
	public List<BaseSkillTableData> GetBaseSkill(CharacterClassType characterClass)
	{
		if (dictBaseSkillDataList.ContainsKey(characterClass))
		{
			return dictBaseSkillDataList[characterClass];
		}
		return null;
	}

	/// <summary>
	/// Loads and parses the four tables one after another on the calling thread.
	/// </summary>
	public override void LoadTable()
	{
		LoadBaseSkillTable();
		LoadAttributeSkillTable();
		LoadSpecialSkillTable();
		LoadConditionalSkillTable();
	}

	/// <summary>
	/// Each coroutine is started on GameManager and awaited before the next one starts, so the
	/// tables fill in the same order as in LoadTable. When GameManager.instance is null, this
	/// finishes without loading anything.
	/// </summary>
	public override IEnumerator LoadTableAsync()
	{
		if (GameManager.instance != null)
		{
			yield return GameManager.instance.StartCoroutine(LoadBaseSkillTableAsync());
			yield return GameManager.instance.StartCoroutine(LoadAttributeSkillTableAsync());
			yield return GameManager.instance.StartCoroutine(LoadSpecialSkillTableAsync());
			yield return GameManager.instance.StartCoroutine(LoadConditionalSkillTableAsync());
		}
	}

	// load functions //////////////////////////////////////////////////////////////////////////////
	// Each function load data from file and parse

	private void LoadBaseSkillTable()
	{
		TextAsset ta = Resources.Load(BASE_SKILL_TABLE_FILE_NAME) as TextAsset;
		ParseBaseSkillTable(ta);
	}

	/// <summary>
	/// Chooses between the asset bundle and Resources by GameManager.instance.useBundleData; both
	/// paths pass the loaded TextAsset to the same parser.
	/// </summary>
	public IEnumerator LoadBaseSkillTableAsync()
	{
		if (GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(BASE_SKILL_TABLE_FILE_NAME, false);
			yield return operation;
			ParseBaseSkillTable(operation.GetAsset<TextAsset>());
		}
		else
		{
			ResourceRequest async = Resources.LoadAsync(BASE_SKILL_TABLE_FILE_NAME);
			yield return async;
			ParseBaseSkillTable(async.asset as TextAsset);
		}
	}

	/// <summary>
	/// The first line of the asset is a marker, and the row whose first cell equals that marker
	/// plus " END" ends the data.
	/// </summary>
	public void ParseBaseSkillTable(TextAsset ta)
	{
		ByteReader reader = new ByteReader(ta);

		string line = reader.ReadLine();
		// For example, a first line "BaseSkill" makes "BaseSkill END" the closing row.
		StringBuilder builder = new StringBuilder(line);
		builder.Append(" END");

		string str = string.Empty;
		// Runs before any row is read; the BaseSkillDataManifest fields below are used as column
		// indexes into each tab-split row.
		TableManager.instance.GetDataColumnIndices<BaseSkillDataManifest>("BaseSkillData");

		// do-while, so at least one row is read; the loop also stops when the reader can read no
		// further, even without the closing row.
		do
		{			
			str = reader.ReadLine();
			string[] part = str.Split('\t');
			if (string.Compare(part[0], builder.ToString()) == 0)
			{
				break;
			}

			BaseSkillTableData baseSkillTableData	= new BaseSkillTableData();
			baseSkillTableData.skillId				= int.Parse(part[BaseSkillDataManifest.Skill_ID]);
			// A blank cell gives 0 instead of a parse exception.
			baseSkillTableData.skillProperty		= (part[BaseSkillDataManifest.ChangeAniAttributeSkill] != string.Empty) ? int.Parse(part[BaseSkillDataManifest.ChangeAniAttributeSkill]) : 0;
			
			//Animation_ID
			string animationKindList		= part[BaseSkillDataManifest.Animation_ID];
			// Empty entries are skipped, so "A,,B," yields A and B.
			string[] aniKindArray			= animationKindList.Split(',');

			int i;
			for (i = 0; i < aniKindArray.Length; i++)
			{
				if (!string.IsNullOrEmpty(aniKindArray[i]))
				{
					baseSkillTableData.aniKindList.Add(aniKindArray[i]);
				}
			}

			//AttributeConditional_Animation_ID
			animationKindList = part[BaseSkillDataManifest.AttributeConditional_Animation_ID];
			aniKindArray = animationKindList.Split(',');

			for (i = 0; i < aniKindArray.Length; i++)
			{
				if (!string.IsNullOrEmpty(aniKindArray[i]))
				{
					baseSkillTableData.aniKindListForConditionalSkill.Add(aniKindArray[i]);
				}
			}
			
			//PreviewAniName
			animationKindList = part[BaseSkillDataManifest.PreviewAniName];
			aniKindArray = animationKindList.Split(',');

			for (i = 0; i < aniKindArray.Length; i++)
			{
				if (!string.IsNullOrEmpty(aniKindArray[i]))
				{
					baseSkillTableData.previewAniName.Add(aniKindArray[i]);
				}
			}

			//PreviewBreakTime
			animationKindList = part[BaseSkillDataManifest.PreviewBreakTime];
			aniKindArray = animationKindList.Split(',');

			for (i = 0; i < aniKindArray.Length; i++)
			{
				if (!string.IsNullOrEmpty(aniKindArray[i]))
				{
					baseSkillTableData.previewBreakTimeList.Add(float.Parse(aniKindArray[i], System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			
			baseSkillTableData.skillName			= part[BaseSkillDataManifest.Skill_Name];
			// int.Parse throws on a blank or non-numeric cell, so Category, Class_ID,
			// PromotionLevel and Require_Level must always be filled.
			baseSkillTableData.category				= (SkillCategory)int.Parse(part[BaseSkillDataManifest.Category]);
			baseSkillTableData.classType			= (CharacterClassType)int.Parse(part[BaseSkillDataManifest.Class_ID]);
			baseSkillTableData.promotionLevel		= int.Parse(part[BaseSkillDataManifest.PromotionLevel]);
			baseSkillTableData.requireLevel			= int.Parse(part[BaseSkillDataManifest.Require_Level]);

			int promotionQuestID = 0;
			// TryParse writes 0 on failure, so a blank quest column is allowed.
			int.TryParse(part[BaseSkillDataManifest.PromotionQuestID], out promotionQuestID);
			baseSkillTableData.promotionQuestID = promotionQuestID;

			// Reads Skill_Attribute_COUNT consecutive columns starting at Skill_Attribute1, and
			// each must hold an integer.
			for (i = 0; i < BaseSkillDataManifest.Skill_Attribute_COUNT; ++i)
			{
				baseSkillTableData.attributeSkillList.Add(int.Parse(part[BaseSkillDataManifest.Skill_Attribute1 + i]));
			}

			baseSkillTableData.skillExplanation		= part[BaseSkillDataManifest.Skill_Explanation];
			baseSkillTableData.commandImg			= part[BaseSkillDataManifest.Command_Img];
			baseSkillTableData.skillCondition		= part[BaseSkillDataManifest.Skill_Condition];
			baseSkillTableData.skillDamageGrade		= part[BaseSkillDataManifest.Skill_Damage_Grade];
			baseSkillTableData.skillStunGrade		= part[BaseSkillDataManifest.Skill_Stun_Grade];

			//Stamina_Consumption
			animationKindList = part[BaseSkillDataManifest.Stamina_Consumption];
			aniKindArray = animationKindList.Split(',');

			for (i = 0; i < aniKindArray.Length; i++)
			{
				if (!string.IsNullOrEmpty(aniKindArray[i]))
				{
					baseSkillTableData.staminaConsumption.Add(aniKindArray[i]);
				}
			}

			List<BaseSkillTableData> dataList = null;
			// Rows are added to their class's list in file order, and the list is created for the
			// first row of each class.
			if (_dictBaseSkillDataList.TryGetValue(baseSkillTableData.classType, out dataList))
			{
				dataList.Add(baseSkillTableData);
			}
			else
			{
				dataList = new List<BaseSkillTableData>();
				dataList.Add(baseSkillTableData);

				_dictBaseSkillDataList.Add(baseSkillTableData.classType, dataList);
			}
		}
		while (reader.canRead);
	}

	private void LoadAttributeSkillTable()
	{
		TextAsset ta = Resources.Load(ATTRIBUTE_SKILL_TABLE_FILE_NAME) as TextAsset;
		ParseAttributeSkillTable(ta);
	}

	public IEnumerator LoadAttributeSkillTableAsync()
	{
		if (GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(ATTRIBUTE_SKILL_TABLE_FILE_NAME, false);
			yield return operation;
			ParseAttributeSkillTable(operation.GetAsset<TextAsset>());
		}
		else
		{
			ResourceRequest async = Resources.LoadAsync(ATTRIBUTE_SKILL_TABLE_FILE_NAME);
			yield return async;
			ParseAttributeSkillTable(async.asset as TextAsset);
		}
	}

	/// <summary>
	/// Uses the same marker and " END" closing row as the base table parser, with
	/// AttributeSkillDataManifest supplying the column indexes.
	/// </summary>
	public void ParseAttributeSkillTable(TextAsset ta)
	{
		ByteReader reader = new ByteReader(ta);

		string line = reader.ReadLine();
		StringBuilder builder = new StringBuilder(line);
		builder.Append(" END");

		string str = string.Empty;
		TableManager.instance.GetDataColumnIndices<AttributeSkillDataManifest>("AttributeSkillData");

		do
		{
			str = reader.ReadLine();
			string[] part = str.Split('\t');
			if (string.Compare(part[0], builder.ToString()) == 0)
			{
				break;
			}

			AttributeSkillTableData attributeSkillTableData	= new AttributeSkillTableData();
			attributeSkillTableData.skillId					= int.Parse(part[AttributeSkillDataManifest.Skill_ID]);
			attributeSkillTableData.skillAttributeId		= int.Parse(part[AttributeSkillDataManifest.Skill_Attribute_ID]);
			attributeSkillTableData.baseSkillId				= int.Parse(part[AttributeSkillDataManifest.Base_Skill_ID]);

			attributeSkillTableData.skillName				= part[AttributeSkillDataManifest.Skill_Name];
			attributeSkillTableData.skillExplanation		= part[AttributeSkillDataManifest.Skill_Explanation];
			attributeSkillTableData.classType				= (CharacterClassType)int.Parse(part[AttributeSkillDataManifest.Class_ID]);
			attributeSkillTableData.skillLevel				= int.Parse(part[AttributeSkillDataManifest.Skill_Level]);
			attributeSkillTableData.maxAttribute			= int.Parse(part[AttributeSkillDataManifest.Max__Attribute]);
			attributeSkillTableData.promotionLevel			= int.Parse(part[AttributeSkillDataManifest.PromotionLevel]);
			attributeSkillTableData.requireLevel			= int.Parse(part[AttributeSkillDataManifest.Require_Level]);
			attributeSkillTableData.consumGold				= int.Parse(part[AttributeSkillDataManifest.Consume_Gold]);
			attributeSkillTableData.consumeSp				= int.Parse(part[AttributeSkillDataManifest.Consume_SP]);
			attributeSkillTableData.changeAniName			= part[AttributeSkillDataManifest.ChangeAniName];
			attributeSkillTableData.commandImg				= part[AttributeSkillDataManifest.Command_Img];
			attributeSkillTableData.skillCondition			= part[AttributeSkillDataManifest.Skill_Condition];
			attributeSkillTableData.skillDamageGrade		= part[AttributeSkillDataManifest.Skill_Damage_Grade];
			attributeSkillTableData.skillStunGrade			= part[AttributeSkillDataManifest.Skill_Stun_Grade];

			//Stamina_Consumption
			string animationKindList = part[AttributeSkillDataManifest.Stamina_Consumption];
			string[] aniKindArray = animationKindList.Split(',');

			int i;
			for (i = 0; i < aniKindArray.Length; i++)
			{
				if (!string.IsNullOrEmpty(aniKindArray[i]))
				{
					attributeSkillTableData.staminaConsumption.Add(aniKindArray[i]);
				}
			}

			//PreviewAniName
			animationKindList = part[AttributeSkillDataManifest.PreviewAniName];
			aniKindArray = animationKindList.Split(',');

			for (i = 0; i < aniKindArray.Length; i++)
			{
				if (!string.IsNullOrEmpty(aniKindArray[i]))
				{
					attributeSkillTableData.previewAniName.Add(aniKindArray[i]);
				}
			}

			//PreviewBreakTime
			animationKindList = part[AttributeSkillDataManifest.PreviewBreakTime];
			aniKindArray = animationKindList.Split(',');

			for (i = 0; i < aniKindArray.Length; i++)
			{
				if (!string.IsNullOrEmpty(aniKindArray[i]))
				{
					attributeSkillTableData.previewBreakTimeList.Add(float.Parse(aniKindArray[i], System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			
			// Only the first two effect values have columns; the remaining array slots stay null.
			attributeSkillTableData.effectType				= (AniEffectType)int.Parse(part[AttributeSkillDataManifest.EffectType]);
			attributeSkillTableData.effectValue[0]			= part[AttributeSkillDataManifest.EffectValue1];
			attributeSkillTableData.effectValue[1]			= part[AttributeSkillDataManifest.EffectValue2];

			attributeSkillTableData.statusEffect			= part[AttributeSkillDataManifest.UnconditionalStatusEffect];

			attributeSkillTableData.perHitStatusEffect			= part[AttributeSkillDataManifest.PerHitStatusEffect];
			// Both ratio cells are required numbers, read with the invariant culture.
			attributeSkillTableData.perHitStatusEffectRatio		= float.Parse(part[AttributeSkillDataManifest.PerHitStatusEffectRatio], System.Globalization.CultureInfo.InvariantCulture); 

			attributeSkillTableData.perKillStatusEffect			= part[AttributeSkillDataManifest.PerKillStatusEffect];

			attributeSkillTableData.perDamageStatusEffect			= part[AttributeSkillDataManifest.PerDamageStatusEffect];
			attributeSkillTableData.perDamageStatusEffectRatio		= float.Parse(part[AttributeSkillDataManifest.PerDamageStatusEffectRatio], System.Globalization.CultureInfo.InvariantCulture); 

			attributeSkillTableData.skillIconImg			= part[AttributeSkillDataManifest.Icon_Img];

			// Integer division truncates: 20399 / 100 * 100 is 20300, so every id from 20300 to
			// 20399 shares one baseSkillID.
			attributeSkillTableData.baseSkillID				= attributeSkillTableData.skillId/100* 100;

			List<AttributeSkillTableData> dataList = null;
			if (_dictAttributeSkillDatalList.TryGetValue(attributeSkillTableData.classType, out dataList))
			{
				dataList.Add(attributeSkillTableData);
			}
			else
			{
				dataList = new List<AttributeSkillTableData>();
				dataList.Add(attributeSkillTableData);

				_dictAttributeSkillDatalList.Add(attributeSkillTableData.classType, dataList);
			}
		}
		while (reader.canRead);
	}

	private void LoadSpecialSkillTable()
	{
		TextAsset ta = Resources.Load(SPECIAL_SKILL_TABLE_FILE_NAME) as TextAsset;
		ParseSpecialSkillTable(ta);
	}

	public IEnumerator LoadSpecialSkillTableAsync()
	{
		if (GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(SPECIAL_SKILL_TABLE_FILE_NAME, false);
			yield return operation;
			ParseSpecialSkillTable(operation.GetAsset<TextAsset>());
		}
		else
		{
			ResourceRequest async = Resources.LoadAsync(SPECIAL_SKILL_TABLE_FILE_NAME);
			yield return async;
			ParseSpecialSkillTable(async.asset as TextAsset);
		}
	}

	/// <summary>
	/// Follows the same row loop as the other parsers, with SpecialSkillDataManifest supplying the
	/// columns.
	/// </summary>
	public void ParseSpecialSkillTable(TextAsset ta)
	{
		ByteReader reader = new ByteReader(ta);

		string line = reader.ReadLine();
		StringBuilder builder = new StringBuilder(line);
		builder.Append(" END");

		string str = string.Empty;
		TableManager.instance.GetDataColumnIndices<SpecialSkillDataManifest>("SpecialSkillData");

		do
		{
			str = reader.ReadLine();
			string[] part = str.Split('\t');
			if (string.Compare(part[0], builder.ToString()) == 0)
			{
				break;
			}

			SpecialSkillData specialSkillTableData = new SpecialSkillData();
			specialSkillTableData.skillId					= int.Parse(part[SpecialSkillDataManifest.Skill_ID]);
			specialSkillTableData.aniKind					= part[SpecialSkillDataManifest.Animation_ID];
			specialSkillTableData.skillNameStringId			= part[SpecialSkillDataManifest.Skill_Name];
			//PreviewAniName
			string animationKindList = part[SpecialSkillDataManifest.PreviewAniName];
			string[] aniKindArray = animationKindList.Split(',');

			int i;
			for (i = 0; i < aniKindArray.Length; i++)
			{
				if (!string.IsNullOrEmpty(aniKindArray[i]))
				{
					specialSkillTableData.previewAniName.Add(aniKindArray[i]);
				}
			}

			//PreviewBreakTime
			animationKindList = part[SpecialSkillDataManifest.PreviewBreakTime];
			aniKindArray = animationKindList.Split(',');

			for (i = 0; i < aniKindArray.Length; i++)
			{
				if (!string.IsNullOrEmpty(aniKindArray[i]))
				{
					specialSkillTableData.previewBreakTimeList.Add(float.Parse(aniKindArray[i], System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			
			specialSkillTableData.skillExplanationStringId	= part[SpecialSkillDataManifest.Skill_Explanation];
			specialSkillTableData.category					= int.Parse(part[SpecialSkillDataManifest.Category]);
			specialSkillTableData.classType					= (CharacterClassType)int.Parse(part[SpecialSkillDataManifest.Class_ID]);
			specialSkillTableData.skillLevel				= int.Parse(part[SpecialSkillDataManifest.Skill_Level]);
			specialSkillTableData.promotionLevel			= int.Parse(part[SpecialSkillDataManifest.PromotionLevel]);
			specialSkillTableData.iconImg					= part[SpecialSkillDataManifest.Icon_Img];
			specialSkillTableData.introAniKind				= part[SpecialSkillDataManifest.Intro_Animation_ID];
			specialSkillTableData.introCamPrefab			= part[SpecialSkillDataManifest.IntroCamPrefab];
			specialSkillTableData.introCamAni				= part[SpecialSkillDataManifest.IntroCamAni];
			specialSkillTableData.faceMat1					= part[SpecialSkillDataManifest.FaceMat1];
			// FaceTime1 must hold a number in every row, or parsing throws.
			specialSkillTableData.faceTime1					= float.Parse(part[SpecialSkillDataManifest.FaceTime1], System.Globalization.CultureInfo.InvariantCulture);
			specialSkillTableData.faceMat2					= part[SpecialSkillDataManifest.FaceMat2];

			List<SpecialSkillData> dataList = null;
			if (_dictSpecialSkillDataList.TryGetValue(specialSkillTableData.classType, out dataList))
			{
				dataList.Add(specialSkillTableData);
			}
			else
			{
				dataList = new List<SpecialSkillData>();
				dataList.Add(specialSkillTableData);

				_dictSpecialSkillDataList.Add(specialSkillTableData.classType, dataList);
			}
		}
		while (reader.canRead);
	}

	private void LoadConditionalSkillTable()
	{
		TextAsset ta = Resources.Load(CONDITIONAL_SKILL_TABLE_FILE_NAME) as TextAsset;
		ParseConditionalSkillTable(ta);
	}

	public IEnumerator LoadConditionalSkillTableAsync()
	{
		if (GameManager.instance.useBundleData)
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(CONDITIONAL_SKILL_TABLE_FILE_NAME, false);
			yield return operation;
			ParseConditionalSkillTable(operation.GetAsset<TextAsset>());
		}
		else
		{
			ResourceRequest async = Resources.LoadAsync(CONDITIONAL_SKILL_TABLE_FILE_NAME);
			yield return async;
			ParseConditionalSkillTable(async.asset as TextAsset);
		}
	}

	/// <summary>
	/// Unlike the other parsers, this one reads columns by position, not through a manifest.
	/// </summary>
	public void ParseConditionalSkillTable(TextAsset ta)
	{
		ByteReader reader = new ByteReader(ta);

		string line = reader.ReadLine();
		StringBuilder builder = new StringBuilder(line);
		builder.Append(" END");

		string str = string.Empty;
		int idx = 0;

		do
		{
			str = reader.ReadLine();
			string[] part = str.Split('\t');
			// The index is advanced by the marker check and then reset, so the skill id below is
			// read from column 0 as well.
			idx = 0;

			if (string.Compare(part[idx++], builder.ToString()) == 0)
			{
				break;
			}

			idx = 0;
			ConditionalSkillTableData conditionalSkillTableData = new ConditionalSkillTableData();
			// Fixed column order: skill id, condition id, critical rate, elemental damage rate,
			// skill damage rate, buff effect, then debuff effect.
			conditionalSkillTableData.baseOrAttributeSkillId = int.Parse(part[idx++]);

			// TryParse writes straight into the field and leaves 0 when the cell is blank or
			// invalid.
			int.TryParse(part[idx++], out conditionalSkillTableData.conditionId);
			conditionalSkillTableData.criticalRate = float.Parse(part[idx++], System.Globalization.CultureInfo.InvariantCulture);
			conditionalSkillTableData.elementalDamageRate = float.Parse(part[idx++], System.Globalization.CultureInfo.InvariantCulture);
			conditionalSkillTableData.skillDamageRate = float.Parse(part[idx++], System.Globalization.CultureInfo.InvariantCulture);
			conditionalSkillTableData.buffStatusEffect = part[idx++];
			conditionalSkillTableData.debuffStatusEffect = part[idx++];

			List<ConditionalSkillTableData> dataList = null;
			// Rows with a repeated skill id are appended to that id's list rather than replacing
			// it.
			if (_dicConditionalSkillDataList.TryGetValue(conditionalSkillTableData.baseOrAttributeSkillId, out dataList))
			{
				dataList.Add(conditionalSkillTableData);
			}
			else
			{
				dataList = new List<ConditionalSkillTableData>();
				dataList.Add(conditionalSkillTableData);

				_dicConditionalSkillDataList.Add(conditionalSkillTableData.baseOrAttributeSkillId, dataList);
			}
		}
		while (reader.canRead);
	}
}
