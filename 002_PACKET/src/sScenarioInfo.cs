/*
 * Scenario entry holding a file name, an int scene type, trigger and event name lists, and a
 * cut-scene mission number and duration.
 */
using System.Collections.Generic;
using UnityEngine;

public struct sScenarioInfo
{
	public string FileName;

	public int SceneType;

	public List<string> TriggerList;

	public List<string> EventList;

	public int CutSceneMission;

	public float CutSceneDuration;
}
