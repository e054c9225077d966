/*
 * Runs the onDelayed delegate whenever OnDelayed is invoked, if one is set.
 */
using UnityEngine;

internal class UI_DelayedMessage : MonoBehaviour
{
	public EventDelegate	onDelayed;
	
	public void OnDelayed ()
	{
		if (null != onDelayed)
		{
			onDelayed.Execute ();
		}
	}
}
