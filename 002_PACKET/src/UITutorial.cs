/*
 * Runs the tutorial overlay of an NGUI interface: circle and box indicators, dim boxes, a full dim
 * screen, a touch box, tooltips, spawned effect prefabs and a skip button. Awake registers the
 * instance, and the Start coroutine builds the indicators from effect prefabs, caches child
 * objects by path and hooks the touch box, skip button and orientation events, so the Show and
 * Hide methods rely on Start having finished. Targets are looked up by UI name key through the
 * window manager and followed by an UpdatePositionToTarget component, with the key recorded on
 * each object's TutorialUIObject. A shared render-queue texture stays active while any circle
 * indicator or tutorial effect is visible. The skip button asks for confirmation, then pops the
 * current event script and pushes the next one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data holder for a pushed tutorial dialog: a group ID, an auto-close delay, one string argument,
/// a touch flag and a completion callback that takes a string.
/// </summary>
public class PushedTutorialDialogData
{
	public delegate void DelegateTutorialDialog(string arg1);
	public int          m_groupID;
	public float        m_delayAutoClose;
	public string       m_arg1;
	public bool			m_useTouch;
	public DelegateTutorialDialog OnDialogComplete;
};



public class UITutorial : MonoBehaviour
{
	/// <summary>
	/// Multiplies the width and height passed to ShowDimBox into widget pixels, so a width of 2.5
	/// becomes 160.
	/// </summary>
	private const float DIM_BOX_RATIO = 64.0f;
	
	/// <summary>
	/// Set in Awake to the instance that woke most recently; the static IsSkipButton reads it.
	/// </summary>
	static private UITutorial m_Instance = null;
	public static UITutorial Instance { get { return m_Instance; } }

	private GameObject   m_BoxIndicator        = null;		// Indicator
	private GameObject   m_CircleIndicator     = null;
	private GameObject   m_CircleIndicator2    = null;
	private GameObject   m_CircleIndicatorFX   = null;
	private GameObject   m_IndicatorRQ         = null;

	private GameObject   m_TouchBox            = null;		// Touch Box
	/// <summary>
	/// Fetched from the Lua constant on the first touch-box click; 0 means not fetched yet, so a
	/// constant that is itself 0 is fetched again on every click.
	/// </summary>
	private int			 TOUCH_BOX             = 0;

	private GameObject   m_DimBox              = null;
	private GameObject   m_DimScreen           = null;

	private Transform    m_ToolTipParent            { get; set; }
	private GameObject   m_ToolTipObj               { get; set; }

	private Dictionary<string, GameObject> m_TutorialFXDict = new Dictionary<string, GameObject>();
	/// <summary>
	/// Collects the three circle indicators, the box indicator and the dim box as Start sets them
	/// up.
	/// </summary>
	private List<GameObject> m_TargetUINameKeyRef = new List<GameObject>();

	private GameObject      m_SkipButtonObj = null;
	/// <summary>
	/// Skip sprite size, captured in Start and used by OnOrientationChanged to place the button.
	/// </summary>
	private Vector3			m_SizeSkipButton		= Vector3.zero;
	/// <summary>
	/// Gates IsSkipButton, the confirmation popup in OnClickSkipButton and removal in
	/// OnFinishedTutorial.
	/// </summary>
	private bool            m_SkipActive			= false;
	private string			m_SkipTutorialName		= string.Empty;
	private string			m_SkipNextTutorialName	= string.Empty;
	private bool			m_isLandscape			= false;

	protected void Awake()
	{
		m_Instance = this;
	}

	/// <summary>
	/// Prepares a freshly added indicator: hidden, renamed, given components to follow a target and
	/// hold its key, and a render-queue effect tied to the indicator_renderQ texture. m_IndicatorRQ
	/// must already be set, which is why Start finds it before calling this.
	/// </summary>
	void SetCircleIndicatorObject(GameObject go, string newName)
	{
		go.SetActive(false);
		go.name = newName;
		go.AddComponent<UpdatePositionToTarget>();
		go.AddComponent<TutorialUIObject>();

		UI_EffectRenderQueue ef = go.AddComponent<UI_EffectRenderQueue>();
		ef.targetWidget = m_IndicatorRQ.GetComponent<UITexture>() as UITexture;
		ef.addDepth = 0;
		GameUtility.ApplyLayer( go, "UI");

		// The true flag includes inactive children, so particle systems in disabled parts of the
		// prefab also get a real-time updater, added only where one is missing.
		ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>(true);
		if(particles != null)
		{
			for( int i=0; i<particles.Length; ++i )
			{
				ParticleSystem sys = particles[i];
				if(sys.GetComponent<ParticleRealTimeUpdater>()== null)
					sys.gameObject.AddComponent<ParticleRealTimeUpdater>();
			}
		}

		m_TargetUINameKeyRef.Add(go);
	}
	
	/// <summary>
	/// Coroutine: when bundle effects are in use it waits for the bundle holding the touch effect
	/// before loading the prefabs.
	/// </summary>
	private IEnumerator Start()
	{
		m_BoxIndicator      = transform.Find("box_indicator").gameObject;
		m_IndicatorRQ       = transform.Find("indicator_renderQ").gameObject;

		string indicatorBundleName = string.Empty;
		if( GameManager.instance.useBundleFX )
		{
			indicatorBundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset("FX/FX_Prefab/share/FX_ui_touch_Tuto_01");
			yield return ABDownloader.Instance.LoadBundleAsync( indicatorBundleName, false );
		}

		GameObject circleIndicatorPrefab = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/share/FX_ui_touch_Tuto_02");
		GameObject circleFXPrefab = jRes.LoadData_FX<GameObject>("FX/FX_Prefab/share/FX_ui_touch_Tuto_01");

		GameManager.instance.DecreaseFXGameBundleRef();

		// The first two indicators share one prefab; the third uses the touch effect prefab.
		m_CircleIndicator  = NGUITools.AddChild(this.gameObject, circleIndicatorPrefab);
		SetCircleIndicatorObject(m_CircleIndicator, "circle_indicator");
		m_CircleIndicator2 = NGUITools.AddChild(this.gameObject, circleIndicatorPrefab);
		SetCircleIndicatorObject(m_CircleIndicator2, "circle_indicator2");
		m_CircleIndicatorFX = NGUITools.AddChild(this.gameObject, circleFXPrefab);
		SetCircleIndicatorObject(m_CircleIndicatorFX, "circle_indicatorFX");
		

		m_ToolTipParent     = transform.Find("tool_tip_dialog");
		m_ToolTipObj        = transform.Find("tool_tip_dialog").gameObject;

		m_DimBox            = transform.Find("dim_box").gameObject;
		m_DimScreen			= transform.Find("dim_screen").gameObject;

		m_TouchBox			= transform.Find("touch_box").gameObject;
		var et = m_TouchBox.GetComponent<UIEventTrigger>();
		et.onClick.Add(new EventDelegate(OnClickTouchBox));
		
		if(GameManager.instance.useBundleFX )
		{ 
			// The bundle is released only after all three indicator instances exist.
			ABDownloader.Instance.UnloadAssetBundle(indicatorBundleName, false);
		}

		m_TargetUINameKeyRef.Add(m_BoxIndicator);
		m_TargetUINameKeyRef.Add(m_DimBox);


		m_SkipButtonObj = transform.Find("skip_panel/skip").gameObject;
		UIButton skipBtn = m_SkipButtonObj.GetComponent<UIButton>();
		EventDelegate.Set(skipBtn.onClick, new EventDelegate.Callback(OnClickSkipButton));
		UISprite skipSprite		= m_SkipButtonObj.GetComponent<UISprite>();
		m_SizeSkipButton			= new Vector3(skipSprite.width, skipSprite.height, 0);


		// Orientation is read once here and then tracked through the event; OnDestroy skips
		// unsubscribing while the game is shutting down.
		m_isLandscape = RotationManager.Instance.isLandscape;
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
	}

	protected void OnDestroy()
	{
		if(!GameManager.isShuttingDown)
		{
			RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
		}
	}

	//=================================================================================

	void OnClickTouchBox()
	{
		if( TOUCH_BOX == 0 )
		{
			TOUCH_BOX           = LuaScriptManager.Instance.GetLuaConstValue("TOUCH_BOX", false);
		}

		// Reports the click as a UI_CLICK event carrying the touch-box id, then hides the box, so
		// each ShowTouchBox accepts one click.
		EventManager.Instance.TriggerEvent( E_EVENT_TYPE.UI_CLICK, TOUCH_BOX );
		HideTouchBox();
	}

	public void ShowTouchBox()
	{
		m_TouchBox.SetActive(true);
		WindowManager.instance.OnActiveTutorialWidget();
	}

	private void HideTouchBox()
	{
		m_TouchBox.SetActive(false);
	}

	//=================================================================================

	public void ShowDimScreen()
	{
		m_DimScreen.SetActive(true);
		WindowManager.instance.OnActiveTutorialWidget();
	}

	public void HideDimScreen()
	{
		m_DimScreen.SetActive(false);
	}

	//=================================================================================

	private void InternalShowCircleIndicator( GameObject indicatorObj, string targetUINameKey, float scale )
	{
		GameObject target = WindowManager.instance.FindSceneUIObject(targetUINameKey, true);
		if (target != null)
		{
			UpdatePositionToTarget updateScript = indicatorObj.GetComponent<UpdatePositionToTarget>();
			updateScript.m_Target = target.transform;
			updateScript.Set2DMode();
			SaveTargetUINameKey( indicatorObj, targetUINameKey );
			UI_EffectRenderQueue effect = indicatorObj.GetComponent<UI_EffectRenderQueue>();
			effect.targetWidget.gameObject.SetActive(true);
			effect.Reset();
			indicatorObj.transform.localScale = new Vector3( scale, scale, scale );
			updateScript.UpdatePosition();

			TryToActivateIndicatorRQ();
			indicatorObj.SetActive(true);
		}
		else
		{
			GLog.Debug.LogError( string.Format("ERROR ShowCircleIndicator, UI not found. uiNameKey = {0}", targetUINameKey ) );
		}

		WindowManager.instance.OnActiveTutorialWidget();
	}

	public void ShowCircleIndicator( string targetUINameKey, float scale )
	{
		InternalShowCircleIndicator( m_CircleIndicator, targetUINameKey, scale );
	}

	public void ShowCircleIndicator2( string targetUINameKey, float scale )
	{
		InternalShowCircleIndicator( m_CircleIndicator2, targetUINameKey, scale );
	}

	public void ShowCircleIndicatorFX( string targetUINameKey, float scale )
	{
		InternalShowCircleIndicator( m_CircleIndicatorFX, targetUINameKey, scale );
	}

	/// <summary>
	/// Does nothing without a mission controller and a tutorial target monster.
	/// </summary>
	public void ShowCircleIndicatorMonster( float scale )
	{
		if( GameManager.instance.missionController == null || GameManager.instance.missionController.teamManager.tutorialTargetMonster == null)
			return;

		// 몬스터를 느슨하게 조준한다.
		GameObject target = GameManager.instance.missionController.teamManager.tutorialTargetMonster.actorController.gameObject;
		// Aims at the lock-on bone when the actor has one, otherwise at the actor's root object.
		if(GameManager.instance.missionController.teamManager.tutorialTargetMonster.actorController.lockOnBone != null)
			target = GameManager.instance.missionController.teamManager.tutorialTargetMonster.actorController.lockOnBone.gameObject;
		
		if (target != null)
		{
			UpdatePositionToTarget updateScript = m_CircleIndicator.GetComponent<UpdatePositionToTarget>();
			updateScript.m_Target = target.transform;
			// 3D follow, and the saved key is cleared because the target is a scene actor, not a
			// named UI object; unlike the UI path, the effect is not reset.
			updateScript.Set3DMode();
			SaveTargetUINameKey( m_CircleIndicator, string.Empty );
			m_CircleIndicator.transform.localScale = new Vector3( scale, scale, scale );
			updateScript.UpdatePosition();

			TryToActivateIndicatorRQ();
			m_CircleIndicator.SetActive(true);
		}
		else
		{
			GLog.Debug.LogError( "ERROR ShowCircleIndicatorMonster, Target Monster not found" );
		}

		WindowManager.instance.OnActiveTutorialWidget();
	}

	/// <summary>
	/// Only one delayed show can be pending; these hold its arguments until the Invoke fires.
	/// </summary>
	private string	m_reservedCITargetUINameKey;
	private float	m_reservedCIScale;
	void CallShowCircleIndicatorDelayed()
	{
		ShowCircleIndicator( m_reservedCITargetUINameKey, m_reservedCIScale );

		// Blocking UI Pair 적용.
		BlockingUIObject.Instance.UpdateBlocking( m_reservedCITargetUINameKey );
	}

	/// <summary>
	/// A delay of zero or less shows at once and skips the blocking update. Otherwise any pending
	/// call is cancelled first: a call with 0.5 s followed by one with 1.0 s shows only the second
	/// target, after 1.0 s.
	/// </summary>
	public void ShowCircleIndicatorDelayed( string targetUINameKey, float scale, float delayTime )
	{
		if( delayTime <= 0 )
			ShowCircleIndicator( targetUINameKey, scale );
		else
		{
			CancelInvoke("CallShowCircleIndicatorDelayed");
			m_reservedCITargetUINameKey = targetUINameKey;
			m_reservedCIScale			= scale;
			Invoke("CallShowCircleIndicatorDelayed", delayTime);
		}
	}

	public void HideCircleIndicator()
	{
		m_CircleIndicator.SetActive(false);

		TryToDeactivateIndicatorRQ();
	}

	public void HideCircleIndicator2()
	{
		m_CircleIndicator2.SetActive(false);

		TryToDeactivateIndicatorRQ();
	}

	public void HideCircleIndicatorFX()
	{
		m_CircleIndicatorFX.SetActive(false);

		TryToDeactivateIndicatorRQ();
	}

	void TryToActivateIndicatorRQ()
	{
		if( !m_IndicatorRQ.activeSelf )
			m_IndicatorRQ.SetActive( true );
	}

	/// <summary>
	/// The texture is switched off only when all three circle indicators are inactive and no
	/// tutorial effect is registered; the box indicator is not considered.
	/// </summary>
	void TryToDeactivateIndicatorRQ()
	{
		if( !m_CircleIndicator.activeSelf && !m_CircleIndicator2.activeSelf && !m_CircleIndicatorFX.activeSelf && m_TutorialFXDict.Count == 0 )
			m_IndicatorRQ.SetActive( false );
	}

	/// <summary>
	/// Does nothing, with no log, when the target key is not found; width and height are truncated
	/// to whole pixels.
	/// </summary>
	public void ShowBoxIndicator( string targetUINameKey, float width, float height )
	{
		GameObject target = WindowManager.instance.FindSceneUIObject( targetUINameKey, true);
		if (target != null)
		{
			UpdatePositionToTarget updateScript = m_BoxIndicator.GetComponent<UpdatePositionToTarget>();
			updateScript.m_Target = target.transform;
			updateScript.Set2DMode();
			m_BoxIndicator.transform.localScale = Vector3.one;
			SaveTargetUINameKey( m_BoxIndicator, targetUINameKey );

			// The "sprite" child may carry either a UISprite or a UITexture; the sprite is tried
			// first.
			UIWidget widget = m_BoxIndicator.transform.Find("sprite").GetComponent<UISprite>() as UIWidget;
			if(widget == null)
				widget = m_BoxIndicator.transform.Find("sprite").GetComponent<UITexture>() as UIWidget;

			if(widget != null)
			{
				widget.width			= (int)width;
				widget.height			= (int)height;
			}
			updateScript.UpdatePosition();

			m_BoxIndicator.SetActive(true);
		}

		WindowManager.instance.OnActiveTutorialWidget();
	}

	public void HideBoxIndicator()
	{
		m_BoxIndicator.SetActive(false);
	}

	/// <summary>
	/// Unlike ShowBoxIndicator, the size is scaled by DIM_BOX_RATIO, so a width of 3 gives a
	/// 192-pixel check box.
	/// </summary>
	public void ShowDimBox( string targetUINameKey, float width, float height )
	{
		GameObject target = WindowManager.instance.FindSceneUIObject( targetUINameKey, true);
		if(target != null)
		{
			Vector3 localPos = target.transform.position;
			localPos.z = m_DimBox.transform.position.z;

			UpdatePositionToTarget updateScript = m_DimBox.GetComponent<UpdatePositionToTarget>();
			updateScript.m_Target = target.transform;
			updateScript.Set2DMode();
			SaveTargetUINameKey( m_DimBox, targetUINameKey );

			UIWidget widget = m_DimBox.transform.Find("check_box").GetComponent<UISprite>() as UIWidget;
			if(widget == null)
				widget = m_DimBox.transform.Find("check_box").GetComponent<UITexture>() as UIWidget;

			if(widget != null)
			{
				widget.width			= (int)(width * DIM_BOX_RATIO);
				widget.height			= (int)(height * DIM_BOX_RATIO);
			}
			updateScript.UpdatePosition();

			m_DimBox.SetActive(true);
		}
	}
	/// <summary>
	/// Detaches the dim box from any target by clearing m_Target, then places it at the given local
	/// coordinates with unit scale.
	/// </summary>
	public void ShowDimBox( float x, float y, float width, float height )
	{
		UpdatePositionToTarget updateScript = m_DimBox.GetComponent<UpdatePositionToTarget>();
		updateScript.m_Target = null;
		Vector3 vLocalPos   = new Vector3( x, y, 0.0f);
		m_DimBox.transform.localPosition = vLocalPos;
		m_DimBox.transform.localScale = Vector3.one;
		SaveTargetUINameKey( m_DimBox, string.Empty );

		UIWidget widget = m_DimBox.transform.Find("check_box").GetComponent<UISprite>() as UIWidget;
		if(widget == null)
			widget = m_DimBox.transform.Find("check_box").GetComponent<UITexture>() as UIWidget;

		if(widget != null)
		{
			widget.width			= (int)(width * DIM_BOX_RATIO);
			widget.height			= (int)(height * DIM_BOX_RATIO);
		}

		m_DimBox.SetActive(true);
	}

	public void HideDimBox()
	{
		m_DimBox.SetActive(false);
	}

	/// <summary>
	/// Enables the tooltip child with the given name; an unknown name does nothing.
	/// </summary>
	public void ShowTutorialToolTip( string targetToolTipName )
	{
		var target = m_ToolTipObj.transform.Find(targetToolTipName);
		if(target != null)
		{
			target.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Uses activeInHierarchy, so it returns false whenever tool_tip_dialog itself is inactive,
	/// whatever its children's own flags.
	/// </summary>
	public bool IsTutorialToolTipActive()
	{
		for( int i=0; i<m_ToolTipObj.transform.childCount; ++i )
		{
			var child = m_ToolTipObj.transform.GetChild(i);
			if( child.gameObject.activeInHierarchy )
				return true;
		}

		return false;
	}

	/// <summary>
	/// Only the box indicator and the first circle indicator count here.
	/// </summary>
	public bool IsIndicatorActive()
	{
		if( (m_BoxIndicator != null && m_BoxIndicator.activeInHierarchy) ||
			(m_CircleIndicator != null && m_CircleIndicator.activeInHierarchy) )
			return true;

		return false;
	}

	public bool IsDimBoxActive()
	{
		if((m_DimBox != null && m_DimBox.activeInHierarchy) || (m_DimScreen != null && m_DimScreen.activeInHierarchy))
			return true;

		return false;
	}

	void SaveTargetUINameKey(GameObject go, string nameKey)
	{
		TutorialUIObject script = go.GetComponent<TutorialUIObject>();
		if(script != null)
			script.TargetUINameKey = nameKey;
	}

	/// <summary>
	/// Worked example with a 100-wide skip sprite: at 1280x720 the button sits at x 583, y 220; at
	/// 1600x900 it moves to x 743, y 310.
	/// </summary>
	public void OnOrientationChanged()
	{
		m_isLandscape = RotationManager.Instance.isLandscape;

		float width			= RotationManager.Instance.uirootWidth;
		float height        = RotationManager.Instance.uirootHeight;
		
		// 랜드스케이프는 최대 1280x720사이즈로 정도되거나 최소 레터박스가 보일만큼 크기를 가진다.
		// 지금 skip버튼은 1280x720에 맞춰서 가로 center 정렬되어있으니, 이를 ui가로사이즈의 중앙을 찾아가도록 코딩.
		m_SkipButtonObj.transform.localPosition = new Vector3(633 + (width - 1280f - m_SizeSkipButton.x) * 0.5f, 220 + (height - 720) * 0.5f, 0);
	}

	/// <summary>
	/// A key already registered is ignored. The effect is parented under the root's ScreenFX object
	/// with its transform reset and follows no target.
	/// </summary>
	public void ShowScreenFX( string fxPath, string fxNameKey )
	{
		if( m_TutorialFXDict.ContainsKey( fxNameKey ) )
			return;

		GameObject fxObj = jRes.LoadData_FX<GameObject>( fxPath );
		if( fxObj != null )
		{
			// Under low memory the cached entry is freed right after loading; the instance is
			// still made from the prefab already loaded.
			if( PlatformManager.Instance.GetLowMemoryLevel() > 0 )
			{ // only for EffectFXCache
				jRes.FreeData( fxPath, "Effect" );
			}

			GameObject effect	= Instantiate( fxObj ) as GameObject;

			Transform SceneUIRoot = this.transform.root.Find("ScreenFX");
			effect.transform.parent = SceneUIRoot;
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localScale = Vector3.one;
			effect.transform.localRotation = Quaternion.identity;

			UI_EffectRenderQueue ef = effect.AddComponent<UI_EffectRenderQueue>();
			ef.targetWidget = m_IndicatorRQ.GetComponent<UITexture>() as UITexture;
			ef.addDepth = 0;
			GameUtility.ApplyLayer( effect, "UI");
			
			effect.AddComponent<TutorialFXObject>();
			effect.AddComponent<ParticleRealTimeUpdater>();

			TryToActivateIndicatorRQ();

			m_TutorialFXDict.Add( fxNameKey, effect );
		}
	}

	/// <summary>
	/// The duplicate-key check runs before the target lookup, so a repeated key neither spawns nor
	/// logs.
	/// </summary>
	public void ShowTutorialFX(string targetUINameKey, string fxPath, string fxNameKey)
	{
		if( m_TutorialFXDict.ContainsKey( fxNameKey ) )
			return;

		GameObject target = WindowManager.instance.FindSceneUIObject( targetUINameKey, true );
		if (target != null)
		{
			GameObject fxObj = jRes.LoadData_FX<GameObject>( fxPath );
			if( fxObj != null && target != null )
			{
				if( PlatformManager.Instance.GetLowMemoryLevel() > 0 )
				{ // only for EffectFXCache
					jRes.FreeData( fxPath, "Effect" );
				}

				GameObject effect	= Instantiate( fxObj ) as GameObject;

				// Parented beside the target so the follower works in the same space as the
				// target.
				effect.transform.parent = target.transform.parent;
				UpdatePositionToTarget updateScript = effect.AddComponent<UpdatePositionToTarget>();
				updateScript.m_Target = target.transform;
				updateScript.Set2DMode();

				UI_EffectRenderQueue ef = effect.AddComponent<UI_EffectRenderQueue>();
				ef.targetWidget = m_IndicatorRQ.GetComponent<UITexture>() as UITexture;
				ef.addDepth = 0;
				GameUtility.ApplyLayer( effect, "UI");
			
				effect.AddComponent<TutorialFXObject>();
				effect.AddComponent<ParticleRealTimeUpdater>();

				updateScript.UpdatePosition();

				TryToActivateIndicatorRQ();

				m_TutorialFXDict.Add( fxNameKey, effect );
			}
		}
		else
		{
			GLog.Debug.LogError( string.Format("ERROR ShowCircleIndicator, UI not found. uiNameKey = {0}", targetUINameKey ) );
		}
	}

	/// <summary>
	/// Removes the entry before destroying the object, and does not itself re-check the
	/// render-queue texture.
	/// </summary>
	public void RemoveTutorialFX( string fxNameKey )
	{
		GameObject effect = null;

		if( m_TutorialFXDict.TryGetValue( fxNameKey, out effect ) )
		{
			m_TutorialFXDict.Remove( fxNameKey );
			Destroy( effect );
		}
	}

	/// <summary>
	/// Linear search by value; an empty key means the object was not registered. The texture check
	/// runs either way.
	/// </summary>
	public void OnDestroyTutorialFX( GameObject go )
	{
		// 스크린 파괴에 의해 파괴된 object는 dictionary처리.
		string key = string.Empty;
		foreach( var iter in m_TutorialFXDict )
		{
			if( iter.Value == go )
			{
				key = iter.Key;
				break;
			}
		}

		if( !string.IsNullOrEmpty( key ) )
			m_TutorialFXDict.Remove( key );

		TryToDeactivateIndicatorRQ();
	}

	public void ClearTutorialFX()
	{
		// The null check skips entries whose objects are already destroyed; the dictionary is
		// cleared afterwards in one step.
		foreach( var iter in m_TutorialFXDict )
		{
			if(iter.Value != null)
				Destroy( iter.Value );
		}

		m_TutorialFXDict.Clear();
		TryToDeactivateIndicatorRQ();
	}

	public bool IsTutorialFXActive()
	{
		if( m_TutorialFXDict.Count > 0 )
			return true;

		return false;
	}
	
	void Update()
	{
	}







	/// <summary>
	/// Stores the tutorial being skipped and the one to push next, then shows the button.
	/// </summary>
	public void SetSkipButton(string tutorialName, string nextTutorialName)
	{
		m_SkipActive				= true;
		m_SkipTutorialName			= tutorialName;
		m_SkipNextTutorialName		= nextTutorialName;
		m_SkipButtonObj.SetActive(true);
	}

	public void RemoveSkipButton()
	{
		m_SkipActive				= false;
		m_SkipTutorialName			= string.Empty;
		m_SkipNextTutorialName		= string.Empty;
		m_SkipButtonObj.SetActive(false);
	}

	/// <summary>
	/// Returns true only while skip is active and the object is the skip button or the popup's yes
	/// or no button, so the confirmation popup's buttons count too.
	/// </summary>
	public static bool IsSkipButton(GameObject go)
	{
		if( m_Instance == null || !m_Instance.m_SkipActive )
			return false;

		if( m_Instance != null && m_Instance.m_SkipButtonObj == go )
			return true;

		GameObject yesButton = WindowManager.instance.FindSceneUIObject("POPUPYES", false);
		GameObject noButton = WindowManager.instance.FindSceneUIObject("POPUPNO", false);
		if( yesButton != null && yesButton == go )
		{
			return true;
		}
		if( noButton != null && noButton == go )
		{
			return true;
		}

		return false;
	}

	public void OnClickSkipButton()
	{
		// Clicks are ignored while a loading screen exists, and the popup opens only while skip is
		// active.
		if( UILoadingBase.Instance != null )
			return;

		EventDelegate.Callback onSkipTutorial = delegate()
		{
			// The default combat tutorial also closes its help window and stops any playing
			// cutscene.
			if(m_SkipTutorialName == "New_TutorialDefaultCombat")
			{
				if(WindowManager.instance.IsActiveWindow<WindowHelpTuto>())
					WindowManager.instance.GetWindow<WindowHelpTuto>().SetWindowActive(false);
				CutScenePlayer.StopPlayingCutScene();
			}
			
			if(!string.IsNullOrEmpty(m_SkipTutorialName))
				EventManager.Instance.PopEventScript(m_SkipTutorialName);

			if(!string.IsNullOrEmpty(m_SkipNextTutorialName))
				EventManager.Instance.PushEventScript(m_SkipNextTutorialName, true);

			// State is saved, locally and to the server, only when the skip ends a chain, meaning
			// a current tutorial with no next one.
			if( !string.IsNullOrEmpty(m_SkipTutorialName) && string.IsNullOrEmpty(m_SkipNextTutorialName) )
			{
				EventManager.Instance.SaveEventState();
				EventManager.Instance.TryToSaveToServer();
			}

			if(ScenarioUIMgr.Instance.IsActiveScenario())
			{
				ScenarioControlMgr.Instance.OnSkip();
			}

			GameManager.instance.ResetTutorialUI();

            EventManager.Instance.LatentTriggerCustomEvent("CUSTOMEVENT_SKIP");
		};

		if(m_SkipActive)
			PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_YesNo_RecheckSkipTutorial", "GameUI_Common_Yes", onSkipTutorial, "GameUI_Common_No", null);
	}

	/// <summary>
	/// Removes the button only when the finished tutorial is the one that registered it.
	/// </summary>
	public void OnFinishedTutorial( string tutorialName )
	{
		if( m_SkipActive && tutorialName == m_SkipTutorialName )
			RemoveSkipButton();
	}
}
