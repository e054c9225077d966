using UnityEngine;

/// <summary>
/// An arrow flying at a mini-game unit. It hits when it reaches the target's middle, and is put
/// away when the target is gone. Each shot adds a new one to the pooled arrow object, so it removes
/// itself once the arrow object is put away.
/// </summary>
public class MGArrrow : MonoBehaviour
{
	private const float SPEED = 20f;
	private const float HIT_DISTANCE = 0.3f;

	public MGUnitBase target = null;
	public int damage = 0;

	void Update()
	{
		if (null == MiniGame.Instance)
			return;

		if (null == target || !target.gameObject.activeInHierarchy)
		{
			MiniGame.Instance.DestroyArrow(this);
			return;
		}

		float height = (null != target.data) ? target.data.height * 0.5f : 0f;
		Vector3 aim = target.transform.position + new Vector3(0f, height, 0f);
		Vector3 toAim = aim - transform.position;
		float step = SPEED * Time.deltaTime;

		if (toAim.magnitude <= Mathf.Max(step, HIT_DISTANCE))
		{
			transform.position = aim;
			MiniGame.Instance.HitArrow(this, target);
			return;
		}

		transform.rotation = Quaternion.LookRotation(toAim);
		transform.position += toAim.normalized * step;
	}

	void OnDisable()
	{
		Destroy(this);
	}
}
