/*
 * Shows a guild level-up popup with the rank icon that the guild table gives for the new level.
 * After waiting 4.5 seconds it reports OK to PopupManager by itself, with no input from the
 * player.
 */
using UnityEngine;
using System.Collections;

[PopupPrefabAttribute(PopupPrefabPath.M4_UI__PopupUI__PopupGuildLevelUp)]
public class PopupGuildLevelUp : BasePopup 
{
    bool isFinished;

	public override void Init(object init)
	{
	}

	public override void Close()
	{
	}

	public void Show(int guildLevel)
	{
		base.gameObject.SetActive(true);
        base.transform.Find("Window/MainImgBox/GuildRank").GetComponent<UISprite>().spriteName = TableManager.instance.GetTable<GuildTable>().GetLevelIconName(guildLevel);
        StartCoroutine(ClosePopup());
	}

    IEnumerator ClosePopup()
    {
        yield return new WaitForSeconds(4.5f);
        PopupManager.instance.OnClickOkButton();
    }

}
