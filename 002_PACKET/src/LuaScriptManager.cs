using System;
using System.Collections.Generic;
using MoonSharp.Interpreter;
using LuaTable = MoonSharp.Interpreter.Table;
using UnityEngine;

/// <summary>
/// Runs the game's Lua (MoonSharp, in a sandbox without file or OS access).
///
/// Scripts are text assets under Resources:
/// - "Lua/Main": loaded by Initialize. It defines the named constants as globals (window and UI
///   ids, event values: WINDOW_TEAM_SELECT = 1001, ...), the tuning values read by GetValueInt /
///   GetValueFloat, and optional hooks: OnInitializeUI(name), OnUserLogin(appversion),
///   OnResetTuto(), OnEndTitleScene(), ProcessBackButton() returning true when it used the press.
/// - "Lua/GameState/&lt;name&gt;": a mode's script, run in its own environment that sees the
///   globals; optional functions Load(), Update(), LateUpdate() and Unload().
/// The event triggers' activate and deactivate scripts run through ExecuteString. Scripts reach
/// the game through the global table LuaScriptInterface.
/// </summary>
public class LuaScriptManager
{
	private const string MAIN_SCRIPT_PATH = "Lua/Main";
	private const string GAME_STATE_SCRIPT_PATH = "Lua/GameState/";

	private static LuaScriptManager _instance = null;

	public static LuaScriptManager Instance
	{
		get
		{
			if (null == _instance)
				_instance = new LuaScriptManager();
			return _instance;
		}
	}

	public static bool wasInitialized { get; private set; }

	private Script _script = null;

	// Loaded mode scripts by name, in load order (UpdateAllGameStateScript runs them in that order).
	private readonly List<string> _gameStateOrder = new List<string>();
	private readonly Dictionary<string, LuaTable> _gameStates = new Dictionary<string, LuaTable>();

	/// <summary>
	/// Loads the main script. Once loaded it is kept, unless 'reload' asks for a fresh start (the
	/// mode scripts are then dropped too).
	/// </summary>
	public void Initialize(bool reload = false)
	{
		if (wasInitialized && !reload)
			return;

		UserData.RegisterType(typeof(LuaScriptInterface));

		_script = new Script(CoreModules.Preset_SoftSandbox);
		_script.Options.DebugPrint = message => GLog.Debug.Log("[Lua] " + message);
		_script.Globals["LuaScriptInterface"] = UserData.CreateStatic(typeof(LuaScriptInterface));
		_gameStateOrder.Clear();
		_gameStates.Clear();

		TextAsset main = Resources.Load<TextAsset>(MAIN_SCRIPT_PATH);
		if (null == main)
			GLog.Debug.LogError("LuaScriptManager: main script not found: " + MAIN_SCRIPT_PATH);
		else
			Run(main.text, MAIN_SCRIPT_PATH, null);

		wasInitialized = true;
	}

	/// <summary>
	/// The integer value of a named constant. An unknown name gives -1 (logged unless noError).
	/// </summary>
	public int GetLuaConstValue(string name, bool noError = false)
	{
		DynValue value = GetGlobal(name);
		if (null == value || value.Type != DataType.Number)
		{
			if (!noError)
				GLog.Debug.LogError("LuaScriptManager: no constant " + name);
			return -1;
		}
		return (int)value.Number;
	}

	/// <summary>
	/// A tuning value; 0 when the script does not set it.
	/// </summary>
	public int GetValueInt(string name)
	{
		DynValue value = GetGlobal(name);
		if (null == value || value.Type != DataType.Number)
		{
			GLog.Debug.LogWarning("LuaScriptManager: no value " + name);
			return 0;
		}
		return (int)value.Number;
	}

	public float GetValueFloat(string name)
	{
		DynValue value = GetGlobal(name);
		if (null == value || value.Type != DataType.Number)
		{
			GLog.Debug.LogWarning("LuaScriptManager: no value " + name);
			return 0f;
		}
		return (float)value.Number;
	}

	/// <summary>
	/// Runs a piece of script (an event trigger's action). Errors are logged, not thrown.
	/// </summary>
	public void ExecuteString(string script)
	{
		if (string.IsNullOrEmpty(script))
			return;
		if (!CheckInitialized())
			return;
		Run(script, "ExecuteString", null);
	}

