/*
 * Drives the result screen of a gacha draw: it reveals drawn equipment, avatars or chest rewards
 * one at a time, puts a rarity icon for each into a row of slots, and passes the large card
 * display to whichever owner started it. One of the Init overloads must run first. It records the
 * owner, which is a shop window or an item popup chosen by _IsShop, stores the result data, and
 * resets the index and buttons. Shot, ShotPandora or a tap in PREPARE starts a coroutine that
 * waits for the opening animation, shows the item at _showIndex and adds its icon; ShowNextButton
 * then advances _showIndex and offers Next or Again/Back. OnNext returns to PREPARE for the next
 * reveal, OnSkip fills all remaining slots at once, and orientation changes move the slots and
 * rescale their effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
	
public class GachaResult : MonoBehaviour
{
	/// <summary>
	/// Duration of each half of a card flip, and also the stagger between cards in the multi-card
	/// reveal.
	/// </summary>
	private const float TURN_CARD_SPEED				= 0.15f;
	// Transition Effect

	public GameObject		transitionEffect;
	/// <summary>
	/// Holds the slots that actually receive icons; on every orientation change their positions are
	/// copied, by child index, from the landscape or portrait root's children.
	/// </summary>
	public GameObject		resultTransformRoot;
	public GameObject		resultTransformPortraitRoot;
	public GameObject		resultTransformLandscapeRoot;
	public UIButton nextButton;
	public UIButton	againButton;
	public UIButton backButton;
	public UIButton skipButton;
	public GameObject _etcItemInfoObject;
	public UILabel _etcItemNameLabel;
	public UILabel _etcItemDescLabel;

	/// <summary>
	/// PREPARE lets a tap start the next reveal, OPENING_BOX covers the wait for the opening
	/// animation, SHOW_CARD_INFO is set once an item is on screen, and OPEN_CARD is set by the
	/// card-opening coroutines.
	/// </summary>
	private enum Phase
	{
		PREPARE,
		OPENING_BOX,
		SHOW_CARD_INFO,
		END_PHASE,
		OPEN_CARD,
	}

	/// <summary>
	/// Chooses which owner receives every card call; only the WindowGachaShop InitCommon sets it
	/// true, so each draw uses only one of the two owner fields.
	/// </summary>
	private bool									_IsShop;
	private WindowGachaShop							_windowGachaShop;
	private PopupEtcItemInfo						_popupEtcItemInfo;
	/// <summary>
	/// The reveal code tests equipment first, then avatars, then chest data, so whichever list is
	/// non-empty decides the mode.
	/// </summary>
	private List<EquipData>							_equipDatas = new List<EquipData>();
	private List<AvatarData>						_avatarDatas = new List<AvatarData>();
	/// <summary>
	/// For chest results, RandomBoxData sets the order and type of each reward, while equipment and
	/// avatar rewards are taken from separate lists through the two cursors below.
	/// </summary>
	private JsonPandoraBoxData						_pandoraBoxData;
	// Result Icon.

	private List<Transform>							_resultIconLandscapeTransform;
	/// <summary>
	/// The landscape and portrait lists only supply target positions; no icons are ever added under
	/// them.
	/// </summary>
	private List<Transform>							_resultIconPotraitTransform;
	private List<Transform>							_resultIconTransform;

	/// <summary>
	/// A clone of the selected etc or money icon shown beside the big card; CloseCenterIcon
	/// destroys it.
	/// </summary>
	private	GameObject								_centerIconObject;

    /// <summary>
    /// -1 means the value has not been captured yet; ShowIconEffect records the first effect's
    /// child scale once, and SetIconEffectScale derives every later scale from it.
    /// </summary>
    private float									_defaultIconScale = -1;
    private Phase									_phase;
    /// <summary>
    /// Index of the item being revealed; GetCurrentItemRank, InsertIcon (as the slot index) and
    /// ShowNextButton all read it, and ShowNextButton advances it after each reveal.
    /// </summary>
    private int										_showIndex;
	/// <summary>
	/// True while the skip coroutine runs; Shot and ShotPandora do nothing then, and the reveal
	/// coroutines stop after their wait.
	/// </summary>
	private bool									_skipProcessing;
	/// <summary>
	/// Cursors into the chest's EquipmentData and AvatarData, advanced only when a reward of that
	/// type is inserted, because RandomBoxData mixes types. Example: rewards [Equip, Etc, Equip]
	/// use EquipmentData[0] and then EquipmentData[1].
	/// </summary>
	private int										_equipItemIndex;
	private int										_avatarItemIndex;
	private GameObject								_titleEffectObject;
	/// <summary>
	/// Last accepted icon click and its time, used by OnEquipItem to drop repeats.
	/// </summary>
	private GameObject								_lastClickItem;
	private float									_lastClickTime;

	public bool skipProcessing { get { return _skipProcessing; } }

	#region Align Function
	/// <summary>
	/// Collects the slot transforms in child order. OnOrientationChanged indexes
	/// _resultIconTransform using the orientation list's count, so the main root needs at least as
	/// many children as each orientation root.
	/// </summary>
	private void Awake()
	{
		_resultIconTransform			= new List<Transform>();
		_resultIconLandscapeTransform	= new List<Transform>();
		_resultIconPotraitTransform		= new List<Transform>();
		for(int i = 0 ; i < resultTransformRoot.transform.childCount; ++i)
		{
			_resultIconTransform.Add(resultTransformRoot.transform.GetChild(i));
		}
		for(int i = 0 ; i < resultTransformLandscapeRoot.transform.childCount; ++i)
		{
			_resultIconLandscapeTransform.Add(resultTransformLandscapeRoot.transform.GetChild(i));
		}
		for(int i = 0 ; i < resultTransformPortraitRoot.transform.childCount; ++i)
		{
			_resultIconPotraitTransform.Add(resultTransformPortraitRoot.transform.GetChild(i));
		}
	}

    /// <summary>
    /// Applying the current orientation right after subscribing, once Awake has filled the lists,
    /// corrects the layout even if the device rotated while this object was disabled.
    /// </summary>
    private void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;

        OnOrientationChanged();
    }

    /// <summary>
    /// Unsubscribing keeps the manager from calling into a disabled screen.
    /// </summary>
    private void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }
	#endregion

	#region Initalize & Clear
	/// <summary>
	/// Stores the caller's list reference without copying it. The Clear calls in the other
	/// overloads empty whatever list a previous Init stored, which may be a list the caller still
	/// holds.
	/// </summary>
	public void Init(PopupEtcItemInfo popupEtcItemInfo, List<EquipData> equipDatas)
	{
		_equipDatas = equipDatas;
		_avatarDatas.Clear();
		_pandoraBoxData = null;
		InitCommon(popupEtcItemInfo);
	}

	public void Init(PopupEtcItemInfo popupEtcItemInfo, List<AvatarData> avatarData)
	{
		_equipDatas.Clear();
		_avatarDatas = avatarData;
		_pandoraBoxData = null;
		InitCommon(popupEtcItemInfo);
	}

	/// <summary>
	/// Only the chest overloads reset the reward cursors; the equipment and avatar paths never read
	/// them.
	/// </summary>
	public void Init(PopupEtcItemInfo popupEtcItemInfo, JsonPandoraBoxData PandoraBoxData)
	{
		_equipDatas.Clear();
		_avatarDatas.Clear();
		_pandoraBoxData = PandoraBoxData;
		_equipItemIndex = _avatarItemIndex = 0;
		InitCommon(popupEtcItemInfo);
	}

	/// <summary>
	/// Shared reset for the popup owner: clears the centre display, returns to PREPARE with
	/// _showIndex 0, shows only Skip, and destroys the first child of each slot so icons from a
	/// previous draw are removed. Unity defers Destroy to the end of the frame, so childCount still
	/// counts those icons until then.
	/// </summary>
	private void InitCommon(PopupEtcItemInfo popupEtcItemInfo)
	{
		_popupEtcItemInfo					= popupEtcItemInfo;

		CloseCenterIcon();

		_IsShop = false;
		_phase							= Phase.PREPARE;
        _showIndex						= 0;
        transitionEffect.SetActive(false);

		nextButton.gameObject.SetActive(false);
		againButton.gameObject.SetActive(false);
		backButton.gameObject.SetActive(false);
		skipButton.gameObject.SetActive(true);

		// Null only if Init runs before Awake has built the list.
		if (_resultIconTransform != null) {
			for (int i = 0; i < _resultIconTransform.Count; i++) {
				if (_resultIconTransform [i].childCount > 0) {
					Destroy (_resultIconTransform [i].GetChild (0).gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Same as the popup overloads, but the owner is the shop window.
	/// </summary>
	public void Init(WindowGachaShop windowGachaShop, List<EquipData> equipDatas)
	{
		_equipDatas = equipDatas;
		_avatarDatas.Clear();
		_pandoraBoxData = null;
		InitCommon(windowGachaShop);
	}

	public void Init(WindowGachaShop windowGachaShop, List<AvatarData> avatarData)
	{
		_equipDatas.Clear();
		_avatarDatas = avatarData;
		_pandoraBoxData = null;
		InitCommon(windowGachaShop);
	}

	public void Init(WindowGachaShop windowGachaShop, JsonPandoraBoxData PandoraBoxData)
	{
		_equipDatas.Clear();
		_avatarDatas.Clear();
		_pandoraBoxData = PandoraBoxData;
		_equipItemIndex = _avatarItemIndex = 0;
		InitCommon(windowGachaShop);
	}

	/// <summary>
	/// Mirrors the popup InitCommon but sets _IsShop to true, which sends all later card calls to
	/// the shop window.
	/// </summary>
	private void InitCommon(WindowGachaShop windowGachaShop)
	{
		_windowGachaShop = windowGachaShop;

		CloseCenterIcon();

		_IsShop = true;
		_phase							= Phase.PREPARE;
        _showIndex						= 0;
        transitionEffect.SetActive(false);

		nextButton.gameObject.SetActive(false);
		againButton.gameObject.SetActive(false);
		backButton.gameObject.SetActive(false);
		skipButton.gameObject.SetActive(true);

		if (_resultIconTransform != null) {
			for (int i = 0; i < _resultIconTransform.Count; i++) {
				if (_resultIconTransform [i].childCount > 0) {
					Destroy (_resultIconTransform [i].GetChild (0).gameObject);
				}
			}
		}
	}
	#endregion

    #region Functions
    /// <summary>
    /// Runs the one-item reveal for equipment or avatar results unless a skip is in progress.
    /// </summary>
    public void Shot()
    {
        if (_skipProcessing == true)
        {
            return;
        }

        StartCoroutine(TransitionToOpenGacha());
    }

	/// <summary>
	/// effectObject is cloned at its own position and rotation as the chest's burst once the wait
	/// ends.
	/// </summary>
	public void ShotPandora(GameObject effectObject)
	{
		if (_skipProcessing == true)
		{
			return;
		}

		StartCoroutine(TransitionToOpenPandora(effectObject));
	}

	/// <summary>
	/// Returns the rarity of the item at _showIndex, testing equipment, then avatars, then the
	/// chest. A chest entry's rank comes from the type cursor, not from _showIndex, so callers must
	/// read it before InsertIcon advances that cursor. Falls back to 1 when nothing matches,
	/// including a used-up cursor or an etc item with no table row.
	/// </summary>
	public int GetCurrentItemRank()
	{
		if(_equipDatas.Count > 0)
		{
			return _equipDatas[_showIndex].equipBaseTable.equipRank;
		}
		if(_avatarDatas.Count > 0)
		{
			return _avatarDatas[_showIndex].avatarTable.equipRank;
		}
		if(_pandoraBoxData != null)
		{
			// RandomBoxData is indexed by _showIndex, so _showIndex must be below its count here.
			PandoraBoxData box = _pandoraBoxData.RandomBoxData[_showIndex];
			if(box != null)
			{
				switch(box.rewardType())
				{
				case PandoraChestRewardType.EquipItem:
				{
					if(_equipItemIndex < _pandoraBoxData.EquipmentData.Count)
					{
						return _pandoraBoxData.EquipmentData[_equipItemIndex].equipBaseTable.equipRank;
					}
					break;
				}
				case PandoraChestRewardType.AvatarItem:
				{
					if(_avatarItemIndex < _pandoraBoxData.AvatarData.Count)
					{
						return _pandoraBoxData.AvatarData[_avatarItemIndex].avatarTable.equipRank;
					}
					break;
				}
				case PandoraChestRewardType.EtcItem:
				{
					EtcItemTable etcitem = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(box.RewardID);
					if(etcitem != null)
					{
						return etcitem.rarity;
					}
					break;
				}
				}
			}
			return 1;
		}
		return 1;
	}
	#endregion

	#region Press Event

	/// <summary>
	/// Ignored until the owner's card directing allows touch. In PREPARE a tap starts the next
	/// reveal. Chest-only results are excluded because TransitionToOpenGacha has no chest branch;
	/// that path goes through ShotPandora.
	/// </summary>
	private void OnClick()
    {
		if ( _IsShop ) {
			if (_windowGachaShop.gachaCardDirecting.canTouch == false)
				return;
		} else {
			if(_popupEtcItemInfo.gachaCardDirecting.canTouch == false)
				return;
		}

        switch (_phase)
        {
            case Phase.PREPARE:
            {
                if (_equipDatas.Count == 0 && _avatarDatas.Count == 0 && _pandoraBoxData != null)
                    break;
                StartCoroutine(TransitionToOpenGacha());
                break;
            }
            case Phase.SHOW_CARD_INFO:
            {
                break;
            }
        }
    }
	#endregion

	#region Coroutine
	/// <summary>
	/// Flips several card backs in a stagger to uncover the equipment cards that the owner creates,
	/// keeping touch locked until every card has turned and been hidden.
	/// </summary>
	private IEnumerator TransitionToOpenTenCard()
	{
		GameUtility.LockTouch(true);

		_phase = Phase.OPEN_CARD;

		List<GameObject> equipCardsGo = null;

		if ( _IsShop ) {
			equipCardsGo = _windowGachaShop.OpenTenCardDirecting ( _equipDatas );
		} else {
			equipCardsGo = _popupEtcItemInfo.OpenTenCardDirecting ( _equipDatas );
		}

		int	count = _equipDatas == null ? _avatarDatas.Count : _equipDatas.Count;
		float offsetTime = 0f;
		for ( int i = 0; i < count; ++i ) {

			GachaCardEffect card = null;
			if ( _IsShop ) {
				card = _windowGachaShop.gachaCardDirecting.GetCard ( i );
			} else {
				card = _popupEtcItemInfo.gachaCardDirecting.GetCard ( i );
			}

			StartCoroutine ( TurnCard ( card, equipCardsGo[i], offsetTime ) );
			offsetTime += TURN_CARD_SPEED;
		}

		// Each card starts one step after the previous one, and the wait covers the last card's
		// two steps. Example: with 10 cards the last starts at 1.35 s and ends at 1.65 s, which
		// matches the wait of 0.15 * 10 + 0.15 = 1.65 s.
		yield return new WaitForSeconds( TURN_CARD_SPEED * count + TURN_CARD_SPEED );

		for ( int i = 0; i < count; ++i ) {
			if ( _IsShop ) {
				_windowGachaShop.gachaCardDirecting.HideCard ( i );
			} else {
				_popupEtcItemInfo.gachaCardDirecting.HideCard ( i );
			}
		}

		GameUtility.LockTouch(false);
	}

	/// <summary>
	/// Squashes the card's X scale to zero over one step, grows the equipment card to full size
	/// over the next, then hides the card and restores its original scale so the card object can be
	/// used again.
	/// </summary>
	private IEnumerator TurnCard ( GachaCardEffect card, GameObject equipCardGo, float delayTime )
	{
		yield return new WaitForSeconds( delayTime );

		Vector3 origScale = card.transform.localScale;
		TweenScale.Begin( card.gameObject, TURN_CARD_SPEED, new Vector3( 0f, origScale.y, origScale.z ) );
		yield return new WaitForSeconds (TURN_CARD_SPEED);

		TweenScale.Begin ( equipCardGo, TURN_CARD_SPEED, Vector3.one );
		yield return new WaitForSeconds (TURN_CARD_SPEED);

		card.HideCard();
		card.transform.localScale = origScale;
	}

    /// <summary>
    /// Fades the overlay in over 0.5 s to hide the swap, hides card slot 0, shows the first
    /// equipment or avatar item, then fades out over 1 s; touch stays locked for the whole 2 s.
    /// </summary>
    private IEnumerator TransitionToOpenOneCard()
    {
        GameUtility.LockTouch(true);

        _phase = Phase.OPEN_CARD;

        transitionEffect.SetActive(true);
        TweenAlpha.Begin(transitionEffect, 0.5f, 1f);
        yield return new WaitForSeconds(0.5f);

		if ( _IsShop ) {
			_windowGachaShop.gachaCardDirecting.HideCard ( 0 );
		} else {
			_popupEtcItemInfo.gachaCardDirecting.HideCard ( 0 );
		}
        if(_equipDatas.Count > 0)
        {
            if(_IsShop == true)
            {
                _windowGachaShop.OpenOneCardDirecting(_equipDatas[0]);
            }
            else
            {
                _popupEtcItemInfo.OpenOneCardDirecting(_equipDatas[0]);
            }
        }
        else if(_avatarDatas.Count > 0)
        {
            if(_IsShop == true)
            {
                _windowGachaShop.OpenOneCardDirecting(_avatarDatas[0]);
            }
            else
            {
                _popupEtcItemInfo.OpenOneCardDirecting(_avatarDatas[0]);
            }
        }

        yield return new WaitForSeconds(0.5f);
        TweenAlpha.Begin(transitionEffect, 1f, 0f);
        yield return new WaitForSeconds(1f);
        transitionEffect.SetActive(false);

        GameUtility.LockTouch(false);
    }

	/// <summary>
	/// The skip flag is checked before and after the 2.66 s wait, so a skip that starts in between
	/// takes over. The method also stops early once _showIndex has reached the item count.
	/// </summary>
	private IEnumerator TransitionToOpenGacha()
	{

        _phase = Phase.OPENING_BOX;

		if ( _skipProcessing )	yield break;

		yield return new WaitForSeconds ( 2.66f );

		if ( _skipProcessing )	yield break;

		// Show Card.

		if(_equipDatas.Count > 0)
		{
			if ( _showIndex == _equipDatas.Count )		yield break;

			if ( _IsShop ) {
				_windowGachaShop.OpenOneCardDirecting ( _equipDatas[_showIndex] );
			} else {
				_popupEtcItemInfo.OpenOneCardDirecting ( _equipDatas[_showIndex] );
			}

			// The card effect and the title both rank the item through GetCurrentItemRank, and
			// InsertIcon uses _showIndex as the slot, so all three must run before ShowNextButton
			// advances _showIndex.
			ShowGetCardEffect();

			ShowTitleEffect( this.gameObject, false, GetCurrentItemRank() );

			// Insert Icon.
			InsertIcon( _equipDatas[_showIndex] );
		}
		else if(_avatarDatas.Count > 0)
		{
			if ( _showIndex == _avatarDatas.Count )		yield break;

			if ( _IsShop ) {
				_windowGachaShop.OpenOneCardDirecting ( _avatarDatas[_showIndex] );
			} else {
				_popupEtcItemInfo.OpenOneCardDirecting ( _avatarDatas[_showIndex] );
			}

			ShowGetCardEffect();

			ShowTitleEffect( this.gameObject, false, GetCurrentItemRank() );

			// Insert Icon.
			InsertIcon( _avatarDatas[_showIndex] );
		}

		if ( _IsShop ) {
			_windowGachaShop.gachaCardDirecting.ShowCardEffect(true);
		} else {
			_popupEtcItemInfo.gachaCardDirecting.ShowCardEffect(true);
		}

        // Advances _showIndex and shows Next or Again/Back; the phase becomes SHOW_CARD_INFO only
        // 0.5 s later, so taps during that gap find OPENING_BOX and do nothing.
        ShowNextButton();

		yield return new WaitForSeconds ( 0.5f );

		_phase = Phase.SHOW_CARD_INFO;
	}

	/// <summary>
	/// Chest version of the reveal with a 2.16 s wait. The burst effect is spawned before the index
	/// check, so it appears even when no reward remains.
	/// </summary>
	private IEnumerator TransitionToOpenPandora(GameObject effectObject)
	{
		_phase = Phase.OPENING_BOX;

		if ( _skipProcessing )	yield break;

		yield return new WaitForSeconds ( 2.16f );

		if ( _skipProcessing )	yield break;

		// Show Card.

		GameObject explosionEffect = (GameObject)Instantiate (effectObject, effectObject.transform.position, effectObject.transform.rotation);
		explosionEffect.SetActive (true);

        int count = _pandoraBoxData.RandomBoxData.Count;
		if (count > 0) {
			if (_showIndex == _pandoraBoxData.RandomBoxData.Count) yield break;
			
			// The rank is read before InsertIcon because InsertIcon advances the equipment or
			// avatar cursor that GetCurrentItemRank reads for chest entries.
			int rank = GetCurrentItemRank();
			InsertIcon (_pandoraBoxData, false);
			ShowTitleEffect ( this.gameObject, false, rank );
		}
		
		ShowNextButton();
		
		yield return new WaitForSeconds ( 0.5f );
		
		_phase = Phase.SHOW_CARD_INFO;
	}
	
	/// <summary>
	/// Ends the reveal sequence at once: closes the current display, locks touch, fades the overlay
	/// in, places the icons for every remaining item, shows the last item, then fades out and
	/// unlocks. Calling it again while it is running has no effect.
	/// </summary>
	private IEnumerator TransitionToOpenGachaForSkip()
	{
		if(_skipProcessing == true)
			yield break;

		_skipProcessing = true;

		CloseCenterIcon();

		if ( _IsShop ) {
			_windowGachaShop.CloseOneCardDirecting ();
		} else {
			_popupEtcItemInfo.CloseOneCardDirecting ();
		}

		nextButton.gameObject.SetActive(false);
		skipButton.gameObject.SetActive(false);
		resultTransformRoot.gameObject.SetActive(false);

		GameUtility.LockTouch(true);

		_phase = Phase.OPENING_BOX;

		transitionEffect.SetActive(true);
		// Begin aims the tween at alpha 1 over 1 s; forcing from and the current value to 0 makes
		// the fade always start from transparent, whatever alpha the overlay had before.
		TweenAlpha.Begin(transitionEffect, 1f, 1f);
		TweenAlpha tweenAlpha = transitionEffect.GetComponent<TweenAlpha>();
		tweenAlpha.value = tweenAlpha.from = 0;

		yield return new WaitForSeconds ( 1f );

		int lastRank = 1;

		if(_equipDatas.Count > 0)
		{
			// _showIndex advances in step with i, so GetCurrentItemRank and InsertIcon both see
			// the current item, and lastRank is taken from the final one. Example: 10 items
			// skipped at _showIndex 3 fill slots 3 to 9, and lastRank comes from item 9.
			for (int i = _showIndex; i < _equipDatas.Count; i++)
			{
				if(i == _equipDatas.Count - 1) lastRank = GetCurrentItemRank();

				InsertIcon( _equipDatas[i] );
				_showIndex += 1;
			}
            // The loop leaves _showIndex at Count; stepping back to the last item lets the big
            // card and title show it, and ShowNextButton below raises it to Count again, which
            // brings up Again and Back.
            _showIndex = _equipDatas.Count - 1;

			if ( _IsShop ) {
				_windowGachaShop.OpenOneCardDirecting ( _equipDatas[_showIndex] );
			} else {
				_popupEtcItemInfo.OpenOneCardDirecting ( _equipDatas[_showIndex] );
			}
			ShowTitleEffect( this.gameObject, false, GetCurrentItemRank() );
		}
		else if(_avatarDatas.Count > 0)
		{
			for (int i = _showIndex; i < _avatarDatas.Count; i++)
			{
				if(i == _avatarDatas.Count - 1) lastRank = GetCurrentItemRank();

				InsertIcon(_avatarDatas[i]);
				_showIndex += 1;
			}
            _showIndex = _avatarDatas.Count - 1;

			if ( _IsShop ) {
				_windowGachaShop.OpenOneCardDirecting ( _avatarDatas[_showIndex] );
			} else {
				_popupEtcItemInfo.OpenOneCardDirecting ( _avatarDatas[_showIndex] );
			}
			ShowTitleEffect( this.gameObject, false, GetCurrentItemRank() );
		}
		else if(_pandoraBoxData.RandomBoxData.Count > 0)
		{
			// With forSkip true, InsertIcon opens the big card or centre icon only for the final
			// entry; earlier entries get slot icons only.
			for (int i = _showIndex; i < _pandoraBoxData.RandomBoxData.Count; i++)
			{
				// Read before InsertIcon advances the chest cursors, for the same reason as in
				// TransitionToOpenPandora.
				if(i == _pandoraBoxData.RandomBoxData.Count -1)
					lastRank = GetCurrentItemRank();

				InsertIcon(_pandoraBoxData, true);
				_showIndex += 1;
			}
            _showIndex = _pandoraBoxData.RandomBoxData.Count - 1;

			ShowTitleEffect (this.gameObject, false, GetCurrentItemRank ());
		}

        // This call raises _showIndex to the total, so it shows Again and Back and hides Skip;
        // Next is kept hidden afterwards.
        ShowNextButton();
        nextButton.gameObject.SetActive(false);

		if ( _IsShop ) {
			_windowGachaShop.gachaCardDirecting.ShowCardEffect(true);
			// EndAnimation receives the rank of the final item as captured inside the loop.
			_windowGachaShop.gachaCardDirecting.EndAnimation(lastRank);
		} else {
			_popupEtcItemInfo.gachaCardDirecting.ShowCardEffect(true);
			_popupEtcItemInfo.gachaCardDirecting.EndAnimation(lastRank);
		}

		TweenAlpha.Begin(transitionEffect, 0.5f, 0f);
		yield return new WaitForSeconds(0.5f);

		transitionEffect.SetActive(false);

		SoundManager.instance.StopUISound();

		// Touch is unlocked and the flag cleared only after the fade, so Shot, ShotPandora and
		// OnSkip stay blocked until then.
		GameUtility.LockTouch(false);

		_phase = Phase.SHOW_CARD_INFO;

		_skipProcessing = false;
	}
	#endregion

	#region Icon Function

	/// <summary>
	/// Creates the icon in slot _showIndex. The click handler is bound to OnEquipItem by method
	/// name, and the object name "Equip" is the key OnEquipItem matches on.
	/// </summary>
	private void InsertIcon ( EquipData equipData )
	{
		GameObject go = StaticFunction.AddEquipIcon(_resultIconTransform[_showIndex].gameObject, equipData, IconDisplayType.RARITY);

		go.GetComponent<UIEquipIcon>().AddClickEvent(new EventDelegate(this, "OnEquipItem"));
		go.name = "Equip";

		ShowIconEffect(go);
    }

	/// <summary>
	/// Avatar version; the name "Avatar" selects the avatar branch in OnEquipItem.
	/// </summary>
	private void InsertIcon(AvatarData avatarData)
	{
		GameObject go = StaticFunction.AddAvatarIcon(_resultIconTransform[_showIndex].gameObject, avatarData, IconDisplayType.RARITY);
		go.GetComponent<UIAvatarIcon>().AddClickEvent(new EventDelegate(this, "OnEquipItem"));
		go.name = "Avatar";

		ShowIconEffect(go);
    }

	/// <summary>
	/// Reads the reward type of RandomBoxData[_showIndex], clears the previous centre display and
	/// card, then adds the slot icon. Equipment or avatar rewards are skipped silently when their
	/// cursor has passed the end of its list. The big card or centre icon opens only when not
	/// skipping or for the final entry.
	/// </summary>
	private void InsertIcon(JsonPandoraBoxData pandoraBoxData, bool forSkip)
	{
		PandoraBoxData box = _pandoraBoxData.RandomBoxData[_showIndex];
		if(box != null)
		{
			CloseCenterIcon();

			if ( _IsShop ) {
				_windowGachaShop.CloseOneCardDirecting();
			} else {
				_popupEtcItemInfo.CloseOneCardDirecting ();
			}

			switch(box.rewardType())
			{
			case PandoraChestRewardType.EquipItem:
			{
				if(_equipItemIndex < pandoraBoxData.EquipmentData.Count)
				{
					if(!forSkip || _showIndex == pandoraBoxData.RandomBoxData.Count-1)
					{
						if ( _IsShop ) {
							_windowGachaShop.OpenOneCardDirecting( pandoraBoxData.EquipmentData[_equipItemIndex] );
						} else {
							_popupEtcItemInfo.OpenOneCardDirecting ( pandoraBoxData.EquipmentData[_equipItemIndex] );
						}
					}
					GameObject go = StaticFunction.AddEquipIcon(_resultIconTransform[_showIndex].gameObject, pandoraBoxData.EquipmentData[_equipItemIndex], IconDisplayType.RARITY);
					go.GetComponent<UIEquipIcon>().AddClickEvent(new EventDelegate(this, "OnEquipItem"));
					go.name = "Equip";

					ShowIconEffect(go);

					_equipItemIndex++;
				}
				break;
			}
			case PandoraChestRewardType.AvatarItem:
			{
				if(_avatarItemIndex < pandoraBoxData.AvatarData.Count)
				{
					if(!forSkip || _showIndex == pandoraBoxData.RandomBoxData.Count-1)
					{
						if ( _IsShop ) {
							_windowGachaShop.OpenOneCardDirecting(pandoraBoxData.AvatarData[_avatarItemIndex]);
						} else {
							_popupEtcItemInfo.OpenOneCardDirecting(pandoraBoxData.AvatarData[_avatarItemIndex]);
						}
					}
					GameObject go = StaticFunction.AddAvatarIcon(_resultIconTransform[_showIndex].gameObject, pandoraBoxData.AvatarData[_avatarItemIndex], IconDisplayType.RARITY);
					go.GetComponent<UIAvatarIcon>().AddClickEvent(new EventDelegate(this, "OnEquipItem"));
					go.name = "Avatar";

					ShowIconEffect(go);

					_avatarItemIndex++;
				}
				break;
			}
			case PandoraChestRewardType.EtcItem:
			{
				if(!forSkip || _showIndex == pandoraBoxData.RandomBoxData.Count-1)
				{
					ShowCenterIconInfo(box.RewardID);
				}

				// Etc items also get a clone under the card prefab's parent named "CenterIcon", so
				// OnEquipItem ignores clicks on that clone.
				GameObject go = StaticFunction.AddEtcIcon(_resultIconTransform[_showIndex].gameObject, new ItemData(box.RewardID, box.RewardCount), IconDisplayType.RARITY);
				ShowIconEffect(go);
				go.GetComponent<UIEtcItemIcon>().AddClickEvent(new EventDelegate(this, "OnEquipItem"));
				go.name = "EtcItem";

                if (!forSkip || _showIndex == pandoraBoxData.RandomBoxData.Count - 1)
                {
                    Transform prefabTransform = null;
                    if (_IsShop)
                    {
                        prefabTransform = _windowGachaShop.GetCardPrefabTransform();
                    }
                    else
                    {
                        prefabTransform = _popupEtcItemInfo.GetCardPrefabTransform();
                    }

                    if (prefabTransform != null)
                    {
                        GameObject centerIconObject = NGUITools.AddChild(prefabTransform.parent.gameObject, go);
                        centerIconObject.name = "CenterIcon";
                        _centerIconObject = centerIconObject;
                    }
                }
				break;
			}
			case PandoraChestRewardType.Etc:
			{
				// Money rewards add no click event; they reuse the same centre clone logic as etc
				// items.
				GameObject go = StaticFunction.AddMoneyIcon(_resultIconTransform[_showIndex].gameObject, box.RewardID, box.RewardCount, true);
				go.name = "Etc";

				ShowIconEffect(go);

                if (!forSkip || _showIndex == pandoraBoxData.RandomBoxData.Count - 1)
                {
                    Transform prefabTransform = null;
                    if (_IsShop)
                    {
                        prefabTransform = _windowGachaShop.GetCardPrefabTransform();
                    }
                    else
                    {
                        prefabTransform = _popupEtcItemInfo.GetCardPrefabTransform();
                    }

                    if (prefabTransform != null)
                    {
                        GameObject centerIconObject = NGUITools.AddChild(prefabTransform.parent.gameObject, go);
                        centerIconObject.name = "CenterIcon";
                        _centerIconObject = centerIconObject;
                    }
                }
                break;
			}
			}
		}
	}

	/// <summary>
	/// Spawns a rank-based burst next to the big card, drawn 50 render-queue steps above the card
	/// sprite. It returns without doing anything if the owner has no card prefab or the prefab has
	/// no sprite. An effect index outside 0 to 3 leaves the path empty.
	/// </summary>
	private void ShowGetCardEffect()
	{
		Transform prefabTransform = null;
		if(_IsShop)
		{
			prefabTransform = _windowGachaShop.GetCardPrefabTransform();
		}
		else
		{
			prefabTransform = _popupEtcItemInfo.GetCardPrefabTransform();
		}

        if (prefabTransform == null)
        {
            return;
        }

        UISprite cardSprite = prefabTransform.GetComponentInChildren<UISprite>();
        if (cardSprite == null)
        {
            return;
        }

		int	effectIndex = 0;
		if ( _IsShop ) {
			effectIndex = _windowGachaShop.gachaCardDirecting.Rank2EffectIndex ( GetCurrentItemRank() );
		} else {
			effectIndex = _popupEtcItemInfo.gachaCardDirecting.Rank2EffectIndex ( GetCurrentItemRank() );
		}

        string prefabPath = string.Empty;
        switch (effectIndex)
        {
            case 0: prefabPath = "FX/FX_Prefab/UI/FX_getCard01_effect"; break;
            case 1: prefabPath = "FX/FX_Prefab/UI/FX_getCard02_effect"; break;
            case 2: prefabPath = "FX/FX_Prefab/UI/FX_getCard03_effect"; break;
            case 3: prefabPath = "FX/FX_Prefab/UI/FX_getCard04_effect"; break;
		}

		GameObject prefabEffect = jRes.LoadData_FX<GameObject> (prefabPath);
        
        GameObject effect = Instantiate(prefabEffect) as GameObject;
        effect.transform.parent = transform.parent;
        effect.transform.localPosition = Vector3.back;
        effect.transform.localScale = Vector3.one;
        effect.transform.localRotation = Quaternion.identity;
        
        UI_EffectRenderQueue renderQueue = effect.AddComponent<UI_EffectRenderQueue>();
        renderQueue.targetWidget = cardSprite;
        renderQueue.addDepth = 50;
    }

    /// <summary>
    /// Adds a rank-based glow under the icon, drawn 20 steps above the icon sprite; because it is
    /// parented to the icon, it moves and is destroyed with it.
    /// </summary>
    private void ShowIconEffect(GameObject obj)
    {
        UISprite sprite = obj.GetComponentInChildren<UISprite>();
        if (sprite == null)
        {
            return;
        }

		int	effectIndex = 0;
		if ( _IsShop ) {
			effectIndex = _windowGachaShop.gachaCardDirecting.Rank2EffectIndex ( GetCurrentItemRank() );
		} else {
			effectIndex = _popupEtcItemInfo.gachaCardDirecting.Rank2EffectIndex ( GetCurrentItemRank() );
		}

        string prefabPath = string.Empty;
        switch (effectIndex)
        {
            case 0: prefabPath = "FX/FX_Prefab/UI/FX_Card_result_01_S"; break;
            case 1: prefabPath = "FX/FX_Prefab/UI/FX_Card_result_02_S"; break;
            case 2: prefabPath = "FX/FX_Prefab/UI/FX_Card_result_03_S"; break;
            case 3: prefabPath = "FX/FX_Prefab/UI/FX_Card_result_04_S"; break;
		}

        GameObject prefabEffect = jRes.LoadData_FX<GameObject> (prefabPath);

        GameObject effect = Instantiate(prefabEffect) as GameObject;
        effect.transform.parent = obj.transform;
        effect.transform.localPosition = Vector3.back;
        effect.transform.localScale = prefabEffect.transform.localScale;
        effect.transform.localRotation = Quaternion.identity;

        UI_EffectRenderQueue renderQueue = effect.AddComponent<UI_EffectRenderQueue>();
        renderQueue.targetWidget = sprite;
        renderQueue.addDepth = 20;

        // The first effect ever created sets the reference scale for all later icons on this
        // screen.
        if(_defaultIconScale == -1)
        {
        	_defaultIconScale = effect.transform.GetChild(0).localScale.x;
        }
        SetIconEffectScale(effect);
    }

    /// <summary>
    /// Scales the effect's first child from the captured reference. Landscape example: reference 1
    /// with uirootHeight 900 gives 1 * 720 / 900 - 0.05 = 0.75; portrait always gives half, here
    /// 0.5.
    /// </summary>
    private void SetIconEffectScale(GameObject iconObject)
    {
        if (iconObject == null)
        {
            return;
        }

        float resultScale = _defaultIconScale;
        if (RotationManager.Instance.isLandscape)
        {
            resultScale *= 720f / RotationManager.Instance.uirootHeight;
			resultScale -= 0.05f;
        }
        else
        {
			resultScale *= 0.5f;
        }
        iconObject.transform.GetChild(0).localScale = new Vector3(resultScale, resultScale, resultScale);
    }

    /// <summary>
    /// Replaces any previous title effect with a rank-based one, drawn 10 steps above the sprite.
    /// Reveals pass loop false, and icon clicks pass true for the looping version.
    /// </summary>
    private void ShowTitleEffect(GameObject obj, bool loop, int rank)
    {
        UISprite sprite = obj.GetComponentInChildren<UISprite>();
        if (sprite == null)
        {
            return;
        }

		if(_titleEffectObject != null)
		{
			Destroy(_titleEffectObject);
		}

		int	effectIndex = 0;
		if ( _IsShop ) {
			effectIndex = _windowGachaShop.gachaCardDirecting.Rank2EffectIndex ( rank );
		} else {
			effectIndex = _popupEtcItemInfo.gachaCardDirecting.Rank2EffectIndex ( rank );
		}

        string prefabPath   = string.Empty;

        if (loop)
        {
            switch (effectIndex)
            {
                case 0: prefabPath = "FX/FX_Prefab/UI/FX_title_result_01_loop"; break;
                case 1: prefabPath = "FX/FX_Prefab/UI/FX_title_result_02_loop"; break;
                case 2: prefabPath = "FX/FX_Prefab/UI/FX_title_result_03_loop"; break;
                case 3: prefabPath = "FX/FX_Prefab/UI/FX_title_result_04_loop"; break;
            }
        }
        else
        {
            switch (effectIndex)
            {
                case 0: prefabPath = "FX/FX_Prefab/UI/FX_title_result_01"; break;
                case 1: prefabPath = "FX/FX_Prefab/UI/FX_title_result_02"; break;
                case 2: prefabPath = "FX/FX_Prefab/UI/FX_title_result_03"; break;
                case 3: prefabPath = "FX/FX_Prefab/UI/FX_title_result_04"; break;
            }
        }

		GameObject prefabEffect = jRes.LoadData_FX<GameObject> (prefabPath);
        
        
        GameObject effect = Instantiate(prefabEffect) as GameObject;
        effect.transform.parent = transform;
        effect.transform.localPosition = Vector3.back + new Vector3(0, 300, 0);
        effect.transform.localScale = prefabEffect.transform.localScale;
        effect.transform.localRotation = Quaternion.identity;

        UI_EffectRenderQueue renderQueue = effect.AddComponent<UI_EffectRenderQueue>();
        renderQueue.targetWidget = sprite;
        renderQueue.addDepth = 10;
		_titleEffectObject = effect;
		SetTitleEffectPosition();
    }

	/// <summary>
	/// Positions the title's first child. Landscape example: uirootHeight 900 gives (900 - 720) *
	/// 0.33 = 59.4; portrait always uses 100.
	/// </summary>
	private void SetTitleEffectPosition()
	{
		if(_titleEffectObject == null)
			return;
	
		float posY = 0;
		if (RotationManager.Instance.isLandscape)
		{
			posY = RotationManager.Instance.uirootHeight - 720;
			posY *= 0.33f;
		}
		else
		{
			posY = 100;
		}
		_titleEffectObject.transform.GetChild(0).localPosition = new Vector3(0, posY, 0);
	}

	/// <summary>
	/// Looks up the etc item; entry 0 of the string data supplies the name and entry 1 the
	/// description, tagged by nameStringID. Unknown ids leave the info panel as it is.
	/// </summary>
	private void ShowCenterIconInfo(int etcItemId)
	{
		EtcItemTable item = TableManager.instance.GetTable<ItemTableList>().GetEtcItem(etcItemId);
		if(item != null)
		{
			string[] itemString = TableManager.instance.GetTable<String2Table>().GetItemStringData(item.nameStringID);
			_etcItemNameLabel.SetTextTag(item.nameStringID + "(name)", itemString[0]);
			_etcItemDescLabel.SetTextTag(item.nameStringID + "(desc)", itemString[1]);

			_etcItemInfoObject.SetActive(true);
		}
	}

	/// <summary>
	/// Clears the centre clone, the title effect and the etc info panel. Reveals, skips and clicks
	/// all call this before drawing a new item.
	/// </summary>
	private void CloseCenterIcon()
	{
		if(_centerIconObject != null)
		{
			Destroy(_centerIconObject);
			_centerIconObject = null;
		}

		if(_titleEffectObject != null)
		{
			Destroy(_titleEffectObject);
			_titleEffectObject = null;
		}

		_etcItemInfoObject.SetActive(false);
	}
	#endregion

	/// <summary>
	/// Advances _showIndex, then compares it with the active list's count. Example: 3 items, after
	/// the third reveal _showIndex becomes 3, so Again/Back appear and Skip hides; after the first,
	/// it is 1 and Next appears.
	/// </summary>
	private void ShowNextButton()
	{
		++_showIndex;
		int count = 0;
		if(_equipDatas.Count > 0)
		{
			count = _equipDatas.Count;
		}
		else if(_avatarDatas.Count > 0)
		{
			count = _avatarDatas.Count;
		}
		else if(_pandoraBoxData != null)
		{
			count = _pandoraBoxData.RandomBoxData.Count;
		}

		if(count == _showIndex)
		{
	        againButton.gameObject.SetActive(true);
	        backButton.gameObject.SetActive(true);
	        skipButton.gameObject.SetActive(false);
		}
		else
		{
			nextButton.gameObject.SetActive(true);
		}

        resultTransformRoot.gameObject.SetActive(true);
	}

	#region UI Event
	/// <summary>
	/// Ignored while the transition overlay is active, which covers the skip's own fade.
	/// </summary>
	public void OnSkip()
	{
		if(transitionEffect.activeSelf == true)
			return;
		
		StartCoroutine(TransitionToOpenGachaForSkip());
	}

	/// <summary>
	/// Shows the clicked slot icon on the big card, or in the centre for etc items.
	/// </summary>
	public void OnEquipItem(GameObject obj)
	{
		// A click on the same icon as last time is dropped at any time, until a different icon has
		// been clicked.
		if(_lastClickItem == obj)
			return;

        if (obj.name.Contains("CenterIcon") == true)
        {
            return;
        }

        // Example: after an accepted click at 10.0 s, a click at 10.5 s is dropped and one at 10.7
        // s is accepted.
        if ((_lastClickTime + 0.6f) > Time.time)
        {
            return;
        }

		CloseCenterIcon();

		if (_IsShop)
		{
			_windowGachaShop.CloseOneCardDirecting();
		}
		else
		{
			_popupEtcItemInfo.CloseOneCardDirecting();
		}

        // The name tests run in this order because "EtcItem" also contains "Etc"; it has to be
        // matched before the money branch.
        if (obj.name.Contains("Equip") == true)
        {
            UIEquipIcon iconComponent = obj.GetComponent<UIEquipIcon>();
            if (_IsShop == true)
            {
                _windowGachaShop.OpenOneCardDirecting(iconComponent.GetEquipData());
            }
            else
            {
                _popupEtcItemInfo.OpenOneCardDirecting(iconComponent.GetEquipData());
            }
            ShowTitleEffect(this.gameObject, true, iconComponent.GetEquipData().equipBaseTable.equipRank);
        }
        else if (obj.name.Contains("Avatar") == true)
        {
            UIAvatarIcon iconComponent = obj.GetComponent<UIAvatarIcon>();
            if (_IsShop == true)
            {
                _windowGachaShop.OpenOneCardDirecting(iconComponent.GetAvatarData());
            }
            else
            {
                _popupEtcItemInfo.OpenOneCardDirecting(iconComponent.GetAvatarData());
            }
            ShowTitleEffect(this.gameObject, true, iconComponent.GetAvatarData().avatarTable.equipRank);
        }
        else if (obj.name.Contains("EtcItem") == true)
        {
            UIEtcItemIcon iconComponent = obj.GetComponent<UIEtcItemIcon>();
            ShowCenterIconInfo(iconComponent.GetItemData().itemId);
            ShowTitleEffect(this.gameObject, true, iconComponent.GetItemData().GetItemTable().rarity);

			Transform prefabTransform = null;
			if(_IsShop)
			{
				prefabTransform = _windowGachaShop.GetCardPrefabTransform();
			}
			else
			{
				prefabTransform = _popupEtcItemInfo.GetCardPrefabTransform();
			}

            if (prefabTransform != null)
            {
                GameObject centerIconObject = NGUITools.AddChild(prefabTransform.parent.gameObject, obj);
                centerIconObject.name = "CenterIcon";
                _centerIconObject = centerIconObject;
            }
        }
        else if (obj.name.Contains("Etc") == true)
        {
			Transform prefabTransform = null;
			if(_IsShop)
			{
				prefabTransform = _windowGachaShop.GetCardPrefabTransform();
			}
			else
			{
				prefabTransform = _popupEtcItemInfo.GetCardPrefabTransform();
			}

            if (prefabTransform != null)
            {
                GameObject centerIconObject = NGUITools.AddChild(prefabTransform.parent.gameObject, obj);
                centerIconObject.name = "CenterIcon";
                _centerIconObject = centerIconObject;
            }
        }

		_lastClickItem = obj;
        _lastClickTime = Time.time;
    }

    /// <summary>
    /// Resets the card and returns to PREPARE only while items remain, so a later tap or Shot
    /// reveals the next one. In every case it hides Next and the slot row and shows Skip.
    /// </summary>
    public void OnNext()
    {
		int count = 0;
		if(_equipDatas.Count > 0)
		{
			count = _equipDatas.Count;
		}
		else if(_avatarDatas.Count > 0)
		{
			count = _avatarDatas.Count;
		}
		else if(_pandoraBoxData != null)
		{
			count = _pandoraBoxData.RandomBoxData.Count;
		}

		if(count != _showIndex)
		{
			CloseCenterIcon();

			if ( _IsShop ) {
				_windowGachaShop.CloseOneCardDirecting ();
				_windowGachaShop.ResetCardFront();
				_windowGachaShop.gachaCardDirecting.ShowCardEffect(false);
				_windowGachaShop.gachaCardDirecting.ResetLoopAnimation();
			} else {
				_popupEtcItemInfo.CloseOneCardDirecting ();
				_popupEtcItemInfo.ResetCardFront();
				_popupEtcItemInfo.gachaCardDirecting.ShowCardEffect(false);
				_popupEtcItemInfo.gachaCardDirecting.ResetLoopAnimation();
			}

			_phase = Phase.PREPARE;
		}
       
        nextButton.gameObject.SetActive(false);
        skipButton.gameObject.SetActive(true);
        resultTransformRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ends the result screen through whichever owner started it.
    /// </summary>
    public void OnBack()
    {
        if (_IsShop == true)
        {
            _windowGachaShop.FinishCardDirecting(null);
        }
        else
        {
            _popupEtcItemInfo.FinishCardDirecting(null, true);
        }
    }

    /// <summary>
    /// Asks the owner to draw again; the owner is expected to call Init again.
    /// </summary>
    public void OnAgain()
    {
        if (_IsShop == true)
        {
            _windowGachaShop.Retry();
        }
        else
        {
            _popupEtcItemInfo.Retry();
        }
    }

    /// <summary>
    /// Moves the buttons and the slot row to the current orientation's layout, and rescales each
    /// slot's existing effect by finding its UI_EffectRenderQueue, which ShowIconEffect adds to the
    /// effect object itself.
    /// </summary>
    public void OnOrientationChanged()
    {
        List<Transform> resultIconTransform = null;
        if (RotationManager.Instance.isLandscape)
        {
            againButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(110, -300);
            backButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-110, -300);
            nextButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -300);
            skipButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(575, 320);

			resultIconTransform = _resultIconLandscapeTransform;
		}
        else
        {
            againButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(110, -590);
            backButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-110, -590);
            nextButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -590);
            skipButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(300, 600);

			resultIconTransform = _resultIconPotraitTransform;
        }

		for(int i = 0 ; i < resultIconTransform.Count; ++i)
		{
			_resultIconTransform[i].position = resultIconTransform[i].position;
            UI_EffectRenderQueue effectRenderQueue = _resultIconTransform[i].GetComponentInChildren<UI_EffectRenderQueue>();
            if (effectRenderQueue != null)
            {
                SetIconEffectScale(effectRenderQueue.gameObject);
            }
		}

		SetTitleEffectPosition();
    }
	#endregion
}
