// Stand-in for NGUI: TweenPosition, moves the object's local position from -> to.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    // A new tween starts and ends where the object is, until told otherwise.
    void Awake()
    {
        from = transform.localPosition;
        to = from;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}
