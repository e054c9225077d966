/*
 * Fills one skill panel for the selected character, reused by the active and utility tabs. Awake
 * caches the five skill slots, the special-skill texture, the three promotion stars and the
 * checkbox group. Each enable resets to the active tab and rebuilds through SetSkillList, and
 * switching tabs rebuilds and closes the character skill popup. The two Update*Icon methods find
 * the slot holding a skill and refresh just that icon.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Skill panel 은 하나만 생성해두었다.
/// 탭 상태에 따라서 업뎃되는 값이 스킬랑 명칭만 바뀌게 해둔다.
/// </summary>
public class SkillBox : MonoBehaviour {

	/// <summary>
	/// Reset to ACTIVE on every enable, so the panel always reopens on the active tab.
	/// </summary>
	private SkillCategory _currentSkillBoxCategory;
	/// <summary>
	/// Holds Skill1 to Skill5 in order; SetSkillList fills them from index 0.
	/// </summary>
	private List<GameObject> _skillList = new List<GameObject>();
    private List<GameObject> _starObjList = new List<GameObject>();
	private UI_CheckBoxGroup _checkBoxGroup;
	private UITexture _specialSkillTexture;

    void Start() {

    }

    void Update() {

    }

    void Awake() {
		// Children Skill1 to Skill5 must exist, or .gameObject is read on null.
		for (byte i = 0; i < 5; ++i) {
			_skillList.Add(this.transform.Find(string.Format("Skill{0}", i+1)).gameObject);
		}

        if(null == _checkBoxGroup)
            _checkBoxGroup = this.transform.GetComponent<UI_CheckBoxGroup>();

		if(null == _specialSkillTexture)
			_specialSkillTexture = this.transform.Find("SpecialSkill/Texture").GetComponent<UITexture>();
		
		// The count check keeps the three stars from being added twice.
		if(0 == _starObjList.Count)
		{
			for(byte i = 0; i < 3; ++i)
			{
				_starObjList.Add(this.transform.Find(string.Format("SpecialSkill/StarBox/Star{0}", i+1)).gameObject);
			}
		}
    }

	/// <summary>
	/// Hides every slot first, so slots left over from a longer list stay hidden when the new list
	/// is shorter.
	/// </summary>
	private void Init() {
		_currentSkillBoxCategory = SkillCategory.ACTIVE;
		
		for (int i = 0; i < 5; ++i) {
			_skillList[i].SetActive(false);
		}
		
		SetSkillList();
	}

	void OnEnable() {
		Init();
	}
	
	/// <summary>
	/// Returns early on the current tab, so there is no rebuild and the popup stays open.
	/// </summary>
	private void OnActiveSkillTab() {
		if(_currentSkillBoxCategory == SkillCategory.ACTIVE)
			return;
		
		_currentSkillBoxCategory = SkillCategory.ACTIVE;
		ChangeSkillTab();
	}
	
	private void OnUtilitySkillTab() {
		if(_currentSkillBoxCategory == SkillCategory.UTILITY)
			return;
		
		_currentSkillBoxCategory = SkillCategory.UTILITY;
		ChangeSkillTab();
	}

	/// <summary>
	/// Relies on WindowManager returning the WindowCharacterSkill window, since its popup is closed
	/// without a null check.
	/// </summary>
	public void ChangeSkillTab() {
		for (int i = 0; i < 5; ++i) {
			_skillList[i].SetActive(false);
		}
		SetSkillList();
		
		var windowCharacterSkill = WindowManager.instance.GetWindow<WindowCharacterSkill>();
		windowCharacterSkill.CloseSkillPopup();
	}
    /// <summary>
    /// 레벨업시 동적으로 아이콘을 초기화한다
    /// </summary>
    /// <param name="skillId"></param>
    public void UpdateBaseSkillIcon(int skillId) {
        // Does nothing when no slot shows the skill, for example when it belongs to the other
        // tab's category.
        var skillObj = FindBaseSkillObj(_skillList, skillId);
        if (null != skillObj)
            GameResource.SetBaseSkill(skillObj.gameObject, skillId,true, SkillCategory.NONE);
        else
            return;
    }
	/// <summary>
	/// Looks up base skill data by class and attribute id, then refreshes the slot whose attribute
	/// list contains the id.
	/// </summary>
	public void UpdateAttributeSkillIcon(int attributeId) {
        var classType = GameManager.instance.playerData.GetSelectedCharacterData().classType;
        var baseSkillData = TableManager.instance.GetTable<SkillTable>().GetBaseSkillData_Attr(classType, attributeId);
        var skillObj = FindAttributeSkillObj(_skillList, attributeId);
        if (null != skillObj)
            GameResource.SetAttributeIcon(skillObj.gameObject, baseSkillData.attributeSkillList, baseSkillData.skillId,true, true);
        else
            return;
	}

    /// <summary>
    /// Returns the first slot whose base skill id matches. Slots without a SkillIconData or without
    /// base data are skipped.
    /// </summary>
    private SkillIconData FindBaseSkillObj(List<GameObject> objList, int skillId) {
        for (int i = 0; i < objList.Count; ++i) {
            var SkillData = objList[i].GetComponent<SkillIconData>();
            if (null != SkillData) {
                var baseSkillData = SkillData.GetBaseSkillTableData();
                if (null == baseSkillData) { continue; }
                if (skillId == baseSkillData.skillId)
                    return SkillData;
            }
        }
        return null;
    }
    /// <summary>
    /// Checks every attribute skill of every slot and returns the first slot whose attribute data
    /// reports skillId through IsSkillGroup.
    /// </summary>
    private SkillIconData FindAttributeSkillObj(List<GameObject> objList, int skillId) {
        var classType = GameManager.instance.playerData.GetSelectedCharacterData().classType;
        for (int i = 0; i < objList.Count; ++i) {
            var SkillData = objList[i].GetComponent<SkillIconData>();
            if (null != SkillData) {
                var baseSkillData = SkillData.GetBaseSkillTableData();
                if (null == baseSkillData) continue;
                for (int a = 0; a < baseSkillData.attributeSkillList.Count; ++a) {
                    var attributeData = TableManager.instance.GetTable<SkillTable>().
                                GetAttributeSkillData(classType,baseSkillData.attributeSkillList[a]);
                    if (null == attributeData) continue;
                    if (attributeData.IsSkillGroup(skillId))
                        return SkillData;
                }
            }
        }
        return null;
    }

	private void SetSkillList() {
		CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
		// The dictionary indexer throws KeyNotFoundException if the class has no entry.
		List<BaseSkillTableData> baseSkillDataList = TableManager.instance.GetTable<SkillTable>().dictBaseSkillDataList[characterData.classType]; 
		
		// 특화 스킬 초기화.
		SpecialSkillData specialSkillData = TableManager.instance.GetTable<SkillTable>().GetSpecialSkillData(characterData.classType, characterData.GetPromotionData().specialSkillID);
		_specialSkillTexture.mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + specialSkillData.iconImg);
		// A promotion level of 2 lights Star1 and Star2 and hides Star3; any level of 3 or more
		// lights all three.
		int starCount = characterData.promotionLevel;
		for(byte i = 0; i < 3; ++i)
		{
			_starObjList[i].SetActive(true);
			if(starCount > i) {
				_starObjList[i].SetActive(true);
			} else {
				_starObjList[i].SetActive(false);
			}
		}
		
		// The checkbox is added only when absent, because SetSkillList runs on every enable and
		// tab switch and would otherwise register duplicates in the group.
		GameObject go = this.transform.FindChild("SpecialSkill").gameObject;
		if(!go.GetComponent<UI_CheckBox>()) {
			var checkBox = go.AddComponent<UI_CheckBox>();
			checkBox.parent = _checkBoxGroup;
			checkBox.CheckOn = go.transform.Find("Select").gameObject;
			_checkBoxGroup.AddItem(checkBox);
		}
		// Stores the special skill's id in int parameter 0 of the button.
		go.GetComponent<UICommonParam>().SetIntParam(0,specialSkillData.skillId);
		

		// Clears any selection marker left from before the rebuild.
		var Select = this.transform.FindChild("SpecialSkill/Select");
		if(Select != null) {
			Select.gameObject.SetActive(false);
		}
		
		// goCount is the next free slot. A category is expected to have at most five skills, the
		// number of slots.
		int goCount = 0;
		GameObject skillbox = null;
		for (int i = 0; i < baseSkillDataList.Count; ++i) {
			if(baseSkillDataList[i].category == _currentSkillBoxCategory) {
				skillbox = _skillList[goCount];
				++goCount;
				
				// 스킬 이미지 초기화.
				GameResource.SetBaseSkill(skillbox, baseSkillDataList[i].skillId, true, baseSkillDataList[i].category);
				GameResource.SetAttributeIcon(skillbox, baseSkillDataList[i].attributeSkillList, baseSkillDataList[i].skillId, true, true);
				
				// base skill 체크박스 초기화.
				go = skillbox.transform.FindChild("BaseSkill").gameObject;
				if(!go.GetComponent<UI_CheckBox>()) {
					var checkBox = go.AddComponent<UI_CheckBox>();
					checkBox.parent = _checkBoxGroup;
					checkBox.CheckOn = go.transform.Find("Select").gameObject;
					_checkBoxGroup.AddItem(checkBox);
				}
				Select = go.transform.FindChild("Select");
				if(Select != null) {
					Select.gameObject.SetActive(false);
				}

				// Attribute skill 체크 박스 초기화.

				for (int j = 0; j < 2; ++j) {
					// Each slot has two attribute buttons, AttributeSkill1 and AttributeSkill2,
					// and each gets the same one-time checkbox setup.
					go = skillbox.transform.Find(string.Format("AttributeSkill{0}", j+1)).gameObject;
					if(!go.GetComponent<UI_CheckBox>()) {
						var checkBox = go.AddComponent<UI_CheckBox>();
						checkBox.parent = _checkBoxGroup;
						checkBox.CheckOn = go.transform.Find("Select").gameObject;
						_checkBoxGroup.AddItem(checkBox);
					}
					
					Select = go.transform.FindChild("Select");
					if(Select != null) {
						Select.gameObject.SetActive(false);
					}
				}

				// 캐릭터로 부터 스킬 스킬 데이터를 가져온다.
				BaseSkillData skillData = characterData.GetSkillData(baseSkillDataList[i].skillId);
				// 빈슬롯이면 null 리턴. -> 이름, 이미지 숨김
				skillbox.GetComponent<SkillIconData>().SetSkillData(baseSkillDataList[i], skillData);
				
				// The slot is activated only after its data is set, so it never shows half-filled.
				skillbox.SetActive(true);
			}
		}
	}
}
