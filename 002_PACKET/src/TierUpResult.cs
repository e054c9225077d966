/*
 * Runs the result stage of a tier-up sequence. Init must run first. OpenCard starts a coroutine
 * that locks touch, fades an effect in, has the window show the card, fades out and unlocks touch.
 * A later click finishes the sequence through the window.
 */
using UnityEngine;
using System.Collections;

public class TierUpResult : MonoBehaviour
{
	public GameObject transitionEffect;

	WindowTierUp _windowTierUp;
	EquipData _equipData;

	enum Phase
	{
		SMITH,
		OPEN_CARD,
		FINISH_CARD
	};

	Phase _phase;

	public void Init( WindowTierUp windowTierUp, EquipData equipData )
	{
		_windowTierUp      = windowTierUp;
		_equipData         = equipData;	
		transitionEffect.SetActive( false );
	}

	private void OnClick()
	{
		if( !_windowTierUp.smithDirecting.finished ){
			return;
		}

		// Only OPEN_CARD reacts, so FinishTierUpDirecting runs once per opened card.
		switch( _phase )
		{
		case Phase.OPEN_CARD:
			_phase = Phase.FINISH_CARD;
			_windowTierUp.FinishTierUpDirecting( _equipData );
			break;
		}
	}

	public void OpenCard( EquipData equipData )
	{
		StartCoroutine( TransitionToOpenCard() );
	}

	IEnumerator TransitionToOpenCard()
	{
		GameUtility.LockTouch( true );

		_phase = Phase.OPEN_CARD;

		yield return new WaitForSeconds( 0.5f );		

		transitionEffect.SetActive( true );	

		TweenAlpha.Begin( transitionEffect, 0.5f, 1 );
		yield return new WaitForSeconds( 0.5f );		

		_windowTierUp.OpenCardDirecting();
		yield return new WaitForSeconds( 0.5f );		

		TweenAlpha.Begin( transitionEffect, 1, 0 );
		// The one-second wait matches the fade length, so the effect hides only after reaching
		// zero alpha.
		yield return new WaitForSeconds( 1 );		

		transitionEffect.SetActive( false );
		GameUtility.LockTouch( false );
	}	
}
