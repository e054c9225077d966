/// <summary>
/// Kinds of character customizing.
/// </summary>
public enum CustomizingType
{
	HairStyle = 0,
	HairColor,
	EyesForm,
	EyesColor,
	Makeup
}
