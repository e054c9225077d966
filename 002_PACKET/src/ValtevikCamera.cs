/*
 * Each frame after other updates, turns this camera toward the target given to SetLockOn, at its
 * lock-on bone if there is one, otherwise at the target itself; it holds still while the target,
 * its actor or its life is gone.
 */
using UnityEngine;

/// <summary>
/// A second camera of the stage that keeps looking at the locked-on target.
/// </summary>
public class ValtevikCamera : MonoBehaviour
{
    public static ValtevikCamera instance { get; private set; }

    private ActorController _target;
    private Transform _lockOnBone;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        // Only the registered camera clears the slot, so an older camera's destruction leaves a
        // newer one in place.
        if (instance == this)
            instance = null;
    }

    public void SetLockOn(ActorController target, Transform lockOnBone)
    {
        _target = target;
        _lockOnBone = lockOnBone;
    }

    void LateUpdate()
    {
        if (_target == null || _target.actor == null || _target.actor.dead)
            return;

        Transform look = _lockOnBone != null ? _lockOnBone : _target.transform;
        transform.LookAt(look);
    }
}
