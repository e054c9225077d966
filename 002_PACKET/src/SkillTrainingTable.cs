/*
 * Reads a tab-separated skill training table into one flat list and answers queries by character
 * class. LoadTable reads it from Resources. LoadTableAsync reads it from an asset bundle or from
 * Resources, depending on GameManager.instance.useBundleData. Both paths end in Parse, which
 * appends rows to the shared list, so parsing twice gives each row twice. GetSkillTrainingDataList
 * filters by class, sorts by UniqueID, and resolves the linked SkillTable entries on demand. It
 * stores those entries on the shared records, so later calls reuse them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Creature 와 연관되는 skill 관리 Table
/// </summary>
public class SkillTrainingTable : Table
{
	private const string SKILL_TRAINING_TABLE_FILE_NAME = "Xmls/Tables/SkillTrainingTable";

	private List<SkillTrainingData> _skillTrainingList = new List<SkillTrainingData>();
	#region compare Delegator
	/// <summary>
	/// 자료 순서 오름차순으로 배열하는 비교 delegator
	/// </summary>
	/// <param name="a"></param>
	/// <param name="b"></param>
	/// <returns></returns>
	int Compare_SkillTrainingData_UniqueID_ASC(SkillTrainingData a, SkillTrainingData b)
	{
		// Gives ascending order by UniqueID, for example rows 3, 1, 2 become 1, 2, 3.
		if (a.UniqueID > b.UniqueID) return 1;
		if (a.UniqueID < b.UniqueID) return -1;
		return 0;
	}
	#endregion //compare Delegator

	#region Property
	/// <summary>
	/// 데이터 리스트
	/// </summary>
	public List<SkillTrainingData> skillTrainingList
	{
		// Returns the stored list itself, so changes a caller makes to it change the table.
		get { return _skillTrainingList; }
	}
	#endregion //Property

	#region public method
	/// <summary>
	/// 캐릭터 클래스로 수련 정보 리스트 검색
	/// </summary>
	/// <param name="classType"></param>
	/// <returns></returns>
	public List<SkillTrainingData> GetSkillTrainingDataList(CharacterClassType classType)
	{
		// FindAll builds a new list, but its elements are the stored records, so the fields filled
		// below stay on them for later calls.
		List<SkillTrainingData> retList = _skillTrainingList.FindAll(x=> x.classType == classType);
		retList.Sort(Compare_SkillTrainingData_UniqueID_ASC);

		int count = retList.Count;
		for (int index = 0; count > index; ++index)
		{
			// Looked up only while the reference is null, so a lookup that returns null is tried
			// again on the next call.
			if (retList[index].baseSkillTableData == null)
			{
				retList[index].baseSkillTableData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData(classType, retList[index].BaseSkillID);
			}

			// Filled only while empty, so each record gets exactly two slots: slot 0 for
			// SkillAttribute1 and slot 1 for SkillAttribute2. An ID of zero or less stores null so
			// the positions stay aligned. For example, attributes 0 and 5 give [null, entry for
			// 5].
			if (retList[index].attrSkillTableData.Count == 0)
			{
				if (0 < retList[index].SkillAttribute1)
				{
					retList[index].attrSkillTableData.Add(TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(classType, retList[index].SkillAttribute1));
				}
				else
				{
					retList[index].attrSkillTableData.Add(null);
				}

				if (0 < retList[index].SkillAttribute2)
				{
					retList[index].attrSkillTableData.Add(TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(classType, retList[index].SkillAttribute2));
				}
				else
				{
					retList[index].attrSkillTableData.Add(null);
				}
			}
		}
		return retList;
	}
	#endregion //public method

	#region override Table Method : Load Table Data. Sync, Asyncronous
	/// <summary>
	/// 동기형식으로 자료를 읽어들인다.
	/// </summary>
	public override void LoadTable()
	{
		TextAsset taSkillTrainingList = Resources.Load(SKILL_TRAINING_TABLE_FILE_NAME) as TextAsset;
		this.Parse(taSkillTrainingList);
	}

	/// <summary>
	/// 비동기형식으로 자료를 읽어들인다.
	/// </summary>
	/// <returns></returns>
	public override IEnumerator LoadTableAsync()
	{
		if (GameManager.instance.useBundleData)
		{
			// 테이블을 asset bundle 로 부터 loading 하도록 한다.
			AssetBundleLoadAssetOperation opSkillTrainingList = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(SKILL_TRAINING_TABLE_FILE_NAME);
			yield return opSkillTrainingList;
			this.Parse(opSkillTrainingList.GetAsset<TextAsset>());
		}
		else
		{
			ResourceRequest asyncSkillTrainingList = Resources.LoadAsync(SKILL_TRAINING_TABLE_FILE_NAME);
			yield return asyncSkillTrainingList;
			this.Parse(asyncSkillTrainingList.asset as TextAsset);
		}
	}

	/// <summary>
	/// 텍스스를 읽어들여 Data 를 구성한다.
	/// </summary>
	/// <param name="taSkillTrainingList">Table Asset</param>
	public void Parse(TextAsset taSkillTrainingList)
	{
		// 한줄을 읽는다.
		ByteReader reader = new ByteReader(taSkillTrainingList);
		// The first line is a header. That whole line plus " END" becomes the marker that ends
		// parsing when it appears as a row's first cell.
		string data = reader.ReadLine();
		StringBuilder endChecker = new StringBuilder(data);
		endChecker.Append(" END");

		string[] tableSpliter = { "\t" };
		string[] stringSpliter = { "," };
		string[] arActionData;
		int index = 0;
		string temp;
		do
		{
			data = reader.ReadLine();
			string[] strSplit = data.Split(tableSpliter, System.StringSplitOptions.None);

			index = 0;
			// The post-increment is undone on the next line, so the first cell serves both as the
			// end-marker check and as UniqueID.
			if (string.Compare(strSplit[index++], endChecker.ToString()) == 0)
				break;
			--index;
			SkillTrainingData sSkillTrainingData = new SkillTrainingData();
			// 각 필드를 작성한다.
			sSkillTrainingData.UniqueID = int.Parse(strSplit[index++]);
			// Columns are read in fixed order: ID, class, base skill, attribute 1, attribute 2,
			// reward count, two action lists, two command flags. The class name matches
			// case-insensitively, and an unknown name throws.
			sSkillTrainingData.classType = (CharacterClassType)System.Enum.Parse(typeof(CharacterClassType), strSplit[index++], true);
			sSkillTrainingData.BaseSkillID = int.Parse(strSplit[index++]);
			sSkillTrainingData.SkillAttribute1 = int.Parse(strSplit[index++]);
			sSkillTrainingData.SkillAttribute2 = int.Parse(strSplit[index++]);
			sSkillTrainingData.RewardDiaCount = int.Parse(strSplit[index++]);
			// An empty cell leaves ActionAttr1 null. Otherwise the cell is a comma-separated list
			// of ActionKind names, matched case-sensitively, so "A,B" gives a two-element array.
			temp = strSplit[index++];
			if (string.Empty != temp)
			{
				arActionData = temp.Split(stringSpliter, System.StringSplitOptions.None);

				sSkillTrainingData.ActionAttr1 = new ActionKind[arActionData.Length];
				for (int b = 0; b < arActionData.Length; ++b)
				{
					sSkillTrainingData.ActionAttr1[b] = (ActionKind)System.Enum.Parse(typeof(ActionKind), arActionData[b]);
				}
			}
			else
			{
				sSkillTrainingData.ActionAttr1 = null;
			}
			// Same rules as the first action list, stored in ActionAttr2.
			temp = strSplit[index++];
			if (string.Empty != temp)
			{
				arActionData = temp.Split(stringSpliter, System.StringSplitOptions.None);

				sSkillTrainingData.ActionAttr2 = new ActionKind[arActionData.Length];
				for (int b = 0; b < arActionData.Length; ++b)
				{
					sSkillTrainingData.ActionAttr2[b] = (ActionKind)System.Enum.Parse(typeof(ActionKind), arActionData[b]);
				}
			}
			else
			{
				sSkillTrainingData.ActionAttr2 = null;
			}
			// Only the value 1 gives true; 0 or 2 give false, and non-numeric text throws.
			sSkillTrainingData.UseCmdAttr1 = (1 == int.Parse(strSplit[index++])) ? true : false;
			sSkillTrainingData.UseCmdAttr2 = (1 == int.Parse(strSplit[index++])) ? true : false;
			// 읽은 정보를 추가 한다.
			_skillTrainingList.Add(sSkillTrainingData);
		} while (reader.canRead);
	}
	#endregion //override method
}
