/*
 * Show sets the player and the target, and activates the arrow only when both exist. LateUpdate
 * then keeps the arrow on the player and facing the target every frame, after movement has run.
 * Once the horizontal distance drops below ARRIVE_DISTANCE, the arrow deactivates itself and stays
 * hidden until Show is called again.
 */
using UnityEngine;

/// <summary>
/// The arrow under the player that points to the next area; it hides once the player arrives.
/// </summary>
public class GameAreaDirection : MonoBehaviour
{
    private const float ARRIVE_DISTANCE = 2f;

    public Transform playerTransform;
    private Transform _targetTransform;

    public void Show(Transform player, Transform target)
    {
        playerTransform = player;
        _targetTransform = target;
        gameObject.SetActive(player != null && target != null);
        UpdateDirection();
    }

    void LateUpdate()
    {
        UpdateDirection();
    }

    private void UpdateDirection()
    {
        if (playerTransform == null || _targetTransform == null)
            return;

        Vector3 dir = _targetTransform.position - playerTransform.position;
        // Height is ignored so the arrow stays level, and a target straight above the player
        // counts as reached.
        dir.y = 0f;
        if (dir.magnitude < ARRIVE_DISTANCE)
        {
            gameObject.SetActive(false);
            return;
        }

        transform.position = playerTransform.position;
        transform.rotation = Quaternion.LookRotation(dir.normalized, Vector3.up);
    }
}
