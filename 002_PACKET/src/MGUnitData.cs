/*
 * Keeps one lazily built table of unit types, each with fixed hit points, attack and height, the
 * same thirteen animation entries, and for some types a list of breakable-part templates. Get
 * fills the table on its first call and then returns the shared instance for a type, or null for a
 * type that was never added. Animation entries are keyed by animation type and name the animation
 * recorded as next. Parts are never handed out directly: CreateParts copies the templates so each
 * spawned monster starts with its own full-hp parts.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fixed stats of each mini-game unit type: hit points, attack, height (the hit and damage
/// point is at half of it), animations and breakable parts.
/// </summary>
public class MGUnitData
{
	/// <summary>
	/// One entry per animation type; AddAni assigns through the indexer, so adding a type twice
	/// keeps the later settings.
	/// </summary>
	private readonly Dictionary<MGAniType, MGAniData> _aniDic = new Dictionary<MGAniType, MGAniData>();
	/// <summary>
	/// Shared by every monster of this unit type, so it is only read, through CreateParts.
	/// </summary>
	private readonly List<MGPartsData> _partsTemplate = new List<MGPartsData>();

	/// <summary>
	/// Private: instances exist only inside the table built by Get, and every unit type gets the
	/// identical animation set below.
	/// </summary>
	private MGUnitData(MGUnitType unitType, int hp, int atk, float height)
	{
		this.unitType = unitType;
		this.hp = hp;
		this.atk = atk;
		this.height = height;

		// The last argument is the animation recorded as next: Once entries that chain name it
		// (Appear and the attacks name Idle, DieStart names DieEnd, WinStart names WinEnd), while
		// looping entries and DieEnd record None.
		AddAni(MGAniType.Appear, WrapMode.Once, 1.0f, MGAniType.Idle);
		AddAni(MGAniType.Idle, WrapMode.Loop, 1.0f, MGAniType.None);
		AddAni(MGAniType.Run, WrapMode.Loop, 0.8f, MGAniType.None);
		AddAni(MGAniType.Attack1, WrapMode.Once, 0.5f, MGAniType.Idle);
		AddAni(MGAniType.Attack2, WrapMode.Once, 0.9f, MGAniType.Idle);
		AddAni(MGAniType.Attack3, WrapMode.Once, 0.7f, MGAniType.Idle);
		AddAni(MGAniType.Hit, WrapMode.Once, 0.3f, MGAniType.Idle);
		AddAni(MGAniType.DieStart, WrapMode.Once, 1.0f, MGAniType.DieEnd);
		AddAni(MGAniType.DieEnd, WrapMode.Once, 0.5f, MGAniType.None);
		AddAni(MGAniType.DownIdle, WrapMode.Loop, 1.0f, MGAniType.None);
		AddAni(MGAniType.DownHit, WrapMode.Once, 0.3f, MGAniType.DownIdle);
		AddAni(MGAniType.WinStart, WrapMode.Once, 1.0f, MGAniType.WinEnd);
		AddAni(MGAniType.WinEnd, WrapMode.Loop, 1.0f, MGAniType.None);
	}

	public MGUnitType unitType { get; private set; }
	public int hp { get; private set; }
	public int atk { get; private set; }
	public float height { get; private set; }

	private void AddAni(MGAniType aniType, WrapMode wrapMode, float length, MGAniType next)
	{
		// The clip name is the enum name itself, e.g. MGAniType.Attack1 is stored under the name
		// "Attack1".
		_aniDic[aniType] = new MGAniData(aniType, aniType.ToString(), wrapMode, length, next);
	}

	/// <summary>
	/// Returns this so Get can chain several AddParts calls onto a new unit inside a single Add
	/// call.
	/// </summary>
	private MGUnitData AddParts(string partsName, int partsHp, Vector3 breakEffectPosition)
	{
		_partsTemplate.Add(new MGPartsData(partsName, partsHp, breakEffectPosition));
		return this;
	}

	public MGAniData GetAniData(MGAniType aniType)
	{
		MGAniData aniData;
		// An animation type with no entry gives null instead of throwing.
		return _aniDic.TryGetValue(aniType, out aniData) ? aniData : null;
	}

	public IEnumerable<MGAniData> aniDataList
	{
		// The dictionary's live value collection, not a copy; Dictionary does not guarantee its
		// order.
		get { return _aniDic.Values; }
	}

	/// <summary>
	/// Fresh parts (full part hit points) for one spawned monster.
	/// </summary>
	public List<MGPartsData> CreateParts()
	{
		// Capacity matches the template count; a type with no parts gets an empty list, never
		// null.
		List<MGPartsData> parts = new List<MGPartsData>(_partsTemplate.Count);
		foreach (MGPartsData template in _partsTemplate)
			parts.Add(new MGPartsData(template.partsName, template.hp, template.breakEffectPosition));
		return parts;
	}

	/// <summary>
	/// Null until the first Get; after that it holds one shared instance per unit type.
	/// </summary>
	private static Dictionary<MGUnitType, MGUnitData> s_dataDic;

	public static MGUnitData Get(MGUnitType unitType)
	{
		if (s_dataDic == null)
		{
			s_dataDic = new Dictionary<MGUnitType, MGUnitData>();
			Add(new MGUnitData(MGUnitType.Archer, 500, 80, 1.8f));
			Add(new MGUnitData(MGUnitType.Warrior, 800, 100, 1.8f));
			Add(new MGUnitData(MGUnitType.HoundNormal, 600, 30, 1.0f));
			Add(new MGUnitData(MGUnitType.HoundBomb, 600, 30, 1.0f));
			Add(new MGUnitData(MGUnitType.CrazyDugRed, 1500, 40, 1.6f));
			Add(new MGUnitData(MGUnitType.CrazyDugRedStone, 2000, 40, 1.6f));
			// The GrizzlyWhite entry, for example, has 8000 unit hp plus two arm parts of 1500 hp
			// each; part hp is kept separately from the unit's own hp.
			Add(new MGUnitData(MGUnitType.GrizzlyWhite, 8000, 60, 3.2f)
				.AddParts("Grizzly_white_Arm_Left", 1500, new Vector3(-1.0f, 2.0f, 6.5f))
				.AddParts("Grizzly_white_Arm_Right", 1500, new Vector3(1.0f, 2.0f, 6.5f)));
			Add(new MGUnitData(MGUnitType.GrizzlyBlack, 6000, 60, 3.0f)
				.AddParts("Grizzly_Black_Arm_Left", 1200, new Vector3(-1.0f, 2.0f, 6.2f))
				.AddParts("Grizzly_Black_Arm_Right", 1200, new Vector3(1.0f, 2.0f, 6.2f)));
			Add(new MGUnitData(MGUnitType.GrizzlyBlack2, 8000, 60, 3.0f)
				.AddParts("Grizzly_Black_Arm_Left", 1500, new Vector3(-1.0f, 2.0f, 6.5f))
				.AddParts("Grizzly_Black_Arm_Right", 1500, new Vector3(1.0f, 2.0f, 6.5f)));
			Add(new MGUnitData(MGUnitType.TyphoonKim, 5000, 70, 2.2f));
			Add(new MGUnitData(MGUnitType.GoblinTreasure, 3000, 0, 1.2f));
		}

		MGUnitData data;
		// A unit type that no Add line covers gives null.
		return s_dataDic.TryGetValue(unitType, out data) ? data : null;
	}

	private static void Add(MGUnitData data)
	{
		// Indexer assignment: a second Add for the same unit type replaces the first instead of
		// throwing.
		s_dataDic[data.unitType] = data;
	}
}
