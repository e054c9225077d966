/*
 * Hosts debug cheats: a singleton component, found in the scene or created on first access and
 * kept across scene loads, that resets the shared CheatSettings and loads the cheat scene UI. Its
 * small commands toggle those settings or call into other game systems.
 */
using System;
using UnityEngine;

public class CheatManager : MonoBehaviour
{
	private static CheatManager _instance;

	public static CheatSettings Settings;

	/// <summary>
	/// An existing CheatManager in the scene is preferred; a new component is added to the
	/// GameManager's object only when none is found.
	/// </summary>
	public static CheatManager Instance
	{
		get
		{
			if (CheatManager._instance == null)
			{
				CheatManager._instance = (UnityEngine.Object.FindObjectOfType(typeof(CheatManager)) as CheatManager);
				if (CheatManager._instance == null)
				{
					CheatManager._instance = GameManager.instance.gameObject.AddComponent<CheatManager>();
				}
			}
			return CheatManager._instance;
		}
	}

	public CheatManager GetInstance()
	{
		return CheatManager.Instance;
	}

	/// <summary>
	/// Settings is a static struct, so Init resets the values every caller reads.
	/// </summary>
	private void Awake()
	{
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		CheatManager.Settings.Init();
	}

	private void Start()
	{
		// Removes the "(Clone)" suffix Unity adds to instantiated objects so the cheat scene keeps
		// its prefab name.
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/CheatScene")) as GameObject;
		gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
	}

	private void Update()
	{
	}

	public bool CanHandleCheatKeyInput()
	{
		// Cheat keys are allowed unless the UI's selected object has a text input, so typing into
		// a field does not trigger cheats.
		return !(UICamera.selectedObject != null) || !(UICamera.selectedObject.GetComponent<UIInput>() != null);
	}

	public bool IsActiveCheatScene()
	{
		return CheatScene.Instance != null && CheatScene.Instance.IsActiveCheatScene();
	}

	private void help()
	{
	}

	/// <summary>
	/// Only positive values change the base time scale; zero, negatives and a missing parameter
	/// (read as 0) are ignored.
	/// </summary>
	private void slomo(CheatParam p)
	{
		float floatParam = p.GetFloatParam(0);
		if (floatParam > 0f)
		{
			TimerManager.instance.baseTimeScale = floatParam;
		}
	}

	private void showdebug()
	{
		CheatManager.Settings.bShowDebug = !CheatManager.Settings.bShowDebug;
		GLog.Debug.Log("Show Debug show=" + CheatManager.Settings.bShowDebug);
	}

	private void showai()
	{
		CheatManager.Settings.bDebugAI = !CheatManager.Settings.bDebugAI;
		GLog.Debug.Log("Show AI=" + CheatManager.Settings.bDebugAI);
	}

	private void printpacket()
	{
	}

	private void bb()
	{
		StaticFunction.ProcessBackButton();
	}

	private void god()
	{
		CheatManager.Settings.bGodMode = !CheatManager.Settings.bGodMode;
	}

	private void setfps(CheatParam p)
	{
		int intParam = p.GetIntParam(0);
		Application.targetFrameRate = intParam;
	}

	private void cleancache()
	{
		Caching.CleanCache();
	}

	private void test1()
	{
		Overlay.instance.ActivateToastMessage("11111111111111111");
	}

	private void test2(CheatParam p)
	{
		QuestManager.instance.StartMissionSuccessSequence();
	}

	private void a1()
	{
		QuestManager.instance.processDarkLairInfo.SaveDarkLairState();
	}

	private void a2()
	{
	}

	private void a3(CheatParam p)
	{
		WindowStage window = WindowManager.instance.GetWindow<WindowStage>();
		window.ShowStage(p.GetIntParam(0));
	}

	private void setlevel(CheatParam p)
	{
		LuaScriptInterface.s_highestCharacterLevel = p.GetIntParam(0);
	}

	private void offsety(CheatParam p)
	{
		UpdatePositionToTarget.yoffset = p.GetFloatParam(0);
	}

	private void l1()
	{
		LuaScriptManager.Instance.GetValueInt("aabbccddee");
	}

	private void l2()
	{
		LuaScriptManager.Instance.GetValueInt("CHAR_SKILL_LEARN");
	}

	private void a99()
	{
		GLog.Debug.LogError(TableManager.instance.GetStringData("DarkLair_Floor_01"));
	}
}
