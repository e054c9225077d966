/*
 * Drives a legacy Animation component by hand instead of letting Unity play clips. The Play
 * overloads pick a clip and set its start time, speed, end time and flags. OnMove advances the
 * clip time manually, samples the pose, and returns root motion taken from the slot or biped
 * transform's local position change. During a cross-fade it blends the previous clip with the new
 * one. OnFrame reports frame changes to the parent ActorController, which is also told when a
 * non-repeating clip finishes.
 */
using UnityEngine;
using System.Collections.Generic;


public class ActorAnimation : MonoBehaviour
{
	private ActorController _actorController = null;
	
	private Transform m_Biped = null;
	private Transform m_SlotP = null;
	private Vector3 m_BipedPosition = Vector3.zero;
	
	private float m_CrossTime = 0.0f;
	private float m_CrossTimes = 0.0f;
	private bool m_Center = false;
	private bool m_Move = false;
	private bool m_Repeat = false;

	// Animation
	private Animation mAnimation = null;

	/// <summary>
	/// m_CrossName is the previous clip fading out, and m_AniDummy is a clip sampled at time 0
	/// before each switch so the last pose is overwritten.
	/// </summary>
	string m_CrossName = string.Empty;
	string m_AniName = string.Empty;
	string m_AniDummy = string.Empty;

	int m_Frame = -1;
	/// <summary>
	/// End time of the previous clip, used to hold it just below its end while it fades out.
	/// </summary>
	float m_CrossTimeLength = -1.0f;
	/// <summary>
	/// Playback end time of the current clip (clip length, or a shorter break time); passing it
	/// repeats or completes the clip.
	/// </summary>
	float m_TimeLength = -1.0f;

	public int mFrame { get { return m_Frame; } }

	void Awake()
	{
		mAnimation = GetComponent<Animation>();
		if(mAnimation != null)
		{
			// Nothing plays on its own; poses come only from the explicit Sample calls below.
			mAnimation.playAutomatically = false;
		}

		string AniDummyClip = "Dummy";
		// The dummy clip is chosen by the object's name, otherwise "Dummy". If no state has that
		// name, m_AniDummy stays empty and the dummy sampling in Play is skipped.
		if (transform.name.CompareTo("Warrior") == 0 || transform.name.CompareTo("MonWarrior") == 0 || transform.name.CompareTo("MonSwordMan") == 0 || transform.name.CompareTo("MonSwordMaster") == 0)
			AniDummyClip = "Warrior_ATK_Skill_DemolitionPist_01";
		else if (transform.name.CompareTo("Cleric") == 0 || transform.name.CompareTo("MonCleric") == 0 || transform.name.CompareTo("MonGuardian") == 0 || transform.name.CompareTo("MonPaladin") == 0)
			AniDummyClip = "Cleric_Attack_01";
		else if (transform.name.CompareTo("TyphoonKim") == 0)
			AniDummyClip = "ATK_Attack004_StraightArm";

		foreach (AnimationState item in GetComponent<Animation>())   // 처음엔 첫번째 애니를 아무것도 로드안되게 함.
		{
			if (item.name.CompareTo(AniDummyClip) == 0)
			{
				m_AniDummy = item.name;
				break;
			}
		}
	}

	public int anicount()
	{
		return mAnimation.GetClipCount();
	}

	public void RemoveUnusedClip(List<string> useList)
	{
		// Every clip not in useList is removed, except the four dummy clips that Awake may select.
		foreach (AnimationState animation in mAnimation)
		{
			if (animation.name == "Dummy" || animation.name == "Warrior_ATK_Skill_DemolitionPist_01" || animation.name == "Cleric_Attack_01" || animation.name == "ATK_Attack004_StraightArm")
				continue;
			if (!useList.Contains(animation.name))
				mAnimation.RemoveClip(animation.name);
		}
	}

	void Start()
	{
		OnActorController();
	}

	private void OnActorController()
	{
		if(_actorController == null)
		{
			_actorController = GameUtility.GetComponentInParent<ActorController>(transform);
		}
	}

