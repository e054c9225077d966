/*
 * Compares a before and an after avatar item in a popup. DiffAvatarItem passes each AvatarData to
 * the item component under Window/Before or Window/After, with true for the before side and false
 * for the after side. The close button only deactivates the popup, so it can be reused.
 * OnOrientationChanged sets landscape or portrait positions for the window, the close button and
 * both panels.
 */
using UnityEngine;

public class InventoryDiffAvatarItemPopupWindow : MonoBehaviour
{
    private inventoryDiffAvatarItem _beforeItem;
    public inventoryDiffAvatarItem beforeItem
    {
        get
        {
            if (_beforeItem == null)
            {
                // The component is looked up once and cached. If Window/Before lacks one, it is
                // added at runtime, but a missing child path makes the chained GetComponent throw.
                _beforeItem = transform.Find("Window/Before").GetComponent<inventoryDiffAvatarItem>();
                if (_beforeItem == null)
                {
                    _beforeItem = transform.Find("Window/Before").gameObject.AddComponent<inventoryDiffAvatarItem>();
                }
            }
            return _beforeItem;
        }
    }

    private inventoryDiffAvatarItem _afterItem;
    public inventoryDiffAvatarItem afterItem
    {
        get
        {
            if (_afterItem == null)
            {
                _afterItem = transform.Find("Window/After").GetComponent<inventoryDiffAvatarItem>();
                if (_afterItem == null)
                {
                    _afterItem = transform.Find("Window/After").gameObject.AddComponent<inventoryDiffAvatarItem>();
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
        // NGUI binds this delegate by the name OnClose, so that method must keep its name and stay
        // public.
        if (closeBtn != null)
            closeBtn.onClick.Add(new EventDelegate(this, "OnClose"));
    }

    public void OnClose()
    {
        gameObject.SetActive(false);
    }

    public void DiffAvatarItem(AvatarData before, AvatarData after)
    {
        // The two sides differ only in the boolean passed to SetOptionInfo.
        beforeItem.SetOptionInfo(before,true);
        afterItem.SetOptionInfo(after, false);
    }

    public void OnOrientationChanged()
    {
        // Landscape puts the panels side by side at x -300 and 300; portrait stacks them at y 291
        // and -284.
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
