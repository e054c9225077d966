/*
 * Tells UITutorial, when present, that this effect object was destroyed, except during shutdown.
 */
using UnityEngine;

public class TutorialFXObject : MonoBehaviour {

	void OnDestroy()
	{
		if(GameManager.isShuttingDown == true)
		{
			return;	
		}

		if(UITutorial.Instance != null)
		{
			UITutorial.Instance.OnDestroyTutorialFX(gameObject);
		}
	}
}
