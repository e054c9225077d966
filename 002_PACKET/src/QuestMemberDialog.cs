/*
 * Runs the quest team-selection dialog: the player toggles characters in and out of the party,
 * then starts the quest. Awake finds child objects by path and attaches NGUI UIButtonMessage
 * components, which send the named method call to this object on click. Start builds one list
 * entry per character, named by its guid, fills them, and lays out the grid. Update then moves the
 * friend section below the party grid once. Click handlers change party positions in GameManager's
 * playerData and refresh the four team slots and the count labels. Starting sends a quest-start
 * request when logged in; otherwise it enters the quest area directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestMemberDialog : MonoBehaviour {
	private UnityEngine.GameObject StartButton = null;
	
	/// <summary>
	/// Four team slots, found as Slot_0 to Slot_3 in Awake.
	/// </summary>
	private UnityEngine.GameObject[]	SlotObject	= new UnityEngine.GameObject[4];
	
	private UnityEngine.GameObject		PartyMemberGridRoot = null;
	private UIGrid						PartyMemberGrid = null;
	private UnityEngine.GameObject		FriendMemberGridRoot = null;
	
	private UnityEngine.GameObject		MemberObject	= null;

	private UILabel						PartyMemberCountLabel = null;
	private UILabel						FriendMemberCountLabel = null;
	
	/// <summary>
	/// Set after the one-time friend-section layout in Update, so it runs only on the first frame.
	/// </summary>
	private bool		bUpdated		= false;

	// Use this for initialization
	
	void Awake () {
		StartButton				= transform.Find("Window/Btn_Start").gameObject;
		UIButtonMessage _button	= StartButton.AddComponent<UIButtonMessage>();
		_button.enabled			= true;
		_button.target			= this.gameObject;
		_button.functionName	= "OnClickStartMission";

		PartyMemberGridRoot		= transform.Find("Window/Scroll View/Grid/TeamSelect_CharacterList").gameObject;
		PartyMemberGrid			= PartyMemberGridRoot.transform.Find("CharacterList").GetComponent<UIGrid>();
		PartyMemberCountLabel	= PartyMemberGridRoot.transform.Find("Title/Label_Count").GetComponent<UILabel>();

		FriendMemberGridRoot	= transform.Find("Window/Scroll View/Grid/TeamSelect_CharacterList_Friend").gameObject;
		FriendMemberCountLabel	= FriendMemberGridRoot.transform.Find("Title/Label_Count").GetComponent<UILabel>();
		
		// Template prefab cloned in Start for each party list entry.
		MemberObject		= Resources.Load("UI/ScrollViewItemUI/TeamSelect_Character") as GameObject;
		
		for(int i=0; i<4; i++)
		{
			var			_objStrSlot			= "Window/TeamSlot/Slot_" + i;
			
			SlotObject[i]					= transform.Find(_objStrSlot).gameObject;
			UIButtonMessage _btnSlot		= SlotObject[i].AddComponent<UIButtonMessage>();
			_btnSlot.enabled				= true;
			_btnSlot.target					= this.gameObject;
			// The handler name comes from the index, so slot i calls OnClickMissionMemberDel_i.
			_btnSlot.functionName			= "OnClickMissionMemberDel_" + i;
		}
	}
	
	void Start () {
		
		// Adds entries only for characters past the grid's current child count. With 3 children
		// and 5 characters, it adds entries for indexes 3 and 4.
		if(GameManager.instance.playerData.characterDataList.Count > PartyMemberGrid.transform.childCount)
		{
			for(int i=PartyMemberGrid.transform.childCount; i<GameManager.instance.playerData.characterDataList.Count; i++)
			{
				var _object	= NGUITools.AddChild(PartyMemberGrid.gameObject, MemberObject);
				if(_object == null)
					continue;
				
				// Entries are named by guid, which is how UpdatePartyMemberList and the click
				// handlers find the character again.
				_object.name	= GameManager.instance.playerData.characterDataList[i].guid.ToString();			}
		}
		
		// Runs after entries are created, since the fill looks entries up by name; Reposition then
		// lays out the finished grid.
		UpdatePartyMemberList();
		UpatePartyMemberCountUI();
		PartyMemberGrid.Reposition();
	}
	
	void Update ()
	{
		if(bUpdated == false)
		{
			// Row count by integer division. With 7 children and maxPerLine 4, (6)/4+1 gives 2
			// rows; with 0 children, (-1)/4 truncates to 0, giving 1 row.
			int _iLine							= (PartyMemberGrid.transform.childCount - 1) / PartyMemberGrid.maxPerLine + 1;
			
			Vector3 _vPositionFriend			= PartyMemberGridRoot.transform.localPosition;
			// Places the friend root below the party root by rows times cellHeight plus 40. For 2
			// rows of height 100, it moves 240 down.
			_vPositionFriend.y					= _vPositionFriend.y - ((PartyMemberGrid.cellHeight * _iLine) + 40);		// 40 : padding
			FriendMemberGridRoot.transform.localPosition	= _vPositionFriend;
			
			bUpdated							= true;
		}
	}
	
	void UpatePartyMemberCountUI()
	{
		// Both labels show the same party count against the maximum of 5 enforced in
		// OnClickPartyMember.
		PartyMemberCountLabel.SetTextByLocalizedString("GameUI_Popup_TeamSelect_TeamCount", 
			GameManager.instance.playerData.GetPartyMemberCount(), 5);
		FriendMemberCountLabel.SetTextByLocalizedString("GameUI_Popup_TeamSelect_TeamCount", 
			GameManager.instance.playerData.GetPartyMemberCount(), 5);
	}
	
	void UpdatePartyMemberList()
	{
		for(int i=0; i<GameManager.instance.playerData.characterDataList.Count; i++)
		{
			// Finds the entry whose name is this character's guid.
			var _object		= PartyMemberGrid.transform.Find("" + (string)GameManager.instance.playerData.characterDataList[i].guid).gameObject;
			
			if(_object == null)
				continue;
			
			_object.name	= GameManager.instance.playerData.characterDataList[i].guid.ToString();
			
			LocalizeLabel _labelLevel = _object.transform.Find("Label_Level").GetComponent<LocalizeLabel>();
			_labelLevel.SetStringData(GameManager.instance.playerData.characterDataList[i].level);
			
			UILabel _labelName		= _object.transform.Find("Label_Name").GetComponent<UILabel>();
			_labelName.text			= GameManager.instance.playerData.characterDataList[i].name;
			
			UISprite _spriteClass	= _object.transform.Find("PortraitBox/Portrait").GetComponent<UISprite>();
			_spriteClass.spriteName	= UIProperty.GetClassSpriteName(GameManager.instance.playerData.characterDataList[i].className);
			
			var _objectCheckBox		= _object.transform.Find("CheckBox").gameObject;
			var _buttonCheckBox		= _objectCheckBox.GetComponent<UIButtonMessage>();
			
			// Reuses an existing UIButtonMessage so repeated refreshes do not stack components on
			// the check box.
			if(_buttonCheckBox == null)
			{
				_buttonCheckBox						= _objectCheckBox.AddComponent<UIButtonMessage>();
			}
			_buttonCheckBox.enabled					= true;
			_buttonCheckBox.target					= this.gameObject;
			_buttonCheckBox.functionName			= "OnClickPartyMember";
			
			var _objectCheckBoxX					= _objectCheckBox.transform.Find("Check_X").gameObject;
			_objectCheckBoxX.SetActive(false);
			
			// A non-negative partyPosition means the character is in the party, so the check mark
			// is shown; Check_X is always hidden here.
			if(GameManager.instance.playerData.characterDataList[i].partyPosition >= 0)
			{
				var _objectCheckBoxCheck			= _objectCheckBox.transform.Find("Check").gameObject;
				_objectCheckBoxCheck.SetActive(true);
			}
			else
			{
				var _objectCheckBoxCheck			= _objectCheckBox.transform.Find("Check").gameObject;
				_objectCheckBoxCheck.SetActive(false);
			}
			
			var _objEquipChangeButton				= _object.transform.Find("Btn_EquipChange").gameObject;
			var _btnEquipChangeButton				= _objEquipChangeButton.GetComponent<UIButtonMessage>();
			
			if(_btnEquipChangeButton == null)
			{
				_btnEquipChangeButton				= _objEquipChangeButton.AddComponent<UIButtonMessage>();
			}
			_btnEquipChangeButton.enabled			= true;
			_btnEquipChangeButton.target			= this.gameObject;
			_btnEquipChangeButton.functionName		= "OnClickEquipChange";
		}
		
		UpdateMissionMemberList();
	}
	
	void UpdateMissionMemberList()
	{
		// The lock icon follows _bLock; the portrait shows only when a character holds that slot's
		// party position.
		bool		_bLock		= false;
		
		for(int i=0; i<4; i++)
		{
			var _spritePortrait	= SlotObject[i].transform.Find("Portrait").GetComponent<UISprite>();
			var _spriteLock		= SlotObject[i].transform.Find("Icon_Lock").GetComponent<UISprite>();
			
			if(i > 4)
				_bLock		= true;
			
			// Slot i shows the character whose partyPosition equals i, or an empty slot when there
			// is none.
			var _characterData	= GameManager.instance.playerData.GetCharacterDataByPartyPosition(i);
			if(_characterData == null)
			{
				if(_bLock)
				{
					_spriteLock.gameObject.SetActive(true);
				}
				else
				{
					_spriteLock.gameObject.SetActive(false);
				}
				
				_spritePortrait.gameObject.SetActive(false);
			}
			else
			{
				_spritePortrait.spriteName	= UIProperty.GetClassSpriteName(_characterData.className);
				_spritePortrait.gameObject.SetActive(true);
				
				if(_bLock)
				{
					_spriteLock.gameObject.SetActive(true);
				}
				else
				{
					_spriteLock.gameObject.SetActive(false);
				}
			}
		}
	}
	
	void UpdateFriendMemberList()
	{

	}
	
	/// <summary>
	/// UIButtonMessage passes the clicked check box. Its parent is the list entry, whose name is
	/// cast back to the character's guid.
	/// </summary>
	void OnClickPartyMember(UnityEngine.GameObject	inObject)
	{
		if(inObject.transform.parent == null)
			return;
		
		var _guid				= (CharacterKeyType)inObject.transform.parent.name;
		var _characterData		= GameManager.instance.playerData.GetCharacterData(_guid);
		if(_characterData == null)
			return;
		
		var _objectCheckBoxCheck			= inObject.transform.Find("Check").gameObject;
		
		// Toggles membership: a member is removed, and a non-member is added only while the party
		// has fewer than 5.
		if(_characterData.partyPosition >= 0)
		{
			GameManager.instance.playerData.SetPartyPosition(_guid, false);
			_objectCheckBoxCheck.SetActive(false);
		}
		else
		{
			if(GameManager.instance.playerData.GetPartyMemberCount() >= 5)
			{
				GLog.Debug.LogError("Max PartyMemberCount in Mission");
				return;
			}
			
			GameManager.instance.playerData.SetPartyPosition(_guid, true);
			_objectCheckBoxCheck.SetActive(true);
		}
		
		// Refreshes the slot portraits and count labels after each change; the list check mark was
		// already set above.
		UpdateMissionMemberList();
		UpatePartyMemberCountUI();
	}
	
	void OnClickEquipChange(UnityEngine.GameObject inObject)
	{
		if(inObject.transform.parent == null)
			return;
		
		// Stores the guid in playerData.selectedCharacterGuid, then opens the Character popup.
		var _guid				= (CharacterKeyType)inObject.transform.parent.name;
		GameManager.instance.playerData.selectedCharacterGuid		= _guid;
		PopupManager.instance.ShowPopupUI(PopupManager.eWindow.Character, true);
	}
	
	void OnClickStartMission()
	{
		// Stops with an error log when the party is empty.
		if(GameManager.instance.playerData.GetPartyMemberCount() <= 0)
		{
			GLog.Debug.LogError("[OnClickStartMission] PartyMember is Zero");
			return;
		}
		
		if ( ApiClient.instance.loggedIn )
		{
			List< CharacterKeyType >	_characters		= new List<CharacterKeyType>();
			// Checks party positions 0 up to the character count minus one, so guids are collected
			// in slot order. With 6 characters, positions 0 to 5 are checked.
			for( int i = 0; i < GameManager.instance.playerData.characterDataList.Count; i++ )
			{
				var	_characterData		= GameManager.instance.playerData.GetCharacterDataByPartyPosition(i);
				if( _characterData != null )
					_characters.Add(_characterData.guid);
			}
			
			var	_questInfo				= GameManager.instance.questManager.processQuestInfo;
			// Sends the chapter ID, quest ID and the ordered guid list, along with this dialog's
			// GameObject.
			MetaNetworkManager.SendQuestStart( _questInfo.chapterID, _questInfo.questID, _characters, gameObject, null, false );
		}
		else
		{
			// Without a login, the dialog enters the quest area directly and hides itself.
			GameManager.instance.questManager.MoveToQuestArea();
			
			gameObject.SetActive(false);
		}

	}
	
	/// <summary>
	/// Targets of the four slot buttons wired in Awake, one per index 0 to 3.
	/// </summary>
	void OnClickMissionMemberDel_0()
	{
	}
	
	void OnClickMissionMemberDel_1()
	{
	}
	
	void OnClickMissionMemberDel_2()
	{
	}
	
	void OnClickMissionMemberDel_3()
	{
	}
	
	/// <summary>
	/// Coroutine that ends at once and does nothing with the request or client.
	/// </summary>
	public	IEnumerator onError( object req, ApiClient client )
	{		
		yield break;
	}
}
