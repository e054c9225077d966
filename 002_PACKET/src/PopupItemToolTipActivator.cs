/*
 * Creates one item tooltip popup on demand under PopupManager's popup parent and shares it among
 * all activators through a static field. Each activator either shows the tooltip for the
 * UIItemIconToolTip on its own object or hides it.
 */
using UnityEngine;

/// <summary>
/// Shows the shared item tooltip for the icon it sits on, and hides it again.
/// </summary>
public class PopupItemToolTipActivator : MonoBehaviour
{
    private const string TOOLTIP_PATH = "UI/M4_UI/PopupUI/PopupItemToolTip";

    private static PopupItemToolTip _toolTip;

    private static PopupItemToolTip GetToolTip()
    {
        // Unity's null test also catches a tooltip destroyed with its scene, which is then made
        // again.
        if (_toolTip == null)
        {
            GameObject prefab = jRes.LoadData_UI<GameObject>(TOOLTIP_PATH);
            if (prefab == null || PopupManager.instance == null)
            {
                // Without the prefab or a PopupManager nothing is shown, and the next call tries
                // again.
                return null;
            }

            GameObject go = NGUITools.AddChild(PopupManager.instance.popupParent, prefab);
            go.name = prefab.name;
            _toolTip = go.GetComponent<PopupItemToolTip>();
            if (_toolTip == null)
            {
                _toolTip = go.AddComponent<PopupItemToolTip>();
            }
        }

        return _toolTip;
    }

    public void SetActive(bool active)
    {
        PopupItemToolTip toolTip = GetToolTip();
        if (toolTip == null)
        {
            return;
        }

        if (active)
        {
            // Passes this object's UIItemIconToolTip; GetComponent gives null if the object has
            // none.
            toolTip.SetTooltip(GetComponent<UIItemIconToolTip>());
        }
        else if (toolTip.gameObject.activeSelf)
        {
            // Hides only a tooltip that is currently shown.
            toolTip.Hide();
        }
    }
}
