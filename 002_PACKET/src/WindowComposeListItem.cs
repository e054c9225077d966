/*
 * Shows one row of up to five composable items from the player's inventory. Each icon's click is
 * forwarded to WindowCompose, which owns the selection. Icons and boxes are found as Box1 to Box5
 * on first access and cached.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowComposeListItem : MonoBehaviour {
	public const int MAX_ITEM = 5;
	
	UIEtcItemIcon[] _uiEtcItemList;
	GameObject[] _etcItemBoxList;
	
	public UIEtcItemIcon[] uiEtcItemList {
		get {
			if(_uiEtcItemList == null) {
				_uiEtcItemList = new UIEtcItemIcon[MAX_ITEM];
				for(int i = 0; i < MAX_ITEM; ++i) {
					_uiEtcItemList[i] = transform.Find(string.Format("Box{0}/EtcIcon", i + 1)).GetComponent<UIEtcItemIcon>();
					// The handler is bound by the method name "OnClickItem", so renaming that
					// method breaks the click.
					_uiEtcItemList[i].AddClickEvent(new EventDelegate(this, "OnClickItem"));
					_uiEtcItemList[i].AddHoldEvent(null);
				}
			}
			return _uiEtcItemList;
		}
	}
	
	public GameObject[] etcItemBoxList {
		get {
			if(_etcItemBoxList == null) {
				_etcItemBoxList = new GameObject[MAX_ITEM];
				for(int i = 0; i < MAX_ITEM; ++i) {
					_etcItemBoxList[i] = transform.Find(string.Format("Box{0}", i + 1)).gameObject;
				}
			}
			return _etcItemBoxList;
		}
	}


	/// <summary>
	/// A null list leaves the row unchanged. Boxes beyond the list's length are hidden, and an id
	/// the player lacks gets a zero-count ItemData so it still shows.
	/// </summary>
	public void SetComposeListItem(List<int> itemIdList) {
		if(itemIdList == null) { return; }
		for(int i = 0; i < MAX_ITEM; ++i) {
			if(itemIdList.Count <= i) {
				etcItemBoxList[i].SetActive(false);
			} else {
				etcItemBoxList[i].SetActive(true);
				ItemData itemData = GameManager.instance.playerData.GetEtcItemData(itemIdList[i]);
				if(itemData == null) {
					itemData = new ItemData(itemIdList[i], 0);
				}
				uiEtcItemList[i].UpdateItemData(itemData);
				uiEtcItemList[i].SetActiveSelectIcon(false);
			}
		}
	}

	public void OnClickItem(GameObject ob) {
		WindowCompose window = WindowManager.instance.GetWindow<WindowCompose>();
		// Does nothing when the window manager has no WindowCompose.
		if(window == null) { return; }
		window.OnClickItem(ob);
	}
}
