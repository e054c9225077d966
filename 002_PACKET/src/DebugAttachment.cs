/*
 * Logs a marker line through GLog.Debug.LogError in Awake, OnEnable, OnDisable and OnDestroy, so
 * this object's lifecycle order shows in the error log.
 */
using UnityEngine;

public class DebugAttachment : MonoBehaviour
{
	void Awake()
	{
		GLog.Debug.LogError.Invoke ("#################" + " Awake");
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
    void OnDestroy()
    {
		GLog.Debug.LogError.Invoke ("#################" + " OnDestroy");
    }
    void OnEnable()
    {
		GLog.Debug.LogError.Invoke ("#################" + " OnEnable");
    }   
    void OnDisable()
    {
		GLog.Debug.LogError.Invoke ("#################" + " OnDisable");
    }
}
