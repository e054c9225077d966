/// <summary>
/// One attribute slot of a base skill: the learned attribute skill (its ID encodes the level), 0
/// when nothing is learned.
/// </summary>
public class AttributeSkillData
{
	public CharacterKeyType characterGuid = CharacterKeyType.DefaultValue;
	public int baseSkillId;
	public int attributeSkillId;

	/// <summary>
	/// Set when the learned skill was found in the class's skill table.
	/// </summary>
	public bool isValidityCheck;

	/// <summary>
	/// The learned level; with isNext, the level the next upgrade gives. 0 when nothing is learned
	/// or the ID has no table entry.
	/// </summary>
	public int GetSkillLevel(bool isNext)
	{
		AttributeSkillTableData table = GetTable();
		if (table == null)
		{
			return isNext ? 1 : 0;
		}
		return isNext ? table.GetSkillLevel() + 1 : table.GetSkillLevel();
	}

	/// <summary>
	/// LOW when skillId is a level of the same attribute skill at or below the learned one, HIGH
	/// when it is a higher level of it, NONE otherwise.
	/// </summary>
	public SkillGruopType CheckSkillGroup(int skillId)
	{
		AttributeSkillTableData own = GetTable();
		AttributeSkillTableData other = FindTable(skillId);
		if (own == null || other == null || own.skillAttributeId != other.skillAttributeId || own.baseSkillID != other.baseSkillID)
		{
			return SkillGruopType.NONE;
		}
		return other.skillLevel <= own.skillLevel ? SkillGruopType.LOW : SkillGruopType.HIGH;
	}

	/// <summary>
	/// The attribute ID all levels of the learned skill share; 0 when nothing is learned.
	/// </summary>
	public int GetDefaultID()
	{
		AttributeSkillTableData table = GetTable();
		return table != null ? table.GetDefaultID() : 0;
	}

	/// <summary>
	/// Forgets the learned attribute skill (skill point reset).
	/// </summary>
	public void Reset()
	{
		attributeSkillId = 0;
	}

	private AttributeSkillTableData GetTable()
	{
		return FindTable(attributeSkillId);
	}

	/// <summary>
	/// The table row of the ID; attribute skill IDs are unique across classes.
	/// </summary>
	private static AttributeSkillTableData FindTable(int skillId)
	{
		if (skillId <= 0)
		{
			return null;
		}
		SkillTable skillTable = TableManager.instance.GetTable<SkillTable>();
		foreach (CharacterClassType classType in System.Enum.GetValues(typeof(CharacterClassType)))
		{
			AttributeSkillTableData table = skillTable.GetAttributeSkillData(classType, skillId);
			if (table != null)
			{
				return table;
			}
		}
		return null;
	}
}
