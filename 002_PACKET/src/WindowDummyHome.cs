/// <summary>
/// Registers a main-window prefab whose only behavior is reporting the home window ID.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__Home)]
public class WindowDummyHome : BaseMainWindow
{
	public override E_MAIN_WINDOW_ID GetMainWindowID()
	{
		return E_MAIN_WINDOW_ID.MW_HOME;
	}
}
