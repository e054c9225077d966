/*
 * Groups the bones, shared mesh and shared materials of one character base part; all are null
 * until assigned.
 */
using UnityEngine;
 
public class CharacterBasePartsInfo {
	public Transform[] bones = null;
	public Mesh				sharedMesh = null;
	public Material[]		sharedMaterials = null;
}
