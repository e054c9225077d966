// Stand-in for NGUI: UIToggle, an on/off switch; a click flips it, toggles of one group exclude each other.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> list = new List<UIToggle>();

    // The toggle whose onChange is running.
    public static UIToggle current;

    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mValue;

    public bool value
    {
        get { return mValue; }
        set { Set(value); }
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    void OnClick()
    {
        if (!enabled) return;
        value = !value;
    }

    public void Set(bool state)
    {
        if (mValue == state) return;
        // The last checked toggle of a group stays checked.
        if (!state && group != 0 && !AnotherInGroupChecked()) return;
        mValue = state;
        if (state && group != 0)
        {
            foreach (UIToggle other in list.ToArray())
            {
                if (other != this && other.group == group && other.mValue) other.Set(false);
            }
        }
        UIToggle previous = current;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = previous;
        }
    }

    bool AnotherInGroupChecked()
    {
        foreach (UIToggle other in list)
        {
            if (other != this && other.group == group && other.mValue) return true;
        }
        return false;
    }
}
