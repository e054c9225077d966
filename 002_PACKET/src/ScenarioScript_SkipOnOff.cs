/*
 * Shows or hides the "Button_Skip" child of the given object; the two static methods differ only
 * in the active state they set.
 */
using UnityEngine;

public class ScenarioScript_SkipOnOff : ScriptableObject
{
	void Start () {
	
	}
	
	void Update () {
	
	}
	//-------------------------------- 스킵 on ------------------------------------
	public static void ActiveSkipOn(GameObject obj)
		
	{
		obj.transform.Find("Button_Skip").gameObject.SetActive(true);


	}
	
	public static void ActiveSkipOff(GameObject obj)
	{

		obj.transform.Find("Button_Skip").gameObject.SetActive(false);


	}


}
