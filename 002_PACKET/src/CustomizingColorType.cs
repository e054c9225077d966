/// <summary>
/// Colour kinds of a customizing entry.
/// </summary>
public enum CustomizingColorType
{
	Single = 0,
	TwoTone
}
