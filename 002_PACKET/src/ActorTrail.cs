using UnityEngine;

/// <summary>
/// A weapon trail on a bone between frameStart and frameEnd.
/// </summary>
public class ActorTrail : ActorFrameEvent
{
    public string name = string.Empty;
    public string boneName = string.Empty;
    public Vector3 position;
    public float stopSmoothly;
}
