/*
 * Blocks UI input in two ways: a full-screen collider object (m_AllObject) that soaks up touches,
 * and a single named target that stays usable while every other object is blocked. The static
 * IsBlockedUI answers, for an object and a handler name, whether input to it should be ignored.
 * SetBlocking finds the target by name through WindowManager. Target blocking ends at once, after
 * a frame countdown run in Update, or by itself when the target object is destroyed. Screen
 * blocking can be removed after a delay through Invoke, and each new set or remove call cancels
 * any removal still pending.
 */
using System;
using UnityEngine;

public class BlockingUIObject : MonoBehaviour
{
	private const float BLOCK_SIZE = 3000f;

	/// <summary>
	/// Singleton reference assigned in Awake; until then IsBlockedUI treats it as null and blocks
	/// nothing.
	/// </summary>
	private static BlockingUIObject m_Instance;
	private GameObject	m_TargetObject					= null;
	public GameObject	m_AllObject						= null;
	private bool		m_bBlock						= false;
	private bool		m_bBlockScreen					= false;
	private string		m_LastBlockingTargetID			= string.Empty;
	private bool		m_isLandscape					= false;
	/// <summary>
	/// Number of Update calls that LateRemoveTargetBlocking waits. With 15, the first Update lowers
	/// the counter to 14, and the target is cleared on the fifteenth, when it reaches 0.
	/// </summary>
	public static int	REMOVE_BLOCK_DELAY_FRAME		= 15;
	private int			m_isPendingRemoveTargetBlocking	= 0;

	public static BlockingUIObject Instance
	{
		get { return m_Instance; }
	}

	protected void Awake()
	{
		m_Instance = this;
	}

	// Use this for initialization
	protected void Start()
	{
		// Starts unblocked; m_AllObject must be assigned, or this throws.
		SetEnableAllBlocking(false);

		m_isLandscape = RotationManager.Instance.isLandscape;
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
	}

	protected void OnDestroy()
	{
		if(GameManager.isShuttingDown == false)
		{
			RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
		}
	}

	/// <summary>
	/// A pending delayed removal is handled first. Otherwise, a target destroyed while blocking is
	/// on compares equal to null, and target blocking is reset.
	/// </summary>
	void Update()
	{
		if(m_isPendingRemoveTargetBlocking > 0)
		{
			--m_isPendingRemoveTargetBlocking;
			if(m_isPendingRemoveTargetBlocking <= 0)
			{
				m_isPendingRemoveTargetBlocking = 0;
				SetEnableBlocking_Target(false);
			}
		}
		else if(m_TargetObject == null && m_bBlock == true)
		{
			//reset
			SetEnableBlocking_Target(false);
		}
	}

	public static bool IsBlockedUI(GameObject go, string funcName)
	{
		if (go == null || m_Instance == null || m_Instance.m_TargetObject == null) {
			return false;
		}
		
		// With a target set, every other object is blocked. The target itself is blocked only for
		// handlers whose name starts with OnDrag.
		if (m_Instance.m_TargetObject == go) // 블록킹 UI와 지정된 UI가 같다면
		{
			if (funcName.IndexOf("OnDrag") == 0) { // OnDrag는 제외
				return true;
			}
			return false;
		}
		
		return true;
	}

	private void SetEnableBlocking_Target(bool bEnable)
	{
		// Enabling and disabling both cancel a pending delayed removal, so a SetBlocking call
		// during the countdown keeps the new target.
		m_isPendingRemoveTargetBlocking = 0;
		
		if (bEnable == false)
		{
			m_TargetObject = null;
			m_LastBlockingTargetID = string.Empty;
		}
		
		m_bBlock = bEnable;
	}

	private	void SetEnableBlocking_Screen(bool bEnable)
	{
		m_AllObject.SetActive(bEnable);
		m_bBlockScreen = bEnable;
	}

	private void SetEnableAllBlocking(bool bEnable)
	{
		SetEnableBlocking_Screen(bEnable);
		SetEnableBlocking_Target(bEnable);
	}

	public void RemoveAllBlocking()
	{
		SetEnableAllBlocking(false);
	}

	public void LateRemoveTargetBlocking()
	{
		m_isPendingRemoveTargetBlocking = REMOVE_BLOCK_DELAY_FRAME;
	}

	public void CancelRemoveScreenBlocking()
	{
		CancelInvoke("CallRemoveSceenBlocking");
	}

	public void RemoveScreenBlocking(float delay)
	{
		// Cancels any earlier scheduled removal so only the latest delay applies. The Invoke
		// string must match the method name exactly.
		CancelInvoke("CallRemoveSceenBlocking");

		if(delay <= 0.0f)
		{
			CallRemoveSceenBlocking();
			return;
		}
		else
		{
			Invoke("CallRemoveSceenBlocking", delay);
		}
	}

	private void CallRemoveSceenBlocking()
	{
		GLog.Debug.Log("removed screen blocking");

		SetEnableBlocking_Screen(false);
	}

	private void SaveBlockState(bool newBlockState)
	{
		m_bBlock = newBlockState;
		
		if(m_bBlock == false)
		{
			//reset
			m_LastBlockingTargetID = string.Empty;
		}
	}

	public void SetScreenBlocking()
	{
		// Stops a delayed removal that is still pending from hiding the blocker being shown now.
		CancelInvoke("CallRemoveSceenBlocking");
		
		// enable UI to be blocked // 블록킹 UI 사용
		SetEnableBlocking_Screen(true);

		// 위치와 사이즈는 항상 갱신해줘야함(해상도 변경으로 인해)
		m_AllObject.transform.localPosition	= Vector3.zero;
		m_AllObject.GetComponent<BoxCollider>().center	= Vector3.zero;
		m_AllObject.GetComponent<BoxCollider>().size	= new Vector3(BLOCK_SIZE, BLOCK_SIZE, 0.0f);

		WindowManager.instance.OnActiveTutorialWidget();
	}

	public void SetBlocking(string NameUI)
	{
		GameObject foundObj	=  WindowManager.instance.FindSceneUIObject(NameUI, true);
		if(foundObj != null)
		{
			m_TargetObject			= foundObj;
			m_LastBlockingTargetID	= NameUI;
			GameManager.instance.SetLastBlockingTargetName(NameUI);

			SetEnableBlocking_Target(true);
		}

		WindowManager.instance.OnActiveTutorialWidget();
	}

	public void UpdateBlocking(string NameUI)
	{
		// Looks up the target again only when target blocking is on and the name matches the
		// current target, taking whatever object WindowManager now finds under that name.
		if (m_bBlock && (NameUI == m_LastBlockingTargetID)) {
			SetBlocking(NameUI);
		}
	}

	public bool IsBlockingActive()
	{
		return ( m_bBlock || m_bBlockScreen );
	}

	public void OnOrientationChanged()
	{
		m_isLandscape = RotationManager.Instance.isLandscape;
	}
}
