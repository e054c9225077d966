/*
 * Each time the window is enabled, fills its labels from the selected character; back only hides
 * it.
 */
using UnityEngine;

/// <summary>
/// Details of the selected character: class, level, experience and combat power; closed with
/// Close or Back.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowCharacterInfo)]
public class WindowCharacterInfo : BaseSubWindow
{
    void OnEnable()
    {
        CharacterData data = GameManager.instance.playerData.GetSelectedCharacterData();
        // With no selected character, the labels keep whatever they showed last time.
        if (data == null)
        {
            return;
        }

        transform.Find("Window/LabelClass").GetComponent<UILabel>().CharacterClassToString(data.classType);
        transform.Find("Window/LabelLevel").GetComponent<UILabel>().text = "Lv." + data.level;
        // "N0" groups thousands with no decimals, so exp 12345 of 50000 shows as "12,345/50,000"
        // under a comma-grouping culture.
        transform.Find("Window/LabelExp").GetComponent<UILabel>().text = string.Format("{0:N0}/{1:N0}", data.exp, data.maxExp);
        transform.Find("Window/LabelSkillPoint").GetComponent<UILabel>().text = data.skillPoint.ToString("N0");
    }

    public override void OnClickBackButton()
    {
        SetWindowActive(false);
    }
}
