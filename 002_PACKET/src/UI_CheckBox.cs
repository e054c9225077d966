using UnityEngine;

/// <summary>
/// One box of a UI_CheckBoxGroup: tapping it asks the group to check it. CheckOn / CheckOff /
/// CheckClose are the objects shown for the checked, unchecked and locked states.
/// </summary>
public class UI_CheckBox : MonoBehaviour
{
    public UI_CheckBoxGroup parent;
    public GameObject CheckOn;
    public GameObject CheckOff;
    public GameObject CheckClose;

    public bool bChecked = false;
    public bool bClickPossible = true;
    /// <summary>The box the group checks whenever it is enabled.</summary>
    public bool StartingState = false;

    void Awake()
    {
        if (parent == null)
        {
            parent = GetComponentInParent<UI_CheckBoxGroup>();
        }
    }

    void OnClick()
    {
        if (!bClickPossible || parent == null)
        {
            return;
        }

        parent.SetCheckBoxState(this);
    }
}
