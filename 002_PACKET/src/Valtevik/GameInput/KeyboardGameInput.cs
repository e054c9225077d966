/*
 * Emulates touch gestures from the keyboard by feeding synthetic press, drag, stationary, release
 * and click events into the inherited touch handling on each frame. _keyCodeList remembers which
 * keys were down on earlier frames. The first held frame is sent as a press, later frames as drags
 * or stationary events, and the frame after release sends one release. Arrow keys or WASD drive
 * Control_Move and right Shift drives Special. Return and Space act as Attack and Evasion in
 * landscape, and as a click and a drag in portrait.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Valtevik.GameInput
{
	public class KeyboardGameInput : TouchGameInput
	{
		/// <summary>
		/// Holds the keys currently treated as held. Directions are always stored under the arrow
		/// codes, so W and the up arrow share one entry.
		/// </summary>
		private List<KeyCode> _keyCodeList = new List<KeyCode>();
		/// <summary>
		/// Returns the index of keyCode in _keyCodeList, or -1 when it is absent. Each code is
		/// added only when absent, so there is at most one match.
		/// </summary>
		int FindKeyCodeIndex (KeyCode keyCode)
		{
			for (int i = _keyCodeList.Count - 1; i >= 0; --i) {
				if (keyCode == _keyCodeList[i]) {
					return i;
				}
			}
			return -1;
		}

		public override void Init ()
		{
			base.Init ();
		}

		public override void Update ()
		{
			base.Update();

			Vector3 move = Vector3.zero;
			// Becomes true if any held direction was already in the list on an earlier frame.
			bool is_drag = false;
			int _keyCodeListIndex;
			if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey (KeyCode.W)) {
				if (FindKeyCodeIndex(KeyCode.UpArrow) < 0) {
					_keyCodeList.Add(KeyCode.UpArrow);
				} else {
					is_drag = true;
				}
				move += Vector3.up;
			} 
			if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey (KeyCode.D)) {
				if (FindKeyCodeIndex(KeyCode.RightArrow) < 0) {
					_keyCodeList.Add(KeyCode.RightArrow);
				} else {
					is_drag = true;
				}
				move += Vector3.right;
			} 
			if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey (KeyCode.A)) {
				if (FindKeyCodeIndex(KeyCode.LeftArrow) < 0) {
					_keyCodeList.Add(KeyCode.LeftArrow);
				} else {
					is_drag = true;
				}
				move += Vector3.left;
			} 
			if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey (KeyCode.S)) {
				if (FindKeyCodeIndex(KeyCode.DownArrow) < 0) {
					_keyCodeList.Add(KeyCode.DownArrow);
				} else {
					is_drag = true;
				}
				move += Vector3.down;
			}

			// Opposite keys cancel. Holding left and right gives zero, so the else branch runs,
			// removes both codes and sends a release on each such frame.
			move.Normalize();
			if (move != Vector3.zero) {
				// currentBattleHud must be non-null here, or this line throws.
				Vector3 initpos = currentBattleHud.controlMoveInitialCenterPos;
				if (is_drag == false) {
					// A press at the stick centre is sent only when none of the held directions
					// was held on the previous frame.
					OnPress ("Control_Move", 1, initpos);
				} else {
					// The drag point lies 75 units from the centre. For example, up plus right
					// normalises to about (0.707, 0.707), which gives an offset of about (53, 53).
					OnDrag ("Control_Move", 1, initpos, initpos + move * 75f);
					OnStationary ("Control_Move", 1);
				}
			} else {
				// With no direction held, this drops any remembered direction codes and sends a
				// single release only if at least one was present.
				is_drag = false;
				_keyCodeListIndex = FindKeyCodeIndex(KeyCode.UpArrow);
				if (_keyCodeListIndex >= 0) {
					_keyCodeList.RemoveAt(_keyCodeListIndex);
					is_drag = true;
				}
				_keyCodeListIndex = FindKeyCodeIndex(KeyCode.RightArrow);
				if (_keyCodeListIndex >= 0) {
					_keyCodeList.RemoveAt(_keyCodeListIndex);
					is_drag = true;
				}
				_keyCodeListIndex = FindKeyCodeIndex(KeyCode.LeftArrow);
				if (_keyCodeListIndex >= 0) {
					_keyCodeList.RemoveAt(_keyCodeListIndex);
					is_drag = true;
				}
				_keyCodeListIndex = FindKeyCodeIndex(KeyCode.DownArrow);
				if (_keyCodeListIndex >= 0) {
					_keyCodeList.RemoveAt(_keyCodeListIndex);
					is_drag = true;
				}
				if (is_drag == true) {
					OnRelease ("Control_Move", 1);
				}
			}

			if (Input.GetKey(KeyCode.RightShift)) {
				_keyCodeListIndex = FindKeyCodeIndex(KeyCode.RightShift);
				if (_keyCodeListIndex < 0) {
					_keyCodeList.Add(KeyCode.RightShift);
					// Special gets a press on the first frame, stationary events while held, and
					// one release after the key comes up.
					OnPress("Special", 2, Vector3.zero);
				} else {
					OnStationary("Special", 2);
				}
			} else {
				_keyCodeListIndex = FindKeyCodeIndex(KeyCode.RightShift);
				if (_keyCodeListIndex >= 0) {
					_keyCodeList.RemoveAt(_keyCodeListIndex);
					OnRelease("Special", 2);
				}
			}

			if (RotationManager.Instance.isLandscape)
			{
				if (Input.GetKey(KeyCode.Return))
				{
					_keyCodeListIndex = FindKeyCodeIndex(KeyCode.Return);
					if (_keyCodeListIndex < 0)
					{
						_keyCodeList.Add(KeyCode.Return);
						// Attack gets only a press and a release, with no stationary events while
						// the key is held.
						OnPress("Attack", 3, Vector3.zero);
					}
				}
				else
				{
					_keyCodeListIndex = FindKeyCodeIndex(KeyCode.Return);
					if (_keyCodeListIndex >= 0)
					{
						_keyCodeList.RemoveAt(_keyCodeListIndex);
						OnRelease("Attack", 3);
					}
				}
			}
			else
			{
				if (Input.GetKeyUp(KeyCode.Return))
				{
					// In portrait, Return sends a click on the move control on the frame the key
					// comes up.
					OnClick("Control_Move", 1);
				}
			}

			if (RotationManager.Instance.isLandscape)
			{
				if (Input.GetKey(KeyCode.Space))
				{
					_keyCodeListIndex = FindKeyCodeIndex(KeyCode.Space);
					if (_keyCodeListIndex < 0)
					{
						_keyCodeList.Add(KeyCode.Space);
						OnPress("Evasion", 3, Vector3.zero);
					}
				}
				else
				{
					_keyCodeListIndex = FindKeyCodeIndex(KeyCode.Space);
					if (_keyCodeListIndex >= 0)
					{
						_keyCodeList.RemoveAt(_keyCodeListIndex);
						OnRelease("Evasion", 3);
					}
				}
			}
			else
			{
				if (Input.GetKeyUp(KeyCode.Space))
				{
					// If no direction is held, the drag defaults to upward.
					if (move == Vector3.zero)
					{
						move = Vector3.up;
					}

					var initpos = currentBattleHud.controlMoveInitialCenterPos;
					// Shifts the centre right by the UI root width before the drag is built.
					initpos.Set(initpos.x + RotationManager.Instance.uirootWidth, initpos.y, initpos.z);

					// Both values use 57 units along move. With no direction held, move is (0, 1,
					// 0), so the first point is 57 units above the shifted centre and the second
					// argument is (0, 57).
					OnDrag("Control_Move", 1, initpos + move * 57f, new Vector2(move.x * 57f, move.y * 57f));
				}
			}
		}

		public override void Destroy ()
		{
			base.Destroy ();
		}
	}
}
