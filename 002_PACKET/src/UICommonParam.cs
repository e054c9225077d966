/*
 * Holds ten int slots and ten string slots on a GameObject, read and written by index. The getters
 * return -1 or an empty string for an index outside 0–9. The setters index the arrays without any
 * check.
 */
using UnityEngine;

public class UICommonParam : MonoBehaviour 
{
	public const int MAX_COMMON_PARAM = 10;
	public int[]		IntParam = new int[ MAX_COMMON_PARAM ];
	public string[]		StrParam = new string[ MAX_COMMON_PARAM ];

	public void SetIntParam( int idx, int val )
	{
		IntParam[ idx ] = val;
	}

	public void SetStrParam( int idx, string val )
	{
		StrParam[ idx ] = val;
	}

	public int GetIntParam( int idx )
	{
		if( idx >= 0 && idx < MAX_COMMON_PARAM )
			return IntParam[ idx ];

		return -1;
	}

	public string GetStrParam( int idx )
	{
		if( idx >= 0 && idx < MAX_COMMON_PARAM )
			return StrParam[ idx ];
		
		return string.Empty;
	}
}
