/*
 * Shows two accessory items side by side for comparison in a popup. DiffAccessoryItem passes each
 * EquipData to the item component found under Window/Before or Window/After. Awake wires the close
 * button so that a click only deactivates the popup's GameObject, which leaves it ready to be
 * shown and filled again. OnOrientationChanged rearranges the window for the current
 * RotationManager orientation.
 */
using UnityEngine;

public class InventoryDiffAccessoryItemPopupWindow : MonoBehaviour
{
    private inventoryDiffAccessoryItem _beforeItem;
    public inventoryDiffAccessoryItem beforeItem
    {
        get
        {
            if (_beforeItem == null)
            {
                // If the Before child has no inventoryDiffAccessoryItem, one is added at runtime.
                // A missing Window/Before child makes Find return null, and the chained call then
                // throws.
                _beforeItem = transform.Find("Window/Before").GetComponent<inventoryDiffAccessoryItem>();
                if (_beforeItem == null)
                {
                    _beforeItem = transform.Find("Window/Before").gameObject.AddComponent<inventoryDiffAccessoryItem>();
                }
            }
            return _beforeItem;
        }
    }

    private inventoryDiffAccessoryItem _afterItem;
    public inventoryDiffAccessoryItem afterItem
    {
        get
        {
            if (_afterItem == null)
            {
                _afterItem = transform.Find("Window/After").GetComponent<inventoryDiffAccessoryItem>();
                if (_afterItem == null)
                {
                    _afterItem = transform.Find("Window/After").gameObject.AddComponent<inventoryDiffAccessoryItem>();
                }
            }
            return _afterItem;
        }
    }

    private UIButton _closeBtn;
    private UIButton closeBtn
    {
        get
        {
            if (_closeBtn == null)
                _closeBtn = transform.Find("BtnClose").GetComponent<UIButton>();
            return _closeBtn;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // The null check covers only a BtnClose child that has no UIButton. NGUI resolves the
        // delegate by method name, so renaming OnClose breaks the close button without a compile
        // error.
        if (closeBtn != null)
            closeBtn.onClick.Add(new EventDelegate(this, "OnClose"));
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    public void DiffAccessoryItem(EquipData before, EquipData after)
    {
        beforeItem.SetOptionInfo(before);
        afterItem.SetOptionInfo(after);
    }

    public void BeforeItemUiAccSlotGroupButtonActive(bool isActive)
    {
        // SetStartingState(1) is applied only when the button is being shown; hiding it leaves its
        // state untouched.
        if (isActive)
            beforeItem.uiAccSlotGroupButton.SetStartingState(1);
        beforeItem.uiAccSlotGroupButton.gameObject.SetActive(isActive);
    }

    public void OnOrientationChanged()
    {
        // In landscape the two panels sit side by side at x -300 and 300. In portrait they are
        // stacked at y 291 and -284, and the close button moves with them.
        if (RotationManager.Instance.isLandscape)
        {
            // 회전!
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-176, 0);
            closeBtn.transform.localPosition = new Vector3(557.0f, 246.0f);

            beforeItem.transform.localPosition = new Vector3(-300.0f, -40.0f);
            afterItem.transform.localPosition = new Vector3(300.0f, -40.0f);
        }
        else
        {
            // 원복!
            transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, 292);
            closeBtn.transform.localPosition = new Vector3(257.0f, 4.0f);

            beforeItem.transform.localPosition = new Vector3(0.0f, 291.0f);
            afterItem.transform.localPosition = new Vector3(0.0f, -284.0f);
        }
    }
}
