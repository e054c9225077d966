// Stand-in for NGUI: UISlider, a 0..1 value (optionally in steps) shown by a foreground widget.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public int numberOfSteps;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    UIWidget mForeground;
    float mValue = 1f;
    bool mNotifying;

    // The widget showing the filled part; NGUI sliders name it "Foreground".
    public UIWidget foregroundWidget
    {
        get
        {
            if (mForeground == null)
            {
                Transform fg = transform.Find("Foreground");
                if (fg != null) mForeground = fg.GetComponent<UISprite>();
            }
            return mForeground;
        }
    }

    public float value
    {
        get { return Snap(mValue); }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            float after = this.value;
            if (before == after) return;
            ForceUpdate();
            if (mNotifying) return;
            mNotifying = true;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                mNotifying = false;
            }
        }
    }

    float Snap(float v)
    {
        if (numberOfSteps > 1) return Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
        return v;
    }

    // Shows the value on the foreground (its fill amount).
    public virtual void ForceUpdate()
    {
        UISprite sprite = mForeground as UISprite;
        if (sprite != null) sprite.fillAmount = value;
    }
}
