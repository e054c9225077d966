/*
 * Serves a QA popup that grants gold, cash, adventure points, account and character levels and
 * skill points through server cheat requests. It can also kill the active monsters or clear the
 * current quest. Show looks up by path any label left unassigned, switches sections by game mode
 * and prints the current values. Each OnClick handler parses its input field and, for a valid
 * integer, sends a request. The matching OnRecv callback hides the loading indicator, stops on a
 * failed response, stores the returned value in playerData, refreshes the label and clears the
 * field.
 */
using System.Security.Cryptography;
using System.IO.Compression;
using UnityEngine;

[PopupPrefab(PopupPrefabPath.M4_UI__PopupUI__PopupCheat4QA)]
public class PopupCheat4QA : BasePopup 
{
	public UIEventTrigger okButton;
	public UIInput inputGold;
	public UIInput inputDia;
	public UIInput inputKey;
	public UIInput inputAccountLevel;
	public UIInput inputCharacterLevel;
	public UIInput inputSp;
	public GameObject playerDataObject;
	public GameObject moneyDataObject;
	public GameObject inGameObject;
	
	public UILabel goldLabel;
	public UILabel diaLabel;
	public UILabel keyLabel;
	public UILabel accLevLabel;
	public UILabel charLevLabel;
	public UILabel spLabel;

	/// <summary>
	/// The first quest-clear click sets this flag. Nothing in this class resets it, so every later
	/// click returns at once.
	/// </summary>
	private	bool	_sendQuestClear;

	public override void Init(object init) 
	{
	}

	public override void Close()
	{
	}


	/// <summary>
	/// Tells the village HUD that the popup is open, keyed by its prefab path. OnDisable sends the
	/// matching false.
	/// </summary>
	private void OnEnable()
	{
		// Cheat UI is after button.
		if( VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null )
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState( PopupPrefabPath.M4_UI__PopupUI__PopupCheat4QA, true );
	}

	private void OnDisable()
	{
		if( VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null )
			VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState( PopupPrefabPath.M4_UI__PopupUI__PopupCheat4QA, false );
	}

	
	public void Show()
	{
		// Labels not assigned in the inspector are found by child path on the first Show and
		// cached. The OnRecv callbacks write to these fields directly.
		if( goldLabel == null )
		{
			goldLabel = transform.Find( "Window/MoneyDataCheat/Gold/TotalLabel" ).GetComponent<UILabel>();
		}
		if( diaLabel == null )
		{
			diaLabel = transform.Find( "Window/MoneyDataCheat/Dia/TotalLabel" ).GetComponent<UILabel>();
		}
		if( keyLabel == null )
		{
			keyLabel = transform.Find( "Window/MoneyDataCheat/AP/TotalLabel" ).GetComponent<UILabel>();
		}
		if( accLevLabel == null )
		{
			accLevLabel = transform.Find( "Window/PlayerDataCheat/Account/TotalLabel" ).GetComponent<UILabel>();
		}
		if( charLevLabel == null )
		{
			charLevLabel = transform.Find( "Window/PlayerDataCheat/Character/TotalLabel" ).GetComponent<UILabel>();
		}
		if( spLabel == null )
		{
			spLabel = transform.Find( "Window/PlayerDataCheat/SkillPoint/TotalLabel" ).GetComponent<UILabel>();
		}

		gameObject.SetActive( true );
		EventDelegate.Set( okButton.onClick, OnClickOkButton );
		
		// In village mode the player-data section is shown and the in-game section hidden; in any
		// other mode it is the reverse. The money section is visible in both.
		if( GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE )
		{	
			playerDataObject.SetActive( true );
			moneyDataObject.SetActive( true );
			inGameObject.SetActive( false );
		}
		else
		{
			playerDataObject.SetActive( false );
			moneyDataObject.SetActive( true );
			inGameObject.SetActive( true );
		}

		// {0:N0} adds group separators; for example, 1234567 shows as 1,234,567 under an
		// English-style culture.
		goldLabel.SetText( "{0:N0}", GameManager.instance.playerData.gold );
		diaLabel.SetText( "{0:N0}", GameManager.instance.playerData.cash );
		keyLabel.SetText( "{0:N0}", GameManager.instance.playerData.adventurePoint );
		accLevLabel.text = GameManager.instance.playerData.accountLevel.ToString();
		CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
		// With no selected character, the level and skill point labels keep their previous text.
		if( characterData != null )
		{
			charLevLabel.text = characterData.level.ToString();
			spLabel.text = characterData.skillPoint.ToString();
		}
	}

