// Stand-in for NGUI: TweenAlpha, fades the alpha of the object's widget or panel.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    UIRect mRect;
    float mAlpha = 1f;

    void Cache()
    {
        if (mRect != null) return;
        mRect = NGUITools.Existing<UIRect>(gameObject);
        if (mRect == null) mRect = GetComponentInChildren<UIWidget>();
        if (mRect != null) mAlpha = mRect.alpha;
    }

    public float value
    {
        get
        {
            Cache();
            return mRect != null ? mRect.alpha : mAlpha;
        }
        set
        {
            Cache();
            mAlpha = value;
            if (mRect != null) mRect.alpha = value;
        }
    }

    // A new tween starts and ends at the current value, until told otherwise.
    void Awake()
    {
        from = value;
        to = from;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
