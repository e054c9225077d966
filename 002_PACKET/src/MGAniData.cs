using UnityEngine;

/// <summary>
/// One animation of a mini-game unit: the clip name, whether it loops, its length for units whose
/// model carries no clip of that name, and the animation that follows when it ends (None: stay).
/// </summary>
public class MGAniData
{
	public MGAniData(MGAniType aniType, string aniName, WrapMode wrapMode, float length, MGAniType next)
	{
		this.aniType = aniType;
		this.aniName = aniName;
		this.wrapMode = wrapMode;
		this.length = length;
		this.next = next;
	}

	public MGAniType aniType { get; private set; }
	public string aniName { get; private set; }
	public WrapMode wrapMode { get; private set; }
	public float length { get; private set; }
	public MGAniType next { get; private set; }
}
