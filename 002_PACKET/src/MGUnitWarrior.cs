/*
 * Drives a melee unit through a three-swing attack combo, firing sword effects and damage at set
 * times in each animation clip. Attack moves the combo from Attack1 to Attack2 to Attack3 and back
 * to Attack1, but only once the current swing has landed its hits. OnUpdate watches the clip time
 * and sets the _doAttack flags that allow the next step. DamageToTarget rolls spread and critical
 * chance against the stored target.
 */
using UnityEngine;


public class MGUnitWarrior : MGUnitBase
{
	/// <summary>
	/// Tracks the second hit of Attack2; Attack clears it together with _doAttack whenever a new
	/// swing starts.
	/// </summary>
	private bool _doAttack2 = false;

	/// <summary>
	/// Effect offsets are in the unit's local space: they are rotated by localRotation and added to
	/// position, while each angle is added to localEulerAngles.
	/// </summary>
	private Vector3 _effPosAttack1 = new Vector3(-0.41f, -0.22f, 1.53f);
	private Vector3 _effAngAttack1 = new Vector3(-20.6f, -0.35f, 2.1f);

	private Vector3 _effPosAttack2_1 = new Vector3(0.32f, 2.73f, 0.43f);
	private Vector3 _effAngAttack2_1 = new Vector3(-10.47f, 3.03f, 162.5f);
	private Vector3 _effPosAttack2_2 = new Vector3(-0.56f, 2.77f, 0.24f);
	private Vector3 _effAngAttack2_2 = new Vector3(4.72f, -12.53f, -145.83f);

	private Vector3 _effPosAttack3 = new Vector3(-0.84f, 0.96f, 0.68f);
	private Vector3 _effAngAttack3 = new Vector3(-6.41f, 8.7f, -59.57f);

	protected override void OnAwake()
	{
	}

	protected override void OnUpdate(float deltaTime)
	{
		if (MGAniType.None != _currAniType)
		{
			AnimationState ani = _animation[_currAniData.aniName];
			switch (_currAniType)
			{
				case MGAniType.Attack1:
					if (false == _doAttack && 0.03f < ani.time)
					{
						_doAttack = true;
						MiniGame.Instance.ShowSwordEmitEffect(transform.position + transform.localRotation * _effPosAttack1, transform.localEulerAngles + _effAngAttack1);
						DamageToTarget();
					}
					break;
				case MGAniType.Attack2:
					// Both hits share one if/else, so the second hit can only fire on a frame
					// after the first hit has set _doAttack.
					if (false == _doAttack && 0.2f < ani.time)
					{
						_doAttack = true;
						MiniGame.Instance.ShowSwordEmitEffect(transform.position + transform.localRotation * _effPosAttack2_1, transform.localEulerAngles + _effAngAttack2_1);
						DamageToTarget();
					}
					else if (false == _doAttack2 && 0.6f < ani.time)
					{
						_doAttack2 = true;
						MiniGame.Instance.ShowSwordEmitEffect(transform.position + transform.localRotation * _effPosAttack2_2, transform.localEulerAngles + _effAngAttack2_2);
						DamageToTarget();
					}
					break;
				case MGAniType.Attack3:
					if (false == _doAttack && 0.25f < ani.time)
					{
						_doAttack = true;
						MiniGame.Instance.ShowSwordEmitEffect(transform.position + transform.localRotation * _effPosAttack3, transform.localEulerAngles + _effAngAttack3);
						DamageToTarget();
					}
					break;
			}
		}
	}

	public override void Attack(MGUnitBase attackTarget)
	{
		// A request during a swing is dropped until that swing's hits have fired; None and other
		// animation types pass straight through.
		switch (_currAniType)
		{
			case MGAniType.Attack1:
				if (false == _doAttack)
					return;
				break;
			case MGAniType.Attack2:
				if (false == _doAttack || false == _doAttack2)
					return;
				break;
			case MGAniType.Attack3:
				if (false == _doAttack)
					return;
				break;
		}

		_target = attackTarget;
		_doAttack = false;
		_doAttack2 = false;

		// Any state other than Attack1 or Attack2, including Attack3 and None, restarts the combo.
		MGAniType nextAni = MGAniType.Attack1;
		switch (_currAniType)
		{
			case MGAniType.Attack1:
				nextAni = MGAniType.Attack2;
				break;
			case MGAniType.Attack2:
				nextAni = MGAniType.Attack3;
				break;
		}

		SetAnimation(nextAni);
	}

	public override void Hit(int damage, bool isCritical)
	{
	}

	void DamageToTarget()
	{
		if (null != _target && _target.hitable)
		{
			// Range(int,int) excludes its maximum, so rolls of 86 to 99 crit, 14 in 100.
			bool critHit = 85 < Random.Range(0, 100);
			// The multiplier is 1, plus a spread of -0.30 to 0.29, plus 1 on a crit; with atk 100,
			// a roll of 10 and a crit, the damage is (int)(100*2.1)=210.
			_target.Hit((int)(atk * (1f + Random.Range(-30, 30) * 0.01f + (critHit ? 1f : 0f))), critHit);
		}
	}
}
