// Stand-in for NGUI: TweenPosition, moves the object's local position from -> to.
using UnityEngine;

public class TweenPosition : TweenVector3
{
    protected override Vector3 vector
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }
}
