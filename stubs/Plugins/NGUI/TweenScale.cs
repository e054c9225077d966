// Stand-in for NGUI: TweenScale, scales the object's local scale from -> to.
using UnityEngine;

/// <summary>
/// Unlike NGUI, no public value property exposes the scale here.
/// </summary>
public class TweenScale : TweenVector3
{
    protected override Vector3 vector
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.vector;
        comp.to = scale;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
