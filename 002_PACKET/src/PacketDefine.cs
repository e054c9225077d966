using UnityEngine;

/// <summary>
/// A MonoBehaviour with empty lifecycle methods. It defines no packets.
/// </summary>
public class PacketDefine  : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