	private void OnClickOkButton()
	{
		PopupManager.instance.OnClickOkButton();
	}

	/// <summary>
	/// Returns false, with ret set to 0, for null, empty or non-integer text. For example, 250
	/// gives 250 and -5 gives -5, while 12a or 3000000000 (beyond int range) fail.
	/// </summary>
	private bool CheckInputValue( string val, out int ret )
	{
		ret = 0;
		if( string.IsNullOrEmpty( val ) )
			return false;
		return int.TryParse( val, out ret );
	}

	public void OnClickGetGold()
	{
		int val = 0;
		if( CheckInputValue( inputGold.value, out val ) )
		{
			// The string names the reward kind for the server. This handler sends Gold; the dia
			// and AP handlers send Cash and AdventurePoint.
			MetaNetworkManager.SendCheatReward( OnRecvGetGold, "Gold", val );
		}
	}

	public void OnRecvGetGold( object req, ApiClient client )
	{
		Overlay.instance.DeactivateLoadingIndicatorReq( req );
		// The callback receives the request object itself, and its response field carries the
		// server result.
		PktCheatReward pkt = (PktCheatReward)req;
		if( pkt.response.success == false )
		{
			GLog.Debug.LogError( pkt.response.err );
			return;
		}

		// The stored gold comes from the response's Gold field, not from the typed amount.
		GameManager.instance.playerData.UpdateGold( pkt.response.Gold );

		goldLabel.SetText( "{0:N0}", GameManager.instance.playerData.gold );
		inputGold.value = string.Empty;
		inputGold.UpdateLabel();

		if( VillageHud.instance != null )
			VillageHud.instance.UpdateAccountInfo();
	}

	public void OnClickGetDia()
	{
		int val = 0;
		if( CheckInputValue( inputDia.value, out val ) )
		{
			MetaNetworkManager.SendCheatReward( OnRecvGetDia, "Cash", val );
		}
	}

	public void OnRecvGetDia( object req, ApiClient client )
	{
		Overlay.instance.DeactivateLoadingIndicatorReq( req );
		PktCheatReward pkt = (PktCheatReward)req;
		if( pkt.response.success == false )
		{
			GLog.Debug.LogError( pkt.response.err );
			return;
		}

		// The response's Free_cash goes to UpdateFreeCash, and the label then reads
		// playerData.cash.
		GameManager.instance.playerData.UpdateFreeCash( pkt.response.Free_cash );

		diaLabel.SetText( "{0:N0}", GameManager.instance.playerData.cash );
		inputDia.value = string.Empty;
		inputDia.UpdateLabel();
		
		if( VillageHud.instance != null )
			VillageHud.instance.UpdateAccountInfo();
	}

	public void OnClickGetAP()
	{
		int val = 0;
		if( CheckInputValue( inputKey.value, out val ) )
		{
			MetaNetworkManager.SendCheatReward( OnRecvGetAP, "AdventurePoint", val );
		}
	}

	public void OnRecvGetAP( object req, ApiClient client )
	{
		Overlay.instance.DeactivateLoadingIndicatorReq( req );
		PktCheatReward pkt = (PktCheatReward)req;
		if( pkt.response.success == false )
		{
			GLog.Debug.LogError( pkt.response.err );
			return;
		}

		GameManager.instance.playerData.UpdateAdventurePoint( pkt.response.AdventurePoint );

		keyLabel.SetText( "{0:N0}", GameManager.instance.playerData.adventurePoint );
		inputKey.value = string.Empty;
		inputKey.UpdateLabel();

		if( VillageHud.instance != null )
			VillageHud.instance.UpdateAccountInfo();
	}

