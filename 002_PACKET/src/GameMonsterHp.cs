/*
 * Keeps one actor's HP gauge, optional stun gauge and elemental icon in step with that actor and
 * places the gauge over it in UI space. Init must run first, since it stores the actor every other
 * method reads. Init also picks the bar sprite by team, fills both gauges and hides the widget for
 * the grades it lists. OnUpdateHp copies the HP and stun ratios into the sliders. OnUpdateHpPos
 * projects the actor to a viewport point, decides visibility by grade, and turns that point into a
 * UI position.
 */
using UnityEngine;

public class GameMonsterHp : MonoBehaviour {
	private static string SPRITENAME_ALLY = "gauge_front09";
	private static string SPRITENAME_ENEMY = "gauge_front05";

	public UISlider hpSlider;

	public UISlider stunSlider;

	private Actor _actor;

	private UISprite _iconElite = null;
	public UISprite iconElite {
		get {
			if (_iconElite == null) {
				// Looked up once by child name, then cached for later reads.
				_iconElite = transform.Find("ElementalIcon").GetComponent<UISprite>();
			}
			
			return _iconElite;
		}
	}

	/// <summary>
	/// Viewport point from the last projection: x and y run 0 to 1 across the screen, and z is
	/// depth in front of the camera.
	/// </summary>
	private Vector3 _hpPos;

	public bool needToUpdate {
		get;
		set;
	}


	public void Init(Actor actor)
	{
		_actor = actor;
		needToUpdate = true;

		// Team id 1 gets the ally bar sprite; any other id gets the enemy sprite.
		if(_actor.teamId == 1)
		{
			hpSlider.foregroundWidget.GetComponent<UISprite>().spriteName = SPRITENAME_ALLY;
		}
		else
		{
			hpSlider.foregroundWidget.GetComponent<UISprite>().spriteName = SPRITENAME_ENEMY;
		}

		hpSlider.value = 1;

		if(stunSlider != null)
		{
			stunSlider.value = 1f;
		}

		bool showControl = true;

		// 몬스터 등급에 따라.
		switch(_actor.GetMonsterGrade())
		{
			case MonsterGrade.WEAK:
			case MonsterGrade.NORMAL:
			case MonsterGrade.ELITE:
			case MonsterGrade.ELITE_NORMAL:
			case MonsterGrade.LEADER:
			case MonsterGrade.BOSS_PC:
			case MonsterGrade.BOSS:
			case MonsterGrade.CHEST:
			case MonsterGrade.GCHEST:
			case MonsterGrade.GIMMICK:
			case MonsterGrade.GIMMICK_NOHIT:
			case MonsterGrade.Treasure01:
			case MonsterGrade.Treasure02:
			case MonsterGrade.Treasure03:
			case MonsterGrade.Defence_Object:
			case MonsterGrade.BREAKABLE_OBJECT:
				showControl = false;
				break;
		}

		// 추가 속성이 있으면 보여 준다.
		ElementalType eleType = actor.GetElementalType();

		// NONE and VOID hide the icon; any other type picks a sprite named from its lowercased
		// enum name.
		if (eleType == ElementalType.NONE || eleType == ElementalType.VOID)
		{
			iconElite.gameObject.SetActive(false);
		}
		else
		{
			iconElite.spriteName = string.Format("icon_elemental_{0}", eleType.ToString().ToLower());
			iconElite.gameObject.SetActive(true);
		}

		gameObject.SetActive(showControl);
	}


	public void OnUpdateHp()
	{
		hpSlider.value = _actor.GetHpRatio();
		
		if (stunSlider != null)
		{
			// Fraction of the maximum stun, e.g. 30 of 120 gives 0.25.
			stunSlider.value = (float) _actor.GetStunValue() / (float)_actor.GetMaxStunValue();
		}
	}

	public void OnUpdateHpPos()
	{
		// Each early return leaves the gauge's position and visibility as they were.
		if (_actor.actorController == null)
			return;
		
		if (_actor.actorController.gameObject.activeInHierarchy == false)
			return;

		if(needToUpdate == false)
			return;

		Transform target = _actor.transform;
		
		// Prefers the emotion bone plus its offset; the controller's own position is used only if
		// no target is found.
		if (_actor.actorController.m_EmotionBone != null)
		{
			target = _actor.actorController.m_EmotionBone;
		}
		
		if ( CameraController.camera3d != null && CameraController.camera3d.valtevikCamera != null)
		{
			if (target != null)
			{
				_hpPos = CameraController.camera3d.valtevikCamera.WorldToViewportPoint(target.position + _actor.actorController.m_EmotionOffset);
			}
			else
			{
				_hpPos = CameraController.camera3d.valtevikCamera.WorldToViewportPoint(_actor.actorController.transform.position);
			}
		}
		else
		{
			return;
		}

		bool showHp = false;

		MonsterGrade grade = _actor.GetMonsterGrade();

		switch(grade)
		{
			case MonsterGrade.WEAK:
			case MonsterGrade.NORMAL:
			case MonsterGrade.CHEST:
			case MonsterGrade.GCHEST:
			case MonsterGrade.GIMMICK:
			case MonsterGrade.Treasure01:
			case MonsterGrade.Treasure02:
			case MonsterGrade.Treasure03:
			case MonsterGrade.Defence_Object:
				// 일반 공격 타입.
				if (hpSlider.value < 1.0f &&
				         IsInsideScreen(_hpPos))
				{
					showHp = true;
				}
				break;

			case MonsterGrade.GIMMICK_NOHIT:
			case MonsterGrade.BREAKABLE_OBJECT:
				showHp = false;
				break;

			case MonsterGrade.ELITE:
			case MonsterGrade.ELITE_NORMAL:
			case MonsterGrade.LEADER:
				showHp = IsInsideScreen(_hpPos);
				break;

			case MonsterGrade.BOSS_PC:
			case MonsterGrade.BOSS:
				// Boss gauges follow only the quest HUD flag; the return skips the on-screen check
				// and placement.
				if (MissionClearQuestHud.instance != null && MissionClearQuestHud.instance.showBossHPBar == false)
				{
					gameObject.SetActive(false);
				}
				else if (gameObject.activeSelf == false)
				{
					gameObject.SetActive(true);
				}

				return;
		}
		
		if (showHp)
		{
			if(gameObject.activeSelf == false)
				gameObject.SetActive(true);
			
			Vector3 curPos = _hpPos;
			// Scales the 0 to 1 viewport point to UI root size, e.g. x 0.5 with a width of 1280
			// gives 640.
			curPos.x = curPos.x * RotationManager.Instance.uirootWidth;
			curPos.y = curPos.y * RotationManager.Instance.uirootHeight;
			
			curPos.z = 0f;
			transform.localPosition = curPos;
		}
		else
		{
			if(gameObject.activeSelf == true)
				gameObject.SetActive(false);
		}
	}

	private bool IsInsideScreen(Vector3 position)
	{
		if (position.x < 0f || position.x > 1f ||
		    position.y < 0f || position.y > 1f ||
		    position.z < 0f )
		{
			return false;
		}

		return true;
	}

	public void ShowStunGaugeHighlight()
	{
		if(stunSlider == null)
			return;

		// Only turns the highlight on; nothing here turns it off.
		Transform highlightObj = stunSlider.transform.Find("Highlight");
		if(highlightObj != null)
			highlightObj.gameObject.SetActive(true);
	}
}
