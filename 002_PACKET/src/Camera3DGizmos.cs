using UnityEngine;

/// <summary>
/// Root of the 3D camera classes: the engine messages go to overridable hooks so each layer
/// (speed, move, effects) adds its part in order.
/// </summary>
public class Camera3DGizmos : MonoBehaviour
{
    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    protected virtual void OnDestroy()
    {
    }
}
