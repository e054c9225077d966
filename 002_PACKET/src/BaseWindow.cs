using System;
using UnityEngine;

/// <summary>
/// Every window WindowManager creates from a [WindowPrefab]. The manager drives the enter, exit,
/// pause and resume events; the window decides what Back and Close do.
/// </summary>
public abstract class BaseWindow : MonoBehaviour
{
    /// <summary>Set by WindowManager once Lua has set this window up.</summary>
    public bool luaInitialized = false;

    /// <summary>The window that opened this one, so Back can return to it.</summary>
    public Type preActiveWindow = null;

    public virtual bool IsMainWindow()
    {
        return false;
    }

    public virtual void Init(object init)
    {
    }

    /// <summary>Closing a window hides it unless the window says otherwise.</summary>
    public virtual void Close()
    {
        SetWindowActive(false);
    }

    public virtual void OnBack()
    {
        SetWindowActive(false);
    }

    public virtual void OnClickBackButton()
    {
        Close();
    }

    public virtual void SetWindowActive(bool active)
    {
        if (gameObject.activeSelf != active)
        {
            gameObject.SetActive(active);
        }
    }

    public virtual bool IsWindowActive()
    {
        return gameObject.activeInHierarchy;
    }

    public virtual void OnEnterWindow(E_MAIN_WINDOW_ID prevWindowID = E_MAIN_WINDOW_ID.MW_NONE)
    {
    }

    public virtual void OnExitWindow()
    {
    }

    public virtual void OnPauseWindow()
    {
    }

    public virtual void OnResumeWindow(E_MAIN_WINDOW_ID prevWindowID = E_MAIN_WINDOW_ID.MW_NONE)
    {
    }

    /// <summary>Windows that survive a level load answer true.</summary>
    public virtual bool KeepWindowOnLoadLevel()
    {
        return false;
    }

    public virtual void OnRestoreOnLoadLevel()
    {
    }

    /// <summary>Called before a pooled window is destroyed and its assets unloaded.</summary>
    public virtual void OnWindowNeedToUnload()
    {
    }

    /// <summary>True when the window shows its own top buttons, so the manager leaves "TopButton" on.</summary>
    public virtual bool ShouldUseCustomTopButton()
    {
        return false;
    }

    /// <summary>The Lua constant naming this window for tutorials; "NONE" for none.</summary>
    public virtual string GetTutorialWindowName()
    {
        return "NONE";
    }

    /// <summary>Whether the pooled window of type T is showing.</summary>
    public bool IsActiveWindow<T>() where T : BaseWindow
    {
        return WindowManager.instance.IsActiveWindow<T>();
    }

    /// <summary>Hides the pooled window of type T.</summary>
    public void HideActiveWindow<T>() where T : BaseWindow
    {
        T window = WindowManager.instance.PeekWindow<T>();
        if (window != null)
        {
            window.SetWindowActive(false);
        }
    }

    /// <summary>Goes back to the previous main window; false when the stack is empty.</summary>
    public bool TryToPopWindow()
    {
        return WindowManager.instance.PopWindow();
    }
}
