/*
 * Holds a cheat command's string arguments in order and converts them on demand; an index past the
 * end yields an empty string, 0 or 0f, while text that does not parse makes Convert throw.
 */
using System;
using System.Collections.Generic;

public class CheatParam
{
	public List<string> strParams = new List<string>();

	public int GetParamCount()
	{
		return this.strParams.Count;
	}

	public void AddParam(string strValue)
	{
		this.strParams.Add(strValue);
	}

	public string GetStrParam(int idx)
	{
		if (idx >= this.strParams.Count)
		{
			return string.Empty;
		}
		return this.strParams[idx];
	}

	public int GetIntParam(int idx)
	{
		if (idx >= this.strParams.Count)
		{
			return 0;
		}
		return Convert.ToInt32(this.strParams[idx]);
	}

	public float GetFloatParam(int idx)
	{
		if (idx >= this.strParams.Count)
		{
			return 0f;
		}
		return Convert.ToSingle(this.strParams[idx]);
	}
}
