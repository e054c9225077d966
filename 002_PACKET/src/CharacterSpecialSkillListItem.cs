/*
 * Fills the special skill row's name, icon and level labels from a SpecialSkillData and shows the
 * row. A null skill hides the row and leaves its widgets unchanged.
 */
using UnityEngine;

/// <summary>
/// The special skill row of the skill screen: the class's special skill name, icon and level.
/// </summary>
public class CharacterSpecialSkillListItem : MonoBehaviour
{
    private SpecialSkillData _specialSkillData;

    public SpecialSkillData GetSpecialSkillData()
    {
        return _specialSkillData;
    }

    public void SetSkillData(SpecialSkillData specialSkillData, CharacterData characterData)
    {
        _specialSkillData = specialSkillData;
        // The row is hidden before the early return, and the null is still stored, so
        // GetSpecialSkillData then returns null.
        gameObject.SetActive(specialSkillData != null);
        if (specialSkillData == null)
        {
            return;
        }

        transform.Find("SpecialSkill/LabelName").GetComponent<UILabel>().SetTextByLocalizedString(specialSkillData.skillNameStringId);
        // The icon path is the skill icon folder followed by iconImg.
        transform.Find("SpecialSkill/Icon").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + specialSkillData.iconImg);
        transform.Find("SpecialSkill/LabelLevel").GetComponent<UILabel>().text = "Lv." + specialSkillData.skillLevel;
    }
}
