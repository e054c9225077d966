// Stand-in for NGUI: the shared part of TweenPosition, TweenRotation and TweenScale, which tween a vector of the transform from -> to.
using UnityEngine;

public abstract class TweenVector3 : UITweener
{
    public Vector3 from;
    public Vector3 to;

    // The transform's vector the tween drives.
    protected abstract Vector3 vector { get; set; }

    // A new tween starts and ends where the object is, until told otherwise.
    void Awake()
    {
        from = vector;
        to = from;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        vector = from * (1f - factor) + to * factor;
    }
}
