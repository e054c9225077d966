// Stand-in for NGUI: TweenColor, blends the colour of the object's widget from -> to.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    UIWidget mWidget;
    Color mColor = Color.white;

    public Color value
    {
        get
        {
            Cache();
            return mWidget != null ? mWidget.color : mColor;
        }
        set
        {
            Cache();
            mColor = value;
            if (mWidget != null) mWidget.color = value;
        }
    }

    void Cache()
    {
        if (mWidget != null) return;
        mWidget = NGUITools.Existing<UIWidget>(gameObject);
        if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
    }

    // A new tween starts and ends at the current value, until told otherwise.
    void Awake()
    {
        from = value;
        to = from;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Color.Lerp(from, to, factor);
    }
}
