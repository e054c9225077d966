/*
 * Turns begin and end events for run, attack, evasion and special into calls on the bound actor's
 * controller, and records each held action in a flag so that ReleaseAll can send the matching end
 * calls. Every handler returns at once when active is false, so an inactive input neither forwards
 * the event nor changes its flags. Subclasses supply Init, Update and Destroy. GameInputManager
 * sets gameInputManager and actor before it calls Init.
 */
using UnityEngine;

namespace Valtevik.GameInput
{
	public abstract class BaseGameInput
	{
		public GameInputManager gameInputManager { get; set; }
		public Actor actor { get; set; }
		public bool active { get; set; }

		protected bool _pressedRun = false;
		protected bool _pressedAttack = false;
		protected bool _pressedSpecial = false;
		protected bool _pressedEvasion = false;
		
		protected void OnRunBegin (CameraDirection moveDirect, CameraDirection keyDirect, Vector3 move)
		{
			if (!active) return;

			_pressedRun = true;
			actor.actorController.RunBegin(moveDirect, keyDirect, move, false);
		}

		protected void OnRunEnd ()
		{
			if (!active) return;

			_pressedRun = false;
			actor.actorController.RunEnd();
		}

		protected void OnAttackBegin ()
		{
			if (!active) return;
			_pressedAttack = true;
			actor.actorController.AttackBegin();
		}

		protected void OnAttackEnd ()
		{
			if (!active) return;
			_pressedAttack = false;
			actor.actorController.AttackEnd();
		}

		protected void OnEvasionBegin ()
		{
			if (!active) return;
			_pressedEvasion = true;
			actor.actorController.EvasionBegin();
		}

		protected void OnEvasionEnd ()
		{
			if (!active) return;
			_pressedEvasion = false;
			actor.actorController.EvasionEnd();
		}

		protected void OnSpecialBegin (CameraDirection moveDirect, CameraDirection keyDirect)
		{
			if (!active) return;
			_pressedSpecial = true;
			actor.actorController.SpecialBegin(moveDirect, keyDirect);
		}

		protected void OnSpecialBegin ()
		{
			if (!active) return;
			_pressedSpecial = true;
			actor.actorController.SpecialBegin();
		}

		protected void OnSpecialEnd ()
		{
			if (!active) return;
			_pressedSpecial = false;
			actor.actorController.SpecialEnd();
		}

		public virtual void ReleaseAll ()
		{
			// Because of this early return, an input that is deactivated while a flag is set sends
			// no end calls, and its flags stay set.
			if (!active) return;
			if (_pressedRun)
			{
				OnRunEnd();
			}
			
			if (_pressedAttack)
			{
				OnAttackEnd();
			}
			
			if (_pressedSpecial)
			{
				OnSpecialEnd();
			}

			if (_pressedEvasion)
			{
				OnEvasionEnd();
			}
		}

		/// <summary>
		/// Prefers the mission-clear HUD over the village HUD and returns null when neither
		/// instance exists, so callers that read members from it need one of them to be alive.
		/// </summary>
		protected BattleHud currentBattleHud {
			get {
				if (MissionClearQuestHud.instance != null) {
					return MissionClearQuestHud.instance;
				}
				if (VillageHud.instance != null) {
					return VillageHud.instance;
				}
				return null;
			}
		}
		
		public abstract void Init ();
		public abstract void Update ();
		public abstract void Destroy ();

		/// <summary>
		/// By default this reports no match. GameInputManager.CheckKeyDirect returns true as soon
		/// as any stored input overrides this and returns true.
		/// </summary>
		public virtual bool CheckKeyDirect(bool left, bool right, bool forward, bool back)
		{
			return false;
		}
	}
}
