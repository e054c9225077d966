/*
 * Keeps an object resting on the PropGround layer by casting a ray down from one unit above it
 * each frame and placing it 0.08 above the hit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ActorGround : MonoBehaviour
{
	private int	m_LayerMask = 0;

	void Awake()
	{
		m_LayerMask = 1 << LayerMask.NameToLayer("PropGround");
	}

	// Use this for initialization
	void Start ()
	{
		LateUpdate();
	}	

	// Update is called once per frame
	void LateUpdate ()
	{
		RaycastHit	hit;
		Vector3 raycastPos = transform.position + (Vector3.up * 1);
		// With no ground below, the position is left as it is.
		if( Physics.Raycast( raycastPos, -Vector3.up, out hit, float.PositiveInfinity, m_LayerMask ))
		{
			Vector3 hitPoint = hit.point;
			hitPoint.y += 0.08f;

			Vector3 pos = transform.position;
			raycastPos.Set( pos.x, hitPoint.y, transform.position.z );
			transform.position = raycastPos;
		}
	}
}


[System.Serializable]
public class ActorHit
{
	public List<Transform>	m_TransformList = new List<Transform>();
	public List<Renderer>	m_RendererList	= new List<Renderer>();
}
