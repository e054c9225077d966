using UnityEngine;

public class SkillIconData : MonoBehaviour {
    public GameObject TargetObj;

    /// <summary>
    /// Starts as a default instance so skillId can be read before SetSkillData is called.
    /// </summary>
    protected BaseSkillTableData BaseSkillTableData_ = new BaseSkillTableData(); // 베이스스킬 데이터
    protected BaseSkillData BaseSkillData_ = new BaseSkillData( CharacterKeyType.DefaultValue ); // 베이스스킬 데이터

    // Use this for initialization
    void Start () {
    }
	
    // Update is called once per frame
    void Update () {
    }

    public void SetSkillData( BaseSkillTableData tableSkill, BaseSkillData baseSkill ) {

        // A null table entry keeps the previous table data, but a null baseSkill is stored as is;
        // OnAttributeSkill checks it for null before reading it.
        if(tableSkill != null)
            BaseSkillTableData_ = tableSkill;

        BaseSkillData_ = baseSkill;
    }

    public BaseSkillTableData GetBaseSkillTableData() {
        return BaseSkillTableData_;
    }

    public BaseSkillData GetBaseSkillData() {
        return BaseSkillData_;
    }


    //------------------- EVENT

    // 공용스킬 아이콘 팝업 띄우기.
    public void OnBaseSkill() {
        WindowCharacterSkill wCharacterSkill = WindowManager.instance.GetWindow<WindowCharacterSkill>();
        wCharacterSkill.OnBaseSkill( BaseSkillTableData_.skillId );
    }

    public void OnPassiveSkill() {
        WindowCharacterSkill wCharacterSkill = WindowManager.instance.GetWindow<WindowCharacterSkill>();
        wCharacterSkill.OnPassiveSkill( BaseSkillTableData_.skillId );
    }

    // 속성스킬 팝업 띄우기.
    public void OnAttributeSkill( GameObject obj ) {

        int nAttributeIndex = 0;
        // Any object name other than "AttributeSkill2" uses index 0.
        if(obj.name == "AttributeSkill1") {
            nAttributeIndex = 0;
        } else if(obj.name == "AttributeSkill2") {
            nAttributeIndex = 1;
        }

        // The table's attribute skill id is the fallback; it is replaced only when the player has
        // a base skill and a learned attribute skill at this index with an id above zero (then by its next level).
        int nSkillId = BaseSkillTableData_.attributeSkillList[nAttributeIndex];
        if(BaseSkillData_ != null && BaseSkillData_.baseSkillId > 0 && BaseSkillData_.attributeSkillData.Count > nAttributeIndex && BaseSkillData_.attributeSkillData[nAttributeIndex].attributeSkillId > 0) {
            nSkillId = BaseSkillData_.attributeSkillData[nAttributeIndex].attributeSkillId;
            // A learned skill opens its next level (the id plus 1), the one to buy, while the table has it: the popup
            // offers only a close button for a level already learned.
            if (TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(BaseSkillTableData_.classType, nSkillId + 1) != null)
                nSkillId += 1;
        }

        // Attribute popups go to WindowCharacterSkill_New, while common and passive popups go to
        // WindowCharacterSkill.
        WindowCharacterSkill_New wCharacterSkill = WindowManager.instance.GetWindow<WindowCharacterSkill_New>();
        wCharacterSkill.OnShowAttributeSkillPopup( nSkillId );
    }

    public void UpdateBaseSkillIcon() {
	}
}


public class UpdateSkillIcon {
    public int SkillID;
    public ESKILL_POPUP Type;

    public UpdateSkillIcon( int skillID, ESKILL_POPUP type ) {
        SkillID = skillID;
        Type = type;
    }
}
