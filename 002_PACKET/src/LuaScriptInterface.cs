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

	private static BaseModeController CurrentController()
	{
		if (null == GameManager.instance)
			return null;
		return GameManager.instance.currentGameModeController;
	}
}
