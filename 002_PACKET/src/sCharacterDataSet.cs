/*
 * Character entry holding file, name key, pivot and portrait strings plus a pattern list, which is
 * null in a default struct.
 */
using System.Collections.Generic;

public struct sCharacterDataSet
{
	public string FileName;

	public string NameStringKey;

	public string Pivot;

	public string PortraitSpriteName;

	public List<sCharacterPatternSet> PatternList;
}
