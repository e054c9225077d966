using UnityEngine;

/// <summary>
/// Turns the object (about the vertical axis only) to face the target, at a limited turn speed.
/// </summary>
public class LookAtTarget : MonoBehaviour
{
	public Transform target = null;
	private const float TURN_SPEED = 180f;

	void LateUpdate()
	{
		if (null == target)
			return;

		Vector3 dir = target.position - transform.position;
		dir.y = 0f;
		if (dir.sqrMagnitude < 0.0001f)
			return;

		Quaternion look = Quaternion.LookRotation(dir, Vector3.up);
		transform.rotation = Quaternion.RotateTowards(transform.rotation, look, TURN_SPEED * Time.deltaTime);
	}
}
