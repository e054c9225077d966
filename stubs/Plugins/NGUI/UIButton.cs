// Stand-in for NGUI: UIButton. A click (UICamera's OnClick message) runs onClick while the button is enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    // The button whose onClick is running.
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    string mNormalSprite;

    // Sprite shown at rest (set on this object's UISprite while the button is not disabled).
    public string normalSprite
    {
        get { return mNormalSprite; }
        set
        {
            mNormalSprite = value;
            UISprite sprite = NGUITools.Existing<UISprite>(gameObject);
            if (sprite != null && mState != State.Disabled) sprite.spriteName = value;
        }
    }

    bool mSwitchedOff;

    // Clickable: the component is enabled and its collider (if it has one) is on.
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = NGUITools.Existing<Collider>(gameObject);
            return col != null ? col.enabled : !mSwitchedOff;
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = NGUITools.Existing<Collider>(gameObject);
            if (col != null) col.enabled = value;
            else mSwitchedOff = !value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        if (state != State.Disabled && !string.IsNullOrEmpty(mNormalSprite))
        {
            UISprite sprite = NGUITools.Existing<UISprite>(gameObject);
            if (sprite != null) sprite.spriteName = mNormalSprite;
        }
    }

    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }
}
