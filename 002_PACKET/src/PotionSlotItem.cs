/*
 * Drives one potion slot view: its icon, its name and description labels, its button and its lock
 * icon are found by child path on first use and then cached. A slot counts as empty exactly when
 * its icon holds no item data. SetEmpty, SetLock and UpdateSlotItemData switch the slot between
 * the empty, locked and filled states. SetEmpty enables the button and hides the lock icon, so
 * SetLock has to be called after it.
 */
using UnityEngine;

public class PotionSlotItem : MonoBehaviour
{
	private UIEtcItemIcon _etcItemIcon;
	private UILabel _itemNameLabel;
	private UILabel _itemDescLabel;
	private UIButton _itemBtn;
	private GameObject _lockIconObj;

	private bool isLock = false;
	
	public UIEtcItemIcon etcItemIcon
	{
		get
		{
			if( _etcItemIcon == null )
			{
				_etcItemIcon = this.transform.Find( "ItemSlot/EtcIcon" ).GetComponent<UIEtcItemIcon>();
			}
			return _etcItemIcon;
		}
	}

	public UILabel itemNameLabel
	{
		get
		{
			if( _itemNameLabel == null )
			{
				_itemNameLabel = this.transform.Find( "NameBox/Name" ).GetComponent<UILabel>();
			}
			return _itemNameLabel;
		}
	}

	public UILabel itemDescLabel
	{
		get
		{
			if( _itemDescLabel == null )
			{
				_itemDescLabel = this.transform.Find( "ItemDesc" ).GetComponent<UILabel>();
			}
			return _itemDescLabel;
		}
	}

	public UIButton itemBtn
	{
		get
		{
			if( _itemBtn == null )
			{
				_itemBtn = this.transform.GetComponent<UIButton>();
			}
			return _itemBtn;
		}
	}

	public GameObject lockIconObj
	{
		get
		{
			if( _lockIconObj == null )
			{
				_lockIconObj = this.transform.Find( "LockIcon" ).gameObject;
			}
			return _lockIconObj;
		}
	}

	public bool IsEmpty()
	{
		return etcItemIcon.GetItemData() == null;
	}

	public void SetEmpty()
	{
		lockIconObj.SetActive( false );
		etcItemIcon.gameObject.SetActive( false );
		etcItemIcon.UpdateItemData( (ItemData)null );
		itemNameLabel.gameObject.SetActive( false );
		itemDescLabel.text = TableManager.instance.GetTable<String2Table>().GetStringData( "GameUI_Popup_TeamSelect_ItemSelect" );
		itemBtn.isEnabled = true;
	}
	
	public void SetLock( bool value )
	{
		isLock = value;
		lockIconObj.SetActive( value );
		itemBtn.isEnabled = !value;
	}
	
	public void UpdateSlotItemData( ItemData item )
	{
		// Locked slots and null items are ignored, so a locked slot stays empty.
		if( isLock || item == null )
		{
			return;
		}

		etcItemIcon.gameObject.SetActive( true );
		etcItemIcon.UpdateItemData( item );
		etcItemIcon.SetBattlePotionCount();
		string[] itemData = TableManager.instance.GetTable<String2Table>().GetItemStringData( item.GetItemTable().nameStringID );
		// The string data must hold exactly two entries, the name and then the description;
		// otherwise the icon is shown but the labels and the button are left unchanged.
		if( itemData == null || itemData.Length != 2 )
		{
			return;
		}

		itemNameLabel.gameObject.SetActive( true );
		itemNameLabel.SetTextTag( item.GetItemTable().nameStringID + "(name)", itemData[0] );
		itemDescLabel.SetTextTag( item.GetItemTable().nameStringID + "(desc)", itemData[1] );

		// A filled slot's button is disabled, so only empty, unlocked slots respond to clicks.
		itemBtn.isEnabled = false;
	}
	
	public bool CompareTo( ItemData item )
	{
		if( etcItemIcon.GetItemData() == null )
		{
			return false;
		}

		// Compares by itemId, so two stacks of the same potion count as a match.
		return etcItemIcon.GetItemData().itemId == item.itemId;
	}
}
