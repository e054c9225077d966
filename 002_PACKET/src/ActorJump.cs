using UnityEngine;

/// <summary>
/// A jump impulse or a falling attack.
/// </summary>
public class ActorJump : ActorFrameEvent
{
    public float jumpValue;
    public float jumpSpeedAdjustValue = 1f;
    public Vector3 fallAttack;
}