	/// <summary>
	/// Resolved lazily on first use and cached; the slot transform is looked up at the same time
	/// and may stay null.
	/// </summary>
	public Transform GetBiped()
	{
		if(m_Biped == null)
		{
			m_SlotP = GameUtility.GetSlotP(transform);
			m_Biped = GameUtility.GetBiped(transform);
		}
		
		return m_Biped;
	}

	/// <summary>
	/// A zero deltaTime only resamples the current pose and measures movement. Play uses this to
	/// apply the first frame without advancing time.
	/// </summary>
	public Vector3 OnMove(float deltaTime)
	{
		if( string.IsNullOrEmpty(m_AniName) )
			return Vector3.zero;
		
		if( deltaTime > 0.0f )
		{
			float fSpeed = 1.0f;
			if( _actorController != null )
			{
				fSpeed = _actorController.actor.GetAnimationSpeedRate ();
			}
			
			// Time is advanced manually, for example speed 1, deltaTime 0.02 and actor rate 1.5
			// add 0.03 seconds.
			mAnimation[m_AniName].time += mAnimation[m_AniName].speed*deltaTime*fSpeed;

			
			// While a cross-fade runs, the repeat and completion checks are skipped until the fade
			// time has elapsed.
			if( m_CrossTimes > 0.0f )
			{
				m_CrossTime += deltaTime;
				if( m_CrossTime >= m_CrossTimes )
				{
					m_CrossTime = 0.0f;
					m_CrossTimes = 0.0f;
				}
			}else
				if( m_Repeat == true )
			{
				if( m_TimeLength < mAnimation[m_AniName].time )
				{
					mAnimation[m_AniName].time = 0.0f;
				}
			}else if( m_TimeLength < mAnimation[m_AniName].time )
			{
				// On completion the remaining frames are reported with ignoreKeyAction set, and
				// the controller is notified. With no controller, time is held at the end.
				OnFrame(true);
				if( _actorController != null )
				{
					m_BipedPosition.Set(0,0,0);
					_actorController.OnAnimationComplete();
				}else
				{
					mAnimation[m_AniName].time = m_TimeLength;
				}
				return Vector3.zero;
			}
		}
		
		Vector3 move = Vector3.zero;
		
		if( m_CrossTimes > 0.0f )
		{
			if( mAnimation[m_CrossName]!=null && mAnimation[m_CrossName].time > m_CrossTimeLength )
			{
				mAnimation[m_CrossName].time = m_CrossTimeLength - 0.01f;
			}
			mAnimation[m_CrossName].enabled = true;
			mAnimation[m_AniName].enabled = true;
			mAnimation[m_CrossName].layer = 0;
			mAnimation[m_AniName].layer = 0;
			// Weights move linearly from the old clip to the new one, for example 0.1 s into a 0.2
			// s fade gives each clip 0.5.
			mAnimation[m_CrossName].weight = 1.0f-m_CrossTime/m_CrossTimes;
			mAnimation[m_AniName].weight = 1.0f-mAnimation[m_CrossName].weight;
			mAnimation.Sample();
			// States are disabled and weights zeroed right after sampling, so they do not leak
			// into the next Sample call.
			mAnimation[m_CrossName].enabled = false;
			mAnimation[m_AniName].enabled = false;
			mAnimation[m_CrossName].weight = 0.0f;
			mAnimation[m_AniName].weight = 0.0f;
		}else
		{
			mAnimation[m_AniName].enabled = true;
			mAnimation[m_AniName].layer = 0;
			mAnimation[m_AniName].weight = 1.0f;
			mAnimation.Sample();
			mAnimation[m_AniName].enabled = false;
			mAnimation[m_AniName].weight = 0.0f;
		}

		if(GetBiped() != null)
		{
			Transform ObjMove = m_SlotP;
			if(ObjMove == null)
			{
				ObjMove = GetBiped();
			}
			
			// Movement is the horizontal change in the root's local position since the last call.
			// Play zeroes the stored position, and its OnMove(0) call re-bases it.
			move = ObjMove.localPosition-m_BipedPosition; move.y = 0;
			m_BipedPosition = ObjMove.localPosition;
			if(m_Move == true)
			{
				// The delta is turned into world space and scaled by localScale.x. A simulated
				// actor in simulation mode drops any jump longer than 1 unit.
				move = transform.TransformDirection(move)*transform.localScale.x;
				if (GameTestProperty.bSimulationMode && _actorController != null && _actorController.actor.controllerType == CharacterControllerType.SIMULATE && move.sqrMagnitude > 1.0f)
				{
					move = Vector3.zero;
				}
			}else
			{
				move = Vector3.zero;
			}

			// Keeps the biped's x and z at its offset from the slot, or at zero when there is no
			// slot, so the sampled root motion does not move the model itself.
			if(m_Center == true)
			{
				Vector3 position = GetBiped().localPosition;
				position.x = position.z = 0.0f;
				if(m_SlotP != null)
				{
					Vector3 Posion = (GetBiped().localPosition - m_SlotP.localPosition);
					position.x += Posion.x;
					position.z += Posion.z;
				}
				GetBiped().localPosition = position;
			}

			// No root motion is applied while cross-fading.
			if(m_CrossTimes > 0.0f)
			{
				move = Vector3.zero;
			}
		}
		
		if(m_Move == true )
		{
			return move;
		}
		
		return Vector3.zero;
	}

