/*
 * Plays the closing transition after a rarity-up. With touch locked, it fades in an overlay and
 * has the window from Init finish with the stored equipment, then hides the overlay and itself.
 * Init must come before OpenCard, which ignores its argument.
 */
using UnityEngine;
using System.Collections;

public class RarityUpResult : MonoBehaviour {
	public GameObject transitionEffect;

	private enum Phase {
		SMITH,
		FINISH_CARD,
	}

	private WindowRarityUp _windowRarityUp;
	private EquipData _equipData;

	public void Init(WindowRarityUp windowRarityUp, EquipData equipData) {
		_windowRarityUp	= windowRarityUp;
		_equipData		= equipData;
		
		transitionEffect.SetActive(false);
	}

	private void OnClick() {
		if(false == _windowRarityUp.smithDirecting.finished) return;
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
		// Begin heads to alpha 1 in 0.5 seconds; setting from and value to 0 restarts the fade
		// from transparent.
		alpha.value = alpha.from = 0;

		yield return new WaitForSeconds(0.5f);

		//カード表示
		_windowRarityUp.FinishRarityUpDirecting(_equipData);

		yield return new WaitForSeconds(0.5f);

		yield return new WaitForSeconds(1.0f);

		transitionEffect.SetActive(false);

		// Touch is released after 0.5 + 0.5 + 0.5 + 1.0 = 2.5 seconds.
		GameUtility.LockTouch(false);
		gameObject.SetActive(false);
	}
}
