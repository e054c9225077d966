/*
 * Briefly dims the renderer's material "_Alpha" value and then fades it back to full. Hide()
 * starts the dip; LateUpdate lowers alpha by one frame's deltaTime (never below 0.3), then raises
 * it each frame until it reaches 1.
 */
using UnityEngine;

public class ActorAlpha : MonoBehaviour
{
	private MeshRenderer m_MeshRenderer = null;

	/// <summary>
	/// Phase of the fade: 0 is idle, -1 is a dip waiting for the next LateUpdate, and 1 is rising
	/// back toward 1.
	/// </summary>
	private int m_bProcess = 0;

	// Use this for initialization
	void Awake ()
	{
		m_MeshRenderer = gameObject.GetComponent<MeshRenderer>();
	}
	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		switch(m_bProcess)
		{
		case -1:
		{
			float fAlpha = m_MeshRenderer.material.GetFloat("_Alpha");
			fAlpha -= Time.deltaTime;
			if( fAlpha < 0.3f )
			{
				fAlpha = 0.3f;
			}
			m_MeshRenderer.material.SetFloat("_Alpha", fAlpha);
			m_bProcess = 1;
		}
		break;
		
		case 1:
		{
			float fAlpha = m_MeshRenderer.material.GetFloat ("_Alpha");
			fAlpha += Time.deltaTime;
			if( fAlpha > 1.0f )
			{
				fAlpha = 1.0f;
				m_bProcess = 0;
			}
			m_MeshRenderer.material.SetFloat("_Alpha", fAlpha);
		}
		break;
		}
	}

	public void Hide()
	{
		m_bProcess = -1;
	}
}
