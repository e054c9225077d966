/*
 * Shows a full-screen advertisement picked at random from the advertisement table, and sends a tap
 * on the image to the package shop, the gacha shop or an event window. The static
 * CanShowAdvertisement reads the "AdViewSkip" and "AdViewTime" PlayerPrefs against server time and
 * stores the chosen entry in the shared static m_AdData. Show then reads that entry: it clears the
 * skip flag, records the view time, loads the image, lays the window out for the current
 * orientation and locks rotation. Awake wires the buttons and records the button sizes that
 * OnOrientationChanged needs. Closing destroys the object, and hiding it restores the saved
 * rotation lock.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowAdvertisement)]
public class WindowFullScreenAd : BaseSubWindow
{
    private UISprite m_backGroundTexture;
	private GameObject m_btnCloseObj = null;
    private GameObject m_btnSkipToday = null;
    private GameObject m_illustBox = null;
    private UITexture m_illustTexture = null;

    /// <summary>
    /// Button sizes captured in Awake; OnOrientationChanged uses them to keep each button inside a
    /// corner of the image.
    /// </summary>
    private Vector3 m_CloseSize;
    private Vector3 m_SkipTodaySize;

    /// <summary>
    /// Static so that the entry picked by the static CanShowAdvertisement reaches Show and
    /// OnClickAdvertisement; all instances share it.
    /// </summary>
    private static AdvertisementData m_AdData = null;

    public static bool needShowAd = true;

    /// <summary>
    /// Each lookup runs only while its field is still null, and it captures the button sizes before
    /// any layout pass reads them.
    /// </summary>
    void Awake()
    {
        if (m_backGroundTexture == null)
        {
            m_backGroundTexture = transform.Find("BackGround").GetComponent<UISprite>();
        }
		if( m_btnCloseObj == null )
		{
			m_btnCloseObj = transform.Find("Window/Close").gameObject ;
			UIButton btn = m_btnCloseObj.GetComponent<UIButton>() ;
			EventDelegate.Set( btn.onClick, OnClickClose );

            UISprite content = m_btnCloseObj.GetComponent<UISprite>();
            m_CloseSize = new Vector3(content.width, content.height, 0f);
        }
        if (m_btnSkipToday == null)
        {
            m_btnSkipToday = transform.Find("Window/ChackBox").gameObject;
            UIButton btn = m_btnSkipToday.GetComponent<UIButton>();
            EventDelegate.Set(btn.onClick, OnClickSkipToday);

            UISprite content = m_btnSkipToday.GetComponent<UISprite>();
            m_SkipTodaySize = new Vector3(content.width, content.height, 0f);
        }
        if (m_illustBox == null)
        {
            m_illustBox = transform.Find("Window/IllustBox").gameObject;
            UIButton btn = m_illustBox.GetComponent<UIButton>();
            EventDelegate.Set(btn.onClick, OnClickAdvertisement);

            m_illustTexture = transform.Find("Window/IllustBox/Illust").GetComponent<UITexture>();
        }
    }

    // Use this for initialization
    void Start () 
	{
	}

	/// <summary>
	/// OnEnable and OnDisable are a pair: each sets the HUD menu group flag and then subscribes or
	/// unsubscribes the orientation handler, so the handler is attached only while the window is
	/// enabled.
	/// </summary>
	void OnEnable()
	{
        if( VillageHud.instance != null &&  VillageHud.instance.GetVillageHudUI() != null )
        {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowAdvertisement, true);
        }
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
    }

    void OnDisable()
    {
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
        {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowAdvertisement, false);
        }
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    void UpdateAd()
    {
        // Does nothing until an entry has been chosen; the image is loaded by the entry's
        // m_IllustName under the AdvertisementImg folder.
        if (m_AdData != null && m_illustTexture != null)
        {
            m_illustTexture.mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/UITextures/AdvertisementImg/{0}", m_AdData.m_IllustName));
        }
    }

    public void Show()
    {
        // Because && short-circuits, CanShowAdvertisement runs only when no entry is held yet, and
        // a held entry is shown without checking again.
        if (m_AdData == null && (CanShowAdvertisement() == false))
        {
            SetWindowActive(false);
            return;
        }

        // Clearing the flag means a "skip today" choice lasts only until the next time the window
        // is shown; the time saved below is what CanShowAdvertisement compares against.
        SaveSkipToday(false);
        // 창이 열렸던 시간을 저장한다.
        System.DateTime tClTime = TimerManager.instance.GetServerTime();
        // Saved as a UTC ISO-8601 string with milliseconds and a Z suffix.
        string date = tClTime.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
        PlayerPrefs.SetString("AdViewTime", date);
        UpdateAd();
        SetWindowActive(true);
        // Layout is applied for the current orientation before rotation is locked;
        // SetWindowActive(false) later restores the saved lock.
        OnOrientationChanged();
        RotationManager.Instance.LockCurrentRotationInstant();
    }
    
	public override void Close()
	{
		// Hiding first restores rotation, then the window leaves the manager and is destroyed, so
		// every later showing needs a new instance.
		SetWindowActive( false ) ;
        WindowManager.instance.RemoveWindow<WindowFullScreenAd>() ;
        UnityEngine.Object.Destroy( gameObject ) ;
    }

	public override void SetWindowActive(bool _active)
	{
        bool _prev = gameObject.activeSelf;
        base.SetWindowActive( _active ) ;
        // Rotation is restored only on an active-to-inactive change, so repeated hide calls
        // restore it once.
        if (_prev != _active && _active == false)
        {            
            RotationManager.Instance.RestoreLockRotationByPref();
        }
    }
    
    void Update()
	{
		// While a tutorial widget is active the window hides itself and asks the village
		// controller to reopen the ad.
		if( GameManager.instance.IsTutorialWidgetActive()  )
		{
			SetWindowActive( false ) ;
			if( GameManager.instance.villageController != null )
			{
				GameManager.instance.villageController.RequestToReopenAdvertisement();
			}
			return ;
		}
    }

	public void OnOrientationChanged()
	{
        float baseWidth = RotationManager.Instance.uirootWidth;
        float baseHeight = RotationManager.Instance.uirootHeight;

        // The background is 100 units larger than the UI root in each direction so that it covers
        // the edges.
        m_backGroundTexture.width = RotationManager.Instance.uirootWidth + 100;
        m_backGroundTexture.height = RotationManager.Instance.uirootHeight + 100;

        // Fits a 16:9 box inside the UI root. For a 1280x960 root (ratio 1.33 < 1.78) the width is
        // 1280 and the height is 720. For a 2400x1080 root the height is 1080 and the width is
        // 1920.
        float baseXY = 16f / 9f;
        float screenXY = baseWidth / baseHeight;

        if (screenXY < baseXY)
        {
            m_illustTexture.width = (int)baseWidth;
            m_illustTexture.height = (int)(baseWidth / baseXY);
        }
        else
        {
            m_illustTexture.height = (int)baseHeight;
            m_illustTexture.width = (int)(baseHeight * baseXY);
        }

        float width = (float)m_illustTexture.width;
        float height = (float)m_illustTexture.height;

        // Positions are relative to the image centre: skip goes bottom-left and close goes
        // top-right. For a 1280x720 image and an 80x80 close button, the close button sits at
        // (600, 320).
        m_btnSkipToday.transform.localPosition = new Vector3((-width + m_SkipTodaySize.x) * 0.5f, (-height + m_SkipTodaySize.y) * 0.5f, 0f);
        m_btnCloseObj.transform.localPosition = new Vector3((width - m_CloseSize.x) * 0.5f, (height - m_CloseSize.y) * 0.5f, 0f);

        Vector3 illustBoxSize = new Vector3((float)m_illustTexture.width, (float)m_illustTexture.height, 0f);
        // The collider matches the image so that a tap anywhere on it counts.
        m_illustBox.GetComponent<BoxCollider>().size = illustBoxSize;
    }
    

    /// <summary>
    /// The ad is allowed when the skip flag is off, or when no view time is stored, or when the
    /// stored time falls on a different day. A stored time that cannot be parsed blocks the ad.
    /// </summary>
    public static bool CanShowAdvertisement()
    {
        bool canShowAd = false;
        System.DateTime serverTime = TimerManager.instance.GetServerTime();

        bool skip = PlayerPrefs.GetInt("AdViewSkip", 0) != 0 ? true : false;

        if (skip == false)
        {
            canShowAd = true;
        }
        else
        {
            string bestD1CLTime = PlayerPrefs.GetString("AdViewTime", string.Empty);

            if (!string.IsNullOrEmpty(bestD1CLTime))
            {
                DateTime d1Clock;
                if (DateTime.TryParse(bestD1CLTime, out d1Clock))
                {
                    // Only DayOfYear is compared, so day 45 of one year and day 45 of the next
                    // count as the same day.
                    if (d1Clock.DayOfYear != serverTime.DayOfYear)
                        canShowAd = true;
                }
            }
            else
            {
                canShowAd = true;
            }
        }

        // Reset first, so a false result always leaves no entry chosen.
        m_AdData = null;
        if (canShowAd == true)
        {
            AdvertisementData adData = null;
            List<AdvertisementData> filteredList = new List<AdvertisementData>();
            List<AdvertisementData> AdList = TableManager.instance.GetTable<AdvertisementTable>().GetAdvertizementDataList();
            for (int i = 0; i < AdList.Count; i++)
            {
                AdvertisementData data = AdList[i];
                // Both ends of the window are inclusive.
                if ((serverTime >= data.m_StartTime) && (serverTime <= data.m_EndTime))
                {
                    filteredList.Add(data);
                }
            }
            
            if (filteredList.Count > 0)
            {
                // The integer Random.Range excludes its maximum, so the index is in the range 0 to
                // Count-1.
                int index = UnityEngine.Random.Range(0, filteredList.Count);
                adData = filteredList[index];
            }

            if (adData != null)
            {
                m_AdData = adData;
                return true;
            }
        }

        return false;
    }

    public override void OnClickBackButton()
    {
        Close();
    }

	/// Button Handler
	public void OnClickClose()
	{
        Close();
    }
    
    /// <summary>
    /// Setting the flag, together with the time saved by Show, suppresses the ad until the day
    /// changes.
    /// </summary>
    public void OnClickSkipToday()
    {
        SaveSkipToday(true);
        Close();
    }

    void SaveSkipToday(bool skip)
    {
        PlayerPrefs.SetInt("AdViewSkip", skip ? 1 : 0);
    }


    public void OnClickAdvertisement()
    {
        // m_AdData is static, so it can still be read after Close destroys the object. Link types
        // are compared in lower case, and an unknown type does nothing.
        Close();

        if (m_AdData != null)
        {
            string linkType = m_AdData.m_LinkType.ToLower();

            if (linkType == "package")
            {
                string tPackageType = string.Empty;
                // Only the text before the first comma is used: "A,B" gives "A". A value without a
                // comma is used whole.
                if (!string.IsNullOrEmpty(m_AdData.m_LinkValue) && m_AdData.m_LinkValue.IndexOf(',') >= 0)
                {
                    int index = 0;
                    tPackageType = m_AdData.m_LinkValue.Split(',')[index];
                }
                else
                {
                    tPackageType = m_AdData.m_LinkValue;
                }

                // The page type is stored before the cash shop popup is opened.
                PackageShop.ReservedPageTypeString = tPackageType;

                var windowCashShop = WindowManager.instance.GetWindow<WindowCashShop>();
                windowCashShop.ShowPackagePopup(false);

            }
            else if (linkType == "gacha")
            {
                WindowGachaShop.reservedShowGachaTypeStr = m_AdData.m_LinkValue;
                var window = WindowManager.instance.PushWindow<WindowGachaShop>();
                window.Init(null);
            }
            else if (linkType == "event")
            {
                var windowEvent = WindowManager.instance.GetWindow<WindowEvent>();
                windowEvent.SetWindowActive(true);
                int tEventKey = 0;
                // A value that is not a number leaves the event window open without calling
                // InitEvent.
                if (int.TryParse(m_AdData.m_LinkValue, out tEventKey))
                {
                    windowEvent.InitEvent(tEventKey);
                }
            }            
        }
    }


}
