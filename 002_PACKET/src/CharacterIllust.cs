using UnityEngine;

/// <summary>
/// A character's illustration card in the character list: picture, name and level, and the skill
/// point badge when the character has points to spend.
/// </summary>
public class CharacterIllust : MonoBehaviour
{
    private CharacterKeyType _characterGUID;
    private CharacterData _characterData;

    public CharacterKeyType characterGUID
    {
        get { return _characterGUID; }
    }

    public void SetCharacterData(CharacterData data)
    {
        _characterData = data;
        _characterGUID = data.guid;

        transform.Find("Illust").GetComponent<UITexture>().mainTexture =
            jRes.LoadData_UI<Texture>(string.Format("Textures/CharacterIllust/illust_{0}", data.classType.ToString().ToLower()));
        transform.Find("LabelName").GetComponent<UILabel>().text = data.className;
        transform.Find("LabelLevel").GetComponent<UILabel>().text = "Lv." + data.level;
        transform.Find("SkillPoint").gameObject.SetActive(false);
    }

    /// <summary>Shows the badge with the unspent skill points, if there are any.</summary>
    public void ActiveSkillPointLabel()
    {
        if (_characterData == null)
        {
            return;
        }

        int sp = _characterData.skillPoint;
        Transform badge = transform.Find("SkillPoint");
        badge.gameObject.SetActive(sp > 0);
        badge.Find("Label").GetComponent<UILabel>().text = sp.ToString();
    }
}
