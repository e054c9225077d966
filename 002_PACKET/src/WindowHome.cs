/*
 * Runs the home screen: it shows or hides the village 3D view and HUD as the window is entered,
 * resumed, paused or exited, and routes the back button. Entering or resuming starts two short
 * countdowns that Update drains. One blocks ShowUIByTrigger for 0.1 seconds. The other is set only
 * when attendance needs showing and this is not the first entry, and it opens the attendance
 * window when it reaches zero. A back press goes to the first active child window in a fixed
 * order, and the quit prompt is the fallback.
 */
using System.Collections.Generic;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__Home)]
public class WindowHome : BaseMainWindow
{
    /// <summary>
    /// Seconds left during which ShowUIByTrigger is ignored; set to 0.1 on enter or resume.
    /// </summary>
    float m_PreventTriggerTimer;
    /// <summary>
    /// Seconds until LoginShowAttendanceWindow is called from Update; zero means nothing is
    /// pending.
    /// </summary>
    float m_ShowAttendanceTimer;
    /// <summary>
    /// Starts true, so the very first enter or resume does not schedule the delayed attendance
    /// check; cleared at the end of each enter and resume.
    /// </summary>
    bool m_didEntered = true;

	public WindowHome() { }

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_HOME;
    }

    public void HideVillageCamera()
    {
        if (VillageHud.instance != null)
        {
            // Held input is released before the 3D view is hidden. The controller has its own null
            // check, separate from the HUD check.
            if (GameManager.instance.villageController != null)
                GameManager.instance.villageController.gameInputManager.ReleaseAll();

            VillageHud.instance.Hide3dCamera(true);
            VillageHud.instance.ShowControlMoveUI(false);
            VillageHud.instance.ShowScreenPlayerNames(false);
        }
    }

    public void ShowVillagCamera()
    {
        if (VillageHud.instance != null)
        {
            VillageHud.instance.Hide3dCamera(false);
            VillageHud.instance.UpdateNavigatorIcon();
            // Movement controls stay hidden while the screenshot window is active, but player
            // names are still shown.
            if (!WindowManager.instance.IsActiveWindow<WindowScreenShot>())
                VillageHud.instance.ShowControlMoveUI(true);

            VillageHud.instance.ShowScreenPlayerNames(true);
        }
    }

    private void TutorialNickNameFixSupport()
    {
        // The coroutine is started on GameManager, so it runs under that object rather than this
        // window.
        if (EventManager.Instance.IsExistActiveEventScript("TutorialInputNameFix"))
            GameManager.instance.StartCoroutine(WaitTutorialNickNameFixSupport());
    }

    private System.Collections.IEnumerator WaitTutorialNickNameFixSupport()
    {
        // The same key string pairs this call with the hide call one second later.
        Overlay.instance.ActivateLoadingIndicator(true, "WaitTutorialNickNameFixSupport");

        yield return new WaitForSeconds(1f);

        Overlay.instance.ActivateLoadingIndicator(false, "WaitTutorialNickNameFixSupport");
    }

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        m_PreventTriggerTimer = 0.1f;
        // Example: on a later entry with needShowAttendance true, the timer becomes 0.1, and about
        // 0.1 seconds later Update calls LoginShowAttendanceWindow. On the first entry it stays 0.
        m_ShowAttendanceTimer = (WindowAttendance.needShowAttendance && !m_didEntered) ? 0.1f : 0f;
        TutorialNickNameFixSupport();

        ShowVillagCamera();
        StaticFunction.SetMainMenuButtonGroup(true);

        if (VillageHud.instance != null)
            VillageHud.instance.UpdateHomeUI(true);

        m_didEntered = false;
    }

    /// <summary>
    /// Resuming repeats every step of OnEnterWindow, including the trigger block and the attendance
    /// scheduling.
    /// </summary>
    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        m_PreventTriggerTimer = 0.1f;
        m_ShowAttendanceTimer = (WindowAttendance.needShowAttendance && !m_didEntered) ? 0.1f : 0f;
        TutorialNickNameFixSupport();

        ShowVillagCamera();
        StaticFunction.SetMainMenuButtonGroup(true);

        if (VillageHud.instance != null)
            VillageHud.instance.UpdateHomeUI(true);

        m_didEntered = false;
    }

    public override void OnPauseWindow()
    {
        HideVillageCamera();

        if (VillageHud.instance != null)
            VillageHud.instance.UpdateHomeUI(false);
    }

    public override void OnExitWindow()
    {
        HideVillageCamera();

        if (VillageHud.instance != null)
            VillageHud.instance.UpdateHomeUI(false);
    }

    public override void OnClickBackButton()
    {
        // Checks run in a fixed order. The first active window found takes the press and the
        // method returns, so only one window reacts.
        if (this.IsActiveWindow<WindowDailyMission>())
        {
            WindowManager.instance.GetWindow<WindowDailyMission>().OnClickBackButton();
            return;
        }

        if (this.IsActiveWindow<WindowGift>())
        {
            this.HideActiveWindow<WindowGift>();
            return;
        }

        if (this.IsActiveWindow<WindowAttendance>())
        {
            WindowManager.instance.GetWindow<WindowAttendance>().OnClickBackButton();
            return;
        }

        if (this.IsActiveWindow<WindowFullScreenAd>())
        {
            WindowManager.instance.GetWindow<WindowFullScreenAd>().OnClickBackButton();
            return;
        }

        if (this.IsActiveWindow<WindowHelp>())
        {
            WindowManager.instance.GetWindow<WindowHelp>().OnClickBackButton();
            return;
        }

        if (this.IsActiveWindow<WindowAchievement>())
        {
            WindowManager.instance.GetWindow<WindowAchievement>().OnClickBackButton();
            return;
        }

        if (this.IsActiveWindow<WindowEvent>())
        {
            WindowManager.instance.GetWindow<WindowEvent>().OnClickBackButton();
            return;
        }

        if (this.IsActiveWindow<WindowOptionMenu>())
        {
            WindowManager.instance.GetWindow<WindowOptionMenu>().OnClickBackButton();
            return;
        }

        if (this.IsActiveWindow<WindowPeriodShop>())
        {
            WindowManager.instance.GetWindow<WindowPeriodShop>().OnClickBackButton();
            return;
        }

        if (this.IsActiveWindow<WindowRequestJob>())
        {
            WindowManager.instance.GetWindow<WindowRequestJob>().OnClickBackButton();
            return;
        }

        // In landscape, an open main menu is closed first. Otherwise the press ends at the quit
        // prompt.
        if (RotationManager.Instance.isLandscape && this.IsActiveWindow<MainMenuButtonGroup>())
        {
            MainMenuButtonGroup wnd = WindowManager.instance.GetWindow<MainMenuButtonGroup>();
            if (wnd.IsMenuObjOpen == true)
            {
                wnd.SetMenuOnOff(false);
                return;
            }
        }

        StaticFunction.ShowQuitGame();
    }

    void Update()
    {         
        // The trigger countdown is clamped at zero so IsEnableTrigger sees a clean zero.
        if (m_PreventTriggerTimer > 0f)
        {
            m_PreventTriggerTimer -= Time.deltaTime;
            if (m_PreventTriggerTimer <= 0f)
                m_PreventTriggerTimer = 0f;
        }

        // The attendance countdown runs only while positive. Crossing zero resets it to 0 and
        // fires the attendance check exactly once.
        if (m_ShowAttendanceTimer <= 0f)
            return;

        m_ShowAttendanceTimer -= Time.deltaTime;
        if (m_ShowAttendanceTimer <= 0f)
        {
            m_ShowAttendanceTimer = 0f;
            LoginShowAttendanceWindow();
        }
    }

    bool IsEnableTrigger()
    {
        if (m_PreventTriggerTimer > 0f)
            return false;

        return true;
    }

    /// <summary>
    /// Triggers are dropped during the block period after entering or resuming, and whenever the
    /// village HUD is missing.
    /// </summary>
    public void ShowUIByTrigger(int triggerId)
    {
        if (IsEnableTrigger() && VillageHud.instance != null)
            VillageHud.instance.ShowUIByTrigger(triggerId);
    }

    /// <summary>
    /// Static, so it can be called without a window instance. It shows the attendance window only
    /// when the HUD exists, needShowAttendance is set and CanShowAttendanceWindow returns true.
    /// </summary>
    public static void LoginShowAttendanceWindow()
    {
        if (VillageHud.instance == null)
            return;

        if ( WindowAttendance.needShowAttendance )
        {           
            if (WindowAttendance.CanShowAttendanceWindow() == false)
                return;

            WindowAttendance wnd = WindowManager.instance.GetWindow<WindowAttendance>();
            wnd.Show( true );
        }
    }
}
