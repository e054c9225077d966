using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A monster of the mini game. Hits lower its hit points and those of the part being aimed at; a
/// broken part, a death and a "never die" monster running out of hit points are reported to
/// MiniGame.
/// </summary>
public class MGUnitMonster : MGUnitBase
{
	private List<MGPartsData> _partsList = new List<MGPartsData>();
	private Coroutine _burn = null;

	public bool neverdie { get; set; }

	protected override void OnAwake()
	{
	}

	public override void Initialize(MGUnitType unitType)
	{
		base.Initialize(unitType);

		_partsList = data.CreateParts();
		for (int i = 0; i < _partsList.Count; i++)
			_partsList[i].boneTransform = FindBone(transform, _partsList[i].partsName);
	}

	private static Transform FindBone(Transform root, string boneName)
	{
		for (int i = 0; i < root.childCount; i++)
		{
			Transform child = root.GetChild(i);
			if (child.name == boneName)
				return child;
			Transform found = FindBone(child, boneName);
			if (null != found)
				return found;
		}
		// Not in the model: looked up by name, as the model's direct child.
		return root.Find(boneName);
	}

	protected override void OnUpdate(float deltaTime)
	{
	}

	protected override void OnAnimationEnd(MGAniType aniType)
	{
		if (MGAniType.DieEnd == aniType && null != MiniGame.Instance)
			MiniGame.Instance.MonsterDieEnd(this);
	}

	/// <summary>
	/// The unbroken part the player aims at, or null when the monster has none left.
	/// </summary>
	public MGPartsData GetTargetParts()
	{
		for (int i = 0; i < _partsList.Count; i++)
		{
			if (!_partsList[i].broken && null != _partsList[i].boneTransform)
				return _partsList[i];
		}
		return null;
	}

	/// <summary>
	/// Monsters do not fight back in the mini game.
	/// </summary>
	public override void Attack(MGUnitBase attackTarget)
	{
		_target = attackTarget;
	}

	public override void Hit(int damage, bool isCritical)
	{
		if (!hitable || null == MiniGame.Instance)
			return;

		MiniGame game = MiniGame.Instance;

		hp -= damage;
		game.ShowDamage(damage, isCritical, transform.position + new Vector3(0f, data.height * 0.5f, 0f));
		if (MGUnitType.GoblinTreasure == data.unitType)
			game.ShowGoblinHitEffect();
		else
			game.ShowSwordHitEffect();

		MGPartsData parts = GetTargetParts();
		if (null != parts)
		{
			parts.hp -= damage;
			if (parts.broken)
				game.MonsterPartsBreak(this, parts);
		}

		if (hp <= 0)
		{
			hp = 0;
			hitable = false;
			if (neverdie)
				game.MonsterNeverDie(this);
			else
				game.MonsterDieStart(this);
			return;
		}

		if (MGAniType.Idle == _currAniType || MGAniType.Hit == _currAniType || MGAniType.None == _currAniType)
			SetAnimation(MGAniType.Hit);
	}

	/// <summary>
	/// Burns the model away over 'duration' seconds (the materials' _BurnAmount goes from 0 to 1).
	/// </summary>
	public void Burn(float duration)
	{
		if (!gameObject.activeInHierarchy)
			return;
		if (null != _burn)
			StopCoroutine(_burn);
		_burn = StartCoroutine(CrtBurn(duration));
	}

	IEnumerator CrtBurn(float duration)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		float t = 0f;
		while (t < duration)
		{
			SetBurnAmount(renderers, t / duration);
			t += Time.deltaTime;
			yield return null;
		}
		SetBurnAmount(renderers, 1f);
		_burn = null;
	}

	private static void SetBurnAmount(Renderer[] renderers, float amount)
	{
		for (int i = 0; i < renderers.Length; i++)
		{
			if (null == renderers[i])
				continue;
			Material[] materials = renderers[i].materials;
			for (int m = 0; m < materials.Length; m++)
			{
				if (null != materials[m])
					materials[m].SetFloat("_BurnAmount", amount);
			}
		}
	}

	void OnEnable()
	{
		// A pooled monster comes back unburnt.
		_burn = null;
		SetBurnAmount(GetComponentsInChildren<Renderer>(true), 0f);
	}
}
