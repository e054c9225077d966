/// <summary>
/// A full-screen window on WindowManager's stack. It may open util windows (inventory, team,
/// character select...) over itself; those are hidden when it pauses or exits.
/// </summary>
public abstract class BaseMainWindow : BaseWindow
{
    public override bool IsMainWindow()
    {
        return true;
    }

    public virtual E_MAIN_WINDOW_ID GetMainWindowID()
    {
        return E_MAIN_WINDOW_ID.MW_NONE;
    }

    public virtual E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
        return E_MAIN_WINDOW_GROUP.NONE;
    }

    /// <summary>
    /// Hides the util windows this window opened. saveState clears the remembered open state;
    /// hideOnlyFirst stops after the first one. Returns whether any was hidden.
    /// </summary>
    public virtual bool HideUtilWindows(bool saveState = true, bool hideOnlyFirst = false)
    {
        return false;
    }

    /// <summary>Forgets which util window was open, so resuming opens none.</summary>
    public virtual void ResetUtilWindowOpenState()
    {
    }

    /// <summary>Leaving for good: hide the util windows and forget them.</summary>
    public void HideUtilWindowsForExit()
    {
        HideUtilWindows(true, false);
        ResetUtilWindowOpenState();
    }

    /// <summary>Covered by another window: hide the util windows but remember them for resume.</summary>
    public void HideUtilWindowsForPause()
    {
        HideUtilWindows(false, false);
    }

    /// <summary>Back closes an open util window first, then pops the stack, then goes home.</summary>
    public override void OnClickBackButton()
    {
        if (HideUtilWindows(true, true))
        {
            return;
        }

        if (TryToPopWindow())
        {
            return;
        }

        WindowManager.instance.GotoHome();
    }

    /// <summary>A main window closes the way Back leaves it.</summary>
    public override void Close()
    {
        if (!TryToPopWindow())
        {
            WindowManager.instance.GotoHome();
        }
    }
}
