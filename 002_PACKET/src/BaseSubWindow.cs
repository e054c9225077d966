/// <summary>
/// A window shown over the current main window without joining the stack (gift box, reward,
/// options...). Back closes it.
/// </summary>
public abstract class BaseSubWindow : BaseWindow
{
    public override void OnClickBackButton()
    {
        Close();
    }
}
