/*
 * Fades the AudioSource on this GameObject in or out, using unscaled time so fades keep running
 * while the game is paused through timeScale. FadeIn and FadeOut reset the elapsed time and set
 * m_bRun; LateUpdate then moves the volume each frame until it reaches its end point, and a
 * fade-out stops the source.
 */
using UnityEngine;

public class jSound : MonoBehaviour {
	bool	m_bRun		= false;
	bool	m_bFadeIn	= true;					
	float	m_fDelay	= 0;
	float	m_fDelays	= 0;
	float	m_fVolumes	= 1.0f;

	void Start () {
	
	}
	
	void LateUpdate () {
		if(!m_bRun) return;
		
		m_fDelay += Time.unscaledDeltaTime;
		
		if(m_bFadeIn)
		{
			if( GetComponent<AudioSource>().volume < m_fVolumes) 
			{
				// The volume rises by one full unit per fDelay seconds and is capped at the
				// target, so FadeIn(2, 0.8) reaches 0.5 at 1 s and 0.8 at 1.6 s.
				GetComponent<AudioSource>().volume = Mathf.Min(m_fDelay / m_fDelays, m_fVolumes);
			}
			else
			{
				GetComponent<AudioSource>().volume = m_fVolumes;
				m_bRun = false;
			}
		}
		else
		{
			if( GetComponent<AudioSource>().volume > 0) 
			{
				GetComponent<AudioSource>().volume = m_fVolumes - Mathf.Min(m_fDelay / m_fDelays, m_fVolumes);
			}
			else
			{
				GetComponent<AudioSource>().volume = 0.0f;
				GetComponent<AudioSource>().Stop();
				m_bRun = false;
			}
		}
	}
	
	public void	FadeIn( float fDelay, float volume)
	{
		m_fVolumes = volume;
		if( 0 >= fDelay )
		{
			m_bRun = false;
			GetComponent<AudioSource>().volume = m_fVolumes;
			return;
		}
		m_fDelay = 0;
		m_fDelays = fDelay;
		GetComponent<AudioSource>().volume = 0;
		m_bFadeIn = true;
		m_bRun = true;
	}
	
	public void FadeOut( float fDelay )
	{
		if( 0 >= fDelay )
		{
			GetComponent<AudioSource>().Stop();
			return;	
		}
		m_fDelay = 0;
		m_fDelays = fDelay;
		GetComponent<AudioSource>().volume = m_fVolumes;
		m_bFadeIn = false;
		m_bRun = true;
	}
	
}
