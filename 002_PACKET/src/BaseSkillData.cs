using System.Collections.Generic;

/// <summary>
/// A base skill a character has learned, with its attribute slots (one per skill property: normal
/// and special attack). The server sends the ID, the promotion quest state and the slots.
/// </summary>
public class BaseSkillData
{
	// Normal and special attack.
	private const int ATTRIBUTE_SLOT_COUNT = 2;

	public CharacterKeyType characterGuid = CharacterKeyType.DefaultValue;
	public int baseSkillId;
	public int promotionQuestID;
	public bool isPromotionQuestClear;
	public List<AttributeSkillData> attributeSkillData = new List<AttributeSkillData>();

	// Filled from the skill table by the owner when loading.
	public SkillCategory baseSkillCategory = SkillCategory.NONE;
	public int skillProperty;

	public BaseSkillData()
	{
	}

	/// <summary>
	/// A new entry owned by the character, with empty attribute slots.
	/// </summary>
	public BaseSkillData(CharacterKeyType characterGuid)
	{
		this.characterGuid = characterGuid;
		for (int i = 0; i < ATTRIBUTE_SLOT_COUNT; ++i)
		{
			AttributeSkillData attr = new AttributeSkillData();
			attr.characterGuid = characterGuid;
			attributeSkillData.Add(attr);
		}
	}

	/// <summary>
	/// Puts the attribute skill into the slot of its attribute group when it belongs to this base
	/// skill. False when it does not.
	/// </summary>
	public bool ChangeSkill(CharacterClassType classType, int skillId)
	{
		SkillTable skillTable = TableManager.instance.GetTable<SkillTable>();
		AttributeSkillTableData newTable = skillTable.GetAttributeSkillData(classType, skillId);
		if (newTable == null || newTable.baseSkillID != baseSkillId)
		{
			return false;
		}

		// A slot already holding a level of the same attribute skill takes the new level.
		for (int i = 0; i < attributeSkillData.Count; ++i)
		{
			AttributeSkillTableData ownTable = skillTable.GetAttributeSkillData(classType, attributeSkillData[i].attributeSkillId);
			if (ownTable != null && ownTable.skillAttributeId == newTable.skillAttributeId)
			{
				attributeSkillData[i].attributeSkillId = skillId;
				return true;
			}
		}

		// Otherwise the slot is the one the base table lists the attribute skill in.
		int slot = -1;
		BaseSkillTableData baseTable = skillTable.GetBaseSkillData(classType, baseSkillId);
		if (baseTable != null)
		{
			for (int i = 0; i < baseTable.attributeSkillList.Count; ++i)
			{
				AttributeSkillTableData listed = skillTable.GetAttributeSkillData(classType, baseTable.attributeSkillList[i]);
				if (listed != null && listed.skillAttributeId == newTable.skillAttributeId)
				{
					slot = i;
					break;
				}
			}
		}

		if (slot < 0)
		{
			// Not listed: the first empty slot.
			for (int i = 0; i < attributeSkillData.Count; ++i)
			{
				if (attributeSkillData[i].attributeSkillId == 0)
				{
					slot = i;
					break;
				}
			}
			if (slot < 0)
			{
				slot = attributeSkillData.Count;
			}
		}

		while (attributeSkillData.Count <= slot)
		{
			AttributeSkillData attr = new AttributeSkillData();
			attr.characterGuid = characterGuid;
			attributeSkillData.Add(attr);
		}

		attributeSkillData[slot].baseSkillId = baseSkillId;
		attributeSkillData[slot].attributeSkillId = skillId;
		return true;
	}

	/// <summary>
	/// The learned attribute skill for the skill property (1 normal, 2 special), whose change
	/// animation replaces the base one; null when that slot is empty.
	/// </summary>
	public AttributeSkillTableData GetChangeAniName(CharacterClassType classType, int skillProperty)
	{
		int slot = skillProperty - 1;
		if (slot < 0 || slot >= attributeSkillData.Count || attributeSkillData[slot].attributeSkillId <= 0)
		{
			return null;
		}
		return TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(classType, attributeSkillData[slot].attributeSkillId);
	}
}
