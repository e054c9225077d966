/*
 * Plays an actor's burn-away death. Burn swaps each skinned mesh to a dissolve shader and starts a
 * 0.75 second timer, and LateUpdate drives the dissolve down; once the timer runs out it removes
 * the actor from its team, frees its data and deactivates it. ResetToOriginal puts the saved
 * shaders back and halts the timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActorDie : MonoBehaviour
{
	private ActorController	_actorController = null;
	private bool	m_Burn = false;
	private List<Shader> m_OriginalShader = new List<Shader>();

	private float	m_LifeTimes = 0f;
	private float	m_LifeCurr = 0f;

	// Use this for initialization
	void Start ()
	{
		_actorController = gameObject.GetComponent <ActorController>();
	}

	// Update is called once per frame
	void LateUpdate ()
	{
		// Falls back to Unity's frame time when no 3D camera controller exists.
		float deltaTime = CameraController.camera3d == null ? Time.deltaTime : CameraController.camera3d.deltaTime;
		if ( m_LifeCurr > 0 )
		{
			m_LifeCurr -= deltaTime;
			if( m_LifeCurr < 0 )
			{
				// Monsters also report their death to the current zone, and when pooled while the
				// mission asks for more memory they leave the pool and request an unload of unused
				// assets.
				if( _actorController.actor.actorType == ActorType.MONSTER )
				{
					MonsterActor monster = _actorController.actor as MonsterActor;
					if( monster != null )
					{
						if( QuestManager.instance.currentZoneData != null )
						{
							QuestManager.instance.currentZoneData.OnEndMonsterDead();
						}
					}

					if (_actorController.isInPool && GameManager.instance.missionController != null && GameManager.instance.missionController.ShouldMakeMoreMemoryOnLevelLoad())
					{
						monster.IsActorDestoryed = true;
						_actorController.isInPool = false;
						MonsterSpawnManager.instance.RemoveFromPool(_actorController.gameObject);
						GameManager.instance.RequestToUnloadUnusedAssets();
					}
				}
				GameManager.instance.currentGameModeController.teamManager.RemoveActor(_actorController.actor);
				_actorController.FreeData();
				_actorController.actor.FreeData();
				_actorController.actor.actorController.gameObject.SetActive(false);
			}
			else
			{
				for( int i = 0; i < _actorController.skinnedMeshRendererList.Count; i++ )
				{
					Renderer renderer = _actorController.skinnedMeshRendererList[i];
					renderer.material.SetFloat( "_BurnAmount", m_LifeCurr / m_LifeTimes );
					renderer.material.SetFloat( "_BurnLine", (m_LifeCurr / m_LifeTimes) * 0.03f );
				}
			}
		}
	}

	public void Burn( bool inDontDestroy = false )
	{
		// m_Burn stays set after the death finishes, so further Burn calls are ignored until
		// ResetToOriginal clears it.
		if (m_Burn) {
			return;
		}

		m_Burn = true;

		if (_actorController == null) {
			_actorController = gameObject.GetComponent<ActorController>();
		}
		m_LifeCurr = m_LifeTimes = 0.75f;
		_actorController.actorFlash.FlashStop();

		m_OriginalShader.Clear();
		for( int i = 0; i < _actorController.skinnedMeshRendererList.Count; i++ )
		{
			Renderer renderer = _actorController.skinnedMeshRendererList[i];
			// Original shaders are stored in renderer list order, which ResetToOriginal relies on
			// to restore them by index.
			m_OriginalShader.Add(renderer.material.shader);

			renderer.material.shader = GameResource.GetMaterialShader( GameResource.GetMaterialName(MaterialKind.DIFFUSE_DISSOLVE) );
			renderer.material.SetTexture( "_BurnMap", jRes.LoadData_UI<Texture>( "Textures/Dissolve" ) );
			renderer.material.SetColor( "_BurnColor", Color.red );
			renderer.material.SetFloat( "_BurnAmount", 1f );
			renderer.material.SetFloat( "_BurnLine", 0.03f );
		}

	}

	// Burn 이후 다시 원래상태로 되돌릴 필요성이 생길 수도 있음
	public void ResetToOriginal()
	{
		if (m_Burn == false) {
			return;
		}

		m_Burn = false;
		// Zeroing the timer stops LateUpdate from continuing the dissolve or finishing the death;
		// the burn parameters already set on the materials are left in place.
		m_LifeCurr = 0f;

		for( int i = 0; i < _actorController.skinnedMeshRendererList.Count; i++ )
		{
			Renderer renderer = _actorController.skinnedMeshRendererList[i];
			renderer.material.shader = m_OriginalShader[i];
		}
	}
}
