// Stand-in for NGUI: TweenRotation, turns the object's local rotation between two Euler angles.
using UnityEngine;

public class TweenRotation : TweenVector3
{
    protected override Vector3 vector
    {
        get { return transform.localEulerAngles; }
        set { transform.localRotation = Quaternion.Euler(value); }
    }
}
