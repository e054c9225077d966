using UnityEngine;

/// <summary>
/// One base skill row of the skill screen: the skill's name and icon, a lock until the character
/// reaches its level, and the icon of the attribute skill currently learned for it. The row is named after its base
/// skill's id; its AttributeSkill slot carries the SkillIconData that opens the attribute skill popup.
/// </summary>
public class CharacterSkillListItem : MonoBehaviour
{
    private const string ICON_PATH = "Textures/M4_Textures/Icon_Skill/";

    private BaseSkillTableData _baseSkillData;
    private CharacterData _characterData;

    public BaseSkillTableData GetBaseSkillData()
    {
        return _baseSkillData;
    }

    public void SetSkilData(BaseSkillTableData baseSkillData, CharacterData characterData)
    {
        _baseSkillData = baseSkillData;
        _characterData = characterData;
        if (baseSkillData == null)
        {
            return;
        }

        gameObject.name = baseSkillData.skillId.ToString();
        transform.Find("BaseSkill/LabelName").GetComponent<UILabel>().SetTextByLocalizedString(baseSkillData.skillName);
        bool locked = characterData != null && characterData.level < baseSkillData.requireLevel;
        transform.Find("BaseSkill/Lock").gameObject.SetActive(locked);
        transform.Find("BaseSkill/Icon").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>(ICON_PATH + baseSkillData.commandImg);

        BaseSkillData own = characterData != null ? characterData.GetSkillData(baseSkillData.skillId) : null;
        transform.Find("AttributeSkill").GetComponent<SkillIconData>().SetSkillData(baseSkillData, own);
        if (baseSkillData.attributeSkillList.Count > 0)
        {
            // The learned level of the first attribute skill, else its first level (shown as level 0).
            int learned = own != null && own.attributeSkillData.Count > 0 ? own.attributeSkillData[0].attributeSkillId : 0;
            UpdateAttributeSkillData(learned > 0 ? learned : baseSkillData.attributeSkillList[0]);
        }
    }

    /// <summary>Shows the attribute skill (its icon, and its level when learned, else 0) under this base skill.</summary>
    public void UpdateAttributeSkillData(int attributeSkillID)
    {
        if (_characterData == null)
        {
            return;
        }

        AttributeSkillTableData table = TableManager.instance.GetTable<SkillTable>().GetAttributeSkillData(_characterData.classType, attributeSkillID);
        if (table == null)
        {
            return;
        }

        transform.Find("AttributeSkill/Icon").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>(ICON_PATH + table.skillIconImg);
        transform.Find("AttributeSkill/LabelLevel").GetComponent<UILabel>().text = string.Format("{0}/{1}",
            _characterData.GetAttributeSkillData(attributeSkillID) != null ? table.skillLevel : 0, table.maxAttribute);
    }
}
