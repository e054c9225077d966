/*
 * Shows two item info panels side by side, the item being replaced and the one replacing it, and
 * places them for the screen orientation. Both panels are found under this object on first access
 * and cached.
 */
using UnityEngine;

public class InventoryItemDiffPopupWindow : MonoBehaviour
{
    private InventoryItemInfoPopupWindow _beforePopupWindow;
    private InventoryItemInfoPopupWindow _afterPopupWindow;
    private UIButton _closeBtn;

    public InventoryItemInfoPopupWindow beforePopupWindow
    {
        get
        {
            if (_beforePopupWindow == null)
            {
                _beforePopupWindow = transform.Find("Window/Before").GetComponent<InventoryItemInfoPopupWindow>();
            }
            return _beforePopupWindow;
        }
    }

    public InventoryItemInfoPopupWindow afterPopupWindow
    {
        get
        {
            if (_afterPopupWindow == null)
            {
                _afterPopupWindow = transform.Find("Window/After").GetComponent<InventoryItemInfoPopupWindow>();
            }
            return _afterPopupWindow;
        }
    }

    private UIButton closeBtn
    {
        get
        {
            if (_closeBtn == null)
            {
                _closeBtn = transform.Find("BtnClose").GetComponent<UIButton>();
            }
            return _closeBtn;
        }
    }

	void Awake()
    {
		if (closeBtn != null)
		{
            closeBtn.onClick.Add(new EventDelegate(this, "OnClose"));
		}
	}

	public void OnClose()
	{
		gameObject.SetActive(false);
    }

    /// <summary>
    /// Refreshes only the before panel, pairing it with whatever item the after panel already
    /// holds, so SetDiffEquipData must have run first for that pairing to be set.
    /// </summary>
    public void SetUpdateBeforeEquipData(EquipData beforeEquipData)
    {
        beforePopupWindow.SetEquipData(InventoryItemInfoPopupWindow.INFO_TYPE.EQUIP_CLEAR, beforeEquipData, afterPopupWindow.equipData);
    }

    /// <summary>
    /// Each panel receives the other item as its third argument; the before panel gets the
    /// equip-clear button type and the after panel gets the equip type.
    /// </summary>
    public void SetDiffEquipData(EquipData beforeEquipData, EquipData afterEquipData, bool isUseOneAccessory = false)
    {
        beforePopupWindow.SetEquipData(InventoryItemInfoPopupWindow.INFO_TYPE.EQUIP_CLEAR, beforeEquipData, afterEquipData);
        afterPopupWindow.SetEquipData(InventoryItemInfoPopupWindow.INFO_TYPE.EQUIP, afterEquipData, beforeEquipData);
        // Only the before panel's accessory slot radio group is toggled; the after panel's is left
        // unchanged.
        beforePopupWindow.SetAccSlotRadioBoxGroupObjActive(isUseOneAccessory);
    }
    
    public void SetDiffAvatarData(AvatarData beforeEquipData, AvatarData afterEquipData)
    {
        beforePopupWindow.SetAvatarData(InventoryItemInfoPopupWindow.INFO_TYPE.EQUIP_CLEAR, beforeEquipData);
        afterPopupWindow.SetAvatarData(InventoryItemInfoPopupWindow.INFO_TYPE.EQUIP, afterEquipData);
    }
    
    /// <summary>
    /// The incoming position is negated before use: with pos (200, 150) the popup goes to a
    /// screen-ratio x of -200 in landscape or y of -150 in portrait.
    /// </summary>
    public void OnOrientationChanged(UnityEngine.Vector3 pos)
    {
        pos *= -1;

        if (RotationManager.Instance.isLandscape) {
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(pos.x, 0);
            // Close button and panel positions are fixed local coordinates; landscape sets the
            // panels side by side at x ±300.
            closeBtn.transform.localPosition = new Vector3(557, 208);
            beforePopupWindow.transform.localPosition = new Vector3(-300, 0);
            afterPopupWindow.transform.localPosition = new Vector3(300, 0);
        }
        else { 
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, pos.y);
            // Portrait stacks the panels vertically, with the before panel above the after panel.
            closeBtn.transform.localPosition = new Vector3(257, -77);
            beforePopupWindow.transform.localPosition = new Vector3(0, 291);
            afterPopupWindow.transform.localPosition = new Vector3(0, -284);
        }
    }
}