	public void OnFrame(bool ignoreKeyAction = false)
	{
		if( string.IsNullOrEmpty(m_AniName) )
			return;

		// The frame index is the truncated time times frame rate, for example 0.5 s at 30 fps
		// gives frame 15. The controller receives both the previous and the new frame.
		int iFrame = (int)(mAnimation[m_AniName].time*mAnimation[m_AniName].clip.frameRate);

		if( m_Frame != iFrame )
		{
			int InPrevFrame = m_Frame;

			m_Frame = iFrame;

			if( _actorController != null )
			{
				_actorController.OnAnimationFrame(InPrevFrame, iFrame, ignoreKeyAction);
			}
		}
	}

	public bool CheckEvasion()
	{
		if (string.IsNullOrEmpty(m_AniName))
			return false;

		// Uses the same frame calculation as OnFrame and lets the controller decide whether
		// evasion is allowed at that frame.
		int iFrame = (int)(mAnimation[m_AniName].time * mAnimation[m_AniName].clip.frameRate);

		if (_actorController != null)
		{
			return _actorController.CanPlayEvasion(iFrame);
		}
		return false;
	}

	public void Play (float inSpeedWeight, bool callOnFrame = true)
	{
		if( string.IsNullOrEmpty(m_AniName) )
			return;

		// Changes only the current clip's speed; a time past the clip length is wrapped back by
		// one length.
		mAnimation[m_AniName].speed = inSpeedWeight;

		if( mAnimation[m_AniName].time > mAnimation[m_AniName].length)
		{
			mAnimation[m_AniName].time -= mAnimation[m_AniName].length;
		}

		if (callOnFrame)
		{
			OnMove(0.0f);
			
			OnFrame();
		}
	}

