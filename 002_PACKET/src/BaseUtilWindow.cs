/// <summary>
/// A helper window a main window opens over itself (inventory, team, character select). Back
/// hides it and shows the window it was opened from again.
/// </summary>
public abstract class BaseUtilWindow : BaseWindow
{
    public override void OnBack()
    {
        SetWindowActive(false);

        BaseMainWindow mainWindow = WindowManager.instance.GetCurrentMainWindow();
        if (mainWindow != null && !mainWindow.gameObject.activeSelf)
        {
            mainWindow.gameObject.SetActive(true);
        }
    }

    public override void OnClickBackButton()
    {
        OnBack();
    }
}
