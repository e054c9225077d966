using UnityEngine;

/// <summary>
/// Destroys its object once 'lifetime' seconds of game time have passed since it started. The
/// lifetime may be set right after the component is added.
/// </summary>
public class DestroyAfterTime : MonoBehaviour
{
	public float lifetime = 10f;

	private float _elapsed = 0f;

	void Update()
	{
		_elapsed += Time.deltaTime;
		if (_elapsed >= lifetime)
		{
			enabled = false;
			Destroy(gameObject);
		}
	}
}
