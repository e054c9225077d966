using UnityEngine;

/// <summary>
/// 뷰쪽에서 공통으로 제어할 버튼 클래스
/// </summary>
public class TopButtonHud : MonoBehaviour
{
	/// <summary>
	/// Only Init sets this, so instance stays null until Init has run on some button bar.
	/// </summary>
	private static TopButtonHud _instance;
	
	private GameObject m_HomeGroupObj;
	private GameObject m_SubGroupObj;
	private GameObject m_BackButtonObj;

	public static TopButtonHud instance
	{
		get
		{
			return _instance;
		}
	}
	
	void Awake()
	{
	}

	void Start()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Clears the reference only if it still points here, so destroying an older bar leaves a newer
	/// one registered.
	/// </summary>
	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
	void SetAsInstance()
	{
		_instance = this;
	}

	public void Init()
	{
		m_HomeGroupObj = transform.Find("Home").gameObject;
		m_SubGroupObj= transform.Find("Sub").gameObject;

		UIButton btn = null;

		// SubButtonGroup
		// 백버튼
		m_BackButtonObj = m_SubGroupObj.transform.Find("ButtonBack").gameObject;
		btn = m_SubGroupObj.transform.Find("ButtonBack").GetComponent<UIButton>();		
		btn.onClick.Add(new EventDelegate(OnClickBackButton));
		// 메인 메뉴로 되돌아가기
		btn = m_SubGroupObj.transform.Find("ButtonMenu").GetComponent<UIButton>();
		btn.onClick.Add(new EventDelegate(OnGotoHome));

		SetAsInstance();
	}

	public void SetVisibleBackButton(bool isActive)
	{
		m_BackButtonObj.SetActive(isActive);
	}
	
	public void SetHomeButtonGroup()
	{
		m_HomeGroupObj.SetActive(true);
		m_SubGroupObj.SetActive(false);
	}
	
	public void SetSubButtonGroup()
	{
		m_HomeGroupObj.SetActive(false);
		m_SubGroupObj.SetActive(true);
	}

	public void OnClickBackButton()
	{
		StaticFunction.ProcessBackButton();
		return;
	}
	
	public void OnBack()
	{
		StaticFunction.OnBackButton(transform);
	}

	public void OnMainMenu()
	{
	}
	
	/// <summary>
	/// The fade overlay is cleared even when the tutorial check then blocks the move home.
	/// </summary>
	public void OnGotoHome()
	{
		// ScenarioUI Overlay Type이 FADE_IN_OUT 인게 있으면 제거
		if (Overlay.instance.IsActiveFadeInOut())
		{
			Overlay.instance.ActivateOverlay(Overlay.OverlayType.FADE_IN_OUT, false);
		}

		// 튜토리얼 처리 중 Depth가 14인 UI가 보이지 않을 때까지 home 으로 이동하는 것을 막는다 (단 메뉴 버튼은 어느 상황이든 Home으로의 이동이 가능하도록 한다)
		if (GameManager.instance.IsTutorialWidgetActive(false) && GameManager.instance.GetLastBlockingTargetName() != "MENU_BUTTON")
		{
			return;
		}

		// 모든 팝업 숨겨주기
		PopupManager.instance.HideAllPopup();

		// When already home, closing the popups is all that happens.
		if (!WindowManager.instance.IsHome())
		{
			WindowManager.instance.GotoHome();
		}
	}
}
