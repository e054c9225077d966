/*
 * Ties a name key to a UI object and registers it with WindowManager under that key, in the
 * landscape or portrait slot. It also looks up a numeric index for the key through
 * LuaScriptManager. With a valid index, the object raises UI_OPEN through EventManager in the
 * first Update after being enabled, raises UI_CLOSE on disable if UI_OPEN was raised, and raises
 * UI_CLICK on click, or on press for the Attack, Special and Evasion objects. Registration is
 * tried in both Awake and Start and happens once per key until unregistered. A hidden flag set
 * through SetUIObjectVisible keeps the object switched off.
 */
using UnityEngine;

public class SceneUIObject : MonoBehaviour
{
	/// <summary>
	/// Index of the Lua constant named by m_NameKey; -1 stops every event this object raises.
	/// </summary>
	protected   int			m_ObjIndex				= -1;
	public      string		m_NameKey				= null;
	public      Collider	m_ColliderObject		= null;

	protected	bool		m_Enabled				= false;
	protected	float		m_EnabledElapsedTime	= 0.0f;
	protected	bool		m_Triggered 			= false;
	protected	bool		m_bRegistered 			= false;

	protected	bool		m_bProcessOnPress		= false;
	protected	bool		m_bProcessOnClick		= true;

	protected	bool		m_IsHidden				= false;
	public      SceneUIOrientation		m_Orientation			= SceneUIOrientation.LANDSCAPE;

	public bool isRegistered
	{
		get { return m_bRegistered; }
	}

	private bool ShouldProcessOnPress()
	{
		// Objects named Attack, Special or Evasion raise their click event on press instead of on
		// click, as set in Awake.
		if ( gameObject.name == "Attack" || 
		     gameObject.name == "Special" ||
		     gameObject.name == "Evasion" )
		{
			return true;
		}
		
		return false;
	}

	protected void Awake()
	{
		RegisterUIObject();

		if ( ShouldProcessOnPress() == true )
		{
			m_bProcessOnClick   = false;
			m_bProcessOnPress   = true;
		}
	}
	
	protected void Start()
	{
		RegisterUIObject();
	}
	
	public void Initialize(string nameKey)
	{
		m_NameKey = nameKey;
		m_ColliderObject = FindBoxCollider();
	}

	private void RegisterToWindowManager()
	{
		if(m_Orientation == SceneUIOrientation.LANDSCAPE)
		{
			WindowManager.instance.RegisterSceneUIObject(m_NameKey, gameObject, null);
		}
		else
		{
			WindowManager.instance.RegisterSceneUIObject(m_NameKey, null, gameObject);
		}
	}

	public void RegisterUIObject(bool bNoError = false)
	{
		// Without Lua initialized nothing is registered. A later call, such as the one in Start,
		// can still complete it.
		if(LuaScriptManager.wasInitialized == false)
		{
			return ;
		}

		if( !string.IsNullOrEmpty(m_NameKey) && m_bRegistered == false)
		{
			// register to WindowManager
			RegisterToWindowManager();

			m_ObjIndex = LuaScriptManager.Instance.GetLuaConstValue(m_NameKey, bNoError);
			
			m_bRegistered = true;
		}
	}
	
	protected void OnDestroy()
	{
		if(GameManager.isShuttingDown == false)
		{
			UnregisterUIObject();
		}
	}

	protected void Update()
	{
		if ( m_Enabled == true && m_Triggered == false ) 
		{
			m_EnabledElapsedTime += Time.unscaledDeltaTime;

			// OnEnable resets the elapsed time to 0, so this fires on the first Update with a
			// nonzero unscaled frame time. m_Triggered limits it to once per enable.
			if ( m_EnabledElapsedTime > 0.0f )
			{
				if ( m_ObjIndex != -1 )
				{
					EventManager.Instance.TriggerEvent(E_EVENT_TYPE.UI_OPEN, m_ObjIndex);
				}

				m_Triggered = true;
			}
		}
	}

	public static void SetUIObjectVisible(GameObject go, bool bVisible)
	{
		SceneUIObject soObj = go.GetComponent <SceneUIObject>();
		if(soObj != null)
		{
			// The flag is cleared before SetActive(true) so that OnEnable does not switch the
			// object straight back off.
			soObj.m_IsHidden = !bVisible; 
		}

		go.SetActive(bVisible);
	}

