using UnityEngine;

/// <summary>
/// A unit of the mini game: stats from MGUnitData, one animation at a time (advancing to the next
/// one when a non-looping animation ends), and the attack/hit hooks of the concrete units.
/// </summary>
public abstract class MGUnitBase : MonoBehaviour
{
	protected Animation _animation = null;
	protected MGAniType _currAniType = MGAniType.None;
	protected MGAniData _currAniData = null;
	protected MGUnitBase _target = null;
	protected bool _doAttack = false;

	public MGUnitData data { get; private set; }
	public int hp { get; set; }
	public int atk { get; set; }
	public bool hitable { get; set; }

	protected abstract void OnAwake();

	protected abstract void OnUpdate(float deltaTime);

	public abstract void Attack(MGUnitBase attackTarget);

	public abstract void Hit(int damage, bool isCritical);

	/// <summary>
	/// Called when a non-looping animation has played to its end, before the next one starts.
	/// </summary>
	protected virtual void OnAnimationEnd(MGAniType aniType)
	{
	}

	void Awake()
	{
		_animation = GetComponentInChildren<Animation>();
		if (null == _animation)
			_animation = gameObject.AddComponent<Animation>();
		_animation.playAutomatically = false;

		OnAwake();
	}

	/// <summary>
	/// Resets the unit to the type's stats, with no animation and no target. It is not hittable
	/// until the caller allows it.
	/// </summary>
	public virtual void Initialize(MGUnitType unitType)
	{
		data = MGUnitData.Get(unitType);
		hp = data.hp;
		atk = data.atk;
		hitable = false;
		_target = null;
		_doAttack = false;
		_currAniType = MGAniType.None;
		_currAniData = null;

		if (null != _animation)
		{
			_animation.Stop();
			// A model without a clip for an animation gets a blank clip of the data's length, so
			// the unit still runs through its timing.
			foreach (MGAniData aniData in data.aniDataList)
			{
				if (null == _animation.GetClip(aniData.aniName))
				{
					AnimationClip clip = new AnimationClip();
					clip.name = aniData.aniName;
					clip.length = aniData.length;
					clip.wrapMode = aniData.wrapMode;
					_animation.AddClip(clip, aniData.aniName);
				}
			}
		}
	}

	public void SetAnimation(MGAniType aniType)
	{
		MGAniData aniData = (null != data) ? data.GetAniData(aniType) : null;
		if (null == aniData || null == _animation)
		{
			_currAniType = MGAniType.None;
			_currAniData = null;
			return;
		}

		_currAniType = aniType;
		_currAniData = aniData;

		AnimationState state = _animation[aniData.aniName];
		if (null != state)
		{
			state.wrapMode = aniData.wrapMode;
			state.time = 0f;
		}
		_animation.Play(aniData.aniName);
	}

	void Update()
	{
		OnUpdate(Time.deltaTime);

		if (MGAniType.None == _currAniType || null == _currAniData)
			return;
		if (WrapMode.Loop == _currAniData.wrapMode)
			return;

		AnimationState state = _animation[_currAniData.aniName];
		if (null != state && state.enabled && state.time < state.length)
			return;

		MGAniType ended = _currAniType;
		MGAniType next = _currAniData.next;
		OnAnimationEnd(ended);

		// The end hook may already have started another animation.
		if (ended == _currAniType)
		{
			if (MGAniType.None == next)
			{
				_currAniType = MGAniType.None;
				_currAniData = null;
			}
			else
			{
				SetAnimation(next);
			}
		}
	}
}
