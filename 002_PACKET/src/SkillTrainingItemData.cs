/*
 * Holds one skill-training row for a list, pairing its SkillTrainingData with class, skill table
 * and state flags.
 */
using System.Collections.Generic;

public class SkillTrainingItemData : ListItemData
{
	public SkillTrainingData info;
	public CharacterClassType mainClassType;    // メインクラス
	public CharacterClassType classType;        // 所属しているクラス or 修行対象クラス
	public SkillTrainingDataType dataType;      // 可視情報タイプ ※ エラー回避用
	public BaseSkillTableData baseData;
	public AttributeSkillTableData attrData;
	public string command;
	public List<ActionKind> actionKindList;
	public string keyActionId;
	public bool checkKeyAction = false;
	public bool folded = false;
	public bool trainingComplete = false;
	public bool rewardComplete = false;

	/// <summary>
	/// Only index and info are set here; every other field keeps its default, null or false, until
	/// assigned elsewhere.
	/// </summary>
	public SkillTrainingItemData(int _index, SkillTrainingData _info)
	{
		index		= _index;
		info		= _info;
	}
}
