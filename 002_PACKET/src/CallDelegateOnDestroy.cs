/*
 * Passes this component's GameObject to the subscribed callback when Unity destroys the component,
 * then clears the callback.
 */
using UnityEngine;

public class CallDelegateOnDestroy : MonoBehaviour 
{
	public delegate void DelegateOnDestory(GameObject go);
	public DelegateOnDestory m_OnDestory;

	void OnDestroy()
	{
		if (m_OnDestory != null)
		{
			m_OnDestory(this.gameObject);
			m_OnDestory = null;
		}
	}
}
