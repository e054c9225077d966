/*
 * Runs the battle-potion picker inside the team window, made of two potion slots and a grid of the
 * player's potion icons. InitEtcItemSlot hides the pooled icons, empties and locks or unlocks the
 * slots, and then rebuilds the grid through SetEtcItemList. SetEtcItemList keeps only BattlePotion
 * items with a positive count, sorts them by rarity from high to low and then by itemId, and pads
 * the grid to 20 cells. It also re-clicks every potion whose guid is stored in
 * questManager.selectedBattlePotionItemList, which restores the previous choice. OnClickEtcItem
 * moves a potion into the first empty slot or takes it back out, keeping the icon highlight in
 * step. SaveSelectedBattlePotionItem writes the slot guids back for the next rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class PotionSelectCtrl : MonoBehaviour
{
	//----- Private Variables -----//
	const int POTION_SLOT_MAX = 2;

	private WindowTeam _windowTeam;
	private UIGrid _gridObj;

	private UILabel _itemListEmtpyMsgLabel;

	/// <summary>
	/// One entry per slot, found at Window/PotionBox/Slot0 and Slot1; the component is added if a
	/// slot object lacks it.
	/// </summary>
	private PotionSlotItem[] _potionSlotItem;
	/// <summary>
	/// Pool of grid icons reused by index across rebuilds; it only grows.
	/// </summary>
	private List<UIEtcItemIcon> _etcItemIconList = new List<UIEtcItemIcon>();
	
 	//----- Protected Variables -----//
	//----- Public Variables -----//
	//----- Public Properties -----//
	//----- Private Methods -----//
	//----- Protected Methods -----//
	private void Awake()
	{
		if( _windowTeam == null ) 	{ _windowTeam = transform.GetComponent<WindowTeam>(); 	}
		if( _itemListEmtpyMsgLabel == null ) 	{ _itemListEmtpyMsgLabel = transform.Find( "Window/SelectBox/ItemList/Msg" ).GetComponent<UILabel>(); }
		if( _gridObj == null ) { _gridObj = transform.Find( "Window/SelectBox/ItemList/Scroll View/Grid" ).GetComponent<UIGrid>(); }

		if( _potionSlotItem == null )
		{
			_potionSlotItem = new PotionSlotItem[POTION_SLOT_MAX];
			string path = string.Empty;
			for( int i = 0; i < POTION_SLOT_MAX; i++ )
			{
				path = string.Format( "Window/PotionBox/Slot{0}", i );
				_potionSlotItem[i] = transform.Find( path ).GetComponent<PotionSlotItem>();

				if( _potionSlotItem[i] == null ) { _potionSlotItem[i] = transform.Find( path ).gameObject.AddComponent<PotionSlotItem>(); }
				// Clicking any slot only switches the team window to the item list.
				if( _potionSlotItem[i].itemBtn.onClick.Count == 0 ) { _potionSlotItem[i].itemBtn.onClick.Add( new EventDelegate( this, "OnClickSlotItem" ) ); }
			}
		}
	}
	//----- Public Methods -----//
	public void InitEtcItemSlot( bool isSlotLock )
	{
		// Every pooled icon is hidden and unhighlighted first; only indices below the larger of
		// the potion count and 20 are shown again, so icons left over from an earlier, longer list
		// stay hidden.
		for( int i = 0; i < _etcItemIconList.Count; i++ )
		{
			_etcItemIconList[i].transform.position = Vector3.zero;
			_etcItemIconList[i].gameObject.SetActive( false );
			SetSelectEtcItem( _etcItemIconList[i].gameObject, false );
		}
		
		// Slots are emptied before SetEtcItemList so the re-click of saved potions can fill them;
		// while locked, UpdateSlotItemData ignores the item, so the icon is highlighted but the
		// slot stays empty.
		for( int i = 0; i < POTION_SLOT_MAX; i++ )
		{
			_potionSlotItem[i].SetEmpty();
			_potionSlotItem[i].SetLock( isSlotLock );
		}

		SetEtcItemList();

		// Each shown or hidden pooled icon is unregistered if it was already registered, then
		// registered under a numbered key; index 0 gets "NEW_TEAM_SELECT_ETC_ITEM_01".
		for ( int i = 0; i < _etcItemIconList.Count; i++ )
		{
			SceneUIObject sceneUIObj = _etcItemIconList[i].GetComponent<SceneUIObject>();
			if( sceneUIObj != null )
			{
				sceneUIObj.UnregisterUIObject();
			}
			else
			{
				sceneUIObj = _etcItemIconList[i].gameObject.AddComponent<SceneUIObject>();
			}

			sceneUIObj.Initialize( string.Format( "NEW_TEAM_SELECT_ETC_ITEM_{0:00}", (i + 1) ) );
			sceneUIObj.RegisterUIObject( bNoError: true );
		}
	}

	private void SetEtcItemList()
	{
		List<ItemData> etcItemDataList = new List<ItemData>();
		for( int i = 0; i < GameManager.instance.playerData.itemDataList.Count; i++ )
		{
			ItemData itemData = GameManager.instance.playerData.itemDataList[i];
			EtcItemTable etcItemTable = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(itemData.itemId);
			// Items with no EtcItemTable entry are skipped.
			if( etcItemTable == null )
			{
				continue;
			}

			// 포션만 표시
			if( etcItemTable.useType != EtcItemUseType.BattlePotion || itemData.itemCount <= 0 )
			{
				continue;
			}

			etcItemDataList.Add( itemData );
		}

		etcItemDataList.Sort( SortEtcItem );
		
		if( etcItemDataList.Count == 0 )
		{
			_itemListEmtpyMsgLabel.gameObject.SetActive( true );
		}
		else
		{
			_itemListEmtpyMsgLabel.gameObject.SetActive( false );
		}
		for( int i = 0; i < etcItemDataList.Count; ++i )
		{
			UIEtcItemIcon obj = GetEtcItemIcon( etcItemDataList[i], i );
			obj.UpdateItemData( etcItemDataList[i] );
			obj.name = string.Format( "EtcIcon{0}", etcItemDataList[i].itemId );
			obj.gameObject.SetActive( true );

			// 이미 선택되어있던 아이템이면,
			for( int j = 0; j < GameManager.instance.questManager.selectedBattlePotionItemList.Count; ++j )
			{
				// Matches by guid, and OnClickEtcItem toggles the icon, so each saved potion is
				// put back into a slot.
				if( etcItemDataList[i].guid == GameManager.instance.questManager.selectedBattlePotionItemList[j] )
				{
					OnClickEtcItem( obj.gameObject );
				}
			}
		}

		// Pads the grid with empty icons up to 20 cells: with 3 potions, indices 3 to 19 are
		// filled with empties, and with 25 potions the loop does not run.
		for( int i = 20, j = etcItemDataList.Count; j < i; ++j )
		{
			UIEtcItemIcon obj = GetEtcItemIcon( null, j );
			obj.UpdateItemData( (ItemData)null );
			obj.name = "EtcIcon_NONE";
			obj.gameObject.SetActive( true );
		}
			
		_gridObj.Reposition();
	}

	public void UpdateGridReposition()
	{
		_gridObj.Reposition();
	}
	
	//*--------------------------------------------------------------*/
	// Get EtcItemIcon
	//*--------------------------------------------------------------*/
	private UIEtcItemIcon GetEtcItemIcon( ItemData item, int index )
	{
		UIEtcItemIcon etcItemIcon = null;

		// An existing icon is returned by index and the item argument is ignored; the item is only
		// used when a new icon is created.
		if( _etcItemIconList.Count > index )
		{
			return _etcItemIconList[index];
		}

		if( etcItemIcon == null )
		{
			// Create
			GameObject objectTemp = StaticFunction.AddEtcIcon( _gridObj.gameObject,item, IconDisplayType.RARITY );
			etcItemIcon = objectTemp.GetComponent<UIEtcItemIcon>();
			objectTemp.GetComponent<UIEtcItemIcon>().AddClickEvent( new EventDelegate( this, "OnClickEtcItem" ) );
			_etcItemIconList.Add( etcItemIcon );
		}

		return etcItemIcon;
	}

	private void SetSelectEtcItem( GameObject obj, bool isSelect )
	{
		obj.transform.Find( "IconSelect" ).gameObject.SetActive( isSelect );
	}

	private int GetEquipItemSlotIndex( ItemData item )
	{
		for( int i = 0; i < POTION_SLOT_MAX; ++i )
		{
			// Slots match on itemId through CompareTo, not on guid; -1 means the potion is in no
			// slot.
			if( _potionSlotItem[i].CompareTo( item ) == true )
			{
				return i;
			}
		}
		return -1;
	}

	private bool IsEmptyItemSlot()
	{
		for( int i = 0; i < POTION_SLOT_MAX; ++i )
		{
			if( _potionSlotItem[i].IsEmpty() == true )
			{
				return true;
			}
		}
		return false;
	}

	public void OnClickSlotItem()
	{
		_windowTeam.SetListType( WindowTeam.ListType.ETC_ITEM );
	}

	public void OnClickEtcItem( GameObject obj )
	{
		UIEtcItemIcon etcItem = obj.GetComponent<UIEtcItemIcon>();
		// 비어있는 것을 클릭함.
		if( etcItem.GetItemData() == null ) { return; }

		int slotIndex = GetEquipItemSlotIndex( etcItem.GetItemData() );
		// 슬롯이 가득 찬 상태에서 새로운 물약이면 리턴.
		if( slotIndex == -1 && IsEmptyItemSlot() == false )
		{
			string toastString = string.Format( TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Common_ItemSelectMax" ), POTION_SLOT_MAX );
			Overlay.instance.ActivateToastMessage( toastString );
			return;
		}

		// The icon is highlighted when the potion is being added and unhighlighted when it is
		// being removed.
		UpdateEtcSelectItem( etcItem.GetItemData(), slotIndex == -1 );
		if( slotIndex == -1 )
		{
			for( int i = 0; i < POTION_SLOT_MAX; ++i )
			{
				if( _potionSlotItem[i].IsEmpty() == false )
				{
					continue;
				}

				_potionSlotItem[i].UpdateSlotItemData( etcItem.GetItemData() );

				// 애니메이션 초기화 위해 껏다 켬.
				_potionSlotItem[i].gameObject.SetActive( false );
				// The slot object is turned off and on again to restart its animation.
				_potionSlotItem[i].gameObject.SetActive( true );

				break;
			}
		}
		else
		{
			_potionSlotItem[slotIndex].SetEmpty();
		}

		SoundManager.instance.PlayUISound( "Click1", false );
	}

	private void UpdateEtcSelectItem( ItemData itemData, bool isSelect )
	{
		if( itemData == null ) { return; }

		for( int i = 0; i < _etcItemIconList.Count; i++ )
		{
			if( _etcItemIconList[i].GetItemData() == null ) { continue; }

			// Only the first icon with a matching guid changes its highlight.
			if( _etcItemIconList[i].GetItemData().guid != itemData.guid ) { continue; }

			SetSelectEtcItem( _etcItemIconList[i].gameObject, isSelect );
			break;
		}
	}

	// 정렬방식이 낮은것 부터 보여주기, 또는 높은 것부터 보여주기
	int SortIndex( int a, int b, bool isDescending = false )
	{
		if( a == b )
		{
			return 0;
		}

		if( isDescending )
		{
			return a >= b ? -1 : 1; // 높은 순
		}
		else
		{
			return a <= b ? -1 : 1; // 낮은 순
		}
	}

	int SortEtcItem( ItemData itemDataA, ItemData itemDataB )
	{
		if( itemDataA == null || itemDataB == null )
		{
			return 0;
		}

		EtcItemTable etcItemTableA = itemDataA.GetItemTable();
		EtcItemTable etcItemTableB = itemDataB.GetItemTable();

		int result = SortIndex( etcItemTableA.rarity, etcItemTableB.rarity, isDescending: true );
		if( result != 0 )
		{
			return result;
		}

		// Potions of equal rarity are ordered by ascending itemId.
		return SortIndex( etcItemTableA.itemId, etcItemTableB.itemId );
	}

	public void GetSelectPostionItem( out ItemData itemData1, out ItemData itemData2 )
	{
		itemData1 = null;
		itemData2 = null;

		// Filled slots are packed in order, so if only the second slot is filled, its item comes
		// back in itemData1 and itemData2 stays null.
		for( int i = 0; i < _potionSlotItem.Length; ++i )
		{
			if( _potionSlotItem[i].IsEmpty() == true )
			{
				continue;
			}

			if( itemData1 == null )
			{
				itemData1 = _potionSlotItem[i].etcItemIcon.GetItemData();
			}
			else if( itemData2 == null )
			{
				itemData2 = _potionSlotItem[i].etcItemIcon.GetItemData();
			}
		}
	}

	/// @brief
	/// 현재 선택된 배틀 포션 아이템들을 저장한다.
	public void SaveSelectedBattlePotionItem()
	{
		// The list is replaced, not merged, so potions taken out of the slots are dropped from the
		// saved choice.
		GameManager.instance.questManager.selectedBattlePotionItemList.Clear();

		for( int i = 0; i < _potionSlotItem.Length; ++i )
		{
			if( _potionSlotItem[i].IsEmpty() == true )
			{
				continue;
			}

			ItemData itemData = _potionSlotItem[i].etcItemIcon.GetItemData();
			GameManager.instance.questManager.selectedBattlePotionItemList.Add( itemData.guid );
		}
	}
}
