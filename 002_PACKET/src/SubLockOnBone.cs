using UnityEngine;

/// <summary>
/// Marks an extra lock-on point of a big actor; a touch on its collider targets that actor.
/// </summary>
public class SubLockOnBone : MonoBehaviour
{
    public Actor actor;
}
