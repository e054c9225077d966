/*
 * Shows no UI of its own: it activates and initialises the character select window on entering or
 * resuming, and hides it on pause or exit, so that window is visible only while this one is
 * current. Back pops the window stack or goes home.
 */
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowChangeMainCharacter)]
public class WindowChangeMainCharacter : BaseMainWindow 
{
    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_CHANGE_MAIN_CHARACTER;
    }

    private void ShowCharacterSelect()
    {
        WindowCharacterSelect window = WindowManager.instance.GetWindow<WindowCharacterSelect>();
        // The window is activated before Init, so it is already enabled when it initialises.
        window.SetWindowActive(true);
        window.Init(init : typeof(WindowCharacterSelect));
    }

    private void HideCharacterSelect()
    {
        // Hiding happens only when the select window is active.
        if (this.IsActiveWindow<WindowCharacterSelect>() == true)
        {
            this.HideActiveWindow<WindowCharacterSelect>();
        }
    }

    

    public override void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        ShowCharacterSelect();
    }

    public override void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID)
    {
        ShowCharacterSelect();
    }

    public override void OnPauseWindow()
    {
        HideCharacterSelect();
    }

    public override void OnExitWindow()
    {
        HideCharacterSelect();
    }

    public override void OnClickBackButton()
    {
        if (TryToPopWindow() == false)
        {
            WindowManager.instance.GotoHome();
        }
    }

    void Update()
    {
    }
}
