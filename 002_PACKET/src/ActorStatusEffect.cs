/*
 * Plain data records for status effects. StatusEffectDataInfo holds one effect's group and level,
 * its buff and caster kinds, lifetime, display text, icon and effect placement, duplication and
 * cooldown settings, and lists of effect types and groups. EffectTypeData pairs one effect type
 * string with its parameter strings. Neither class has any logic.
 */
using UnityEngine;
using System.Collections.Generic;

//
//	status effect info
//
public class StatusEffectDataInfo
{
	// Whether a hard-mode effect is switched on in the stage info.
	public enum Select
	{
		NonActive = 0,
		Active = 1
	}

	public string							statusEffectID;
	public string							statusEffectGroup;
	public int								statusEffectLevelInGroup;
	public ActorStatusEffect.BuffType		buffType;
	public ActorStatusEffect.CasterType		casterType;
	public float							lifeTime;

	public string							nameStringId;
	public string							descriptionStringId;

	public string							textParam1;
	public string							textParam2;
	public string							textParam3;
	public string							textParam4;
	public string							textParam5;
	
	public string							iconSpriteName;
	public bool								hideIcon;

	public string							effectPrefabName;
	public string							effectBoneName1;
	public string							effectBoneName2;
	public string							effectBoneName3;
	public float							effectOffsetY;

	public bool								applyEffectRotation;
	public bool								loopEffect;
	public bool								destroyOnHitAction;

	public float							maxLifeTimeWhenDuplicating;

	public float							coolTime;
	/// <summary>
	/// All four lists start empty rather than null, so code that fills or reads them needs no null
	/// check.
	/// </summary>
	public List<string>						effectTypeList = new List<string>();
	public List<string>						pvpEffectTypeList = new List<string>();
	public List<string>						removeStatusEffectGroupList = new List<string>();
	public List<string>						noApplyStatusEffectGroupList = new List<string>();
};

//
//	effect type from xml
//
public class EffectTypeData
{
	public string							effectType;
	public List<string>						parameter = new List<string>();
};
