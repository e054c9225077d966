/// <summary>
/// Screen orientation; LANDSCAPE is an alias of Landscape, and both are 0.
/// </summary>
public enum SceneUIOrientation
{
	Landscape,
	Portrait,
	LANDSCAPE = Landscape,
}
