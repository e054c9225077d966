/*
 * Drives a single fired projectile. Awake makes sure a Rigidbody and AudioSource exist, Start
 * gives the bullet one impulse along its aimed forward and starts any looping sound, and
 * LateUpdate retires it by lifetime or distance travelled while turning it to face its motion and
 * spawning periodic effects. OnTriggerEnter decides what a contact means: actors of a different
 * type than m_CharacterStyle take a hit through BattleUtility.AttackBullet, and walls or ground
 * end the bullet, with BOMB bullets also attacking with no target.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ActorBullet : MonoBehaviour
{
	public ActorType	m_CharacterStyle = ActorType.UNKNOWN;
	public BULLET_SHOOT_TYPE	m_ShootType = BULLET_SHOOT_TYPE.STRAIGHT;

	public float	m_ShootAxisX = 0f;
	public float	m_ShootAxisY = 0f;

	public BULLET_HIT_TYPE	m_HitType = BULLET_HIT_TYPE.BASIC;
	public HitId	m_HitID = HitId.None;
	public float	m_HitDistance = 0f;
	public float	m_HitJump = 0f;
	public float	m_HitWaitTimes = 0f;
	public GameObject	m_HitEffect;
	public AudioClip	m_HitSound;
	public float	m_HitVolume = 1f;

	private float	m_RepeatTime = 0;
	public float	m_RepeatTimes = 0;
	public GameObject	m_RepeatEffect;
	public AudioClip	m_RepeatSound;
	public float	m_RepeatVolume = 1f;

	public float	m_BombRange = 1f;
	public GameObject	m_BombEffect;
	public AudioClip	m_BombSound;
	public float	m_BombVolume = 1f;

    protected BaseStat m_Stat = null;
    public float m_MaxDistance = 10.0f;
    public float m_LifeTimes = 10.0f;
    public float m_ShootPower = 500.0f;
    public float m_AttackPercent = 1.0f;
    private Vector3 m_vPosition = Vector3.zero;    

	void Awake()
	{
		// Start and LateUpdate call GetComponent for both components without null checks, so they
		// are added here when the prefab lacks them.
		if( gameObject.GetComponent<Rigidbody>() == null )
		{
			gameObject.AddComponent<Rigidbody>();
		}

		if( gameObject.GetComponent<AudioSource>() == null )
		{
			gameObject.AddComponent<AudioSource>();
		}
	}

	// Use this for initialization
	void Start ()
	{
		// The spawn position seeds the per-frame travel measurement in LateUpdate.
		m_vPosition = transform.position;
		// Shoot types other than STRAIGHT and CURVE leave the Rigidbody's gravity setting as it
		// is.
		switch( m_ShootType )
		{
		case BULLET_SHOOT_TYPE.STRAIGHT:
			GetComponent<Rigidbody>().useGravity = false;
			break;
		case BULLET_SHOOT_TYPE.CURVE:
			GetComponent<Rigidbody>().useGravity = true;
			break;
		}
		// The axis angles are applied on top of the spawn rotation before the force, so they tilt
		// the launch direction; the force is applied once and the body then coasts.
		transform.rotation *= Quaternion.Euler(m_ShootAxisX, m_ShootAxisY, 0);

		GetComponent<Rigidbody>().AddForce(transform.forward * m_ShootPower);

		m_RepeatTime = m_RepeatTimes;
		if( m_RepeatSound != null )
		{
			GetComponent<AudioSource>().clip = m_RepeatSound;
			GetComponent<AudioSource>().loop = true;
			GetComponent<AudioSource>().Play();
			GetComponent<AudioSource>().volume = m_RepeatVolume;
		}
	}

	// Update is called once per frame
	void LateUpdate ()
	{
		float deltaTime = CameraController.camera3d.deltaTime;

		// A lifetime of zero or less turns off the lifetime check; a positive one is counted down
		// and the bullet is destroyed once it drops below zero.
		if ( m_LifeTimes > 0 )
		{
			m_LifeTimes -= deltaTime;
			if( m_LifeTimes < 0 )
			{
				DestroyObject( gameObject );
				return;
			}
		}
		if ( m_ShootPower > 0 )
		{
			// Measures how far the bullet moved since the last frame; the distance to zero is
			// simply the shift's length.
			Vector3 vShift = transform.position - m_vPosition;
			float fShiftDistance = Vector3.Distance(vShift, Vector3.zero);
			if (fShiftDistance > 0)
			{
				// m_MaxDistance is the remaining travel budget: 10 with 0.5 moved per frame is
				// used up after 20 frames. A budget of zero or less means no distance limit.
				if ( m_MaxDistance > 0 )
				{
					m_MaxDistance -= fShiftDistance;
					if( m_MaxDistance <= 0 )
					{
						DestroyObject( gameObject );
						return;
					}
				}
				m_vPosition = transform.position;
				vShift.Normalize();
				if (vShift.x != 0 || vShift.y != 0 || vShift.z != 0)
				{
					// Turns the bullet to face its direction of travel, so a CURVE bullet tilts
					// downward as gravity bends its path.
					transform.rotation = Quaternion.LookRotation(vShift,Vector3.up);
				}
			}
		}

		if( m_RepeatTimes > 0 )
		{
			if( m_RepeatEffect != null )
			{
				// The repeat timer restarts at m_RepeatTimes each time it passes below zero, so
				// the effect spawns about every m_RepeatTimes seconds, attached to the bullet's
				// transform.
				m_RepeatTime -= deltaTime;
				if( m_RepeatTime < 0 )
				{
					m_RepeatTime = m_RepeatTimes;
					int hideFlags = 1;
					CameraController.game3d.CreateEffectDetail( m_RepeatEffect, transform, 0, 0, 0, Vector3.zero, 1f, hideFlags, EFFECT_DUMMY.None, 0, string.Empty, 0, 0, 0, 0, EFFECT_DESTROY_TYPE.None, 0f );
				}
			}
		}
	}

	public BaseStat Stat
	{
		get { return m_Stat; }
		set { m_Stat = value; }
	}

	/// <summary>
	/// Only contacts on these four named layers count; anything else is ignored by OnTriggerEnter.
	/// </summary>
	bool IsCollisionLayer(int layer)
	{
		if (layer == LayerMask.NameToLayer("Unit")) {
			return true;
		}

		if (layer == LayerMask.NameToLayer("UnitHit")) {
			return true;
		}

		if (layer == LayerMask.NameToLayer("PropWall")) {
			return true;
		}

		if (layer == LayerMask.NameToLayer("PropGround")) {
			return true;
		}

		return false;
	}

	void OnTriggerEnter( Collider col )
	{
		List<Renderer> renderers = null;
		// For an actor, the layer test uses the actor root's layer rather than the touched
		// collider's, and the renderer list found here is handed on to AttackBullet.
		ActorController actor = GameUtility.GetComponentInParent<ActorController>(col.transform);

		if (actor != null) {
			if (IsCollisionLayer(actor.gameObject.layer) == false) {
				return;
			}
			renderers = GameUtility.GetRendererList(actor, col.transform);
		} else {
			if (IsCollisionLayer(col.gameObject.layer) == false) {
				return;
			}
		}
		
		if ( actor != null )
		{
			// Contacts with actors of the bullet's own type are ignored, so a shot never hits its
			// own side.
			if( m_CharacterStyle == actor.actor.actorType )
				return;
			
			if( m_HitSound != null )
			{
				CameraController.camera3d.PlaySound( m_HitSound, transform.position, m_HitVolume );
			}
			
			// Damage is only dealt when Stat has been assigned; without it the bullet still plays
			// its sound and follows its hit type.
			if( m_Stat != null )
			{
				BattleUtility.AttackBullet(actor, renderers, this);
			}
			
			// On an actor, BASIC bullets are destroyed while PASS and BOMB bullets carry on
			// through.
			switch( m_HitType )
			{
			case BULLET_HIT_TYPE.BASIC:
				DestroyObject( gameObject );
				break;
			case BULLET_HIT_TYPE.PASS:
				break;
			case BULLET_HIT_TYPE.BOMB:
				break;
			}
		}
		else
		{
			// Any qualifying non-actor contact, such as a wall or ground, ends every bullet type
			// after its sound and effect.
			if( m_BombSound != null )
			{
				CameraController.camera3d.PlaySound( m_BombSound, transform.position, m_BombVolume );
			}
			
			switch( m_HitType )
			{
			case BULLET_HIT_TYPE.BASIC:
			case BULLET_HIT_TYPE.PASS:
				break;
			case BULLET_HIT_TYPE.BOMB:
				// Only BOMB bullets attack on a non-actor contact, and they pass no target and no
				// renderers.
				if( m_Stat != null )
				{
					BattleUtility.AttackBullet(null, null, this);
				}
				break;
			}
			
			if( m_BombEffect != null )
			{
				CameraController.game3d.CreateEffectDetail( m_BombEffect, transform, 0, 0, 0, Vector3.zero, 1f, 0, EFFECT_DUMMY.None, 0, string.Empty, 0, 0, 0, 0, EFFECT_DESTROY_TYPE.None, 0f );
			}
			DestroyObject( gameObject );
		}
	}
}