	public void Play(string str, int frame, int frameLength, bool bCenter, bool bMove, bool bRepeat, float inSpeedWeight, float inStartTime = 0.0f, float inBreakTime = 0.0f)
	{
		// Samples the dummy clip first whenever a clip has played before, which happens even if
		// the requested clip turns out to be missing.
		if (m_AniName.Length > 0 && m_AniDummy.Length > 0)  // 더미애니 동작
		{
			mAnimation[m_AniDummy].time = 0.0f;
			mAnimation[m_AniDummy].enabled = true;
			mAnimation[m_AniDummy].layer = 0;
			mAnimation[m_AniDummy].weight = 1.0f;
			mAnimation.Sample();
			mAnimation[m_AniDummy].enabled = false;
			mAnimation[m_AniDummy].weight = 0.0f;
		}

		// An unknown clip leaves all previous state in place.
		if (mAnimation.GetClip(str) == null)
			return;
		m_AniName = str;
		m_Center = bCenter;
		m_Repeat = bRepeat;
		m_Move = bMove;

		if(frameLength < 0)
		{
			frameLength = (int)(mAnimation[m_AniName].clip.length * mAnimation[m_AniName].clip.frameRate);
		}
		
		// Moving clips loop; others play once.
		mAnimation[m_AniName].wrapMode = (m_Move == false) ? WrapMode.Once : WrapMode.Loop;

		// With a start time and positive speed, m_Frame is set to the current frame so earlier
		// frames are not reported. Otherwise -1 makes the first OnFrame report the start frame.
		if (inStartTime > 0.0f)
		{
			mAnimation[m_AniName].time = inStartTime;
			if (inSpeedWeight > 0.0f)
			{
				m_Frame = (int)(mAnimation[m_AniName].clip.frameRate * mAnimation[m_AniName].time);
			}
			else
			{
				m_Frame = -1;
			}
		}
		else
		{
			// A frame start is converted to seconds, for example frame 15 at 30 fps gives 0.5 s.
			mAnimation[m_AniName].time = frame / mAnimation[m_AniName].clip.frameRate;
			m_Frame = -1;
		}

		m_BipedPosition.Set(0, 0, 0);

		if( inBreakTime > 0.0f )
		{
			// The break time can only shorten playback, for example a break of 0.8 on a 1.2 s clip
			// ends at 0.8.
			m_TimeLength = (inBreakTime < mAnimation[m_AniName].clip.length) ? inBreakTime : mAnimation[m_AniName].clip.length;
		}else
		{
			m_TimeLength = mAnimation[m_AniName].clip.length;
		}
		
		mAnimation[m_AniName].speed = inSpeedWeight;

		// Applies the first pose, re-bases root motion and reports the first frame immediately.
		OnMove(0.0f);
		
		OnFrame();
	}
	
	public void Play(string str, int frame, int frameLength, bool bCenter, bool bMove, bool bRepeat, float inSpeedWeight, float fCross, float inStartTime, float inBreakTime)
	{
		// A fade is recorded only when switching from a different clip; replaying the same clip
		// restarts it without blending.
		if(m_AniName.Length > 0 && m_AniName.CompareTo(str) != 0)
		{
			m_CrossTimes = fCross;
			m_CrossTime = 0.0f;
			m_CrossName = m_AniName;
			m_CrossTimeLength = m_TimeLength;
		}
		
		Play(str, frame, frameLength, bCenter, bMove, bRepeat, inSpeedWeight, inStartTime, inBreakTime);
	}

	// 단순히 플레이
	public void Play()
	{
		if (null == mAnimation)
			return;

		// Plays only the first animation state, once, without movement.
		foreach (AnimationState state in mAnimation)
		{
			Play(state.name, 0, -1, false, false, false, 1.0f);
			break;
		}
	}

	public void PlayRepeat(string name)
	{
		Play(name, 0, -1, true, true, true, 1.0f);
	}
	
	public void Speed(float speed)
	{
		// Sets every state's speed. The Play overloads later overwrite the current clip's speed.
		foreach (AnimationState state in mAnimation)
		{
			state.speed = speed;
		}
	}
	
	public float GetTimes()
	{
		return mAnimation[m_AniName].clip.length;
	}

	public float GetFrameRate(string inAniName)
	{
		return mAnimation[inAniName].clip.frameRate;
	}

	public void SetForcedRepeat()
	{
		m_Repeat = true;
	}

	public float GetActionTimeRatio()
	{
		if( string.IsNullOrEmpty(m_AniName) )
			return 0.0f;
		
		// Progress toward the end time, for example 0.3 s of a 0.6 s end time gives 0.5.
		return mAnimation[m_AniName].time/m_TimeLength;
	}
}
