/// <summary>
/// Tells content-lock buttons whether their content is open (its required quest cleared).
/// </summary>
public static class ContentsOpenManager
{
	public static void Notify(int openContentId, UI_ContentLockButton button)
	{
		button.ChangeOpenState(StaticFunction.OpenContentsInfo((OpenContentID)openContentId));
	}
}
