using UnityEngine;

/// <summary>
/// A breakable part of a mini-game monster (a bear's arm): the bone it follows, its own hit points,
/// and where the break effect shows, in the effect root's space.
/// </summary>
public class MGPartsData
{
	public MGPartsData(string partsName, int hp, Vector3 breakEffectPosition)
	{
		this.partsName = partsName;
		this.hp = hp;
		this.breakEffectPosition = breakEffectPosition;
	}

	public string partsName { get; private set; }
	public Transform boneTransform { get; set; }
	public Vector3 breakEffectPosition { get; private set; }
	public int hp { get; set; }
	public bool broken { get { return hp <= 0; } }
}
