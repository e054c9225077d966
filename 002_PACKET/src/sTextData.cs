/// <summary>
/// Pairs an int target ID with a text string.
/// </summary>
public struct sTextData
{
	public int TargetID;
	public string Text;
}
