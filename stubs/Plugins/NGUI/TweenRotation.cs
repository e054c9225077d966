// Stand-in for NGUI: TweenRotation, turns the object's local rotation between two Euler angles.
using UnityEngine;

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Quaternion value
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    // A new tween starts and ends where the object is, until told otherwise.
    void Awake()
    {
        from = transform.localEulerAngles;
        to = from;
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Quaternion.Euler(from * (1f - factor) + to * factor);
    }
}
