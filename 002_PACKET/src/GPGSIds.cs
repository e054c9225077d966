/// <summary>
/// Holds an achievement ID string as a constant for lookup.
/// </summary>
public static class GPGSIds
{
	public const string achievement_welcome = "achievement001";
}
