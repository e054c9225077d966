/*
 * Runs the promotion presentation for one character. InitWindow switches the scene lighting and
 * backdrop, moves that character's actor to a fixed stage offset in front of a dedicated camera,
 * and spawns an animated book beside it. Clicks on the preview area drive the sequence: the book
 * goes from appear to idle to active, and the actor plays its advancement animations.
 * OnAnimationCompleteAdvanced and OnAnimationCompleteIdleCreate then reveal the result pages:
 * first the stat comparison, and on a later click the skill page. Update eases the camera toward
 * targets that SetCameraPosition and OnOrientationChanged compute for each orientation. The last
 * click or the back button restores the actor's saved state, the lighting and the backdrop, then
 * deactivates the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Presentation window for a character's promotion. Its state lives in the fields below; InitWindow
/// sets it up for each run, and the teardown in OnClickBook and OnClickBackButton undoes it.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowAdvanced)]
public class WindowAdvanced : BaseSubWindow
{
	/// <summary>
	/// Book prefab loaded by ShowCharacter. The instance is kept in _book and reused until
	/// OnAnimationCompleteAdvanced destroys it.
	/// </summary>
	public const string ADVANCEMENT_BOOK_OBJECT_PATH	= "Units/ETC/AdvancementBook/AdvancementBook";
	/// <summary>
	/// List item prefab instantiated once per matching grow skill in RefreshGrowSkillInfo.
	/// </summary>
	public const string ADVANCED_SKILL_LISTITEM_PATH	= "UI/M4_UI/ScrollViewItem/AdvancedSkillListItem";

	/// <summary>
	/// Book progress. It is None until ShowCharacter starts Appear, Update moves Appear to Idle
	/// once the Appear clip stops, and a click moves Idle to Active. Clicks in any other state
	/// leave the book alone.
	/// </summary>
	private enum EBookState
	{
		None = 0,

		Appear,
		Idle,
		Active,
	}


	/// <summary>
	/// UI surface that shows the 3D camera's picture. Awake finds it, and EndCustomizScene clears
	/// and hides it again.
	/// </summary>
	UITexture					directingTextureUi;
	Transform					_cameraTransform;
	Camera						_camera;
	CharacterData				_characterData;
	/// <summary>
	/// True between StartCustomizScene and EndCustomizScene. HideSelectedCharacter and the pinning
	/// in Update only act while it is set.
	/// </summary>
	bool						_isStartingCustomizeScene = false;

	/// <summary>
	/// Result pages, shown in the order View0, View1, View2. All three share the PromoteResult
	/// parent, whose active state tells OnAnimationCompleteIdleCreate that the result is already
	/// up.
	/// </summary>
	private Transform			_view0;
	private Transform			_view1;
	private Transform			_view2;

	/// <summary>
	/// Clickable area wired to OnClickBook in Start. Every step of the sequence after the book
	/// appears advances through clicks on it.
	/// </summary>
	public GameObject			previewRectObject = null;

	/// <summary>
	/// Targets the camera eases toward in Update. SetCameraPosition writes all three, and
	/// OnOrientationChanged also writes the FOV.
	/// </summary>
	private Vector3				_targetPosition;
	private Quaternion			_targetRotation;
	private float				_targetFOV;

	private GameObject			_customBack = null;
	private GameObject			_advancedBack = null;

	/// <summary>
	/// True from InitWindow until OnAnimationCompleteIdleCreate. While it is set, the camera stays
	/// centred and, in landscape, the actor faces straight ahead.
	/// </summary>
	private bool				_isPlayDirection = false;

	/// <summary>
	/// Controller of the previewed actor, set by ShowCharacter. The book click, the animation
	/// callbacks and RefreshStatusInfo all depend on it.
	/// </summary>
	private ActorController     _actorController;
	private bool                _showPreview;
	/// <summary>
	/// Saved state of the previewed actor, captured once by ShowCharacter and put back by
	/// HideSelectedCharacter. _prevLookAt holds the controlled player's position, which is handed
	/// back to the 3D camera on restore.
	/// </summary>
	private Transform           _prevTransform;
	private bool                _prevActive;
	private Vector3             _prevPosition;
	private Quaternion          _prevRotation;
	private UnityEngine.NavMeshAgent _prevNavMeshAgent;
	private Vector3             _prevLookAt;
	private EBookState			_bookState;
	private GameObject          _book;
	private GameObject			_bookIconClick;
	private GameObject			_bookAppearEffect;
	private Animation			_bookAnimation;
	/// <summary>
	/// Stage position for the preview. The actor, the book (offset 0, 0.35, 1.8 from here) and both
	/// camera positions are placed relative to it.
	/// </summary>
	private Vector3 			_rootOffset = new Vector3 (-400f, 0f, 0f);

	/// <summary>
	/// Shared buffer for label text. Every use clears it first, and it is also passed to the
	/// UIHelper total-stat calls.
	/// </summary>
	StringBuilder _cachedString = new StringBuilder();

	/// <summary>
	/// Looks up child objects by path. Camera3D is found before the Camera is read from it, so
	/// _camera and _cameraTransform refer to the same object.
	/// </summary>
	void Awake()
	{
		if(directingTextureUi == null)
		{
			directingTextureUi = transform.Find("Texture").GetComponent<UITexture>();
		}

		if(_cameraTransform == null)
		{
			_cameraTransform = transform.Find("Camera3D");
		}
		if(_camera == null)
		{
			_camera = _cameraTransform.GetComponent<Camera>();
		}

		if(_view0 == null)
		{
			_view0 = transform.Find("PromoteResult/View0");
		}
		if(_view1 == null)
		{
			_view1 = transform.Find("PromoteResult/View1");
		}
		if(_view2 == null)
		{
			_view2 = transform.Find("PromoteResult/View2");
		}

		_isStartingCustomizeScene = false;
	}

	void Start()
	{
		// Because this hook is made in Start, previewRectObject must be assigned before the first
		// frame. Each click on it goes to OnClickBook.
		UIEventListener.Get(previewRectObject).onClick += OnClickBook;
	}

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable avoids stacking handlers across repeated
	/// enables. The immediate call lays out the views and snaps the camera for the current
	/// orientation.
	/// </summary>
	private void OnEnable()
	{
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		OnOrientationChanged ();
	}

	private void OnDisable()
	{
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}

	public override void Close()
	{
	}

	/// <summary>
	/// Entry point for one presentation. StartCustomizScene sets the flag that
	/// HideSelectedCharacter later requires. _isPlayDirection is set before the camera and rotation
	/// calls so they use the centred framing. All result views are hidden so the later activeSelf
	/// checks start from a known state.
	/// </summary>
	public void InitWindow(CharacterClassType classType)
	{
		_isPlayDirection = true;
		_characterData = GameManager.instance.playerData.GetCharacterDataByClassType(classType);

		ScenarioControlMgr.Instance.DeactiveScenario();
		StartCustomizScene();
		SetCameraPosition ();
		SetCharacterRotation ();
		_view0.parent.gameObject.SetActive (false);
		_view0.gameObject.SetActive (false);
		_view1.gameObject.SetActive (false);
		_view2.gameObject.SetActive (false);

		// Swaps the character-creation backdrop for the advancement one. Either object may be
		// absent, and the teardown reverses both.
		_customBack = GameObject.Find("Scene_Asset/CharacterCreateViwe/Env_Char_create_01");
		if(_customBack != null) 
		{
			_customBack.SetActive(false);
		}

		_advancedBack = GameObject.Find("Scene_Asset/CharacterCreateViwe/Env_Char_Advancement_01");
		if (_advancedBack != null)
		{
			_advancedBack.SetActive(true);
		}

		ShowCharacter();
	}

	/// <summary>
	/// Ignored until View2, the last page, is visible. HideSelectedCharacter must run before
	/// EndCustomizScene, because EndCustomizScene clears the flag that HideSelectedCharacter
	/// checks, and the actor would then stay at the stage offset.
	/// </summary>
	public override void OnClickBackButton()
	{
		if (_view2.gameObject.activeSelf == false)
		{
			return;
		}

		HideSelectedCharacter();
		EndCustomizScene();
		SetWindowActive(false);

		if ( _customBack != null)
		{
			_customBack.SetActive(true);
		}
		if ( _advancedBack != null)
		{
			_advancedBack.SetActive(false);
		}

		Destroy(_bookAppearEffect);
	}

	/// <summary>
	/// Eases the camera: each frame it covers deltaTime*12 of the remaining gap. At 60 fps that is
	/// 0.2, so a 1 m gap shrinks to 0.8 m, then 0.64 m. A frame longer than 1/12 s jumps straight
	/// to the target, because Lerp clamps t to 1. The FOV is set directly, without easing.
	/// </summary>
	void Update()
	{
		_cameraTransform.position = Vector3.Lerp(_camera.transform.position,_targetPosition, Time.deltaTime * 12f);
		_cameraTransform.rotation = Quaternion.Lerp(_camera.transform.rotation, _targetRotation, Time.deltaTime * 12f);
		_camera.fieldOfView = _targetFOV;

		// Holds the actor at _rootOffset every frame while the preview is shown. The implicit bool
		// check skips a destroyed transform.
		if ( _isStartingCustomizeScene == true && _showPreview == true && _prevTransform)
		{
			_prevTransform.position = _rootOffset;
		}

		// Polls for the end of the Appear clip. The state check comes first, so _bookAnimation is
		// not touched before ShowCharacter sets it. The click-hint effect is created under the
		// book's bone and reused while it exists.
		if ( _bookState == EBookState.Appear && _bookAnimation.IsPlaying("Appear") == false)
		{
			_bookState = EBookState.Idle;
			_bookAnimation.Play("IDLE");

			GameObject fxBookIconClick = jRes.LoadData_FX<GameObject>( "FX/FX_Prefab/UI/Icon_UI_3D");
			if ( fxBookIconClick != null )
			{
				if (_bookIconClick == null)
				{
					_bookIconClick = NGUITools.AddChild(_book.transform.Find("MAIN/Bone04").gameObject, fxBookIconClick);
				}
				if (_bookIconClick != null)
				{
					_bookIconClick.transform.localPosition = new Vector3(-0.2f, 0.3f, 0f);
					_bookIconClick.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Switches to the preview lighting. The ambient colour is given as 0-255 components divided by
	/// 255, and every light under the 3D camera is disabled, inactive ones included. The camera's
	/// DirectingTexture is then handed the UI texture, which is shown.
	/// </summary>
	private void StartCustomizScene()
	{
		_isStartingCustomizeScene = true;
		
		RenderSettings.ambientLight = new Color(144f / 255f, 121f / 255f, 139f / 255f);
		RenderSettings.ambientIntensity = 0.45f;

		Light[] lights = CameraController.camera3d.GetComponentsInChildren<Light>(true);
		for (int i = 0; i < lights.Length; ++i)
		{
			lights[i].enabled = false;
		}

		DirectingTexture dTex = transform.Find("Camera3D").GetComponent<DirectingTexture>();
		if (dTex != null)
		{
			dTex.SetTextureTo(directingTextureUi);
		}
		directingTextureUi.gameObject.SetActive(true);
	}

	/// <summary>
	/// Single click handler that advances the whole sequence. An Idle book becomes Active and
	/// starts the actor's ADVANCED animation. The view checks below act only once the result pages
	/// are on screen: View1 leads to View2, and View2 closes the window. At most one view branch
	/// runs per click, because each returns.
	/// </summary>
	private void OnClickBook(GameObject go) 
	{
		if ( _bookState == EBookState.Idle )
		{
			_bookState = EBookState.Active;
			_bookAnimation.Play("Activation");

			_actorController.SetAnimation( ActionKind.ADVANCED, 0, 0.1f, 0 );

			if (_bookIconClick != null)
			{
				_bookIconClick.gameObject.SetActive(false);
			}

			// The activation effect is parented to the book's bone, so destroying the book in
			// OnAnimationCompleteAdvanced removes it too.
			GameObject fxBookActive = (GameObject)jRes.LoadData_FX<GameObject>("Units/ETC/AdvancementBook/FX_AdvancementBook_Activation");
			if ( fxBookActive != null )
			{
				GameObject newFxBookActive = NGUITools.AddChild(_book.transform.Find("MAIN/Bone04").gameObject, fxBookActive);
				if (newFxBookActive != null)
				{
					newFxBookActive.SetActive(true);
				}
			}

			if(_bookAppearEffect != null)
			{
				_bookAppearEffect.gameObject.SetActive(false);
			}

		}

		// Fills the skill page before showing it, so View2 appears with the current promotion's
		// data.
		if (_view1.gameObject.activeSelf == true)
		{
			RefreshSkillInfo();
			RefreshGrowSkillInfo();

			_view1.gameObject.SetActive(false);
			_view2.gameObject.SetActive(true);

			// Only a character at exactly level 30 gets the delayed toast.
			if(_characterData.level == 30)
			{
				StartCoroutine(ShowAccessorySlotOpen());
			}

			return;
		}

		// Same teardown as OnClickBackButton, in the same order.
		if (_view2.gameObject.activeSelf == true)
		{
			HideSelectedCharacter();
			EndCustomizScene();
			SetWindowActive(false);

			if ( _customBack != null)
			{
				_customBack.SetActive(true);
			}
			if ( _advancedBack != null)
			{
				_advancedBack.SetActive(false);
			}

			Destroy(_bookAppearEffect);
			return;
		}
	}

	IEnumerator ShowAccessorySlotOpen()
	{
		// Waits half a second after View2 appears before showing the localized toast.
		yield return new WaitForSeconds(0.5f);
		Overlay.instance.ActivateToastMessageLocalized("GameUI_Window_Promotion_AddReward_Desc");
	}

	public void EndCustomizScene()
	{
		// Restores the normal lighting with its own ambient colour and intensity. Every light
		// under the 3D camera is enabled, whatever its state before StartCustomizScene.
		RenderSettings.ambientLight = new Color(135f / 255f, 106f / 255f, 106f / 255f);
		RenderSettings.ambientIntensity = 0.7f;

		Light[] lights = CameraController.camera3d.GetComponentsInChildren<Light>(true);
		for (int i = 0; i < lights.Length; ++i)
		{
			lights[i].enabled = true;
		}

		
		if (directingTextureUi != null)
		{
			directingTextureUi.mainTexture = null;
			directingTextureUi.gameObject.SetActive(false);
		}

		_isStartingCustomizeScene = false;
	}

	/// <summary>
	/// Moves the selected character's actor to the stage and spawns the book. The early return
	/// keeps a second call from overwriting the saved original position with the stage position. If
	/// GetPlayerActor returns null, nothing happens and _actorController stays unset.
	/// </summary>
	private void ShowCharacter()
	{
		if(_showPreview == true)
		{
			return;
		}

		PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, _characterData.guid);
		if (playerActor != null)
		{
			_showPreview       = true;
			_prevTransform     = playerActor.transform;
			_prevActive        = playerActor.actorController.gameObject.activeSelf;
			_prevPosition      = playerActor.transform.position;
			_prevRotation      = playerActor.transform.rotation;
			_prevNavMeshAgent  = playerActor.actorController.navMeshAgent;
			// The NavMeshAgent is turned off so the agent does not move the transform that this
			// code sets directly. HideSelectedCharacter turns it back on.
			_prevNavMeshAgent.enabled = false;

			PlayerActor player = GameManager.instance.currentGameModeController.teamManager.GetPlayerControllerActor();
			if (player != null)
			{
				_prevLookAt = player.transform.position;
			}

			// Forced active for the preview; the original active flag was saved above.
			playerActor.actorController.gameObject.SetActive(true);

			playerActor.transform.position = _rootOffset;
			playerActor.transform.rotation = Quaternion.identity;
			playerActor.transform.Rotate(0f, 0f ,0f);
			playerActor.actorController.SetAnimation( ActionKind.IDLE, 0, 0.1f, 0 );

			_actorController = playerActor.actorController;

			// The book is loaded once and reused. OnAnimationCompleteAdvanced destroys it and
			// nulls the field, so the next run loads it again.
			if (_book == null)
			{
				GameObject bookObject = (GameObject)jRes.LoadData_FX<GameObject>(ADVANCEMENT_BOOK_OBJECT_PATH);
				if ( bookObject != null )
				{
					_book = UnityEngine.Object.Instantiate(bookObject) as GameObject;
				}
			}

			if ( _book != null )
			{
				_book.transform.position = _rootOffset + new Vector3(0f, 0.35f, 1.8f);
				_book.SetActive(true);

				_bookAnimation = _book.GetComponent<Animation>();
				if ( _bookAnimation != null )
				{
					// Stops any clip still running before starting Appear. Update then waits for
					// Appear to end.
					_bookAnimation.Stop();
					_bookAnimation.Play("Appear");

					_bookState = EBookState.Appear;

					GameObject fxBookAppear = (GameObject)jRes.LoadData_FX<GameObject>("Units/ETC/AdvancementBook/FX_AdvancementBook_appear");
					if (fxBookAppear != null)
					{
						_bookAppearEffect = NGUITools.AddChild( _book.transform.Find("MAIN/Bone04").gameObject, fxBookAppear);
						if (_bookAppearEffect != null)
						{
							_bookAppearEffect.SetActive(true);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Puts the actor back where ShowCharacter found it: position, rotation, NavMeshAgent, the
	/// camera's look-at target and the active flag. Returns early outside the customize scene or
	/// when no preview is held. Clearing the references at the end makes a second call return at
	/// the second check.
	/// </summary>
	private void HideSelectedCharacter()
	{
		if (_isStartingCustomizeScene == false)
		{
			return;
		}

		if (_showPreview == false || !_prevTransform)
		{
			return;
		}
				
		// Sets the actor's animation back to IDLE before it leaves the stage.
		PlayerActor playerActor = GameManager.instance.currentGameModeController.teamManager.GetPlayerActor(1, _characterData.guid);
		if (playerActor != null)
		{
			playerActor.actorController.SetAnimation( ActionKind.IDLE, 0, 0.1f, 0 );
		}

		_prevTransform.position = _prevPosition;
		_prevTransform.rotation = _prevRotation;
		_prevNavMeshAgent.enabled = true;
		CameraController.camera3d.SetCharacterPreviewOff(_prevLookAt);
		_prevTransform.gameObject.SetActive(_prevActive);
		_showPreview = false;

		_prevTransform   = null;
  		_prevNavMeshAgent = null;
	}

	/// <summary>
	/// After ADVANCED finishes, the actor moves on to IDLE_CREATE and the book is removed. _book is
	/// nulled so that ShowCharacter loads a fresh one next time.
	/// </summary>
	public void OnAnimationCompleteAdvanced()
	{
		_actorController.SetAnimation( ActionKind.IDLE_CREATE, 0, 0.1f, 0 );

		_book.SetActive(false);
		GameObject.DestroyObject(_book);
		_book = null;
	}

	/// <summary>
	/// An active PromoteResult parent means the result is already up, so repeated completions are
	/// ignored. Clearing _isPlayDirection before the rotation and camera calls switches landscape
	/// to the off-centre framing, with the actor turned -15 degrees.
	/// </summary>
	public void OnAnimationCompleteIdleCreate()
	{
		if ( _view0.parent.gameObject.activeSelf == true )
		{
			return;
		}
		
		_isPlayDirection = false;
		SetCharacterRotation ();
		SetCameraPosition ();

		StartCoroutine( ShowViewEffect() );
	}

	/// <summary>
	/// Shows View0 at once and View1 after one second, filling its stats just before it appears.
	/// View2 waits for the next click.
	/// </summary>
	IEnumerator ShowViewEffect()
	{
		_view0.parent.gameObject.SetActive (true);
		_view0.gameObject.SetActive (true);
		_view1.gameObject.SetActive (false);
		_view2.gameObject.SetActive (false);

		yield return new WaitForSeconds (1f);
		RefreshStatusInfo ();
		_view1.gameObject.SetActive (true);
	}

	/// <summary>
	/// Fills the before/after stat comparison. It sets the character's promotion level to the
	/// previous value, applies stats and reads the actor's numbers. It then sets the current level
	/// back, applies again and reads the new numbers. The current level must be applied last, so
	/// the character is left at its real level. If either promotion row is missing, only the class
	/// label and icon are updated.
	/// </summary>
	private void RefreshStatusInfo()
	{
		// The lower-cased class name for this promotion is used as the localization key. The icon
		// sprite name is symbol_ plus the base class name.
		_view1.Find ("ClassChangeBox/Label").GetComponent<UILabel> ().SetTextByLocalizedString (_characterData.classNameByPromotionLevel.ToLower ());

		_view1.Find ("ClassChangeBox/IconSprite").GetComponent<UISprite> ().spriteName = string.Format ("symbol_{0}", _characterData.className);

		// Example: current level 3 is compared against level 2, and both levels' maxLevel are
		// shown in the Lv format.
		int currentPromotionLevel = _characterData.promotionLevel;
		int prevPromotionLevel = currentPromotionLevel - 1;

		PromotionData prevPromotionData = TableManager.instance.GetTable<PromotionTable>().GetPromotionData( _characterData.classType, prevPromotionLevel);
		PromotionData currentPromotionData = TableManager.instance.GetTable<PromotionTable>().GetPromotionData( _characterData.classType, currentPromotionLevel);

		if ( prevPromotionData != null && currentPromotionData != null)
		{
			_view1.Find ("LevelUpBox/Before").GetComponent<UILabel> ().text = string.Format (TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Lv"), prevPromotionData.maxLevel);
			_view1.Find ("LevelUpBox/After").GetComponent<UILabel> ().text = string.Format (TableManager.instance.GetTable<String2Table>().GetStringData("GameUI_Common_Lv"), currentPromotionData.maxLevel);	

			// Before
			_characterData.promotionLevel = prevPromotionLevel;
			_characterData.SetPlayerStat ( GameManager.instance.playerData.accountCachedStat );

			// Read after SetPlayerStat at the previous level, so these are the before values. The
			// same local is reused for stamina.
			int beforeHpValue = _actorController.actor.GetIntStat( IntStatType.MAX_HP );
			int reativeBeforeHpValue	= beforeHpValue;
			_cachedString.Clear();
			// N0 prints whole numbers with the current culture's group separators, e.g. 12345 as
			// 12,345 in English.
			_cachedString.AppendFormat ("[i]{0:N0}[/i]", beforeHpValue);
			_view1.Find ("StatBox/StatList/Hp/Before").GetComponent<UILabel> ().text = _cachedString.ToString ();

			beforeHpValue = _actorController.actor.GetIntStat( IntStatType.MAX_STA );
			int reativeBeforeStaminaValue	= beforeHpValue;
			_cachedString.Clear();
			_cachedString.AppendFormat ("[i]{0:N0}[/i]", beforeHpValue);
			_view1.Find ("StatBox/StatList/Stamina/Before").GetComponent<UILabel> ().text = _cachedString.ToString ();

			// The UIHelper calls are given their label and return the value kept for the
			// differences below.
			int reativeBeforeTotalAtkValue = UIHelper.instance.RefreshTotalAtk ( (PlayerActor)_actorController.actor, _view1.Find ("StatBox/StatList/TotalAtk/Before").GetComponent<UILabel> (), null, _cachedString );
			int reativeBeforeTotalDefValue = UIHelper.instance.RefreshTotalDef ( (PlayerActor)_actorController.actor, _view1.Find ("StatBox/StatList/TotalDef/Before").GetComponent<UILabel> (), null, _cachedString );
			int reativeBeforTotalHpRegen = UIHelper.instance.RefreshTotalRegen ( (PlayerActor)_actorController.actor, _view1.Find ("StatBox/StatList/TotalRegen/Before").GetComponent<UILabel> (), null, _cachedString );


			// After
			_characterData.promotionLevel = currentPromotionLevel;
			_characterData.SetPlayerStat (GameManager.instance.playerData.accountCachedStat);

			int afterHpValue = _actorController.actor.GetIntStat( IntStatType.MAX_HP );
			int relativeAfterHpValue	= afterHpValue;
			_cachedString.Clear();
			_cachedString.AppendFormat ("[i]{0:N0}[/i]", afterHpValue);
			_view1.Find ("StatBox/StatList/Hp/After").GetComponent<UILabel> ().text = _cachedString.ToString ();

			afterHpValue = _actorController.actor.GetIntStat( IntStatType.MAX_STA );
			int relativeAfterStaminaValue	= afterHpValue;
			_cachedString.Clear();
			_cachedString.AppendFormat ("[i]{0:N0}[/i]", afterHpValue);
			_view1.Find ("StatBox/StatList/Stamina/After").GetComponent<UILabel> ().text = _cachedString.ToString ();

			int relativeAfterTotalAtkValue = UIHelper.instance.RefreshTotalAtk ( (PlayerActor)_actorController.actor, _view1.Find ("StatBox/StatList/TotalAtk/After").GetComponent<UILabel> (), null, _cachedString );
			int relativeAfterTotalDefValue = UIHelper.instance.RefreshTotalDef ( (PlayerActor)_actorController.actor, _view1.Find ("StatBox/StatList/TotalDef/After").GetComponent<UILabel> (), null, _cachedString );
			int relativeAftrTotalHpRegen = UIHelper.instance.RefreshTotalRegen ( (PlayerActor)_actorController.actor, _view1.Find ("StatBox/StatList/TotalRegen/After").GetComponent<UILabel> (), null, _cachedString );

			_cachedString.Clear();
			// Each difference is after minus before, e.g. 1200 and 1000 give ▲ 200. The arrow is
			// shown even when the difference is zero or negative.
			_cachedString.AppendFormat ("[i]▲ {0:N0}[/i]", (relativeAfterHpValue - reativeBeforeHpValue) );
			_view1.Find ("StatBox/StatList/Hp/Value").GetComponent<UILabel> ().text = _cachedString.ToString ();

			_cachedString.Clear();
			_cachedString.AppendFormat ("[i]▲ {0:N0}[/i]", (relativeAfterStaminaValue - reativeBeforeStaminaValue) );
			_view1.Find ("StatBox/StatList/Stamina/Value").GetComponent<UILabel> ().text = _cachedString.ToString ();

			_cachedString.Clear();
			_cachedString.AppendFormat ("[i]▲ {0:N0}[/i]", (relativeAfterTotalAtkValue - reativeBeforeTotalAtkValue) );
			_view1.Find ("StatBox/StatList/TotalAtk/Value").GetComponent<UILabel> ().text = _cachedString.ToString ();

			_cachedString.Clear();
			_cachedString.AppendFormat ("[i]▲ {0:N0}[/i]", (relativeAfterTotalDefValue - reativeBeforeTotalDefValue) );
			_view1.Find ("StatBox/StatList/TotalDef/Value").GetComponent<UILabel> ().text = _cachedString.ToString ();

			_cachedString.Clear();
			_cachedString.AppendFormat ("[i]▲ {0:N0}[/i]", (relativeAftrTotalHpRegen - reativeBeforTotalHpRegen) );
			_view1.Find ("StatBox/StatList/TotalRegen/Value").GetComponent<UILabel> ().text = _cachedString.ToString ();
		}

	}

	/// <summary>
	/// Fills the special skill part of View2 for the current promotion level. With no promotion row
	/// nothing changes, and with no skill row the icon and texts keep their old content.
	/// </summary>
	private void RefreshSkillInfo()
	{
		int currentPromotionLevel = _characterData.promotionLevel;
		PromotionData currentPromotionData = TableManager.instance.GetTable<PromotionTable>().GetPromotionData( _characterData.classType, currentPromotionLevel);
		if ( currentPromotionData != null )
		{
			SpecialSkillData specialSkillData = TableManager.instance.GetTable<SkillTable>().GetSpecialSkillData( _characterData.classType, currentPromotionData.specialSkillID );
			if ( specialSkillData != null )
			{
				_view2.Find ("SpecialSkillBox/SpecialSkill/Icon").GetComponent<UITexture> ().mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + specialSkillData.iconImg);
				_view2.Find ("SpecialSkillBox/SkillInfoBox/SKillName").GetComponent<UILabel> ().SetTextByLocalizedString(specialSkillData.skillNameStringId);
				_view2.Find ("SpecialSkillBox/SkillInfoBox/SkillDesc").GetComponent<UILabel> ().SetTextByLocalizedString(specialSkillData.skillExplanationStringId);
			}

			// One star per promotion level, up to three. For example, level 2 lights Star1 and
			// Star2, and levels below 2 light only Star1.
			_view2.Find ("SpecialSkillBox/SpecialSkill/StarBox/Star1").gameObject.SetActive (true);
			_view2.Find ("SpecialSkillBox/SpecialSkill/StarBox/Star2").gameObject.SetActive (currentPromotionLevel >= 2);
			_view2.Find ("SpecialSkillBox/SpecialSkill/StarBox/Star3").gameObject.SetActive (currentPromotionLevel >= 3);

			// A zero openBaseSkillID hides the base skill box. A later promotion with a non-zero ID
			// shows it again.
			if ( currentPromotionData.openBaseSkillID == 0 )
			{
				_view2.Find ("BaseSkillBox").gameObject.SetActive (false);
			}
			else
			{
				_view2.Find ("BaseSkillBox").gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Rebuilds the grow skill list. It clears the grid, adds one item per skill of this class
	/// whose promotionLevel equals the character's, then lets the grid lay them out.
	/// </summary>
	void RefreshGrowSkillInfo()
	{
		UIGrid grdGrowSkill = _view2.Find("GrowSkillBox/Scroll View/Grid").GetComponent<UIGrid>();
		grdGrowSkill.DeleteAllChild();

		List<AttributeSkillTableData> growSkillList = TableManager.instance.GetTable<SkillTable>().dictAttributeSkillDatalList[_characterData.classType];

		// Background striping. Items are numbered from 1, and an item whose number matches an
		// entry has its BackGround hidden; that entry then moves on by 4. Trace: item 1 keeps it,
		// 2 and 3 hide it (entries become 6 and 7), 4 and 5 keep it, 6 and 7 hide it, and so on.
		int[] cornerList = new int[2] { 2, 3 };
		int itemIndex = 1;

		for (int i = 0; i < growSkillList.Count; i++)
		{
			AttributeSkillTableData growSkillData = growSkillList[i];
			if (growSkillData.promotionLevel != _characterData.promotionLevel)
			{
				continue;
			}

			GameObject obj = jRes.LoadData<GameObject>(ADVANCED_SKILL_LISTITEM_PATH);
			if (obj)
			{
				GameObject newObj = NGUITools.AddChild(grdGrowSkill.gameObject, obj);
				newObj.transform.Find("SkillIconBox/SkillIcon").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>("Textures/M4_Textures/Icon_Skill/" + growSkillData.skillIconImg);
				newObj.transform.Find("SkillNameLabel").GetComponent<UILabel>().SetTextByLocalizedString(growSkillData.skillName);
				newObj.transform.Find("SkillLevelLabel").GetComponent<UILabel>().SetTextByLocalizedString("GameUI_Common_Lv", growSkillData.skillLevel);
				for (int cornerIndex = 0; cornerIndex < cornerList.Length; cornerIndex++)
				{
					if (cornerList[cornerIndex] != itemIndex)
					{
						continue;
					}

					cornerList[cornerIndex] = cornerList[cornerIndex] + 4;
					newObj.transform.Find("BackGround").gameObject.SetActive(false);
					break;
				}

				// Counts only items actually added, so the striping follows the visible order.
				++itemIndex;
			}
		}

		grdGrowSkill.Reposition();
	}

	/// <summary>
	/// Computes the camera targets that Update eases toward. The position is centred (x -0.16)
	/// during the direction or in portrait, and shifted to x -1.83 in landscape afterwards, both
	/// relative to _rootOffset. The FOV grows by 1 for every 20 UI units above 720. Landscape adds
	/// the root height term to UIProperty.CCPreviewCameraFOV, and portrait adds the root width term
	/// to 60; for example, width 1080 gives 60 + 18 = 78. With isSetCamera, the camera jumps to the
	/// targets instead of easing.
	/// </summary>
	public void SetCameraPosition(bool isSetCamera = false)
	{
		_targetRotation = Quaternion.Euler (new Vector3 (1.8f, -180, 0));
		
		if (_isPlayDirection == true || !RotationManager.Instance.isLandscape)
		{
			_targetPosition	= new Vector3 (-0.16f, 1.42f, 4.82f) + _rootOffset;
		}
		else
		{
			_targetPosition = new Vector3 (-1.83f, 1.42f, 4.82f) + _rootOffset;
		}

		if (RotationManager.Instance.isLandscape) {
			_targetFOV		= UIProperty.CCPreviewCameraFOV + (RotationManager.Instance.uirootHeight - 720) / 20f;
		} else {
			_targetFOV		= 60f + (RotationManager.Instance.uirootWidth - 720) / 20f;
		}

		if ((isSetCamera == true) && (_camera != null)) 
		{
			_camera.transform.position = _targetPosition;
			_camera.transform.rotation = _targetRotation;
			_camera.fieldOfView = _targetFOV;
		}
	}

	/// <summary>
	/// In landscape after the direction, the actor is turned -15 degrees about Y; during the
	/// direction or in portrait it faces identity. Does nothing before ShowCharacter has saved a
	/// transform.
	/// </summary>
	public void SetCharacterRotation()
	{
		if (RotationManager.Instance.isLandscape) {
			if (_prevTransform != null) {
				if (_isPlayDirection == true) {
					_prevTransform.rotation = Quaternion.identity;
				} else {
					_prevTransform.rotation = Quaternion.Euler (new Vector3 (0f, -15f, 0f));
				}
			}
		} else {
			if (_prevTransform != null) {
				_prevTransform.rotation = Quaternion.identity;
			}
		}
	}

	/// <summary>
	/// Repositions the three views for the current orientation using screen-ratio positions, and
	/// sets View0's tween to rise 50 units into place. It ends by snapping both the actor rotation
	/// and the camera instead of letting Update ease them.
	/// </summary>
	public void OnOrientationChanged()
	{
		if (RotationManager.Instance.isLandscape) {
			_view0.localPosition = RotationManager.Instance.CalcPosScreenRatio (295, 245);
			_view1.localPosition = RotationManager.Instance.CalcPosScreenRatio (290, 0);
			_view2.localPosition = RotationManager.Instance.CalcPosScreenRatio (290, 0);
			_targetFOV = UIProperty.CCPreviewCameraFOV + (RotationManager.Instance.uirootHeight - 720) / 20f;
		} else {
			_view0.localPosition = RotationManager.Instance.CalcPosScreenRatio (0, 480);
			_view1.localPosition = RotationManager.Instance.CalcPosScreenRatio (0, -335);
			_view2.localPosition = RotationManager.Instance.CalcPosScreenRatio (0, -335);
			_targetFOV = 60f + (RotationManager.Instance.uirootWidth - 720) / 20f;
		}

		_view0.GetComponent<TweenPosition> ().from = new Vector3 (_view0.localPosition.x, _view0.localPosition.y - 50);
		_view0.GetComponent<TweenPosition> ().to = new Vector3 (_view0.localPosition.x, _view0.localPosition.y);

		SetCharacterRotation ();
		SetCameraPosition (true);
	}
}