	public void OnClickAccountLevelup()
	{
		int val = 0;
		if( CheckInputValue( inputAccountLevel.value, out val ) )
		{
			MetaNetworkManager.SendCheatLevelupPlayer( OnRecvAccountLevelup, val );
		}
	}
	
	public void OnRecvAccountLevelup( object req, ApiClient client )
	{
		Overlay.instance.DeactivateLoadingIndicatorReq( req );
		PktCheatLevelupPlayer pkt = (PktCheatLevelupPlayer)req;
		if( pkt.response.success == false )
		{
			GLog.Debug.LogError( pkt.response.err );
			return;
		}
		
		// The account level is assigned directly from the response.
		GameManager.instance.playerData.accountLevel = pkt.response.AccountLevel;
		
		accLevLabel.text = GameManager.instance.playerData.accountLevel.ToString();
		inputAccountLevel.value = string.Empty;
		inputAccountLevel.UpdateLabel();

		if( VillageHud.instance != null )
			VillageHud.instance.UpdateAccountInfo();
	}

	public void OnClickCharacterLevelup()
	{
		int val = 0;
		if( CheckInputValue( inputCharacterLevel.value, out val ) )
		{
			// The target is the selected character's guid, so a character must be selected before
			// this runs.
			MetaNetworkManager.SendCheatLevelupCharacter( OnRecvCharacterLevelup, GameManager.instance.playerData.GetSelectedCharacterData().guid, val );
		}
	}

	public void OnRecvCharacterLevelup( object req, ApiClient client )
	{
		Overlay.instance.DeactivateLoadingIndicatorReq( req );
		PktCheatLevelupCharacter pkt = (PktCheatLevelupCharacter)req;
		if( pkt.response.success == false )
		{
			GLog.Debug.LogError( pkt.response.err );
			return;
		}
		
		CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
		if( characterData != null )
		{
			// Both level and experience come from the response through SetCheatLevelExp. The label
			// shows the response level.
			characterData.SetCheatLevelExp( pkt.response.Level, pkt.response.EXP );
			charLevLabel.text = pkt.response.Level.ToString();
		}
		inputCharacterLevel.value = string.Empty;
		inputCharacterLevel.UpdateLabel();

		if( VillageHud.instance != null )
			VillageHud.instance.UpdateAccountInfo();
	}

	public void OnClickGetSp()
	{
		int val = 0;
		if( CheckInputValue( inputSp.value, out val ) )
		{
			MetaNetworkManager.SendCheatSkillPoint( OnRecSkillPoint, GameManager.instance.playerData.GetSelectedCharacterData().guid, val );
		}
	}

	public void OnRecSkillPoint( object req, ApiClient client )
	{
		Overlay.instance.DeactivateLoadingIndicatorReq( req );
		PktCheatSkillPoint pkt = (PktCheatSkillPoint)req;
		if( pkt.response.success == false )
		{
			GLog.Debug.LogError( pkt.response.err );
			return;
		}

		CharacterData characterData = GameManager.instance.playerData.GetSelectedCharacterData();
		// The input is cleared only when a selected character exists, but its label is refreshed
		// either way. CheckPossbleToLearnNewSkill runs after the new point total is stored. This
		// handler does not refresh the village HUD.
		if( characterData != null )
		{
			characterData.skillPoint = pkt.response.SkillPoint;
			spLabel.text = characterData.skillPoint.ToString();
			inputSp.value = string.Empty;
			
			characterData.CheckPossbleToLearnNewSkill();
		}
		inputSp.UpdateLabel();
	}

	public void OnClickKillMonster()
	{
		// Acts on the zone data of the quest manager's current zone.
		GameManager.instance.questManager.currentZoneData.KillAllActiveMonster();
	}
	
	public void OnClickClearQuest()
	{
		if( _sendQuestClear )
			return;

		// The flag is set before the request, so a second click that arrives during it is ignored.
		_sendQuestClear = true;

		GameManager.instance.questManager.Cheat4QAClearQuest();
	}
}
