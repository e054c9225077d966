/*
 * Pulls opposing actors toward this object for m_LifeTime seconds: each frame, every active actor
 * within m_GravityRange gets SetGravity with this transform, meaning players for a MONSTER source
 * and monsters for a PLAYER source.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorGravity : MonoBehaviour
{
	public ActorType	m_CharacterType = ActorType.MONSTER;

	public float	m_GravityRange = 3.0f;
	public float	m_GravityValue = 0.3f;

	public float	m_LifeTime = 3.0f;

	void Update()
	{
		m_LifeTime -= CameraController.camera3d.deltaTime;
		if ( m_LifeTime < 0 )
		{
			DestroyObject( gameObject );
			return;
		}

		List<Actor> actorList = GameManager.instance.currentGameModeController.teamManager.allActorList;
		if ( actorList != null )
		{
			for( int i = actorList.Count-1; i >= 0; i-- )
			{
				Actor iActor = actorList[i];
				if (iActor.actorController == null) {
					continue;
				}
				
				if(false == iActor.actorController.gameObject.activeSelf )
					continue;
				
				if ( Vector3.Distance(transform.position, iActor.transform.position) < m_GravityRange )
				{
					// Actors of the source's own type are never pulled, and neither are actor
					// types other than PLAYER and MONSTER.
					if (m_CharacterType == ActorType.MONSTER && iActor.actorType == ActorType.PLAYER	||
						m_CharacterType == ActorType.PLAYER && iActor.actorType == ActorType.MONSTER	)
					{
						iActor.actorController.SetGravity(transform, m_GravityValue);
					}
				}
			}
		}
	}
}
