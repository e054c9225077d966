/*
 * Drives a direction indicator made of an arrow sprite and an icon sprite. Each write-only
 * property (monster grade, character class, team or summons flag) maps its value to sprite names
 * set in the inspector and swaps the sprites. LookAtPosition turns the arrow toward a direction
 * and stores a target that a click can move the camera to.
 */
using UnityEngine;

public class GameDirectionArrow : MonoBehaviour
{
	public UISprite sprArrow;
	public UISprite sprIcon;
	public Transform tfArrow;

	public string chestArrow;
	public string chestIcon;

	public string normalArrow;
	public string normalIcon;

	public string defenceArrow;
	public string defenceIcon;

	public string eliteArrow;
	public string eliteIcon;

	public string leaderArrow;
	public string leaderIcon;

	public string bossArrow;
	public string bossIcon;

	public string allyArrow;
	public string allyIcon;

	public string enemyArrow;
	public string enemyIcon;

	public string summonsArrow;
	public string summonsIcon;

	/// <summary>
	/// Hides the inherited transform property; Awake fills it with this component's own transform.
	/// </summary>
	public new Transform transform;
	MonsterGrade _monsterGrade;
	string _characterClass = string.Empty;
	int _teamId = -1;
	bool _academicSummons;

	public MonsterGrade MonsterGrade
	{
		set
		{
			_monsterGrade = value;
			string aName = string.Empty;
			string iName = string.Empty;
			// Grades not listed here leave both names empty, the same as GIMMICK_NOHIT and
			// BREAKABLE_OBJECT.
			switch(_monsterGrade)
			{
				case global::MonsterGrade.CHEST:
				case global::MonsterGrade.GCHEST:
				case global::MonsterGrade.GIMMICK:
				case global::MonsterGrade.Treasure01:
				case global::MonsterGrade.Treasure02:
				case global::MonsterGrade.Treasure03:
					aName = chestArrow;
					iName = chestIcon;
					break;
				case global::MonsterGrade.GIMMICK_NOHIT:
				case global::MonsterGrade.BREAKABLE_OBJECT:
					aName = string.Empty;
					iName = string.Empty;
					break;
				case global::MonsterGrade.WEAK:
				case global::MonsterGrade.NORMAL:
					aName = normalArrow;
					iName = normalIcon;
					break;
				case global::MonsterGrade.Defence_Object:
					aName = defenceArrow;
					iName = defenceIcon;
					break;
				case global::MonsterGrade.ELITE:
				case global::MonsterGrade.ELITE_NORMAL:
					aName = eliteArrow;
					iName = eliteIcon;
					break;
				case global::MonsterGrade.LEADER:
					aName = leaderArrow;
					iName = leaderIcon;
					break;
				case global::MonsterGrade.BOSS_PC:
				case global::MonsterGrade.BOSS:
					aName = bossArrow;
					iName = bossIcon;
					break;
			}

			// Sprites are reassigned only when the icon name changes, so two grades that share an
			// icon keep whichever arrow was already shown.
			if (sprIcon.spriteName != iName)
			{
				sprArrow.spriteName = aName;
				sprIcon.spriteName = iName;
				sprArrow.MakePixelPerfect();
				sprIcon.MakePixelPerfect();
			}
		}
	}
	public string CharacterClass
	{
		set
		{
			// The class is lowercased into the icon name, so "Warrior" becomes "symbol_warrior";
			// the arrow reuses the chest arrow.
			_characterClass = value.ToLower();
			string iName = string.Format("symbol_{0}", _characterClass);
			if (sprIcon.spriteName != iName)
			{
				sprArrow.spriteName = chestArrow;
				sprIcon.spriteName = iName;
				sprArrow.MakePixelPerfect();
				sprIcon.MakePixelPerfect();
			}
		}
	}
	public int TeamId
	{
		set
		{
			_teamId = value;
			string iName;
			string aName;
			// Only team 1 counts as an ally; every other id, including the reset value -1, gets
			// the enemy sprites.
			if (_teamId == 1)
			{
				aName = allyArrow;
				iName = allyIcon;
			}
			else
			{
				aName = enemyArrow;
				iName = enemyIcon;
			}
			if (sprIcon.spriteName != iName)
			{
				sprArrow.spriteName = aName;
				sprIcon.spriteName = iName;
				sprArrow.MakePixelPerfect();
				sprIcon.MakePixelPerfect();
			}
		}
	}
	public bool AcademicSummons
	{
		set
		{
			_academicSummons = value;
			// Unlike the other setters, true always reassigns the sprites, and false hides the
			// indicator instead of changing them.
			if (_academicSummons)
			{
				sprArrow.spriteName = summonsArrow;
				sprIcon.spriteName = summonsIcon;
				sprArrow.MakePixelPerfect();
				sprIcon.MakePixelPerfect();
			}
			else
			{
				Activate(false);
			}
		}
	}
	Vector3 _lookPos = Vector3.zero;

	void Awake()
	{
		transform = base.transform;
		_lookPos = Vector3.zero;
	}

	public void Activate(bool active)
	{
		if (gameObject.activeSelf != active)
		{
			// The stored values are cleared only when actually switching from active to inactive;
			// the sprite names are kept.
			if (!active)
			{
				_monsterGrade = global::MonsterGrade.NONE;
				_characterClass = string.Empty;
				_teamId = -1;
				_academicSummons = false;
			}
			gameObject.SetActive(active);
		}
	}

	public void LookAtPosition(Vector3 position, Vector3 lookPos)
	{
		// Vector3.Angle gives 0 to 180 degrees from up, and the sign turns negative when the
		// position points right. For (1, 0, 0) the angle is 90 and the dot with left is -1, so the
		// arrow turns -90 degrees about the forward axis.
		float angle = Vector3.Angle(Vector3.up, position);
		int dotResult = (Vector3.Dot(position.normalized, Vector3.left) < 0.0f ? -1 : 1);
		angle *= dotResult;
		tfArrow.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
		_lookPos = lookPos;
	}

	public void OnClickArrowDirection()
	{
		if (GameTestProperty.bProtoCamera)
		{
			// A zero look position counts as none, so the camera does not move for it, nor when
			// the prototype camera flag is off.
			if (_lookPos != Vector3.zero)
			{
				CameraController.camera3d.CamForceMove(_lookPos);
			}
		}
	}
}
