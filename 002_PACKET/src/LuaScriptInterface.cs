using UnityEngine;

/// <summary>
/// What the tutorial and event Lua scripts reach in the game (registered in Lua as the global
/// table LuaScriptInterface), plus the state those scripts set that the game reads back.
/// </summary>
public static class LuaScriptInterface
{
	// Set while a script plays a movie; the back button and the HUD wait for it.
	public static bool bPlayMovie = false;

	// Set while the movie's confirmation popup is shown, so the back button closes that popup.
	public static bool bIsShowVideoPopup = false;

	// A highest character level for the scripts' level conditions; 0 uses the player's real one.
	public static int s_highestCharacterLevel = 0;

	/// <summary>
	/// Gives the player control of the character back (the mode's input lock is lifted).
	/// </summary>
	public static void StartCharacterControl(object param)
	{
		BaseModeController controller = CurrentController();
		if (null != controller)
			controller.SetLockInput(false);
	}

	/// <summary>
	/// Takes control of the character from the player (the mode's input is locked).
	/// </summary>
	public static void StopCharacterControl(object param)
	{
		BaseModeController controller = CurrentController();
		if (null != controller)
			controller.SetLockInput(true);
	}

	/// <summary>
	/// Locks the screen in landscape for the tutorial, without saving it as the player's choice.
	/// </summary>
	public static void DoLockRotation()
	{
		if (null != RotationManager.Instance)
			RotationManager.Instance.SetLockRotation(true, false);
	}

	/// <summary>
	/// True while the server has no tutorial record for the account ("[NONE]": a new one), until
	/// the first save gives it one.
	/// </summary>
	public static bool HasNoTutorialRecord()
	{
		return EventManager.GetLastServerSaveText() == "[NONE]";
	}

	/// <summary>
	/// Names a UI object (a HUD's or a window's, by its Lua id, at the path under it) for the
	/// tutorial steps: it sends UI_OPEN, UI_CLOSE and UI_CLICK with the name's Lua value.
	/// </summary>
	public static void RegisterNewSceneUIObject(string nameKey, int uiObjectID, string transformPath)
	{
		WindowManager.instance.RegisterNewSceneUIObject(nameKey, uiObjectID, transformPath);
	}

	/// <summary>
	/// Starts an event script on the next update (once; not while it runs).
	/// </summary>
	public static void LatentPushEventScript(string scriptName)
	{
		EventManager.Instance.LatentPushEventScript(scriptName);
	}

	/// <summary>
	/// Shows the screen-wide touch box; a tap on it sends UI_CLICK with TOUCH_BOX.
	/// </summary>
	public static void ShowTouchBox()
	{
		if (null != UITutorial.Instance)
			UITutorial.Instance.ShowTouchBox();
	}

	/// <summary>
	/// Whether the account has a leader character (the scenario lines name it).
	/// </summary>
	public static bool HasLeaderCharacter()
	{
		return null != GameManager.instance.playerData.GetLeaderCharacter();
	}

	/// <summary>
	/// Plays a scenario scene of the scenario files, by its file name.
	/// </summary>
	public static void PlayScenario(string scenarioName)
	{
		ScenarioControlMgr.Instance.PlayScenario(scenarioName, false);
	}

	private static BaseModeController CurrentController()
	{
		if (null == GameManager.instance)
			return null;
		return GameManager.instance.currentGameModeController;
	}
}