	public void OnInitializeUI(string uiName)
	{
		CallGlobal("OnInitializeUI", uiName);
	}

	public void OnUserLogin(int appversion)
	{
		CallGlobal("OnUserLogin", appversion);
	}

	public void OnResetTuto()
	{
		CallGlobal("OnResetTuto");
	}

	public void OnEndTitleScene()
	{
		CallGlobal("OnEndTitleScene");
	}

	/// <summary>
	/// Lets the scripts take the back button; true when they used it.
	/// </summary>
	public bool ProcessBackButton()
	{
		DynValue result = CallGlobal("ProcessBackButton");
		return null != result && result.CastToBool();
	}

	/// <summary>
	/// Loads a mode's script (once per name) and calls its Load().
	/// </summary>
	public void GameStateScript_Load(string scriptName)
	{
		if (!CheckInitialized() || _gameStates.ContainsKey(scriptName))
			return;

		string path = GAME_STATE_SCRIPT_PATH + scriptName;
		TextAsset asset = Resources.Load<TextAsset>(path);
		if (null == asset)
		{
			GLog.Debug.LogWarning("LuaScriptManager: game state script not found: " + path);
			return;
		}

		// The mode's own names stay in its table; reads fall through to the globals.
		LuaTable env = new LuaTable(_script);
		LuaTable meta = new LuaTable(_script);
		meta["__index"] = _script.Globals;
		env.MetaTable = meta;

		if (!Run(asset.text, path, env))
			return;

		_gameStates[scriptName] = env;
		_gameStateOrder.Add(scriptName);
		CallIn(env, "Load", scriptName);
	}

	public void GameStateScript_CallUpdate(string scriptName)
	{
		LuaTable env;
		if (_gameStates.TryGetValue(scriptName, out env))
			CallIn(env, "Update", scriptName);
	}

	/// <summary>
	/// Calls Unload() of a mode's script and drops it.
	/// </summary>
	public void GameStateScript_Unload(string scriptName)
	{
		LuaTable env;
		if (!_gameStates.TryGetValue(scriptName, out env))
			return;

		CallIn(env, "Unload", scriptName);
		_gameStates.Remove(scriptName);
		_gameStateOrder.Remove(scriptName);
	}

	/// <summary>
	/// Once a frame, after the events of the frame: LateUpdate() of every loaded mode script.
	/// </summary>
	public void UpdateAllGameStateScript()
	{
		string[] names = _gameStateOrder.ToArray();
		for (int i = 0; i < names.Length; i++)
		{
			LuaTable env;
			if (_gameStates.TryGetValue(names[i], out env))
				CallIn(env, "LateUpdate", names[i]);
		}
	}

	private bool CheckInitialized()
	{
		if (null != _script)
			return true;
		GLog.Debug.LogError("LuaScriptManager: used before Initialize");
		return false;
	}

	private DynValue GetGlobal(string name)
	{
		if (null == _script || string.IsNullOrEmpty(name))
			return null;
		DynValue value = _script.Globals.Get(name);
		return value.IsNil() ? null : value;
	}

	private DynValue CallGlobal(string functionName, params object[] args)
	{
		DynValue function = GetGlobal(functionName);
		if (null == function || function.Type != DataType.Function)
			return null;
		return Call(function, functionName, args);
	}

	private void CallIn(LuaTable env, string functionName, string scriptName)
	{
		DynValue function = env.RawGet(functionName);
		if (null == function || function.Type != DataType.Function)
			return;
		Call(function, scriptName + "." + functionName, new object[0]);
	}

	private DynValue Call(DynValue function, string what, object[] args)
	{
		try
		{
			return _script.Call(function, args);
		}
		catch (InterpreterException e)
		{
			GLog.Debug.LogError(string.Format("LuaScriptManager: {0} failed: {1}", what, e.DecoratedMessage ?? e.Message));
			return null;
		}
	}

	private bool Run(string code, string chunkName, LuaTable env)
	{
		try
		{
			_script.DoString(code, env, chunkName);
			return true;
		}
		catch (InterpreterException e)
		{
			GLog.Debug.LogError(string.Format("LuaScriptManager: {0} failed: {1}", chunkName, e.DecoratedMessage ?? e.Message));
			return false;
		}
	}
}
