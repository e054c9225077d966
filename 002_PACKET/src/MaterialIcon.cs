/*
 * Drives one material slot in an equipment-making list: it shows either an equipment icon or an
 * other-item icon, plus an owned/needed count label. Each OnItemUpdate overload records the slot's
 * item type and index, then wires the visible icon's click to a method on this object by name.
 * Click handlers read that stored state and forward to the WindowEquipMakeList window currently
 * open.
 */
using UnityEngine;

public class MaterialIcon : MonoBehaviour {
	public GameObject ampleIconObj;
	public UIEquipIcon equipIcon;
	public UIEtcItemIcon etcItemIcon;
	public UILabel materialCountLabel;
	/// <summary>
	/// Set by whichever OnItemUpdate overload ran last; OnMeterialInfo uses it to pick which icon's
	/// data to show.
	/// </summary>
	ItemType _itemType;

	int _slotIndex;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Shows the icon with Blind and PlusIcon hidden and a fixed 1/1 count, so the ample marker is
	/// on.
	/// </summary>
	public void SelectEquipItem ( EquipData data ) {
		equipIcon.UpdateEquipData ( data, IconDisplayType.RARITY );
		equipIcon.transform.Find ("Blind").gameObject.SetActive ( false );
		equipIcon.transform.Find ("PlusIcon").gameObject.SetActive ( false );
		SetMaterialCount ( 1, 1 );
	}
	

	public void OnItemUpdate ( EquipData data, int myItemCount, int needCount, int slotIndex ) {
		_itemType = ItemType.Equip;
		_slotIndex = slotIndex;
		etcItemIcon.gameObject.SetActive ( false );
		equipIcon.gameObject.SetActive ( true );
		// Components are added only when missing, so repeated updates reuse them.
		UIDragScrollView scroll = equipIcon.GetComponent<UIDragScrollView> ();
		if ( scroll == null ) {
			scroll = equipIcon.gameObject.AddComponent<UIDragScrollView> ();
		}

		UIButtonMessage buttonMessage = equipIcon.gameObject.GetComponent<UIButtonMessage>();
		if ( buttonMessage == null ) {
			buttonMessage = equipIcon.gameObject.AddComponent<UIButtonMessage>();
		}
		// UIButtonMessage calls the method by its name string, so renaming OnInventory breaks the
		// click.
		buttonMessage.target = this.gameObject;
		buttonMessage.functionName = "OnInventory";

		equipIcon.UpdateEquipData (data, IconDisplayType.RARITY);
		equipIcon.transform.Find ("Blind").gameObject.SetActive ( true );
		equipIcon.transform.Find ("PlusIcon").gameObject.SetActive ( true );

		SetMaterialCount ( myItemCount, needCount );
	}

	public void OnItemUpdate ( ItemData data, int needCount, int slotIndex ) {
		_itemType = ItemType.Etc;
		_slotIndex = slotIndex;
		etcItemIcon.gameObject.SetActive ( true );
		equipIcon.gameObject.SetActive ( false );
		UIDragScrollView scroll = etcItemIcon.GetComponent<UIDragScrollView> ();
		if ( scroll == null ) {
			scroll = etcItemIcon.gameObject.AddComponent<UIDragScrollView> ();
		}
		
		UIButtonMessage buttonMessage = etcItemIcon.gameObject.GetComponent<UIButtonMessage>();
		if ( buttonMessage == null ) {
			buttonMessage = etcItemIcon.gameObject.AddComponent<UIButtonMessage>();
		}
		buttonMessage.target = this.gameObject;
		// Must match the OnMeterialInfo spelling exactly, for the same reason.
		buttonMessage.functionName = "OnMeterialInfo";
		
		etcItemIcon.UpdateItemData ( data );
		etcItemIcon.GetItemCountLabel ().gameObject.SetActive ( false );
		etcItemIcon.GetItemDoubleCountLabel ().gameObject.SetActive ( false );
		SetMaterialCount ( data.itemCount, needCount );
	}

	public void SetMaterialCount ( int myItemCount, int needCount, bool showRealNumber=false ) {
		string color = "";
		// Owning fewer than needed hides the ample marker, e.g. 3 of 5; 5 of 5 or more shows it.
		if ( myItemCount < needCount ) {
			color = "[ff4242]";
			ampleIconObj.SetActive ( false );
		}
		else {
			color = "[32FF00FF]";
			ampleIconObj.SetActive ( true );
		}
		
		// The "[-]" closes the color tag, so only the owned count is colored, e.g.
		// "{color}3[-]/5".
		materialCountLabel.text = string.Format( "{0}{1}[-]/{2}", color, StaticFunction.ItemCountString(myItemCount,showRealNumber), needCount );
	}

	public void OnInventory ( GameObject obj ) {
		WindowEquipMakeList windowCombine = WindowManager.instance.PeekWindow<WindowEquipMakeList>();
		// Sends back the slot index stored by the last equipment update.
		windowCombine.OnInventory ( equipIcon.GetEquipData().equipmentId, _slotIndex );
	}
	
	public void OnMeterialInfo ( GameObject obj ) {
		WindowEquipMakeList windowCombine = WindowManager.instance.PeekWindow<WindowEquipMakeList>();
		windowCombine.OnDisableEquipMakeInventory ();

		if ( _itemType == ItemType.Etc ) {
			PopupManager.instance.ShowPopupMaterialIteminfo ( etcItemIcon.GetItemData() );
		}
		else if ( _itemType == ItemType.Equip ) {
			PopupManager.instance.ShowPopupMaterialIteminfo ( equipIcon.GetEquipData() );
		}
	}
}
