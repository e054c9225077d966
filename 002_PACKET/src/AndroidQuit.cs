using UnityEngine;

public class AndroidQuit : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// On Android, KeyCode.Escape is the back button; elsewhere nothing happens.
		if(Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}
}
