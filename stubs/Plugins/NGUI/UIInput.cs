// Stand-in for NGUI: UIInput, a text field; its label shows the value, or defaultText when empty.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public int characterLimit;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    string mValue = "";
    string mDefaultText = "";
    bool mInitDone;

    void Init()
    {
        if (mInitDone) return;
        mInitDone = true;
        if (label == null) label = GetComponentInChildren<UILabel>();
        if (label != null) mDefaultText = label.text;
    }

    public string defaultText
    {
        get
        {
            Init();
            return mDefaultText;
        }
        set
        {
            Init();
            mDefaultText = value ?? "";
            UpdateLabel();
        }
    }

    public string value
    {
        get { return mValue; }
        set
        {
            Init();
            string v = value ?? "";
            if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
            if (v == mValue) return;
            mValue = v;
            UpdateLabel();
            EventDelegate.Execute(onChange);
        }
    }

    public bool isSelected
    {
        get { return gameObject == UICamera.selectedObject; }
        set
        {
            if (value) UICamera.selectedObject = gameObject;
            else if (isSelected) UICamera.selectedObject = null;
        }
    }

    void OnSelect(bool selected)
    {
        UpdateLabel();
    }

    // Shows the value on the label, or the default text when empty and not being typed into.
    public void UpdateLabel()
    {
        Init();
        if (label == null) return;
        label.text = (string.IsNullOrEmpty(mValue) && !isSelected) ? mDefaultText : mValue;
    }

    // Ends typing: runs onSubmit.
    public void Submit()
    {
        EventDelegate.Execute(onSubmit);
    }
}
