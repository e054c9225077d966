/*
 * Fills one character slot in the team-selection list. SetData pulls in the character's
 * illustration, level and name and its party state. SetSelect shows or hides the numbered team
 * icon, and the owning list calls it again whenever party membership changes.
 */
using UnityEngine;

public class CharacterSelectItem : MonoBehaviour
{
	public UILabel lvName;

	public UISprite selectIcon;

	public UISprite blind;

	public UITexture characterIllust;

	public UITexture illustBack;

	public UILabel fireAtk;

	public UILabel fireDef;

	public UILabel iceAtk;

	public UILabel iceDef;

	public UILabel lightAtk;

	public UILabel lightDef;

	public UILabel darkAtk;

	public UILabel darkDef;

	public UIButton button;

	public bool isSelected;

	public CharacterKeyType characterGUID;

	/// <summary>
	/// Leaves the slot untouched when data is null or the team manager has no actor for its guid,
	/// so characterGUID keeps any earlier value.
	/// </summary>
	public void SetData(CharacterData data)
	{
		if (data == null)
		{
			return;
		}
		PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, data.guid);
		if (playerActor == null)
		{
			return;
		}
		characterGUID = data.guid;
		blind.gameObject.SetActive(false);
		// A partyPosition of -1 means not in the party; position 0 selects the slot and shows
		// icon_teamselect_1.
		SetSelect(-1 < data.partyPosition, data.partyPosition);
		string path = string.Format("Textures/CharacterIllust/illust_{0}", data.classType.ToString().ToLower());
		characterIllust.mainTexture = jRes.LoadData_UI<Texture>(path);
		string stringData = TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Lv");
		// The localized level format receives the level, and the next lines append the name after
		// a space.
		lvName.text = string.Format(stringData, data.level);
		stringData = lvName.text;
		lvName.text = string.Format("{0} {1}", stringData, data.name);
	}

	public void SetSelect(bool selected, int index)
	{
		isSelected = selected;
		if (!selected)
		{
			selectIcon.gameObject.SetActive(false);
			return;
		}
		selectIcon.gameObject.SetActive(true);
		selectIcon.spriteName = "icon_teamselect_" + (index + 1);
		isSelected = true;
	}
}
