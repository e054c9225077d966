/*
 * Destroys its GameObject the given number of seconds after Delay is called.
 */
using UnityEngine;
using System.Collections;

public class DelayDestroy : MonoBehaviour
{
	public void Delay(float _delay)
	{
		// An inactive object cannot run coroutines, so the call does nothing.
		if (gameObject.activeInHierarchy)
			StartCoroutine("CrtDestroy", _delay);
	}

	private IEnumerator CrtDestroy(float _delay)
	{
		yield return new WaitForSeconds(_delay);
		Destroy(gameObject);
	}
}
