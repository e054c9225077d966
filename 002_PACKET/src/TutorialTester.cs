/*
 * Lets inspector checkboxes trigger tutorial actions while the game runs. Update polls the flags
 * every frame and clears each set one before acting, so a tick fires once. A ticked entry in
 * m_Tests ends any tutorial and then pushes that entry's script.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialTester : MonoBehaviour
{
	public enum ENoticePopupType
	{

		NONE, ATTENDANCE_POPUP, ACHIEVEMENT_POPUP, RAID_POPUP


	}

	public bool m_EndTutorial;

	public bool m_ShowDebugText;

	private bool m_LastShowDebugText;

	public List<TutorialTesterData> m_Tests = new List<TutorialTesterData>();


	private void Awake()
	{
		m_EndTutorial = false;
		if(m_ShowDebugText == true)
			Invoke("StartShowDebugTextDelayed", 0.5f);
		m_ShowDebugText = false;
	}

	void StartShowDebugTextDelayed()
	{
		m_ShowDebugText = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_EndTutorial == true)
		{
			// Reset before the call so the forced end runs once per tick.
			m_EndTutorial = false;
			GameManager.instance.ForceEndTutorial();
		}

		// Only records the latest value; nothing here reacts to the change.
		if (m_ShowDebugText != m_LastShowDebugText)
		{
			m_LastShowDebugText = m_ShowDebugText;

		}
		
		for (int i = 0; i < m_Tests.Count; ++i)
		{
			TutorialTesterData data = m_Tests[i];
			
			// Entries are handled in list order, and the tutorial is force-ended before each
			// pushed script.
			if (data.m_StartThis == true)
			{
				data.m_StartThis = false;
				GameManager.instance.ForceEndTutorial();
				EventManager.Instance.PushEventScript(data.m_ScriptName, true);
			}
		}
	}
	
	
	void Start ()
	{
		m_ShowDebugText = true;
	}
}
