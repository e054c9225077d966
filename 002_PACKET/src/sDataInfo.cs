/*
 * Data record holding a target ID, position, direction, text and size, plus two bool slots, two
 * int slots, two Vector3 slots and three string slots, all plain fields.
 */
using UnityEngine;

public struct sDataInfo
{
	public string TargetID;

	public EPosition ePos;

	public EDirection eDir;

	public string Text;

	public ESize eSize;

	public bool BooleanType1;

	public bool BooleanType2;

	public int IntType1;

	public int IntType2;

	public Vector3 VectorType1;

	public Vector3 VectorType2;

	public string StringType1;

	public string StringType2;

	public string StringType3;
}
