using UnityEngine;

/// <summary>
/// The scenario's "#button" step: shows a highlight button of the tutorial UI over a live screen
/// and points its button message at that screen.
/// </summary>
public class ScenarioScript_EventButton : ScriptableObject
{
	private const string TUTORIAL_PATH = "Camera_Scenario/UI_Tutorial/";

	/// <summary>
	/// StringType1 names the screen object that receives the click, StringType2 the button under
	/// the tutorial UI, IntType1/IntType2 its position. When the screen is not open the button is
	/// hidden and the step is skipped, so the scenario cannot stall.
	/// </summary>
	public static void ActiveEventButton(sDataInfo data)
	{
		GameObject root = GameObject.Find("UIScenarioRoot(Clone)");
		if (null == root)
			return;

		Transform button = root.transform.Find(TUTORIAL_PATH + data.StringType2);
		if (null == button)
		{
			GLog.Debug.LogWarning("ScenarioScript_EventButton: no button " + data.StringType2);
			ScenarioControlMgr.Instance.OnSkip();
			return;
		}

		button.gameObject.SetActive(true);
		button.localPosition = new Vector3(data.IntType1, data.IntType2, button.localPosition.z);

		GameObject target = GameObject.Find(data.StringType1);
		UIButtonMessage message = button.GetComponent<UIButtonMessage>();
		if (null != target && null != message)
		{
			message.target = target;
		}
		else
		{
			button.gameObject.SetActive(false);
			ScenarioControlMgr.Instance.OnSkip();
		}
	}
}
