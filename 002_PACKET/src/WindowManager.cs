/*
 * Keeps one WindowManager component on the game manager's object. It creates UI windows on demand,
 * mostly from prefabs, and caches them in a pool keyed by the name of their prefab-path enum
 * value. Main windows are shown one at a time. GotoWindow replaces the current window and empties
 * the back stack, PushWindow pauses the current window and keeps it at the front of a list used as
 * a stack, and PopWindow brings that front entry back. Each switch runs the window's enter, exit,
 * pause or resume hook, toggles its active state, fires event-manager events, and may start an
 * asynchronous pool clear when memory is low. The class also tracks named scene UI objects, routes
 * the hardware back button, parks some windows across level loads, and holds localized atlas and
 * material assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reached through the static instance property, which attaches this component lazily; all pool,
/// stack and current-window state lives on that one instance.
/// </summary>
public class WindowManager : MonoBehaviour
{
    /// <summary>
    /// Pairs a landscape and a portrait object under one name key, and either may be null.
    /// GetCurrentSceneUIObject returns only the landscape object, so the portrait reference only
    /// affects when UnregisterSceneUIObject drops the entry.
    /// </summary>
    public class RegDataSceneUIObject
    {
        public UnityEngine.GameObject m_ObjLandscape;
        public UnityEngine.GameObject m_ObjPortrait;
        public GameObject GetCurrentSceneUIObject()
        {
            return m_ObjLandscape;
        }
    }

    /// <summary>
    /// Prefix put in front of the slash-converted enum name to form the resource path passed to
    /// jRes.LoadData_UI.
    /// </summary>
    private const string WINDOW_PREFAB_PATH = "UI/";
	private static WindowManager _instance;
	private GameObject _windowParent; 
	
    /// <summary>
    /// Back stack of paused main windows, newest at index 0. PushWindow inserts the previous
    /// current window here, PopWindow takes index 0 back out, and GotoWindow clears it.
    /// </summary>
    private List<BaseWindow> _windowCollection = new List<BaseWindow>();
	/// <summary>
	/// Pool of created windows keyed by GetWindowPrefabPath. CreateWindow refuses a key that is
	/// already present, so it builds at most one instance per key.
	/// </summary>
	private Dictionary<string, BaseWindow> _windows = new Dictionary<string, BaseWindow>();
	/// <summary>
	/// Holds windows taken out of the pool by KeepDontDestroyWindow until RestoreDontDestroyWindow
	/// puts them back.
	/// </summary>
	private Dictionary<string, BaseWindow> _windows_backup = new Dictionary<string, BaseWindow>();
    private BaseWindow m_CurrentWindow;
    public bool m_ShowDebug = false;
    /// <summary>
    /// Set by SaveLastMainWindowID; RestoreLastMainWindow reads it and then resets it to MW_NONE.
    /// </summary>
    private E_MAIN_WINDOW_ID m_LastMainWindowID = E_MAIN_WINDOW_ID.MW_NONE;

    private Dictionary<string, RegDataSceneUIObject> m_SceneUIObjects = new Dictionary<string, RegDataSceneUIObject>();

    /// <summary>
    /// These four ids are read from Lua constants the first time the id overload of
    /// RegisterNewSceneUIObject runs, with a HUD_VILLAGE value of 0 meaning they have not been read
    /// yet.
    /// </summary>
    private static int HUD_VILLAGE = 0;
    private static int HUD_MISSION = 0;
    private static int HUD_GUILD_ROOM = 0;
    private static int HUD_SALON = 0;

    /// <summary>
    /// Window types destroyed by pool clears, kept across clears until a clear decides to unload
    /// assets; their count and contents feed that decision.
    /// </summary>
    private List<System.Type> m_deletedWindowType = new List<Type>();
    /// <summary>
    /// Set while a ClearWindowPoolAsync coroutine runs so that ClearWindowPool never starts a
    /// second one.
    /// </summary>
    private bool m_isClearingPool = false;
    /// <summary>
    /// Counts pool clears that reach the UI-bundle unload check at home; the UI bundles are
    /// unloaded on every second one.
    /// </summary>
    private int m_countUIBundle = 0;

    /// <summary>
    /// These three flags mark bundle groups as in use; ClearWindowPoolAsync resets each one to
    /// false once it unloads that group.
    /// </summary>
    public bool usedCharacterBundle { get; set; }
    public bool usedIconBundle { get; set; }
    public bool usedUIBundle { get; set; }

    /// <summary>
    /// Maps a resource name key to an atlas or material object, filled by LoadLocalizedAssets.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> m_LocalizedAssets = new Dictionary<string, UnityEngine.Object>();

	/// <summary>
	/// Creates the component and the window parent on first access, and keeps returning null while
	/// GameManager.instance is null.
	/// </summary>
	public static WindowManager instance	{
		get	{			
			// Create a WindowManager object if it doesn't exist.
			if (_instance == null && GameManager.instance != null)	{
				_instance = GameManager.instance.gameObject.AddComponent<WindowManager>();
				_instance._windowParent = GameManager.instance.CreateWindowListObj();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Rebuilds the parent through GameManager whenever the stored object is missing, including
	/// after Unity destroyed it, so callers get a fresh parent instead of null.
	/// </summary>
	public GameObject windowParent	{
		get	{
			if (_windowParent == null && GameManager.instance != null)	{
				_windowParent = GameManager.instance.CreateWindowListObj();
			}
			
			return _windowParent;
		}
	}

    public E_MAIN_WINDOW_ID LastMainWindowID
    {
        get { return m_LastMainWindowID; }
    }

	public void Initialize()	{
	}

    /// <summary>
    /// Returns the enum name unchanged, for example M4_UI__WindowUI__Home. That string is the pool
    /// key, and CreateWindow turns its "__" separators into "/" to build the resource path.
    /// </summary>
    private string GetWindowPrefabPath(WindowPrefabPath type)
    {
        string typeName = type.ToString();
        return typeName;
    }

    /// <summary>
    /// Switches to destWindow without keeping a way back. Does nothing if destWindow is already
    /// current.
    /// </summary>
    private void GotoWindow(BaseWindow destWindow)
    {
        if (destWindow == m_CurrentWindow)
        {
            return;
        }

        if (m_ShowDebug)
        {
            GLog.Debug.LogError("GotoWindow, dest=" + destWindow + ", current=" + m_CurrentWindow);
        }

        // Read before m_CurrentWindow changes, so the entering window receives the id of the main
        // window it is replacing.
        E_MAIN_WINDOW_ID currentID = GetCurrentMainWindowID();
        StaticFunction.SetMainMenuButtonGroup(true);

        if (m_CurrentWindow != null)
        {
            // The exit hook runs while the old window is still active; it is deactivated next, and
            // then the exit event fires.
            m_CurrentWindow.OnExitWindow();
            SetWindowActive(m_CurrentWindow, false);
            PostExitWindow(m_CurrentWindow);
        }

        m_CurrentWindow = destWindow;
        m_CurrentWindow.OnEnterWindow(currentID);
        SetWindowActive(m_CurrentWindow, true);
        PostEnterWindow(m_CurrentWindow);

        // After a goto the back stack is empty, so PopWindow returns false until something is
        // pushed again.
        if (_windowCollection.Count > 0)
        {
            _windowCollection.Clear();
        }
        
        if (VillageHud.instance != null)
        {
            VillageHud.instance.UpdateHomeUI(IsHome());
        }

        // Clears the pool only under low memory and only with no loading screen up; see
        // ShouldClearWindowPoolOnExit.
        TryClearWindowPool();
    }

    /// <summary>
    /// Like GotoWindow, except the old window is paused rather than exited and is kept at index 0
    /// of the back stack so PopWindow can resume it.
    /// </summary>
    private void PushWindow(BaseWindow destWindow)
    {
        if (m_CurrentWindow == destWindow)
        {
            return;
        }

        if (m_ShowDebug)
        {
            GLog.Debug.LogError("PushWindow, dest=" + destWindow + ", current=" + m_CurrentWindow);
        }

        E_MAIN_WINDOW_ID currentID = GetCurrentMainWindowID();
        StaticFunction.SetMainMenuButtonGroup(true);

        // 현재 Active Windows를 Deactivate 시키고 
        // 새로운 Window를 Activate 시킨다.
        if (m_CurrentWindow != null)
        {
            m_CurrentWindow.OnPauseWindow();
            SetWindowActive(m_CurrentWindow, false);
            // Inserting at index 0 keeps the most recently paused window at the front, which is
            // where PopWindow and OptimizeMainMenuStack look.
            _windowCollection.Insert(0, m_CurrentWindow);
            PostPauseWindow(m_CurrentWindow);
        }

        m_CurrentWindow = destWindow;
        m_CurrentWindow.OnEnterWindow(currentID);
        SetWindowActive(m_CurrentWindow, true);
        PostEnterWindow(m_CurrentWindow);

        // Runs after the new window is current, because the trimming compares the stack against
        // m_CurrentWindow's id and group.
        OptimizeMainMenuStack();

        if (VillageHud.instance != null)
        {
            VillageHud.instance.UpdateHomeUI(IsHome());
        }

        TryClearWindowPool();
    }

	/// <summary>
	/// Returns false with only a log entry when the stack is empty, leaving the current window
	/// untouched. Unlike entering, the restored window is activated before its resume hook runs.
	/// </summary>
	public bool PopWindow()	{
		if(_windowCollection.Count == 0)
        {
            GLog.Debug.Log("ERROR in PopWindow. Couldn't pop. stack is empty!");
			return false;
        }

        // Captured before the switch and passed to OnResumeWindow as the id of the window being
        // left.
        E_MAIN_WINDOW_ID currentID = GetCurrentMainWindowID();
        BaseWindow currentWin = m_CurrentWindow;
        // 현재 Active한 Window를 걷어내고, 스택에서 최상단에 있느 windw를 Activate 시킨다.
        if (currentWin != null)
        {
            currentWin.OnExitWindow();
            SetWindowActive(currentWin, false);
            PostExitWindow(currentWin);
        }

        // The front entry is the window paused most recently, so pops undo pushes in reverse
        // order.
        m_CurrentWindow = _windowCollection[0];
        _windowCollection.RemoveAt(0);
        SetWindowActive(m_CurrentWindow, true);
        m_CurrentWindow.OnResumeWindow(currentID);
        // Resume goes through ProcessEvent_EnterWindow, so event listeners see a resumed window as
        // an enter.
        PostResumeWindow(m_CurrentWindow);

        if (m_ShowDebug)
        {
            GLog.Debug.LogError("PopWindow, new=" + m_CurrentWindow + ", old=" + currentWin);
        }

        TryClearWindowPool();

        return true;
	}

    /// <summary>
    /// Finds the prefab enum through the WindowPrefabAttribute on T, inherited attributes included,
    /// and returns null when T has none or when the pooled window is not a T.
    /// </summary>
    public T PushWindow<T>() where T:BaseWindow
    {
        object[] attributes = typeof(T).GetCustomAttributes(typeof(WindowPrefabAttribute), true);
        if (attributes.Length > 0)
        {
            WindowPrefabAttribute prefabAttr = (WindowPrefabAttribute)attributes[0];
            return PushWindow(prefabAttr.typeName, null) as T;
        }

        return null;
    }

    /// <summary>
    /// Takes the window from the pool or creates it. A window that is not a main window is still
    /// returned, but it is neither activated nor pushed; only an error is logged.
    /// </summary>
    private BaseWindow PushWindow(WindowPrefabPath type, object argument)
    {
        BaseWindow result;
        string windowPath = GetWindowPrefabPath(type);
        if (!_windows.TryGetValue(windowPath, out result))
        {
            result = CreateWindow(type, argument);
        }

        if (result.IsMainWindow())
        {
            PushWindow(result);
        }
        else
        {
            GLog.Debug.LogError(string.Format("Don't push a window which is not a MainWindow. window={0}", result));
        }

        return result;
    }

    /// <summary>
    /// Only forgets references: the pooled GameObjects are not destroyed, and _windows_backup and
    /// the scene UI objects are left as they are.
    /// </summary>
    public void ClearAll()
	{
		_windowCollection.Clear();
		_windows.Clear();
        m_CurrentWindow = null;
        ClearLocalizedAssets();
	}

    /// <summary>
    /// Builds a window, parents it under windowParent and adds it to the pool. If the key is
    /// already pooled, TryGetValue has filled win with that instance, so the existing window is
    /// returned after the error is logged.
    /// </summary>
    private BaseWindow CreateWindow(WindowPrefabPath type, object argument)
	{
		BaseWindow win = null;
			
        string windowPath = GetWindowPrefabPath(type);
		// 같은 윈도우가 존재하지 않을 때만 생성한다.
		if(!_windows.TryGetValue(windowPath, out win))
		{
            GameObject obj = null;
            // 윈도우 프리팹 생성

            // 원래 윈도우 프리팹이 이런 식으로 더미일 경우가 발생할수록 WindowMananger에서 처리하지 않는 쪽으로 생각해보는게 좋겠다.
            if (type == WindowPrefabPath.M4_UI__WindowUI__Home)
            {
                System.Type windowHomeType = typeof(WindowHome);
                if (GameManager.instance.currentGameMode != GameManager.GameMode.VILLAGE)
                    windowHomeType = typeof(WindowDummyHome);

                obj = new GameObject("WindowHome", windowHomeType);
                obj.transform.parent = windowParent.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
            }
            else if (type == WindowPrefabPath.M4_UI__WindowUI__WindowChangeMainCharacter)
            {
                obj = new GameObject("WindowChangeMainCharacter", typeof(WindowChangeMainCharacter));
                obj.transform.parent = windowParent.transform;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = Vector3.zero;
            }
            else
            {

                // Example: windowPath M4_UI__WindowUI__Home becomes "UI/M4_UI/WindowUI/Home".
                string strFilePath = WINDOW_PREFAB_PATH + windowPath.ToString().Replace("__", "/");

                GameObject prefab = jRes.LoadData_UI<GameObject>(strFilePath);

                // Second attempt, with a path built from the enum's own name.
                if (prefab == null)
                {
                    strFilePath = WINDOW_PREFAB_PATH + type.ToString().Replace("__", "/");
                    prefab = jRes.LoadData_UI<GameObject>(strFilePath);
                }

                if (prefab == null)
                    GLog.Debug.LogError("Can't create the window. The window prefab is NULL. Path = " + strFilePath);

                // AddChild instantiates the prefab under windowParent, and the clone is then
                // renamed to the prefab's name.
                obj = NGUITools.AddChild(windowParent, prefab);
                obj.name = prefab.name;
            }

            // The root object must carry a BaseWindow component. It is pooled before the TopButton
            // and background setup below.
            win = obj.GetComponent<BaseWindow>();

            _windows.Add(windowPath, win);

            Transform topButton;
            // Windows that manage their own top button keep it as authored; for the rest, a child
            // named "TopButton" starts hidden.
            if (!win.ShouldUseCustomTopButton())
            {
                // TopButton GameObject가 존재한다면 일단 끄고, 각 윈도우에서 적당한 타이밍에 켠다.
                topButton = obj.transform.Find("TopButton");
                if (topButton != null)
                {
                    topButton.gameObject.SetActive(false);
                }
            }
            
            // Both capitalisations of the child name are tried. Only a UITexture on that child is
            // resized through SetBackgroundSize.
            Transform bgTransform = win.transform.Find("Background");
            if (null == bgTransform)
            	bgTransform = win.transform.Find("BackGround");
            if (null != bgTransform)
            {    
                UITexture texture = bgTransform.GetComponent<UITexture>();
                if (null != texture)
                {
                    StaticFunction.SetBackgroundSize(texture);
                }
            }
		}
		else
		{
            GLog.Debug.LogError(string.Format("Create Window Error: window of type = {0} already exist !", type.ToString()));
		}
		
		return win;
	}

	/// <summary>
	/// Returns the pooled window, creating it if needed, without activating, pushing or firing any
	/// event, so callers can prepare a window before showing it.
	/// </summary>
	public T GetWindow<T>() where T : BaseWindow
	{
        object[] attributes = typeof(T).GetCustomAttributes(typeof(WindowPrefabAttribute), true);
        if (attributes.Length > 0)
        {
            WindowPrefabAttribute prefabAttr = (WindowPrefabAttribute)attributes[0];
            BaseWindow window = null;
            string windowName = GetWindowPrefabPath(prefabAttr.typeName);
            if (windowName.CompareTo(prefabAttr.typeName.ToString()) != 0)
            {
                _windows.TryGetValue(prefabAttr.typeName.ToString(), out window);
                if (window != null)
                {
                    window.SetWindowActive(false);
                }
            }

            // Creates the window only when no pooled instance exists for this key.
            if (!_windows.TryGetValue(windowName, out window))
            {
                window = CreateWindow(prefabAttr.typeName, null);
            }
            
            return window as T;
        }

        return null;
	}
    
    /// <summary>
    /// Main windows go through GotoWindow and clear the back stack. Any other window is only
    /// activated on top of the current one: m_CurrentWindow is unchanged and no enter event fires.
    /// </summary>
    public T GotoWindow<T>() where T:BaseWindow
    {
        object[] attributes = typeof(T).GetCustomAttributes(typeof(WindowPrefabAttribute), true);
        if (attributes.Length > 0)
        {
            WindowPrefabAttribute prefabAttr = (WindowPrefabAttribute)attributes[0];
            BaseWindow window = null;
            string windowName = GetWindowPrefabPath(prefabAttr.typeName);
            if (!_windows.TryGetValue(windowName, out window))
            {
                window = CreateWindow(prefabAttr.typeName, null);
            }

            if (window.IsMainWindow())
            {
                GotoWindow(window);
            }
            else
            {
                SetWindowActive(window, true);
            }
            
            return window as T;
        }
        
        return null;
    }

    /// <summary>
    /// Pool lookup only: it never creates a window, and it returns null when the window is not
    /// pooled or is not a T.
    /// </summary>
    public T PeekWindow<T>() where T : BaseWindow
    {
        // 클래스의 postfix를 통해 final prefab path를 만든다.
        object[] attributes = typeof(T).GetCustomAttributes(typeof(WindowPrefabAttribute), true);
        if (attributes.Length > 0)
        {
            WindowPrefabAttribute prefabAttr = (WindowPrefabAttribute)attributes[0];
            BaseWindow window = null;
            string windowName = GetWindowPrefabPath(prefabAttr.typeName);
            if (_windows.TryGetValue(windowName, out window))
            {
                return window as T;
            }
        }

        return null;
    }

    /// <summary>
    /// Drops the pool entry only. The GameObject, the back stack and m_CurrentWindow are untouched,
    /// and a later GetWindow for T builds a second instance.
    /// </summary>
    public void RemoveWindow<T>() where T:BaseWindow
    {
        // 클래스의 postfix를 통해 final prefab path를 만든다.
        object[] attributes = typeof(T).GetCustomAttributes(typeof(WindowPrefabAttribute), true);
        if (attributes.Length > 0)
        {
            WindowPrefabAttribute prefabAttr = (WindowPrefabAttribute)attributes[0];
            string windowName = GetWindowPrefabPath(prefabAttr.typeName);
            if (_windows.ContainsKey(windowName))
            {
                _windows.Remove(windowName);
            }
        }
    }

    /// <summary>
    /// Reads the field rather than the windowParent property, so it returns 0 instead of creating a
    /// parent, and counts only direct children that are active themselves and carry a main-window
    /// component.
    /// </summary>
    public int GetActiveMainWindowCount()
    {
        int cnt = 0;
        if (_windowParent != null)
        {
            Transform parentTransform = _windowParent.transform;
            for (int i = 0; i < parentTransform.childCount; ++i )
            {
                Transform child = parentTransform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    BaseWindow window = child.GetComponent<BaseWindow>();
                    if (window != null && window.IsMainWindow())
                    {
                        ++cnt;
                    }
                }
            }
        }
        return cnt;
    }

    /// <summary>
    /// Checks activeSelf, not activeInHierarchy, so a window under an inactive parent still counts
    /// as active here.
    /// </summary>
    private void SetWindowActive(BaseWindow win, bool state)
    {
        if (win.gameObject.activeSelf == state)
        {
            return;
        }

        win.gameObject.SetActive(state);
    }

    /// <summary>
    /// Returns false for a window that was never created, because PeekWindow does not build one.
    /// </summary>
    public bool IsActiveWindow<T>() where T : BaseWindow
	{
        T win = this.PeekWindow<T>();
        return win != null && win.IsWindowActive();
	}
#region BACK_BUTTON
    /// <summary>
    /// 하드웨어 백버튼을 눌렀을 때의 처리를 담당
    /// 현재 활성화 되어 있는 윈도우가 리스트에 없을 경우 : 하단 if문에 타입 체크로 추가해주고, 해당 타입에 맞게 캐스팅해서 OnClickedBackButton() 호출
    /// 일반적인 상황 : 현재 윈도우에서 OnBackButtonClicked() 함수를 재정의 해주면 처리가능. 정식 변수로 제작시 OnClickedBackButton()으로 쓰면 될 듯.
    /// There is something weird with the window Back. if you modify here, plz keep in mind that 'there is some weird part to check back button (E_CheckBackButton.NONE)'
    /// </summary>
    public void ProcessBackButton()
    {
        // Overlay windows are checked in a fixed priority order, and the first active one alone
        // handles the press. Each branch first confirms the window is active, so the GetWindow
        // call there finds the pooled instance instead of creating one.
        if (this.IsActiveWindow<WindowReward>())
        {
            this.GetWindow<WindowReward>().OnClickBackButton();
        }
        else if (this.IsActiveWindow<WindowRewardOne>())
        {
            this.GetWindow<WindowRewardOne>().OnClickBackButton();
        }
        else if (this.IsActiveWindow<WindowAdvanced>())
        {
            this.GetWindow<WindowAdvanced>().OnClickBackButton();
        }
        else if (this.IsActiveWindow<WindowChangeAccountName>())
        {
            this.GetWindow<WindowChangeAccountName>().OnClickBackButton();
        }
        else if (null != instance.PeekWindow<WindowChat>() && instance.PeekWindow<WindowChat>().IsWindowActive())
        {
            instance.PeekWindow<WindowChat>().HideWindowChat();
        }
        else if (this.IsActiveWindow<WindowDownload>())
        {
            this.GetWindow<WindowDownload>().OnClickButtonClose();
        }
        else if (this.IsActiveWindow<WindowScreenShot>())
        {
            this.GetWindow<WindowScreenShot>().OnClickBackButton();
        }
        else if (this.IsActiveWindow<WindowLevelUpPackage>())
        {
            this.GetWindow<WindowLevelUpPackage>().OnClickBackButton();
        }
        else if (this.IsActiveWindow<WindowLoginPackage>())
        {
            this.GetWindow<WindowLoginPackage>().OnClickBackButton();
        }
        else if (this.IsActiveWindow<WindowCashShop>())
        {
            this.GetWindow<WindowCashShop>().OnClickBackButton();
        }
        else if (this.IsActiveWindow<WindowUserInfo>())
        {
            instance.GetWindow<WindowUserInfo>().OnBack();
        }

        else if ( PopupManager.instance.IsActiveWindowMergedWaitingRoom() )
        {
            PopupManager.instance.windowMergedWaitingRoom.OnClickBackButton();
        }
        else
        {
            // Fallback: the current window handles the press. bIsHome is read before the handler
            // runs, so it reflects the screen the press came from.
            if (this.m_CurrentWindow != null)
            {
                bool bIsHome = instance.IsHome();
                this.m_CurrentWindow.OnClickBackButton();
                // In salon mode, a press handled away from home stops here and is not passed on to
                // the game-mode controller.
                if (GameManager.instance.currentGameMode == GameManager.GameMode.SALON
                    && bIsHome == false)
                {
                    return;
                }
            }
            
            // BaseWindow에 잡히지 않는 케이스를 처리한다.
            // 여기서 처리할지를 윈도우 계열에서 처리해줄지 잘 모르겠지만  집 관련 된 사항이라 여기서 처리해줌
            if (GameManager.instance.currentGameModeController != null)
            {
                // Otherwise the game-mode controller also receives the press, even when the
                // current window has already handled it.
                GameManager.instance.currentGameModeController.OnBackButton();
            }
        }
    }
#endregion BACK_BUTTON

    public void GotoHome()
    {
        // Uses WindowHome's attribute; CreateWindow decides between WindowHome and WindowDummyHome
        // by game mode when the window is first built.
        this.GotoWindow<WindowHome>();

    }

    /// <summary>
    /// True only when the current window is WindowHome or WindowDummyHome, and false when there is
    /// no current window.
    /// </summary>
    public bool IsHome()
    {
        if (m_CurrentWindow != null)
        {
            if (m_CurrentWindow is WindowHome || m_CurrentWindow is WindowDummyHome)
                return true;
        }

        return false;
    }

    public void SaveLastMainWindowID(E_MAIN_WINDOW_ID targetID)
    {
        m_LastMainWindowID = targetID;
    }

    public E_MAIN_WINDOW_ID GetLastMainWindowID()
    {
        return m_LastMainWindowID;
    }

    /// <summary>
    /// For any saved id other than MW_NONE it resets the id and returns true, including for ids the
    /// switch handles with no action. Each SetRestoreLast call is made before its window is opened.
    /// </summary>
    public bool RestoreLastMainWindow()
    {
        if (E_MAIN_WINDOW_ID.MW_NONE != m_LastMainWindowID)
        {
            switch (m_LastMainWindowID)
            {
                // The normal quest window is pushed instead of opened with goto, so the window
                // shown now stays on the back stack.
                case E_MAIN_WINDOW_ID.MW_NORMAL_QUEST:
                    QuestDialog.SetRestoreLast();
                    PushWindow<QuestDialog>();
                    break;

                case E_MAIN_WINDOW_ID.MW_WEEKLY_QUEST:
                    WindowWeeklyQuest.SetRestoreLast();
                    GotoWindow<WindowWeeklyQuest>();
                    break;

                case E_MAIN_WINDOW_ID.MW_CHALLENGE_MENU:
                    WindowChallenge.SetRestoreLast();
                    WindowChallenge win = GotoWindow<WindowChallenge>();
                    break;

                case E_MAIN_WINDOW_ID.MW_NEST_QUEST:
                    WindowNestQuest.SetRestoreLast();
                    GotoWindow<WindowNestQuest>();
                    break;

                case E_MAIN_WINDOW_ID.MW_EVENT_QUEST:
                    WindowEventQuest.SetRestoreLast();
                    GotoWindow<WindowEventQuest>();
                    break;
                case E_MAIN_WINDOW_ID.MW_DARK_LAIR:
                    break;
                case E_MAIN_WINDOW_ID.MW_DARK_LAIR_MISSION:
                    WindowDarkLairMission.SetRestoreLast();
                    GotoWindow<WindowDarkLairMission>();
                    break;
                case E_MAIN_WINDOW_ID.MW_PROMOTE_QUEST:
                    PromoteQuestDialog.SetRestoreLast();
                    GotoWindow<PromoteQuestDialog>();
                    break;
                case E_MAIN_WINDOW_ID.MW_NORMAL_QUEST_STAGE:
                    WindowStage.SetRestoreLast();
                    GotoWindow<WindowStage>();
                    break;
                case E_MAIN_WINDOW_ID.MW_NORMAL_QUEST_WORLD:
                    GotoWindow<WindowWorldMap>();
                    break;
                case E_MAIN_WINDOW_ID.MW_CHARACTER_MENU:
                    GotoWindow<WindowCharacterMenu>();
                    break;
                case E_MAIN_WINDOW_ID.MW_COLOSSEUM:
                    {
                        // The colosseum opens through UIHelper. The static fields and the village
                        // controller callback then set how the loading scene is removed, with 2 as
                        // the initial wait count.
                        UIHelper.instance.PushColosseumWindow(false);
                    
                        WindowColosseum.needToRemoveLoadingScene = true;
                        WindowColosseum.waitCountToRemoveLoadingScene = 2;

                        GameManager.instance.villageController.SetDontRemoveLoadingSceneOnBegin(WindowColosseum.OnBeginVillage);
                    }
                    break;
            }

            m_LastMainWindowID = E_MAIN_WINDOW_ID.MW_NONE;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the runtime type of the current window, whether or not it is a main window, and null
    /// when none is shown.
    /// </summary>
    public System.Type GetCurrentMainWindowType()
    {
        if( m_CurrentWindow != null )
        {
            return m_CurrentWindow.GetType();
        }

        return null;
    }

    public BaseMainWindow GetCurrentMainWindow()
    {
        return m_CurrentWindow as BaseMainWindow;
    }

    /// <summary>
    /// MW_NONE stands for no current window and also for a current window that is not a
    /// BaseMainWindow.
    /// </summary>
    public E_MAIN_WINDOW_ID GetCurrentMainWindowID()
    {
        BaseMainWindow currentMainWindow = m_CurrentWindow as BaseMainWindow;
        if (currentMainWindow != null)
        {
            return currentMainWindow.GetMainWindowID();
        }

        return E_MAIN_WINDOW_ID.MW_NONE;
    }

    /// <summary>
    /// Scans the pool and returns the first main window with this id in dictionary order, or null;
    /// nothing is created.
    /// </summary>
    public BaseMainWindow GetMainWindowInPool(E_MAIN_WINDOW_ID windowID)
    {
        foreach (var pair in _windows)
        {
            BaseMainWindow window = pair.Value as BaseMainWindow;
            if (window != null && window.GetMainWindowID() == windowID)
            {
                return window;
            }
        }

        return null;
    }

    /// <summary>
    /// Windows whose tutorial name is "NONE" are skipped. Other names are turned into numbers
    /// through Lua constants and compared with the given value.
    /// </summary>
    public BaseWindow GetWindowInPoolByTutorialWindowNameID(int windowNameValue)
    {
        foreach (var pair in _windows)
        {
            BaseWindow window = pair.Value;
            if (window.GetTutorialWindowName() != "NONE")
            {
                int nameValue = LuaScriptManager.Instance.GetLuaConstValue(window.GetTutorialWindowName(), false);
                if (nameValue == windowNameValue)
                {
                    return window;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Trims the back stack after a push. Case one example: with A current, pushing B gives stack
    /// [A]; pushing A again gives current A and stack [B, A]. Since the window at index 1 has the
    /// same id as the current one, both entries are removed and the stack becomes empty. Case two
    /// runs only when the current group is not NONE.
    /// </summary>
    private void OptimizeMainMenuStack()
    {
        BaseMainWindow currentMainWindow = m_CurrentWindow as BaseMainWindow;
        if (currentMainWindow != null)
        {
            E_MAIN_WINDOW_GROUP group = currentMainWindow.GetMainWindowGroup();

            // RemoveRange config : If you revive some window on 2nd or 3rd, you should check carefully. this process can affect to revive
            if (_windowCollection.Count >= 2)
            {
                // The first case compares only with index 1, the window shown before the one just
                // paused.
                BaseMainWindow preWindow = _windowCollection[1] as BaseMainWindow;
                if (preWindow != null)
                {
                    if (currentMainWindow.GetMainWindowID() == preWindow.GetMainWindowID())
                    {
                        GLog.Debug.Log("## remove two items in stack because you went to the menu which is same as previous one. removing:" + _windowCollection[0] + "," + _windowCollection[1]);
                        _windowCollection.RemoveRange(0, 2);
                        return;
                    }
                }
            }

            if (_windowCollection.Count >= 2)
            {
                if (group != E_MAIN_WINDOW_GROUP.NONE)
                {
                    // Example for current group G with stack [x(G), y(H), z(G), w(K)]: y at index
                    // 1 is the first entry in another group, so the scan from index 2 removes z
                    // and leaves [x, y, w]. Entries that are not BaseMainWindow are skipped by the
                    // search and never removed.
                    int firstIndex = -1;
                    // find out the diff
                    for (int i=0;i<_windowCollection.Count;++i)
                    {
                        BaseMainWindow currentWindow = _windowCollection[i] as BaseMainWindow;
                        if (currentWindow != null)
                        {
                            if (currentWindow.GetMainWindowGroup() != group)
                            {
                                firstIndex = i;
                                break;
                            }
                        }
                    }

                    if (firstIndex >= 0)
                    {
                        int i = firstIndex + 1;
                        while (i < _windowCollection.Count)
                        {
                            BaseMainWindow currentWindow = _windowCollection[i] as BaseMainWindow;
                            if (currentWindow != null && currentWindow.GetMainWindowGroup() == group)
                            {
                                // invalidate current menu window because new window will be added another new window
                                GLog.Debug.Log(string.Format("### optimize stack, removing {0} : {1} ", i, currentWindow));
                                // i is not advanced after RemoveAt because the next entry moves
                                // into slot i.
                                _windowCollection.RemoveAt(i);
                            }
                            else
                            { 
                                i++;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Nothing happens when uiObj or the child at transformPath is missing. An existing
    /// SceneUIObject component is reused: if it is already registered under the same key the call
    /// returns, otherwise the old registration is removed and it is registered again under the new
    /// key. bErrorLog reaches RegisterUIObject inverted.
    /// </summary>
    public void RegisterNewSceneUIObject(GameObject uiObj, string NameKey, string transformPath = null, bool bErrorLog = true)
    {
        if (uiObj != null)
        {
            Transform uiTransform = uiObj.transform;

            if (!string.IsNullOrEmpty(transformPath))
            {
                uiTransform = uiObj.transform.Find(transformPath);                
            }

            if (uiTransform != null)
            {
                SceneUIObject uiSceneObj = uiTransform.GetComponent<SceneUIObject>();
                if (uiSceneObj != null)
                {
                    // 이미 등록되어 있으면 아무일 하지 않음
                    if (uiSceneObj.isRegistered && uiSceneObj.m_NameKey == NameKey)
                        return;
                    uiSceneObj.UnregisterUIObject();
                }
                else
                {
                    uiSceneObj = uiTransform.gameObject.AddComponent<SceneUIObject>();
                }

                uiSceneObj.Initialize(NameKey);
                uiSceneObj.RegisterUIObject(!bErrorLog);
            }
        }
    }

    /// <summary>
    /// Resolves the integer id in order: one of the four HUD constants, then a pooled window whose
    /// tutorial name matches, then a pooled main window whose enum id equals the number. Windows
    /// are never created here, so an unknown id registers nothing.
    /// </summary>
    public void RegisterNewSceneUIObject(string NameKey, int UIObjectID, string transformPath)
    {
        if (HUD_VILLAGE == 0)
        {
            HUD_VILLAGE = LuaScriptManager.Instance.GetLuaConstValue("HUD_VILLAGE", false);
            HUD_MISSION = LuaScriptManager.Instance.GetLuaConstValue("HUD_MISSION", false);
            HUD_GUILD_ROOM = LuaScriptManager.Instance.GetLuaConstValue("HUD_GUILD_ROOM", false);
            HUD_SALON = LuaScriptManager.Instance.GetLuaConstValue("HUD_SALON", false);
        }

        GameObject uiObj = null;
        if (UIObjectID == HUD_VILLAGE)
        {
            uiObj = VillageHud.instance.gameObject;
        }
        else if (UIObjectID == HUD_MISSION)
        {
            uiObj = MissionClearQuestHud.instance.gameObject;
        }
        else if (UIObjectID == HUD_GUILD_ROOM)
        {
            uiObj = GuildRoomHud.instance.gameObject;
        }
        else if (UIObjectID == HUD_SALON)
        {
            uiObj = SalonHud.instance.gameObject;
        }

        if (uiObj == null)
        {
            BaseWindow inPoolWin = GetWindowInPoolByTutorialWindowNameID(UIObjectID);
            if (inPoolWin != null)
            {
                uiObj = inPoolWin.gameObject;
            }
        }

        // Check Main Window
        if (uiObj == null)
        {
            // The same integer is read as a main-window id when nothing else matched.
            E_MAIN_WINDOW_ID winID = (E_MAIN_WINDOW_ID)UIObjectID;
            BaseMainWindow mainWindow = GetMainWindowInPool(winID);
            if ( mainWindow != null)
            {
                uiObj = mainWindow.gameObject;
            }
        }

        if (uiObj != null)
        {
            RegisterNewSceneUIObject(uiObj, NameKey, transformPath, true);
        }
    }

    /// <summary>
    /// Merges into any entry already under this key. A null argument leaves the stored reference as
    /// it was, so the landscape and portrait objects can be registered in separate calls.
    /// </summary>
    public void RegisterSceneUIObject(string NameKey, GameObject objLandscape, GameObject objPortrait)
    {
        if (!m_SceneUIObjects.ContainsKey(NameKey))
        {
            RegDataSceneUIObject newData = new RegDataSceneUIObject();
            if (objLandscape != null)
            {
                newData.m_ObjLandscape = objLandscape;
            }

            if (objPortrait != null)
            {
                newData.m_ObjPortrait = objPortrait;
            }

            m_SceneUIObjects.Add(NameKey, newData);
        }
        else
        {
            RegDataSceneUIObject oldData = m_SceneUIObjects[NameKey];
            if (objLandscape != null)
            {
                oldData.m_ObjLandscape = objLandscape;
            }

            if (objPortrait != null)
            {
                oldData.m_ObjPortrait = objPortrait;
            }
        }
    }

    /// <summary>
    /// Each slot is cleared only when it equals the given object, and the key is dropped once both
    /// slots are null. Example: after registering (L, P), unregistering (L, null) clears only L and
    /// keeps the key; a later (null, P) clears P and removes the key.
    /// </summary>
    public void UnregisterSceneUIObject(string NameKey, GameObject objLandscape, GameObject objPortrait)
    {
        if (m_SceneUIObjects.ContainsKey(NameKey))
        {
            RegDataSceneUIObject oldData = m_SceneUIObjects[NameKey];
            if (oldData.m_ObjLandscape == objLandscape)
            {
                oldData.m_ObjLandscape = null;
            }

            if (oldData.m_ObjPortrait == objPortrait)
            {
                oldData.m_ObjPortrait = null;
            }

            if (oldData.m_ObjLandscape == null && oldData.m_ObjPortrait == null)
            {
                m_SceneUIObjects.Remove(NameKey);
            }
        }
    }

    void ClearSceneUIObjects()
    {
        m_SceneUIObjects.Clear();
    }

    /// <summary>
    /// Reports the landscape object's activeInHierarchy, and false for an unknown key.
    /// </summary>
    public bool IsSceneUIObjectVisible(string NameKey)
    {
        if (m_SceneUIObjects.ContainsKey(NameKey))
        {
            GameObject uiObj = m_SceneUIObjects[NameKey].GetCurrentSceneUIObject();
            return uiObj.activeInHierarchy;
        }

        return false;
    }

    /// <summary>
    /// Visibility is applied to the landscape object through SceneUIObject.SetUIObjectVisible; an
    /// unknown key does nothing.
    /// </summary>
    public void SetSceneUIObjectVisible(string NameKey, bool bVisible)
    {
        if (m_SceneUIObjects.ContainsKey(NameKey))
        {
            GameObject uiObj = m_SceneUIObjects[NameKey].GetCurrentSceneUIObject();            
            SceneUIObject.SetUIObjectVisible(uiObj, bVisible);
        }
    }

    /// <summary>
    /// Turns clicks on or off by enabling or disabling the SceneUIObject's collider, leaving
    /// visibility unchanged.
    /// </summary>
    public void SetSceneUIObjectClick(string NameKey, bool bClick)
    {
        if (m_SceneUIObjects.ContainsKey(NameKey))
        {
            GameObject uiObj = m_SceneUIObjects[NameKey].GetCurrentSceneUIObject();
            if (uiObj != null)
            {
                SceneUIObject sceneObj = uiObj.GetComponent<SceneUIObject>();
                if (sceneObj != null && sceneObj.m_ColliderObject != null)
                {
                    sceneObj.m_ColliderObject.enabled = bClick;
                }
            }
        }
    }

    /// <summary>
    /// Returns the landscape object, which may be null, or null for an unknown key.
    /// </summary>
    public GameObject FindSceneUIObject(string NameKey, bool bErrorLog = true)
    {
        if (m_SceneUIObjects.ContainsKey(NameKey))
        {
            GameObject uiObj = m_SceneUIObjects[NameKey].GetCurrentSceneUIObject();
            return uiObj;
        }

        return null;
    }    
    #region EVENT
    public void OnActiveTutorialWidget()
    {

    }

    /// <summary>
    /// Non-main windows use id -1, so all of them pass the string "-1" to the Lua UI init, which
    /// runs once per window instance. The enter event is skipped for home while a loading screen
    /// exists, and always for the stage window.
    /// </summary>
    private void ProcessEvent_EnterWindow(BaseWindow window)
    {
        BaseMainWindow mainWin = window as BaseMainWindow;
        int winID = -1;
        if (mainWin != null)
        {
            winID = (int)mainWin.GetMainWindowID();
        }

        if (!window.luaInitialized)
        {
            LuaScriptManager.Instance.OnInitializeUI(winID.ToString());
            window.luaInitialized = true;
        }

        if (winID != -1)
        {
            if ( mainWin.GetMainWindowID() == E_MAIN_WINDOW_ID.MW_HOME && UILoadingBase.Instance != null )
            {
                return;
            }

            if (mainWin.GetMainWindowID() == E_MAIN_WINDOW_ID.MW_NORMAL_QUEST_STAGE)
            {
                return;
            }

            EventManager.Instance.LateTriggerWindowEnter(winID);
        }
    }

    /// <summary>
    /// Only main windows raise the WINDOW_EXIT event, with their id as the value.
    /// </summary>
    void ProcessEvent_ExitWindow(BaseWindow window)
    {
        BaseMainWindow mainWin = window as BaseMainWindow;
        int winID = -1;
        if (mainWin != null)
        {
            winID = (int)mainWin.GetMainWindowID();
        }

        if (winID != -1)
        {
            EventManager.Instance.LatentTriggerEvent(E_EVENT_TYPE.WINDOW_EXIT, winID);
        }
    }

    /// <summary>
    /// Enter and resume both go through ProcessEvent_EnterWindow; exit and pause both go through
    /// ProcessEvent_ExitWindow.
    /// </summary>
    private void PostEnterWindow(BaseWindow window)
    {
        ProcessEvent_EnterWindow(window);
    }

    private void PostExitWindow(BaseWindow window)
    {
        ProcessEvent_ExitWindow(window);
    }

    void PostResumeWindow(BaseWindow window)
    {       
        ProcessEvent_EnterWindow(window);
    }
    void PostPauseWindow(BaseWindow window)
    {
        ProcessEvent_ExitWindow(window);
    }

    void CheckMemory()
    {
        StartCoroutine(CheckMemoryAsync());
    }

    /// <summary>
    /// Asks PlatformManager for the free memory through a callback and waits with WaitUntil until
    /// the callback sets isDone.
    /// </summary>
    IEnumerator CheckMemoryAsync()
    {
        bool isDone = false;
        long curFreeMem = 0;
        PlatformManager.DelegateGetMemory memListnenr = delegate(long freeMem)
        {
            curFreeMem = freeMem;
            isDone = true;
        };

        PlatformManager.Instance.GetFreeMemory(memListnenr);

        yield return new WaitUntil( delegate { return isDone; });
    }
    #endregion
    /// <summary>
    /// level이 바뀌어도 윈도우가 파괴되지 않는 케이스에 대한것
    /// </summary>
    public void KeepDontDestroyWindow()
    {
        // Goes through the windowParent property, which rebuilds a missing parent, so it returns
        // early only when GameManager is absent. Windows that stay across level loads are moved
        // under GameManager's dontDestroyWindowList and into the backup. The backup is cleared
        // first, so windows from an earlier call that were never restored are dropped from it.
        if (windowParent == null)
            return;
        
        _windows_backup.Clear();
        foreach (var pair in _windows)
        {
            BaseWindow window = pair.Value;
            if (window.KeepWindowOnLoadLevel())
            {
                window.transform.parent = GameManager.instance.dontDestroyWindowList;
                _windows_backup.Add(pair.Key, pair.Value);
            }
        }

        // Removal happens in a second loop because changing a Dictionary while enumerating it with
        // foreach throws InvalidOperationException.
        foreach(var pair in _windows_backup)
        {
            _windows.Remove(pair.Key);
        }
    }


    /// <summary>
    /// level이 바뀌고 다시 live로 불러오는 케이스
    /// </summary>
    public void RestoreDontDestroyWindow()
    {
        // Each kept window is moved back under windowParent with its local scale and position
        // reset. A key already in the pool is logged and then overwritten by the backup entry. A
        // window whose KeepWindowOnLoadLevel now returns false leaves the backup without being
        // restored.
        if (windowParent == null)
            return;
        
        foreach (var pair in _windows_backup)
        {
            BaseWindow window = pair.Value;
            if (window.KeepWindowOnLoadLevel())
            {
                window.transform.parent = windowParent.transform;
                window.transform.localScale = Vector3.one;
                window.transform.localPosition = Vector3.zero;
                if (_windows.ContainsKey(pair.Key))
                {
                    GLog.Debug.LogError("!! WindowManager::RestoreDontDestroyWindow() same key found : " + pair.Key);
                }
                _windows[pair.Key] = pair.Value;
                window.OnRestoreOnLoadLevel();
            }
        }

        _windows_backup.Clear();
    }

    private void TryClearWindowPool()
    {
        // Clearing runs only when no loading UI is present and the platform reports a low-memory
        // level of at least 1.
        if (ShouldClearWindowPoolOnExit())
        {
            ClearWindowPool();
        }
        
    }

    private bool ShouldClearWindowPoolOnExit()
    {
        // check loading window state
        if (UILoadingBase.Instance != null)
        {
            return false;
        }

        // check Memory
        if (PlatformManager.Instance.GetLowMemoryLevel() >= 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Public entry that also skips the memory check; calls made while a clear is already running
    /// do nothing.
    /// </summary>
    public void ClearWindowPool()
    {
        if (m_isClearingPool == false)
        {
            m_isClearingPool = true;
            StartCoroutine(ClearWindowPoolAsync());
        }
    }

    /// <summary>
    /// A window may be deleted only if it is inactive in the hierarchy, is not WindowHome, and is
    /// not kept across level loads. Main windows also must not be current or on the back stack.
    /// Other windows are deleted when home is shown or when they are one of the listed types.
    /// </summary>
    IEnumerator ClearWindowPoolAsync()
    {
        List<string> deleteWindows = new List<string>();
        // collect deletable list
        foreach (var pair in _windows )
        {
            BaseWindow window = pair.Value;
            Type typeWindow = window.GetType();
            
            if ( window != null && window.gameObject.activeInHierarchy == false && 
                typeWindow != typeof(WindowHome)
                && window.KeepWindowOnLoadLevel() == false)
            {
                if ( window.IsMainWindow())
                {
                    if (m_CurrentWindow != window && _windowCollection.IndexOf(window) < 0)
                    {
                        deleteWindows.Add(pair.Key);
                    }
                }
                else
                {
                    if ( IsHome() ||
                        typeWindow == typeof(WindowGift) || typeWindow == typeof(WindowAchievement) ||
                        typeWindow == typeof(WindowAttendance) || typeWindow == typeof(WindowDailyMission) ||
                        typeWindow == typeof(WindowOptionMenu) || typeWindow == typeof(WindowPeriodShop) || typeWindow == typeof(WindowRequestJob))
                    {
                        deleteWindows.Add(pair.Key);
                    }
                }
            }
        }

        // Types are recorded before any window is destroyed, so a later clear still counts them
        // toward the unload decision.
        for (int i=0;i < deleteWindows.Count;++i)
        {
            Type winType = _windows[deleteWindows[i]].GetType();
            if(m_deletedWindowType.Contains(winType) == false)
            {
                m_deletedWindowType.Add(winType);
            }
        }

        bool bNeedToUnload = false;
        bool bItemUpgradeWindow = false;
        // Assets are unloaded once two or more distinct types have built up, or when any of the
        // listed types has been deleted.
        if ( m_deletedWindowType.Count >= 2 ||
            m_deletedWindowType.Contains(typeof(WindowGachaShop)) || m_deletedWindowType.Contains(typeof(WindowPowderRoom)) ||
            m_deletedWindowType.Contains(typeof(WindowCharacterSkill_New)) || m_deletedWindowType.Contains(typeof(WindowCharacterEquip_New)) ||
            m_deletedWindowType.Contains(typeof(WindowColosseum)))
        {
            bNeedToUnload = true;
        }

        // Unloading also runs while the current main window is one of these screens; the
        // item-upgrade screens also set bItemUpgradeWindow for the bundle checks below.
        if ( GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_GACHA ||
            GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_CUSTOMIZE ||
            GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_CHARACTER_SKILL ||
            GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_COLOSSEUM )
        {
            bNeedToUnload = true;
        }
        else if ( GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_ITEM_COMPOSE ||
            GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_ITEM_GRADE_UP ||
            GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_ITEM_LEVEL_UP||
            GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_ITEM_RARITY_UP ||
            GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_ITEM_SOCKET_UP ||
            GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_EQUIP_PROMOTION_UP )
        {
            bNeedToUnload = true;
            bItemUpgradeWindow = true;
        }
        
        // 캐릭터관련 Bundle Unload 처리
        if(usedCharacterBundle)
        {
            if(IsHome() || 
                m_deletedWindowType.Contains(typeof(WindowCharacterSkill_New)) ||
                bItemUpgradeWindow)
            {
                        
                // Bundle unloads only run on the iPhone player or in the Windows editor, and
                // character bundles only when the village controller allows it.
                if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if(GameManager.instance.villageController != null && GameManager.instance.villageController.CanUnloadCharacterBundles())
                    {
                        GameManager.instance.villageController.UnloadCharacterBundles(false);
                        usedCharacterBundle = false;
                    }
                }
            }
        }

        if(usedIconBundle)
        {
            if(IsHome() || 
                m_deletedWindowType.Contains(typeof(WindowCharacterEquip_New)) ||
                bItemUpgradeWindow)
            {
                if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if(GameManager.instance.villageController != null)
                    {
                        GameManager.instance.villageController.UnloadIconBundles();
                        usedIconBundle = false;
                    }
                }
            }
        }

        // Example: the first qualifying clear at home raises m_countUIBundle to 1 and keeps the UI
        // bundles; the second raises it to 2, unloads them and resets the count to 0.
        if(usedUIBundle)
        {
            // 유아이 번들에 대한 부하가 커서 2번에 한번만 처리를 하도록 변경
            // 홈으로 돌아왔을때 처리를 하면 될듯 
            if(IsHome())
            {
                if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if(GameManager.instance.villageController != null)
                    {
                        m_countUIBundle++;
                        
                        if(m_countUIBundle >= 2)
                        {
                            GameManager.instance.villageController.UnloadUIBundles();
                            usedUIBundle = false;
                            m_countUIBundle = 0;
                        }
                            
                    }
                }
            }
        }
       


        // clear deletable list
        for (int i = 0; i < deleteWindows.Count; ++i)
        {
            // Each window is taken out of the pool before its GameObject is destroyed, and
            // OnWindowNeedToUnload runs only in clears that unload assets.
            string winPath = deleteWindows[i];
            BaseWindow win = _windows[winPath];
            GameObject go = win.gameObject;

            if(_windows.ContainsKey(winPath))
            {
                _windows.Remove(winPath);
            }

            if ( bNeedToUnload)
            { 
                win.OnWindowNeedToUnload();
            }

            Destroy(go);
        }

        // Clears the type list and the jRes cache, waits three frames so the destroyed objects are
        // gone, and then waits for Resources.UnloadUnusedAssets to finish.
        if ( bNeedToUnload)
        {
            m_deletedWindowType.Clear();
            jRes.ClearData();
            yield return null;
            yield return null;
            yield return null;
            yield return Resources.UnloadUnusedAssets();
            GLog.Debug.Log(string.Format("ClearWindowPoolAsync UnloadUnusedAssets done"));
        }


        // Resetting the flag lets the next ClearWindowPool call start a new coroutine.
        m_isClearingPool = false;
        yield return null;
    }

    /// <summary>
    /// KOR loads the Korean set and any other locale loads the Japanese set. For each entry an
    /// atlas is preferred over a material, entries with neither are skipped, and a repeated key
    /// overwrites the earlier one. The map is not cleared first, so keys from an earlier load
    /// remain until ClearLocalizedAssets runs.
    /// </summary>
    public void LoadLocalizedAssets()
    {
        string resourcePath = string.Empty;
        if (UIProperty.LocaleType == LocaleType.KOR)
        {
            resourcePath = "UI/LocalizedUI/Assets_KOR";
        }
        else
        {
            resourcePath = "UI/LocalizedUI/Assets_JPN";
        }

        if (!string.IsNullOrEmpty(resourcePath))
        {
            GameObject obj = Resources.Load(resourcePath,typeof(GameObject)) as GameObject;
            if (obj != null)
            {
                UILocalizedAssetRef assetRef = obj.GetComponent<UILocalizedAssetRef>();
                if (assetRef != null)
                {
                    for (int i=0;i<assetRef.m_List.Length;++i)
                    {
                        DataLocalizedAsset curAsst = assetRef.m_List[i];
                        UnityEngine.Object curObj = null;
                        if (curAsst.m_AtlasObject != null)
                        {
                            curObj = curAsst.m_AtlasObject;
                        }
                        else if (curAsst.m_MaterialObject != null)
                        {
                            curObj = curAsst.m_MaterialObject;
                        }

                        if (curObj != null)
                        {
                            m_LocalizedAssets[curAsst.m_ResourceNameKey] = curObj;
                        }
                    }
                }
            }
        }
    }

    public void ClearLocalizedAssets()
    {
        m_LocalizedAssets.Clear();
    }

    /// <summary>
    /// Returns null for a key that LoadLocalizedAssets never stored.
    /// </summary>
    public UnityEngine.Object GetLocalizedAsset(string nameKey)
    {
        UnityEngine.Object curObj = null;
        if (m_LocalizedAssets.TryGetValue(nameKey, out curObj))
        {
            return curObj;
        }

        return null;
    }
}
