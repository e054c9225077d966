using UnityEngine;

/// <summary>
/// One base skill row of the skill screen: the skill's name and icon, a lock until the character
/// reaches its level, and the icon of the attribute skill currently learned for it.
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

        transform.Find("BaseSkill/LabelName").GetComponent<UILabel>().SetTextByLocalizedString(baseSkillData.skillName);
        bool locked = characterData != null && characterData.level < baseSkillData.requireLevel;
        transform.Find("BaseSkill/Lock").gameObject.SetActive(locked);
        transform.Find("BaseSkill/Icon").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>(ICON_PATH + baseSkillData.commandImg);

        if (baseSkillData.attributeSkillList.Count > 0)
        {
            UpdateAttributeSkillData(baseSkillData.attributeSkillList[0]);
        }
    }

    /// <summary>Shows the attribute skill (its icon and level) under this base skill.</summary>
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
        transform.Find("AttributeSkill/LabelLevel").GetComponent<UILabel>().text = string.Format("{0}/{1}", table.skillLevel, table.maxAttribute);
    }
}
