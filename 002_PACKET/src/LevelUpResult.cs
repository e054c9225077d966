/*
 * Plays the closing transition after a level-up. With touch locked, it fades in an overlay and
 * asks the window stored by Init to finish with the stored equipment, then hides the overlay and
 * itself. Init must run before OpenCard, whose argument is unused.
 */
using UnityEngine;
using System.Collections;

public class LevelUpResult : MonoBehaviour {
	public GameObject transitionEffect;

	private enum Phase {
		SMITH,
		FINISH_CARD,
	}

	private WindowLevelUp _windowLevelUp;
	private EquipData _equipData;

	public void Init(WindowLevelUp windowLevelUp, EquipData equipData) {
		_windowLevelUp	= windowLevelUp;
		_equipData		= equipData;

		transitionEffect.SetActive(false);
	}

	private void OnClick() {
		if (false == _windowLevelUp.smithDirecting.finished) return;
	}

	public void OpenCard(EquipData equipData) {
		StartCoroutine(TransitionToOpenCard());
	}

	private IEnumerator TransitionToOpenCard() {

		GameUtility.LockTouch(true);

		//待ち時間
		yield return new WaitForSeconds(0.5f);

		//トランジション
		transitionEffect.SetActive(true);
		TweenAlpha.Begin(transitionEffect, 0.5f, 1);
		var alpha = transitionEffect.GetComponent<TweenAlpha>();
		// Begin targets alpha 1 over 0.5 seconds; resetting from and value to 0 starts each fade
		// transparent.
		alpha.value = alpha.from = 0;

		yield return new WaitForSeconds(0.5f);

		//カード表示
		_windowLevelUp.FinishLevelUpDirecting(_equipData);

		yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(0.5f);

		transitionEffect.SetActive(false);

		// Touch is locked for 0.5 + 0.5 + 0.5 + 0.5 = 2 seconds in all.
		GameUtility.LockTouch(false);
		gameObject.SetActive(false);
	}
}
