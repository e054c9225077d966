using System.Collections.Generic;

/// <summary>
/// One skill-training reward entry, linking a base skill with two attribute choices and its reward
/// count.
/// </summary>
public class SkillTrainingData
{
	public int UniqueID;
	public CharacterClassType classType;
	public int BaseSkillID;
	public int SkillAttribute1;
	public int SkillAttribute2;
	public int RewardDiaCount;

	// PlayerActionDatable과 연동되는 필드
	public ActionKind[] ActionAttr1;	// Action Data1
	public ActionKind[] ActionAttr2;	// Action Data2
	public bool UseCmdAttr1;			// Command Data1
	public bool UseCmdAttr2;			// Command Data2

	/// <summary>
	/// Looked-up table rows kept alongside the ids for this entry.
	/// </summary>
	public BaseSkillTableData baseSkillTableData;
	public List<AttributeSkillTableData> attrSkillTableData = new List<AttributeSkillTableData>();
}
