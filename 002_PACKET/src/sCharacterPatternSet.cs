/// <summary>
/// Names one pattern and its file, both as strings.
/// </summary>
public struct sCharacterPatternSet
{
	public string PatternName;

	public string FileName;
}
