using System.Collections.Generic;

/// <summary>
/// The actions of one depth plus the turn speeds (degrees per second) and the down time after a
/// hard hit (seconds).
/// </summary>
public class ActorData : ActorJsonData
{
    public float rotateSpeed = 720f;
    public float rotateSpeedToTarget = 720f;
    public float hittedDownTime = 1f;
    public List<ActorAction> actionList = new List<ActorAction>();
}
