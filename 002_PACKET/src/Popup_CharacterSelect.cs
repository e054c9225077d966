/*
 * Builds the team-selection window from the player's character list, reusing one
 * CharacterSelectItem per character guid across Init calls. Clicking a slot toggles that
 * character's party membership through playerData, then every slot is refreshed. Party members
 * show their position icon, and once the party holds four, non-members are blinded.
 */
using System.Collections.Generic;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M3_PopupUI__M3_PopUp_CharacterSelect)]
public class Popup_CharacterSelect : BaseWindow
{
	public UIGrid grid;

	/// <summary>
	/// Party size limit; Init sets it to 4 and OnSelect compares the member count against it.
	/// </summary>
	private int _missionCharacterCnt;

	private Dictionary<CharacterKeyType, CharacterSelectItem> _selectList = new Dictionary<CharacterKeyType, CharacterSelectItem>();

	public override void Close()
	{
	}

	public void Init(MissionInfo missionInfo)
	{
		List<CharacterData> characterDataList = GameManager.instance.playerData.characterDataList;
		int partyMemberCount = GameManager.instance.playerData.GetPartyMemberCount();
		_missionCharacterCnt = 4;
		bool isPartyFull = partyMemberCount == _missionCharacterCnt;
		// Every cached slot is first detached from the grid and hidden. Only characters still in
		// the list are reattached below, so slots of removed characters stay hidden.
		Dictionary<CharacterKeyType, CharacterSelectItem>.Enumerator enumerator = _selectList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			KeyValuePair<CharacterKeyType, CharacterSelectItem> current = enumerator.Current;
			current.Value.transform.parent = null;
			enumerator.Current.Value.gameObject.SetActive(false);
		}
		for (int i = 0; i < characterDataList.Count; i++)
		{
			CharacterData characterData = null;
			characterData = characterDataList[i];
			CharacterSelectItem characterSelectItem = null;
			if (_selectList.ContainsKey(characterData.guid))
			{
				characterSelectItem = _selectList[characterData.guid];
				characterSelectItem.gameObject.SetActive(true);
				characterSelectItem.transform.parent = grid.transform;
			}
			else
			{
				GameObject gameObject = NGUITools.AddChild(grid.gameObject, jRes.LoadData<GameObject>("UI/M3_ScrollViewItemUI/M3_TeamSelect_SlotItem"));
				characterSelectItem = gameObject.GetComponent<CharacterSelectItem>();
				_selectList.Add(characterData.guid, characterSelectItem);
				// The click list is replaced with one OnSelect delegate whose first parameter is
				// bound to this slot, so the handler knows which item was clicked.
				characterSelectItem.button.onClick = new List<EventDelegate>();
				characterSelectItem.button.onClick.Add(new EventDelegate(this, "OnSelect"));
				EventDelegate.Parameter value = new EventDelegate.Parameter(characterSelectItem);
				characterSelectItem.button.onClick[0].parameters[0] = value;
			}
			characterSelectItem.SetData(characterData);
			// SetData hides the blind, so it is turned back on afterwards for non-members of a
			// full party.
			if (isPartyFull && characterData.partyPosition == -1)
			{
				characterSelectItem.blind.gameObject.SetActive(true);
			}
		}
		grid.Reposition();
	}

	public void OnOk()
	{
	}

	public void OnSelect(CharacterSelectItem val)
	{
		int partyMemberCount = 0;
		if (val.isSelected)
		{
			GameManager.instance.playerData.SetPartyPosition(val.characterGUID, false);
		}
		else
		{
			GameManager.instance.playerData.SetPartyPosition(val.characterGUID, true);
		}
		partyMemberCount = GameManager.instance.playerData.GetPartyMemberCount();
		// The count passed here is only a first icon index; the loop below calls SetSelect again
		// with each member's real partyPosition.
		val.SetSelect(!val.isSelected, partyMemberCount);
		bool isPartyFull = partyMemberCount == _missionCharacterCnt;
		Dictionary<CharacterKeyType, CharacterSelectItem>.Enumerator enumerator = _selectList.GetEnumerator();
		while (enumerator.MoveNext())
		{
			CharacterData characterData = GameManager.instance.playerData.GetCharacterData(enumerator.Current.Value.characterGUID);
			if (characterData.partyPosition < 0)
			{
				KeyValuePair<CharacterKeyType, CharacterSelectItem> current = enumerator.Current;
				current.Value.blind.gameObject.SetActive(isPartyFull);
			}
			else
			{
				enumerator.Current.Value.SetSelect(true, characterData.partyPosition);
			}
		}
	}
}