	protected void OnEnable()
	{
		// Hidden objects switch themselves off again when something else activates them.
		if ( m_IsHidden == true )
		{
			gameObject.SetActive(false);
		}
		else
		{
			m_Enabled = true;
			m_EnabledElapsedTime = 0f;
			m_Triggered = false;
		}
	}

	protected void OnDisable()
	{
		if ( GameManager.isShuttingDown == false )
		{
			// UI_CLOSE is raised only after a UI_OPEN was raised. An object disabled before its
			// first Update raises neither.
			if ( m_Triggered == true && m_ObjIndex != -1 )
			{
				EventManager.Instance.TriggerEvent(E_EVENT_TYPE.UI_CLOSE, m_ObjIndex);
			}
		}

		m_Enabled = false;
		m_EnabledElapsedTime = 0f;
		m_Triggered = false;
	}

	public void ProcessOnClick()
	{
		if ( m_ObjIndex != -1 )
		{
			EventManager.Instance.TriggerEvent(E_EVENT_TYPE.UI_CLICK, m_ObjIndex);
		}
	}

	private void OnPress()
	{
		if ( m_bProcessOnPress == true )
		{
			ProcessOnClick();
		}
	}

	private bool ShouldProcessOnClick()
	{
		ListItem lsItem = GetComponent<ListItem>();

		if ( m_bProcessOnClick == true )
		{
			// A click counts only when click processing is on and the object either has no
			// ListItem or its ListItem reports IsNoListView.
			if ( lsItem == null || lsItem.IsNoListView() == true )
				return true;
		}
 
		return false;
	}

	public static void CallPostOnClick(GameObject go)
	{
		SceneUIObject soObj = go.GetComponent <SceneUIObject>();
		if ( soObj != null )
		{
			soObj.PostOnClick();
		}
	}
	
	private void OnClick()
	{
		// Objects carrying any of these components raise no click event from this handler.
		// CallPostOnClick reaches the same check without this filter.
		if (GetComponent<UIButton>() != null ||
		    GetComponent<UIButtonMessage>() != null ||
		    GetComponent<UI_ObjectActiveSet>() != null)
		{
			return;
		}

		PostOnClick();
	}

	private void PostOnClick()
	{
		if ( ShouldProcessOnClick() == true )
		{
			ProcessOnClick();
		}
	}

	private void UnregisterFromWindowManager()
	{
		if(m_Orientation == SceneUIOrientation.LANDSCAPE)
		{
			if(WindowManager.instance != null)
			{
				WindowManager.instance.UnregisterSceneUIObject(m_NameKey, gameObject, null);
			}
		}
		else
		{
			if(WindowManager.instance != null)
			{
				WindowManager.instance.UnregisterSceneUIObject(m_NameKey, null, gameObject);
			}
		}
	}

	public void UnregisterUIObject()
	{
		// m_ObjIndex is left unchanged, so click and close events still use the old index after
		// unregistering.
		if( m_bRegistered == true && !string.IsNullOrEmpty(m_NameKey) )
		{
			// unregister from WindowManager
			UnregisterFromWindowManager();

			m_bRegistered = false;
		}
	}
	
	// 명시적 바인딩 키 이름 변경(웜홀 때문에 생겨난 함수)
	public void RenameKey( string newNameKey )
	{
		UnregisterUIObject();
		m_bRegistered = false;
		m_NameKey = newNameKey;
		// If Lua is not yet initialized, the new key is stored but not registered, and m_ObjIndex
		// keeps the old key's index.
		RegisterUIObject();
	}
	
	/// <summary>
	/// Search order is its own BoxCollider, then a child BoxCollider, then its own SphereCollider,
	/// then a child SphereCollider; returns null when none exist.
	/// </summary>
	public Collider FindBoxCollider()
	{
		Collider collider = null;

		collider = GetComponent<BoxCollider>();
		if(collider == null)
		{
			collider = GetComponentInChildren<BoxCollider>();
		}

		if(collider == null)
		{
			collider = GetComponent<SphereCollider>();
			if(collider == null)
			{
				collider = GetComponentInChildren<SphereCollider>();
			}
		}

		return collider;
	}
}
