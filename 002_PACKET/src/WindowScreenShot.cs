/*
 * Runs a screenshot window over the game. InitWindowScreenShot records the rotation-lock and
 * touch-effect state and hides the HUD. In DEFAULT control it backs up the camera property and
 * puts the camera into screenshot mode; in DRESS_ROOM control it asks the active salon window to
 * prepare. The zoom slider sets target distance and look-at values that Update tweens into the
 * live camera property. A capture coroutine hides the UI, reads the frame into a PNG byte array
 * and shows it in a result dialog, from which it can be shared, saved through platform callbacks,
 * or retaken. SetWindowActive(false) undoes these changes, using the recorded state, the camera
 * backup and m_initParameter.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Pairs a CameraProperty created under the same name with a name-to-float table. The window writes
/// "heightRate" and "axisX" into the table, and ApplyHeightRate turns "heightRate" into a vertical
/// camera offset.
/// </summary>
public class ExtraCameraParameter
{
    public string cameraPropertyName = "default";
    public CameraPropertyManager.CameraProperty extraCameraProperty = null;
    /// <summary>
    /// Missing keys read as 0 through GetFloatValue, but ApplyHeightRate treats a missing
    /// "heightRate" as 1, which yields no offset.
    /// </summary>
    public Dictionary<string, float> extraParameter = new Dictionary<string, float>();
    public ExtraCameraParameter(string name)
    {
        cameraPropertyName = name;
        extraCameraProperty = new CameraPropertyManager.CameraProperty(name);
    }

    /// <summary>
    /// Offset = PIXEL_TO_UNIT_SIZE * (1 - heightRate) * (screenRate - prefRate) / screenRate *
    /// distance, truncated to int. It is 0 when heightRate is 1 or when the screen's height/width
    /// ratio equals the preferred one.
    /// </summary>
    public void ApplyHeightRate()
    {
        if (extraCameraProperty != null)
        {
            float heightRate;
            if (!extraParameter.TryGetValue("heightRate", out heightRate))
            {
                heightRate = 1;
            }

            extraCameraProperty.cameraRepositionYExtra = 0; // 초기화후 실행

            // With no preferred resolution (x not positive) the reset above leaves the offset at
            // 0. The check also keeps the preferred ratio from dividing by zero.
            if (extraCameraProperty.prefResolution.x > 0)
            {
                float screenHeightRate = Screen.height / (float)Screen.width;
                float prefScreenHeigthRate = extraCameraProperty.prefResolution.y / (float)extraCameraProperty.prefResolution.x;

                // Example: screen 1080x2160 (rate 2.0), preferred 1080x1920 (rate 1.778),
                // heightRate 0.7, distance 10 gives 0.3 * 0.222 / 2.0 * 10 = 0.333 times
                // PIXEL_TO_UNIT_SIZE before truncation.
                int extraPositionY = (int)(CameraController.PIXEL_TO_UNIT_SIZE * (1.0f - heightRate) * (screenHeightRate - prefScreenHeigthRate) / screenHeightRate * extraCameraProperty.distance);

                extraCameraProperty.cameraRepositionYExtra = extraPositionY;
            }
        }
    }

    public void SetFloatValue(string name, float value)
    {
        // Stores the value as given, so fractional values such as 0.85 are kept.
        extraParameter[name] = value;
    }

    /// <summary>
    /// A name never set reads as 0.
    /// </summary>
    public float GetFloatValue(string name)
    {
        float value;
        extraParameter.TryGetValue(name, out value);
        return value;
    }
};

/// <summary>
/// The capture view and the result dialog are both children of this prefab. Child objects are found
/// by fixed hierarchy paths in Awake, so renaming a child in the prefab breaks the lookups.
/// </summary>
[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowScreenShotR)]
public class WindowScreenShot : BaseSubWindow
{
    /// <summary>
    /// Slider offset is multiplied by this: slider 0 (offset -1) targets the backed-up distance
    /// minus 4.
    /// </summary>
    public float m_ZoomRate = 4.0f;
    /// <summary>
    /// Look-at axis reached at full zoom-in; intermediate slider values lerp toward it from the
    /// backed-up axis.
    /// </summary>
    public int m_lookAtAxisX = 20;
    /// <summary>
    /// heightRate written at full zoom-in; slider 1 writes 1.0.
    /// </summary>
    public float m_ZoomInHeightRate = 0.7f;
    /// <summary>
    /// Seconds a zoom tween takes; Update divides by it, so it must stay above zero.
    /// </summary>
    public float m_zoomUpdateDuration = 0.5f;

    private UIButton m_backButton;
    private UIButton m_backButton2;
    private UIButton m_captureButton;
    private UISlider m_zoomSlider;

    private GameObject m_captureWindowObj;
    private GameObject m_resultWindowObj;

    private UIButton m_dlgFBButton;
    private UIButton m_dlgFBButtonAcc;
    private UIButton m_dlgTWButton;
    private UIButton m_dlgTWButtonAcc;
    private UIButton m_dlgCancelButton;
    private UIButton m_dlgRetryButton;
    private UIButton m_dlgSaveButton;
    private UITexture m_dlgPreviewTex;
    /// <summary>
    /// Preview size read once in Awake; its width stays fixed and the height is recomputed from
    /// each capture's aspect.
    /// </summary>
    private Vector2 m_dlgPreviewText_Size;

    private UISprite m_screenShotBackGroundSprite;

    private Texture2D m_screenTex;
    /// <summary>
    /// PNG bytes of the latest capture, used by share and save; ResetScreenShot nulls it on close.
    /// </summary>
    private byte[] m_screenshot;
    private string m_fileName;
    /// <summary>
    /// Camera state copied at init in DEFAULT control. Zoom targets are computed from it, and it is
    /// restored on close.
    /// </summary>
    private CameraPropertyManager.CameraProperty m_backupCamProperty = new CameraPropertyManager.CameraProperty();
    private string m_filePath { get; set; }

    /// <summary>
    /// Refers to the camera's live property and is assigned only in DEFAULT control. Update and
    /// OnChangeZoomSlider read and write it directly.
    /// </summary>
    private CameraPropertyManager.CameraProperty m_camProperty;
    /// <summary>
    /// Countdown of the running zoom tween; a value above 0 means Update is still interpolating.
    /// </summary>
    private float m_zoomUpdateTime;
    private float m_zoomDistanceStart;
    private float m_zoomDistanceEnd;
    private float m_axisXStart;
    private float m_axisXEnd;

    /// <summary>
    /// Handed to the camera's screenshot mode. The slider handler writes "heightRate" into it and
    /// Update writes "axisX".
    /// </summary>
    ExtraCameraParameter m_cameraParameter = new ExtraCameraParameter("ScreenShot");
    /// <summary>
    /// True while the capture coroutine has the UI hidden; the back button is ignored during that
    /// time.
    /// </summary>
    private bool m_inProgressCapture;

    private Transform m_topLeftTrans;
    private Transform m_topRightTrans;
    private Transform m_bottomLeftTrans;
    private Transform m_bottomRightTrans;
    private Transform m_expandSliderBoxTrans;
    public static bool isActiveScreenShot { get; set; }
    private UISprite m_blindSprite;

    /// <summary>
    /// Rotation-lock state when the window opened. When it is true, this window never locks or
    /// unlocks rotation itself.
    /// </summary>
    private bool m_IsRotationLock = false;

    /// <summary>
    /// Whether the touch effect was on at init; ShowTouchEffect only toggles the effect when this
    /// is set.
    /// </summary>
    private bool m_needControlTouchEffect = false;
    /// <summary>
    /// Names the salon window prepared at init, so closing ends the same window even if another one
    /// is active by then.
    /// </summary>
    private List<string> m_initParameter = new List<string>();


    public enum SCREENSHOT_CAMERA_CONTROL
    {
        DEFAULT,
        DRESS_ROOM,
    }

    /// <summary>
    /// Fixed once in Awake from the game mode: SALON selects DRESS_ROOM, every other mode selects
    /// DEFAULT.
    /// </summary>
    private SCREENSHOT_CAMERA_CONTROL m_CameraControl;

    /// <summary>
    /// Caches child references and wires button and slider handlers. Each lookup depends on the
    /// prefab's hierarchy names, and a missing child makes GetComponent fail.
    /// </summary>
    private void Awake()
    {
        m_topLeftTrans = transform.Find("Window/ShotBox/TopLeft");
        m_topRightTrans = transform.Find("Window/ShotBox/TopRight");
        m_bottomLeftTrans = transform.Find("Window/ShotBox/BottomLeft");
        m_bottomRightTrans = transform.Find("Window/ShotBox/BottomRight");
        m_expandSliderBoxTrans = transform.Find("Window/ExpandSliderBox");

        m_blindSprite = transform.Find("PopScreenShot/Window/Blind").GetComponent<UISprite>();

        m_captureWindowObj = transform.Find("Window").gameObject;
        m_resultWindowObj = transform.Find("PopScreenShot").gameObject;

        m_screenShotBackGroundSprite = transform.Find("PopScreenShot/Window/BackGround/MainFrame").GetComponent<UISprite>();

        m_captureButton = transform.Find("Window/ButtonScreenShot").GetComponent<UIButton>();

        m_backButton = m_captureWindowObj.transform.Find("ButtonClose").GetComponent<UIButton>();
        m_backButton2 = m_resultWindowObj.transform.Find("ButtonClose").GetComponent<UIButton>();

        m_zoomSlider = transform.Find("Window/ExpandSliderBox/Slider").GetComponent<UISlider>();

        EventDelegate.Set(m_captureButton.onClick, OnClickCapture);
        EventDelegate.Set(m_backButton.onClick, OnClickBackButton);
        EventDelegate.Set(m_backButton2.onClick, OnClickBackButton);

        m_dlgPreviewTex = transform.Find("PopScreenShot/Window/Shotimg").GetComponent<UITexture>();
        m_dlgPreviewText_Size = new Vector2(m_dlgPreviewTex.width, m_dlgPreviewTex.height);
        m_dlgFBButton = transform.Find("PopScreenShot/Window/ButtonBox/BtnFaceBook").GetComponent<UIButton>();
        m_dlgFBButtonAcc = transform.Find("PopScreenShot/Window/ButtonBox/BtnFaceBookAcc").GetComponent<UIButton>();
        m_dlgTWButton = transform.Find("PopScreenShot/Window/ButtonBox/BtnTwitter").GetComponent<UIButton>();
        m_dlgTWButtonAcc = transform.Find("PopScreenShot/Window/ButtonBox/BtnTwitterAcc").GetComponent<UIButton>();
        m_dlgRetryButton = transform.Find("PopScreenShot/Window/ButtonBox/BtnRetry").GetComponent<UIButton>();

        m_dlgSaveButton = transform.Find("PopScreenShot/Window/ButtonBox/BtnSave").GetComponent<UIButton>();

        EventDelegate.Set(m_zoomSlider.onChange, OnChangeZoomSlider);

        EventDelegate.Set(m_dlgFBButton.onClick, OnClickFacebook);
        EventDelegate.Set(m_dlgFBButtonAcc.onClick, OnClickLogoutFB);
        EventDelegate.Set(m_dlgTWButton.onClick, OnClickTwitter);
        EventDelegate.Set(m_dlgTWButtonAcc.onClick, OnClickLogoutTwitter);
        EventDelegate.Set(m_dlgRetryButton.onClick, OnClickRetry);
        EventDelegate.Set(m_dlgSaveButton.onClick, OnClickSave);

        // Evaluated only in Awake, so a game-mode change after the window exists does not switch
        // the camera control.
        if (GameManager.instance.currentGameMode == GameManager.GameMode.SALON)
        {
            m_CameraControl = SCREENSHOT_CAMERA_CONTROL.DRESS_ROOM;
        }
        else
        {
            m_CameraControl = SCREENSHOT_CAMERA_CONTROL.DEFAULT;
        }

        if (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE)
        {
            m_bCanUseZoom  = true;
        }
        else
        {
            m_bCanUseZoom = true;   
        }
    }

    private void Start()
    {

    }

    /// <summary>
    /// Subscribes, then calls the handler once, so the layout matches the current orientation
    /// before any change event arrives.
    /// </summary>
    private void OnEnable()
        
    {

        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        OnOrientationChanged();

        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
        {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowScreenShotR, true);
        }
    }

    /// <summary>
    /// Unsubscribes as the counterpart of OnEnable, so a disabled window gets no orientation
    /// callbacks.
    /// </summary>
    private void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
        {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowScreenShotR, false);
        }
    }

    /// <summary>
    /// Example: duration 0.5, after 0.1 s the remaining time is 0.4, t = 1 - 0.8 = 0.2, and
    /// distance = start + 0.2 * (end - start). Clamp01 keeps t at 1 when the last frame drives the
    /// countdown below zero.
    /// </summary>
    private void Update()
    {
        if (m_zoomUpdateTime > 0)
        {
            m_zoomUpdateTime -= Time.deltaTime;

            float t = 1 - Mathf.Clamp01(m_zoomUpdateTime / m_zoomUpdateDuration);
            float distance = Mathf.Lerp(m_zoomDistanceStart, m_zoomDistanceEnd, t);
            float lookAtAxisX = Mathf.Lerp(m_axisXStart, m_axisXEnd, t);
            m_camProperty.distance = distance;
            // The camera property receives a truncated int, while the parameter table below keeps
            // the unrounded float.
            m_camProperty.lookAtAxisX = (int)lookAtAxisX;
            m_cameraParameter.SetFloatValue("axisX", lookAtAxisX);

            if (m_zoomUpdateTime <= 0)
            {
                // Snapping to 0 stops interpolation on the next frame and leaves the final values
                // at the target.
                m_zoomUpdateTime = 0;
            }
        }
    }

    /// <summary>
    /// Closing runs through SetWindowActive(false), which does the restoring; this override does
    /// nothing.
    /// </summary>
    public override void Close()
    {
    }

    /// <summary>
    /// True in VILLAGE and SALON only. It also decides whether the camera is set up and restored
    /// and whether Retry is enabled.
    /// </summary>
    protected bool ShouldShowCaptureWindow()
    {
        if (GameManager.instance.currentGameMode == GameManager.GameMode.VILLAGE || GameManager.instance.currentGameMode == GameManager.GameMode.SALON)
        {
            return true;
        }
        return false;
    }

    private bool m_bCanUseZoom;

    private bool CanUseZoom()
    {
        return m_bCanUseZoom;
    }

    /// <summary>
    /// Prior rotation-lock and touch-effect state must be read before anything here changes them,
    /// because closing restores from these values. The camera backup must be copied before
    /// SetScreenShotMode alters the live property.
    /// </summary>
    public void InitWindowScreenShot()
    {
        m_initParameter.Clear();

        m_IsRotationLock = RotationManager.Instance.isLockRotation;

        m_needControlTouchEffect = ScreenTouchEffect.Instance.IsEnabled;

        HideGameHUD(true);

        if (m_CameraControl == SCREENSHOT_CAMERA_CONTROL.DEFAULT)
        {
            m_camProperty = CameraController.camera3d.cameraProperty;
        }

        if (ShouldShowCaptureWindow() == true)
        {
            if (m_CameraControl == SCREENSHOT_CAMERA_CONTROL.DEFAULT)
            {
                m_backupCamProperty.Set(CameraController.camera3d.cameraProperty);
                CameraController.camera3d.SetScreenShotMode(m_cameraParameter);
            }
            else if (m_CameraControl == SCREENSHOT_CAMERA_CONTROL.DRESS_ROOM)
            {
                // Only the first active window of the two is prepared, and its name is recorded
                // for the matching End call on close.
                if (WindowManager.instance.IsActiveWindow<WindowDressRoom>())
                {
                    WindowDressRoom dressRoom = WindowManager.instance.GetWindow<WindowDressRoom>();
                    dressRoom.BeginPrepareScreenShot();
                    m_initParameter.Add("WindowDressRoom");
                }
                else if (WindowManager.instance.IsActiveWindow<WindowPowderRoom>())
                {
                    WindowPowderRoom dressRoom = WindowManager.instance.GetWindow<WindowPowderRoom>();
                    dressRoom.BeginPrepareScreenShot();
                    m_initParameter.Add("WindowPowderRoom");
                }
            }
        }

        PrepareToCapture();

        // m_bCanUseZoom is set in Awake, and it is true in both of its branches.
        if (CanUseZoom())
        {
            transform.Find("Window/ExpandSliderBox").gameObject.SetActive(true);
        }
        else
        {
            transform.Find("Window/ExpandSliderBox").gameObject.SetActive(false);
        }

        // Slider value 1 means offset 0, that is, the backed-up distance. The reset that follows
        // stops any tween a slider change has started.
        m_zoomSlider.value = 1;
        ResetZoomUpdate();
        isActiveScreenShot = false;
    }

    /// <summary>
    /// Checks the HUDs in order and acts only on the first that exists; the mission-clear branch is
    /// empty, so that HUD is left unchanged.
    /// </summary>
    protected void HideGameHUD(bool bHide)
    {
        if (VillageHud.instance != null)
        {
            VillageHud.instance.HideMainMenu(bHide);
            VillageHud.instance.ShowControlMoveUI(!bHide);
        }
        else if (MissionClearQuestHud.instance != null)
        {
        }
        else if (SalonHud.instance != null)
        {
            SalonHud.instance.HideMainMenu(bHide);
        }
    }

    /// <summary>
    /// Puts the window into its pre-capture state: touch effect off, result dialog hidden, back
    /// buttons shown. Retry reuses it.
    /// </summary>
    protected virtual void PrepareToCapture()
    {
        if (ShouldShowCaptureWindow() == true)
        {
            ShowCaptureWindow(true);
        }
        else
        {
            ShowCaptureWindow(false);
        }
        ShowTouchEffect(false);
        ShowResultWindow(false);
        ShowBackButton(true);
    }

    protected void ResetZoomUpdate()
    {
        m_zoomUpdateTime = 0;
    }

    /// <summary>
    /// activeSelf is read before the base call, so the cleanup runs only on a real
    /// active-to-inactive transition; a second false call does nothing more.
    /// </summary>
    public override void SetWindowActive(bool _active)
    {
        bool bActive = gameObject.activeSelf;

        base.SetWindowActive(_active);

        if (bActive != _active)
        {
            if (_active == false)
            {
                isActiveScreenShot = false;

                // Auto-rotation is turned back on only if rotation was unlocked when the window
                // opened.
                if(m_IsRotationLock == false)
                {
                    RotationManager.Instance.SetAutoRotation(true); // 원상복귀
                }

                // 클로징
                ResetScreenShot();

                HideGameHUD(false);
                ShowTouchEffect(true);

                if (ShouldShowCaptureWindow() == true)
                {
                    if (m_CameraControl == SCREENSHOT_CAMERA_CONTROL.DEFAULT)
                    {
                        // The backed-up property is applied before the screenshot mode ends.
                        CameraController.camera3d.SetCameraProperty(m_backupCamProperty,  false);
                        CameraController.camera3d.EndScreenShotMode();
                    }
                    else if (m_CameraControl == SCREENSHOT_CAMERA_CONTROL.DRESS_ROOM)
                    {
                        if (m_initParameter.Contains("WindowDressRoom"))
                        {
                            WindowDressRoom dressRoom = WindowManager.instance.GetWindow<WindowDressRoom>();
                            dressRoom.EndPrepareScreenShot();

                            // 줌아웃
                            if (SalonHud.instance != null)
                            {
                                SalonHud.instance.OnZoomOut();
                            }
                        }
                        else if (m_initParameter.Contains("WindowPowderRoom"))
                        {
                            WindowPowderRoom powderRoom = WindowManager.instance.GetWindow<WindowPowderRoom>();
                            powderRoom.EndPrepareScreenShot();

                            // 줌인
                            if (SalonHud.instance != null)
                            {
                                SalonHud.instance.OnZoomIn();
                            }
                        }
                    }
                }

                ResetZoomUpdate();

                // Undoes the timer pause that the capture coroutine sets in this mode.
                if (GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST)
                {
                    SetPauseTime(false);
                }

                m_initParameter.Clear();
            }
        }
    }
    protected virtual void SetPauseTime(bool paused)
    {
        TimerManager.instance.pauseTime = paused;
    }

    /// <summary>
    /// Closing mid-capture would run the cleanup while the coroutine still has the UI hidden.
    /// </summary>
    public override void OnClickBackButton()
    {
        if (m_inProgressCapture)
            return;

        SetWindowActive(false);
    }

    protected virtual void ShowCaptureWindow(bool bShow)
    {
        m_captureWindowObj.SetActive(bShow);
    }

    /// <summary>
    /// Rotation changes only when the dialog's visibility actually changes. Showing the dialog
    /// locks the current rotation, which the preview was sized for; hiding it unlocks only if a
    /// lock is in place.
    /// </summary>
    protected virtual void ShowResultWindow(bool bShow)
    {
        // 현재 회전에 자동으로 고정
        if (bShow != m_resultWindowObj.activeSelf)
        {
            if (!m_IsRotationLock)
            {
                if (bShow == true)
                {
                    RotationManager.Instance.LockCurrentRotationInstant();
                }
                else if ((bShow == false) && RotationManager.Instance.isLockRotation)
                {
                    RotationManager.Instance.SetAutoRotation(true);
                }
            }
        }

        // Retry matches ShouldShowCaptureWindow, because retry returns to the capture window; the
        // icon and label colours mirror the enabled state.
        if (ShouldShowCaptureWindow())
        {
            m_dlgRetryButton.isEnabled = true;
            m_dlgRetryButton.transform.Find("IconRetry").GetComponent<UISprite>().color = Color.white;
            m_dlgRetryButton.transform.Find("Label").GetComponent<UILabel>().color = Color.white;
        }
        else
        {
            m_dlgRetryButton.isEnabled = false;
            m_dlgRetryButton.transform.Find("IconRetry").GetComponent<UISprite>().color = Color.gray;
            m_dlgRetryButton.transform.Find("Label").GetComponent<UILabel>().color = Color.gray;
        }

        // Refreshed on every show, so the account buttons match the current login state.
        RefreshSocialLogoutButtons();

        m_resultWindowObj.SetActive(bShow);
    }

    /// <summary>
    /// Does nothing if the touch effect was off at init, so a player-disabled effect stays off.
    /// </summary>
    protected virtual void ShowTouchEffect(bool bShow)
    {
        if (m_needControlTouchEffect)
        {
            ScreenTouchEffect.Instance.IsEnabled = bShow;
            if (bShow == false)
            {
                ScreenTouchEffect.Instance.StopLastTouchEffect();
            }
        }
    }

    protected virtual void ShowBackButton(bool bShow)
    {
        m_backButton.gameObject.SetActive(bShow);
        m_backButton2.gameObject.SetActive(bShow);
    }

    /// <summary>
    /// A missing chat window is tolerated, and the call becomes a no-op.
    /// </summary>
    protected void ShowChatting(bool bShow)
    {
        WindowChat window = WindowManager.instance.PeekWindow<WindowChat>();
        if (window != null)
        {
            window.SetActiveChattingWindow(bShow);
        }
    }

    public void OnClickCapture()
    {
        StartCoroutine(ProcessCaptureScreenShot());
    }

    /// <summary>
    /// Hides the UI, waits until the frame is rendered without it, then reads the full screen into
    /// an RGB24 texture without mipmaps and encodes it to PNG. It then restores the UI and shows
    /// the preview.
    /// </summary>
    protected IEnumerator ProcessCaptureScreenShot()
    {
        m_inProgressCapture = true;

        // 1. 우선 캡쳐 상태로 만들기
        ShowCaptureWindow(false);
        ShowBackButton(false);

        ShowChatting(false);


        if (CameraController.game3d != null)
        {
            CameraController.game3d.SetDropItemObjectActive(false);
        }

        // ReadPixels has to run after rendering finishes; reading earlier would capture an
        // incomplete frame or one that still shows the hidden UI.
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;

        if (m_screenTex != null)
        {
            // The previous capture's texture is destroyed before replacement, so repeated retries
            // do not keep old textures alive.
            Destroy(m_screenTex);
        }
        m_screenTex = new Texture2D(width, height, TextureFormat.RGB24, false);
        m_screenTex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        m_screenTex.Apply();

        m_screenshot = m_screenTex.EncodeToPNG();

        m_filePath = string.Empty;
        // Fixed prefix, then a local timestamp down to hundredths of a second, then .png, so saves
        // made within the same hundredth get the same name.
        m_fileName = "Seresaga" + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmssff") + ".png";

        float aspect = (float)width / (float)height;

        if (m_screenShotBackGroundSprite != null)
        {
            // Landscape is judged from the captured width and height, not from the rotation
            // manager.
            if (width > height) // landscape
            {
                m_screenShotBackGroundSprite.height = 500;
            }
            else
            {
                m_screenShotBackGroundSprite.height = 1050;
            }
        }

        if (m_dlgPreviewTex != null)
        {
            // Width is kept and height = width / aspect. Example: width 600 and a 1920x1080
            // capture (aspect 1.778) give a height of 337.
            m_dlgPreviewTex.height = (int)(m_dlgPreviewText_Size.x / aspect);
            m_dlgPreviewTex.mainTexture = m_screenTex;
        }


        ShowResultWindow(true);
        ShowBackButton(true);
        ShowTouchEffect(true);
        ShowChatting(true);

        if (CameraController.game3d != null)
        {
            CameraController.game3d.SetDropItemObjectActive(true);
        }
        // Cleared only after the UI is restored, so the back button stays blocked for the whole
        // coroutine.
        m_inProgressCapture = false;

        // Stops the timer while the result dialog is up; closing the window unpauses it.
        if (GameManager.instance.currentGameMode == GameManager.GameMode.MISSION_CLEAR_QUEST)
        {
            SetPauseTime(true);
        }
    }

    /// <summary>
    /// Writes the PNG to a ScreenShots folder under the temporary cache, then asks the platform to
    /// add it to the photo album and continues in OnSaveToPhotoAlbum_iOS.
    /// </summary>
    protected void SaveScreenShot_iOS()
    {
        string path = Application.temporaryCachePath + "/ScreenShots";

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }
        m_filePath = path + "/" + m_fileName;
        GLog.Debug.Log("screen shot path = " + m_filePath);

        // FileMode.Create overwrites any existing file with the same name.
        FileStream fs = new FileStream(m_filePath, FileMode.Create);
        fs.Write(m_screenshot, 0, m_screenshot.Length);
        fs.Flush();
        fs.Close();
        GLog.Debug.Log("#### saved the screenshot");

        PlatformManager.Instance.SaveToPhotoAlbum(m_filePath, OnSaveToPhotoAlbum_iOS);
    }

    protected void OnSaveToPhotoAlbum_iOS(string arg)
    {
        // The temporary file is deleted whether or not the album save worked. Success requires the
        // reply to be exactly "done".
        if (File.Exists(m_filePath))
        {
            File.Delete(m_filePath);
        }

        if (arg == "done")
        {
            ShowSuccessToSave();
        }
        else
        {
            ShowFailedToSave();
        }

        FinishedSaveScreenShot();
    }

    /// <summary>
    /// Asks the platform for storage permission and continues in OnCheckWriteStrorage;
    /// reqPermission is passed along.
    /// </summary>
    protected void SaveScreenShot_Android(bool reqPermission)
    {
        PlatformManager.Instance.CheckStoragePermission( OnCheckWriteStrorage, reqPermission);
    }
    

    /// <summary>
    /// bool.Parse accepts only "true" or "false" (case-insensitive) and throws on anything else.
    /// FinishedSaveScreenShot runs in both branches, right after the album-path request is issued.
    /// </summary>
    protected void OnCheckWriteStrorage(string bchecked)
    {
        bool bCheckedWriteStorage = bool.Parse(bchecked);

        if (bCheckedWriteStorage)
        {
            PlatformManager.Instance.GetPhotoAlbumPath(OnGetPhotoAlbumPath_Android);
        }
        else
        {
            ShowFailedToSave();
        }

        FinishedSaveScreenShot();

    }
    /// <summary>
    /// Joins the album path and the subfolder with exactly one slash. Example: "/x/" and "/x" both
    /// become "/x/SereSagaScreenShots". The PNG is then written there under m_fileName.
    /// </summary>
    protected void OnGetPhotoAlbumPath_Android(string albumPath)
    {
        string folderPath = albumPath;

        if (albumPath.Substring(albumPath.Length - 1) == "/")
        {
            folderPath += "SereSagaScreenShots";
        }
        else
        {
            folderPath += "/SereSagaScreenShots";
        }

        if (!Directory.Exists(folderPath))
        {
            Directory.CreateDirectory(folderPath);
        }

        m_filePath = folderPath + "/" + m_fileName;
        GLog.Debug.Log("screen shot path = " + m_filePath);

        FileStream fs = new FileStream(m_filePath, FileMode.Create);
        fs.Write(m_screenshot, 0, m_screenshot.Length);
        fs.Flush();
        fs.Close();
        GLog.Debug.Log("#### saved the screenshot");

        ShowSuccessToSave();

        // Asks the platform to rescan, so the new file shows up in the album.
        PlatformManager.Instance.RefreshPhotoAlbum(m_filePath);
    }

    /// <summary>
    /// Takes the permission-checked Android route and requests permission if it is missing.
    /// </summary>
    protected void SaveScreenShot()
    {
        SaveScreenShot_Android(true);
    }

    /// <summary>
    /// Called on close; the preview texture stays assigned until the next capture destroys it.
    /// </summary>
    protected void ResetScreenShot()
    {
        m_screenshot = null;
        m_fileName = string.Empty;
        m_filePath = string.Empty;
    }

    /// <summary>
    /// Shares the bytes currently held; after ResetScreenShot these are null.
    /// </summary>
    protected void OnClickFacebook()
    {
        FBManager.Instance.ShareScreenShot(m_screenshot);
    }

    protected void OnClickTwitter()
    {
        TwitterManager.Instance.ShareScreenShot(m_screenshot);
    }

    /// <summary>
    /// Saving runs only if the player confirms with Yes; No does nothing.
    /// </summary>
    protected void OnClickSave()
    {
        PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_FB_Ask_SaveScreenShot", "GameUI_Common_Yes", new EventDelegate.Callback(SaveScreenShot), "GameUI_Common_No", null);
    }

    /// <summary>
    /// Returns to the capture state and is ignored outside VILLAGE and SALON, where there is no
    /// capture window to return to.
    /// </summary>
    protected void OnClickRetry()
    {
        if (ShouldShowCaptureWindow() == false)
            return;

        PrepareToCapture();
    }

    protected void OnClickCancel()
    {
        SetWindowActive(false);
    }

    /// <summary>
    /// In a salon the slider value goes straight to SalonHud. Elsewhere the offset is value - 1, in
    /// [-1, 0] for a 0..1 slider. Example: 0.5 gives offset -0.5, a distance target of backup - 2,
    /// axis lerp(backup, 20, 0.5) and heightRate 0.85.
    /// </summary>
    protected void OnChangeZoomSlider()
    {
        if (SalonHud.instance != null)
        {
            SalonHud.instance.OnChangeZoomSlider(m_zoomSlider.value);
            return;
        }

        float distance = m_zoomSlider.value - 1;
        GLog.Debug.Log("OnChangeZoomSlider " + distance);

        // The start values come from the live property, so a change made mid-tween continues from
        // the current position. The targets come from the backup, so each slider value maps to a
        // fixed camera pose and repeated changes do not add up.
        m_zoomDistanceStart = m_camProperty.distance;
        m_zoomDistanceEnd = m_backupCamProperty.distance + m_ZoomRate * distance;

        float axisXEnd = 0.0f;

        if (distance < 0)
        {
            float rate = Mathf.Abs(distance);
            axisXEnd = Mathf.Lerp(m_backupCamProperty.lookAtAxisX, m_lookAtAxisX, rate);

            float heightRate = Mathf.Lerp(1.0f, m_ZoomInHeightRate, rate);

            // heightRate is written at once, not tweened; only distance and axis are interpolated
            // in Update.
            m_cameraParameter.SetFloatValue("heightRate", heightRate);
        }
        else
        {
            axisXEnd = m_backupCamProperty.lookAtAxisX;
            m_cameraParameter.SetFloatValue("heightRate", 1.0f);
        }

        m_axisXStart = m_camProperty.lookAtAxisX;
        m_axisXEnd = axisXEnd;

        m_zoomUpdateTime = m_zoomUpdateDuration;
    }

    /// <summary>
    /// Stretches the blind sprite over the UI root and moves the corner markers, slider box and
    /// buttons to one of two fixed layouts. The design-space coordinates go through
    /// CalcPosScreenRatio to scale them to the screen.
    /// </summary>
    public void OnOrientationChanged()
    {
        m_blindSprite.width = RotationManager.Instance.uirootWidth;
        m_blindSprite.height = RotationManager.Instance.uirootHeight;

        if (RotationManager.Instance.isLandscape)
        {
            m_topLeftTrans.localPosition = RotationManager.Instance.CalcPosScreenRatio(-450, 220);
            m_topRightTrans.localPosition = RotationManager.Instance.CalcPosScreenRatio(420, 220);
            m_bottomLeftTrans.localPosition = RotationManager.Instance.CalcPosScreenRatio(-450, -220);
            m_bottomRightTrans.localPosition = RotationManager.Instance.CalcPosScreenRatio(420, -220);
            m_expandSliderBoxTrans.localPosition = RotationManager.Instance.CalcPosScreenRatio(560, 0);

            m_backButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-587, 330);
            m_backButton2.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-587, 330);
            m_captureButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -290);
        }
        else
        {
            m_topLeftTrans.localPosition = RotationManager.Instance.CalcPosScreenRatio(-300, 450);
            m_topRightTrans.localPosition = RotationManager.Instance.CalcPosScreenRatio(300, 450);
            m_bottomLeftTrans.localPosition = RotationManager.Instance.CalcPosScreenRatio(-300, -450);
            m_bottomRightTrans.localPosition = RotationManager.Instance.CalcPosScreenRatio(300, -450);
            m_expandSliderBoxTrans.localPosition = RotationManager.Instance.CalcPosScreenRatio(300, 0);

            m_backButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-306, 608);
            m_backButton2.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-306, 608);
            m_captureButton.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(0, -555);
        }
    }

    protected virtual void ShowSuccessToSave()
    {
        PopupManager.instance.ShowOnebuttonPopupLocalized("", "GameUI_FB_Saved_ScreenShot", "GameUI_Common_Ok", null);
    }

    protected virtual void ShowFailedToSave()
    {
        PopupManager.instance.ShowOnebuttonPopupLocalized("", "GameUI_FB_Error_SaveScreenShot", "GameUI_Common_Ok", null);
    }

    /// <summary>
    /// Called after the permission step and after the iOS album callback; it does nothing here.
    /// </summary>
    protected virtual void FinishedSaveScreenShot()
    {
    }

    /// <summary>
    /// Logs out only after the player confirms. The account button is hidden directly instead of
    /// through RefreshSocialLogoutButtons.
    /// </summary>
    private void OnClickLogoutFB()
    {
        PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_FB_ScreenShot_Ask_Logout", "GameUI_Common_Ok", () =>
        {
            FBManager.Instance.LogoutFacebook();
            m_dlgFBButtonAcc.gameObject.SetActive(false);

            PopupManager.instance.ShowOnebuttonPopupLocalized("", "GameUI_FB_ScreenShot_LoggedOut", "GameUI_Common_Ok", null);
        }
        , "GameUI_Common_Cancel", null);
    }

    private void OnClickLogoutTwitter()
    {
        PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_FB_ScreenShot_Ask_Logout", "GameUI_Common_Ok", () =>
        {
            TwitterManager.Instance.LogoutTwitter();
            m_dlgTWButtonAcc.gameObject.SetActive(false);
            PopupManager.instance.ShowOnebuttonPopupLocalized("", "GameUI_FB_ScreenShot_LoggedOut", "GameUI_Common_Ok", null);
        }
        , "GameUI_Common_Cancel", null);
    }

    /// <summary>
    /// Each account button is visible exactly when its service reports a login.
    /// </summary>
    public void RefreshSocialLogoutButtons()
    {
        if (TwitterManager.Instance.IsLoggedIn())
        {
            m_dlgTWButtonAcc.gameObject.SetActive(true);
        }
        else
        {
            m_dlgTWButtonAcc.gameObject.SetActive(false);
        }

        if (FBManager.Instance.IsLoggedIn())
        {
            m_dlgFBButtonAcc.gameObject.SetActive(true);
        }
        else
        {
            m_dlgFBButtonAcc.gameObject.SetActive(false);
        }
    }
}
