using UnityEngine;

/// <summary>
/// One toggle of a sort/filter popup (a chapter, a difficulty). Tapping it flips it, unless the
/// check refuses (the last selected one of a group must stay on).
/// </summary>
public class SortButton
{
    public int index;
    public bool isSelected;

    private readonly Transform _transform;
    private readonly System.Func<SortButton, bool> _canToggle;
    private readonly GameObject _selectObj;

    public SortButton(int index, Transform transform, System.Func<SortButton, bool> canToggle)
    {
        this.index = index;
        _transform = transform;
        _canToggle = canToggle;
        isSelected = true;

        Transform select = transform.Find("Select");
        _selectObj = select != null ? select.gameObject : null;

        if (transform.GetComponent<BoxCollider>() == null)
        {
            transform.gameObject.AddComponent<BoxCollider>();
        }

        UIButton button = transform.GetComponent<UIButton>();
        if (button == null)
        {
            button = transform.gameObject.AddComponent<UIButton>();
        }

        EventDelegate.Set(button.onClick, OnClick);
        DoSelect(isSelected);
    }

    public Transform transform
    {
        get { return _transform; }
    }

    void OnClick()
    {
        if (_canToggle != null && !_canToggle(this))
        {
            return;
        }

        DoSelect(!isSelected);
    }

    public void DoSelect(bool select)
    {
        isSelected = select;
        if (_selectObj != null)
        {
            _selectObj.SetActive(select);
        }
    }
}
