using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///
/// 승급 정보창(승급 전, 승급 후 정보를 보여준다)
/// 
/// </summary>
[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowCharacterPromote)]
public class PromotedInfoWindow : BaseWindow
{
	private GameObject m_charObj;

	/// <summary>
	/// Index 0 holds the before-promotion frame and index 1 the after frame; every parallel array
	/// below follows the same order.
	/// </summary>
	private Transform[] m_transStatus = new Transform[2];

	private UILabel[] m_labelClass = new UILabel[2];

	private UILabel[] m_labelMaxLv = new UILabel[2];

	private UILabel[] m_labelLeaderSkillName = new UILabel[2];

	private UILabel[] m_labelLeaderSkillDesc = new UILabel[2];

	private UISprite[] m_spriteLeaderSkillIcon = new UISprite[2];

	// 캐릭터 메시 리소스(중복해서 로드되지 않도록 딕셔너리로 하나씩만 로드한다.)
	private Dictionary<string, GameObject> m_dicCharacterObj = new Dictionary<string, GameObject>();


	// Use this for initialization
	void Awake()
	{
		// 승급 이전 성급 프레임 찾기
		m_transStatus[0] = transform.Find("Status/Before");

		// 승급 후 성급 프레임 찾기
		m_transStatus[1] = transform.Find("Status/After");

		// Find returns null for a missing child, so a prefab without any of these names throws
		// here on the first access.
		for (int i = 0; i < m_transStatus.Length; i++)
		{
			// 직업
			m_labelClass[i] = m_transStatus[i].Find("Class").GetComponent<UILabel>();

			// 최대 레벨
			m_labelMaxLv[i] = m_transStatus[i].Find("MaxLevel").GetComponent<UILabel>();

			// 리더 스킬 이름
			m_labelLeaderSkillName[i] = m_transStatus[i].Find("LeaderSkill").GetComponent<UILabel>();

			// 리더 스킬 설명
			m_labelLeaderSkillDesc[i] = m_transStatus[i].Find("LeaderDesc").GetComponent<UILabel>();

			// 리더 스킬 아이콘
			m_spriteLeaderSkillIcon[i] = m_transStatus[i].Find("LeaderSkillIcon").GetComponent<UISprite>();
		}

		// 전체 캐릭터 딕셔너리 초기화
		m_dicCharacterObj.Clear();

		// 캐릭터 메시 리소스를 표시할 오브젝트
		m_charObj = transform.Find("Char").gameObject;
	}

	/// <summary>
	/// 주어진 직업 타입에 맞는 캐릭터 메시 리소스로 교체.
	/// </summary>
	/// <param name="classType">Class type.</param>
	private void UpdateCharacterObj(CharacterClassType classType)
	{
		// Key and resource name share one string, so a class type ValueSummary of "Knight" loads
		// "UI/M4_UI/CharacterUI/Npc_knight".
		string keyName = string.Format("Npc_{0}", classType.ToString().ToLower());

		// 이전 캐릭터는 숨기고 주어진 직업 타입의 캐릭터 메시만 표시된다.
		if (m_dicCharacterObj.ContainsKey(keyName) == true)
		{
			// The cached branch toggles visibility; a freshly loaded model hides the ones already
			// shown before it is added.
			foreach (var item in m_dicCharacterObj)
			{
				if (item.Key.CompareTo(keyName) == 0)
				{
					// 하나만 활성화.
					item.Value.SetActive(true);
				}
				else
				{
					item.Value.SetActive(false);
				}
			}
		}
		else
		{
			// 원하는 캐릭터 메시 리소스를 로드하여 딕셔너리에 추가로 저장한다.
			GameObject resource = jRes.LoadData<GameObject>(string.
			                      Format("UI/M4_UI/CharacterUI/{0}", keyName), "None");

			// A missing resource leaves the previous model on screen and caches nothing, so the
			// load is retried on every call.
			if (resource == null)
			{
				// No resource.
				return;
			}

			foreach (var item in m_dicCharacterObj)
			{
				item.Value.SetActive(false);
			}

			// 씬에 캐릭터 프리팹 추가
			GameObject charObj = NGUITools.AddChild(m_charObj, resource);

			// 딕셔너리 업데이트
			m_dicCharacterObj.Add(keyName, charObj);
		}
	}

	/// <summary>
	/// 승급 이전, 이후의 정보를 UI에 표시하기위한 메인 함수.
	/// </summary>
	/// <param name="inBefore">승급 전.</param>
	/// <param name="inAfter">승급 후</param>
	public void Show(PromotionData inBefore, PromotionData inAfter)
	{
		// 승급 전, 후 UI 적용
		SetUI(inBefore, 0);
		// Slot 1 is the after frame; swapping the indices would show the two states reversed.
		SetUI(inAfter, 1);

		// The model always follows the before-promotion class, not the after one.
		UpdateCharacterObj(inBefore.classType);
	}


	/// <summary>
	/// 이전, 이후 정보를 UI에 적용하는 메인 함수
	/// </summary>
	/// <param name="inData">In data.</param>
	/// <param name="iIndex">I index.</param>
	private void SetUI(PromotionData inData, int iIndex)
	{
		// 직업 ------------------------
		m_labelClass[iIndex].SetTextByLocalizedString(inData.className);

		// 최대 레벨 ---------------------
		m_labelMaxLv[iIndex].text = inData.maxLevel.ToString();

		// 리더 스킬 정보 얻기. --------------------
		StatusEffectDataInfo data = TableManager.instance.GetTable<StatusEffectTable>().GetStatusEffectData(inData.
		                            leaderStatusEffectID);

		// With no status effect row, the previous leader skill text and icon stay in this slot
		// unchanged.
		if (data != null)
		{
			// 리더 스킬 이름
			m_labelLeaderSkillName[iIndex].SetTextByLocalizedString(data.nameStringId);

			// 리더 스킬 설명
			m_labelLeaderSkillDesc[iIndex].SetTextByLocalizedString(data.descriptionStringId);

			// 리더 스킬 아이콘
			m_spriteLeaderSkillIcon[iIndex].spriteName = data.iconSpriteName;
		}
	}

	// 화면을 터치하면 창을 닫는다.
	void Update()
	{
		// Any click or touch anywhere closes the window, including one landing on its own widgets.
		if (Input.GetMouseButtonDown(0))
		{
			OnBack();
		}
	}

	public override void Close()
	{
		// The window is only deactivated, so loaded character models stay cached for the next
		// Show.
		gameObject.SetActive(false);
	}

	public override void OnBack()
	{
		Close();
	}

}
