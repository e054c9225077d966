using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The clips the mini game plays, set on its root prefab and found by name.
/// </summary>
public class MGSoundStorage : MonoBehaviour
{
	public List<AudioClip> soundList = new List<AudioClip>();
}
