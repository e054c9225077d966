/*
 * Drives the title screen: two CI logo tweens play, then the game logs in, downloads asset bundles
 * and intro movies behind a progress bar, can run a prologue and a mini game during the download,
 * and finally shows the intro screen from which login continues. Control passes between coroutines
 * started from Start, logo tween callbacks, network reply handlers and popup callbacks. m_State
 * and the flags m_needPrologue, m_needMiniGame, m_getMiniGameState and canProceedDownload are the
 * hand-off points between them. Update polls the download stage and checks cached bundles for
 * StartABDownloading. SetDownloadResourceRef must run before any download text or progress is set.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;


/// <summary>
/// Title-mode controller built on BaseModeController; it overrides the login hooks (ProcessLogin,
/// OnSuccessLoadPlayer, EndPacketSequence, ProcessMigration) and owns every title UI object under
/// UI Root.
/// </summary>
public class TitleModeController : BaseModeController
{
    /// <summary>
    /// Title flow stages. CI is the first member, so m_State starts there. Update acts on the state
    /// only in StartDownload, and DownloadComplete tells the prologue and mini game handlers that
    /// the bundles are ready.
    /// </summary>
    enum ETitleModeState
    {
        CI,		// logo
        StartDownload, 	// start file download
        ProgressDownload,	// file download
        Intro,
        Error,
        DownloadComplete,
    }

    /// <summary>
    /// Current stage. StartDownload sets StartDownload, Update moves it to ProgressDownload or
    /// Error, StartABDownloading sets DownloadComplete near its end, and LoadIntro sets Intro.
    /// </summary>
    ETitleModeState m_State;

    /// <summary>
    /// The scene's UI Root, found in Start. Most UI lookups call Transform.Find under it, so it
    /// must be set before SetDownloadResourceRef or OnOrientationChanged runs.
    /// </summary>
    GameObject m_BaseUIObj;

    /// <summary>
    /// Name, size and cache state of the bundle being loaded in StartABDownloading's load loop; the
    /// size feeds the per-file progress estimate.
    /// </summary>
    string m_CurrentDownloadABFile;
    long m_CurrentDownloadABFileSize;
    bool m_CurrentDownloadABFileInCache;

    /// <summary>
    /// Label, slider and percent label of whichever download panel SetDownloadResourceRef picked,
    /// either the prologue prefab or the plain Download panel; the percent label is set only for
    /// the prologue panel.
    /// </summary>
    UILabel m_DownloadLabel;
    UISlider m_DownloadProgressBar;
    UILabel m_ProloguePercentLabel;
    /// <summary>
    /// Set once the first logo tween ends; CrtStartDownload waits for it.
    /// </summary>
    bool m_obbetroCiEnd = false;
    /// <summary>
    /// Set by the first ProcessBlock call; after that, ProcessBlock shows the block popup and an
    /// intro tap goes straight to the login sequence.
    /// </summary>
    bool m_accountBlocked = false;

    /// <summary>
    /// m_needPrologue means the prologue panel and movie are used, m_needMiniGame means a mini game
    /// should run, and m_getMiniGameState means the mini game answer has arrived or another path
    /// has released the wait on it.
    /// </summary>
    bool m_needPrologue = false;
    bool m_needMiniGame = false;
    bool m_getMiniGameState = false;

    /// <summary>
    /// Static request to force the intro tutorial, set here only by the test button.
    /// </summary>
    public static bool s_forcePlayIntroTutorial = false;

    /// <summary>
    /// Whether every bundle is fetched rather than the chapter 1 subset; taken from the
    /// FullDownload pref or from the popup answer.
    /// </summary>
    bool m_bFullDownload = false;

    /// <summary>
    /// IMGUI rect of the Reset Prologue button. OnGUI draws the button only while m_ShowTestButton
    /// is true, and Awake sets that flag to false.
    /// </summary>
    Rect m_TestButtonRect;
    bool m_ShowTestButton = false;

    /// <summary>
    /// Prologue prefab instance. SetDownloadResourceRef creates it on first need and OnDestroy
    /// destroys it.
    /// </summary>
    GameObject m_PrologueObject = null;

    /// <summary>
    /// m_networkDownloadSize counts only the bytes fetched from the network (bundles not in cache).
    /// m_totalDownloadSize is the span of the progress bar and also counts cached bundles that are
    /// loaded anyway. m_downloadedSize adds up finished files against that total.
    /// </summary>
    long m_networkDownloadSize;
    long m_totalDownloadSize;
    long m_downloadedSize;
    int m_currentFileCount;
    int m_totalFileCount;
    /// <summary>
    /// Hand-off flag. StartABDownloading sets it and waits; Update checks every bundle in
    /// m_cachedBundleNames and then clears it.
    /// </summary>
    bool m_processCashedBundles = false;

    GameObject m_testButtonObj = null;
    /// <summary>
    /// Mini game component that OnPrologFinished adds to this GameObject; null when no mini game is
    /// running.
    /// </summary>
    MiniGame m_miniGame = null;

    /// <summary>
    /// Account migration panel inside the intro prefab, with its inputs; the email and password are
    /// copied only after the confirm popup's Yes.
    /// </summary>
    GameObject m_MigrationObject;
    UIInput m_InputMigrationEmail;
    UIInput m_InputMigrationPassword;
    string m_migrationEmail;
    string m_migrationPassword;

    /// <summary>
    /// Set once an intro tap has been handled or the player has loaded, so further taps are
    /// ignored.
    /// </summary>
    bool m_bDoneIntroStart = false;

    GameObject m_popupMakeAccountName;
    UIInput m_inputAccountName;

    /// <summary>
    /// Static, so it survives a return to the title scene; OnFinishObbetroCi reads it to tell
    /// whether the logo sequence has already finished once.
    /// </summary>
    static bool s_DidFinishedCi = false;
    /// <summary>
    /// Frame counter for Update: frame 3 activates the logos, and at frame 100 the counter becomes
    /// -1, which stops the counting block for good.
    /// </summary>
    int m_updateCount = 0;
    /// <summary>
    /// ConfirmPrologDownload sets it, or StartABDownloading sets it directly when bundles also need
    /// downloading; the prologue movie download waits on it.
    /// </summary>
    bool m_responseDownload = false;
    /// <summary>
    /// Static one-shot flag for filling the intro's hidden label with the locale's characters.
    /// </summary>
    static bool s_bExpandFontSize = false;

    /// <summary>
    /// Instantiated intro screen and test login panel; OnOrientationChanged lays out each one that
    /// exists.
    /// </summary>
    GameObject _introGo;
    Transform _logintForTEST;

    /// <summary>
    /// Set by every CDN config error handler; the CDN config coroutines stop after their wait when
    /// it is true.
    /// </summary>
    bool m_CDNException = false;

    /// <summary>
    /// Cached bundles that StartABDownloading did not load itself; Update checks them.
    /// </summary>
    List<string> m_cachedBundleNames = new List<string>();
    string _userId = string.Empty;

    /// <summary>
    /// When true, the download runs before the intro; when false, the intro shows first and the
    /// download starts from the intro tap. Nothing in this class reassigns it.
    /// </summary>
    bool SHOW_INTRO_AFTER_DOWNLOAD = true;

    /// <summary>
    /// Digits entered on the four passcode buttons; input stops once DisablePasscode runs.
    /// </summary>
    string m_currentPasscode = string.Empty;
    bool m_usePasscode = true;

    protected override void Awake()
    {
        // The prologue counts as needed until IntroPrologue holds a non-zero value, which
        // SavePrologueState writes; a missing pref reads as 0, so a first run plays it.
        base.Awake();

        // set Prologue file dwonload as default
		m_needPrologue = (PlayerPrefs.GetInt("IntroPrologue",0)!=0) ? false : true;

        m_ShowTestButton = false;

        // The test button is 10% of the screen width by 5% of its height, placed 88% across and
        // 10% down in IMGUI coordinates; on 1920x1080 that gives Rect(1689.6, 108, 192, 54).
        float buttonX = Screen.width * 0.1f;
        float buttonY = Screen.height * 0.05f;

        // Set button position to Bottom Right corner
        float posX1 = Screen.width * 0.88f;
        float posY1 = Screen.height * 0.1f;
        m_TestButtonRect = new Rect(posX1, posY1, buttonX, buttonY);
    }

    void OnGUI()
    {
        if (!m_ShowTestButton)
        {
            return;
        }

        if (GUI.Button(m_TestButtonRect, "Reset Prologue"))
        {
            OnClickTestButton();
        }
    }

    /// <summary>
    /// Reset Prologue test action. It always sets s_forcePlayIntroTutorial, but only in the CI
    /// stage does it re-enable the prologue, delete the saved IntroPrologue pref and rebind the
    /// download UI to the prologue panel. With bundles in use it also marks the mini game as needed
    /// and releases the m_getMiniGameState wait; OnRecvGetMiniGameState only raises m_needMiniGame,
    /// so it cannot undo this.
    /// </summary>
    void OnClickTestButton()
    {
        // do test
        s_forcePlayIntroTutorial = true;

        if (m_State == ETitleModeState.CI)
        {
            m_needPrologue = true;
            PlayerPrefs.DeleteKey("IntroPrologue");
            SetDownloadResourceRef();

            if (GameManager.IsUsingBundle() == true)
            {
                m_needMiniGame = true;
                m_getMiniGameState = true;
            }
        }
        HideTestButton();
    }

    /// <summary>
    /// Points m_DownloadLabel, m_DownloadProgressBar and, for the prologue, m_ProloguePercentLabel
    /// at the active download panel, then lays the panel out. The prologue prefab is instantiated
    /// once, reparented under UI Root with zero position and unit scale, and left inactive until
    /// ShowDownloadUI. The CDN error handlers call it again after clearing m_needPrologue, which
    /// switches the references to the plain Download panel.
    /// </summary>
    void SetDownloadResourceRef()
    {
        RotationManager rotationMgr = RotationManager.Instance;

        if (m_needPrologue == true)
        {
            if (m_PrologueObject == null)
            {
                m_PrologueObject = Instantiate(Resources.Load("Prolog/Prolog", typeof(GameObject)) as GameObject) as GameObject;
            }
            m_PrologueObject.SetActive(false);

            m_PrologueObject.transform.parent = m_BaseUIObj.transform;
            m_PrologueObject.transform.localPosition = Vector3.zero;
            m_PrologueObject.transform.localScale = Vector3.one;

            m_DownloadLabel = m_PrologueObject.transform.Find("Download/StateLabel").GetComponent<UILabel>();
            m_ProloguePercentLabel = m_PrologueObject.transform.Find("Download/PercentLabel").GetComponent<UILabel>();
            m_DownloadProgressBar = m_PrologueObject.transform.Find("Download/progressBar").GetComponent<UISlider>();
        }
        else
        {
            m_DownloadLabel = m_BaseUIObj.transform.Find("Download/label").GetComponent<UILabel>();
            m_DownloadProgressBar = m_BaseUIObj.transform.Find ("Download/progressBar").GetComponent<UISlider>();
        }

        OnOrientationChanged();
    }

    /// <summary>
    /// Entry coroutine. It reloads M4_Title when another scene is active or when an old Intro
    /// object is still present, loading from an asset bundle only when the bundle map is on and
    /// contains that level. It then finds UI Root, subscribes to orientation changes, binds the
    /// download UI and starts the first logo tween. _started then lets Update run.
    /// </summary>
    IEnumerator Start()
    {
        GameManager.instance.LoadAssetBundleSetup();

        bool bLoadLevel = false;
        if (SceneManager.GetActiveScene().name != "M4_Title")
        {
            bLoadLevel = true;
            // When coming from another scene with bundles in use, tables start reloading and the
            // downloader is released before the title scene is reloaded.
            if (GameManager.IsUsingBundle() == true)
            {
                GameManager.instance.ResetLoadTablesAsync();
                GameManager.instance.ReleaseABDownloader();
            }
        }
        else
        {
            if (GameObject.Find("UI Root/Intro") != null)
            {
                bLoadLevel = true;
            }
        }

        if (bLoadLevel == true)
        {
            if (GameManager.instance.useBundleMap == true &&
                ABDownloader.Instance != null &&
                ABDownloader.Instance.IsLevelExistInAssetBundle("M4_Title") == true)
            {
                yield return ABDownloader.Instance.LoadLevelAsync("M4_Title");
            }
            else
            {
                yield return SceneManager.LoadSceneAsync("M4_Title");
            }
        }

        TableManager.instance.AddTable<GameSetupTable>();
        yield return new WaitForSeconds(0.1f);	// initialize RotationManager

        Overlay.instance.ActivateLoadingIndicator(false);
        LetterBox.instance.Refresh();

        m_BaseUIObj = GameObject.Find("UI Root");
        RotationManager.Instance.SetUIRootProperties(m_BaseUIObj.GetComponent<UIRoot>());
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;

        SetDownloadResourceRef();

        // MetaPlugin CI
        GameObject obbetroCi = m_BaseUIObj.transform.Find("Obbetro_CI").gameObject;
        // The first logo's tween end starts the login and download flow; the second logo's tween
        // end schedules hiding the test button and calls an empty handler.
        obbetroCi.GetComponent<TweenAlpha>().onFinished.Add(new EventDelegate(OnFinishObbetroCi));

        GameObject galnovoCi = m_BaseUIObj.transform.Find("Galnovo_CI").gameObject;
        if (galnovoCi != null)
        {
            galnovoCi.GetComponent<TweenAlpha>().onFinished.Add(new EventDelegate(HideTestButtonDelayed));
            galnovoCi.GetComponent<TweenAlpha>().onFinished.Add(new EventDelegate(OnEndOfGalnovoCI));
        }

        obbetroCi.GetComponent<TweenAlpha>().enabled = true;

        RotationManager.Instance.OrientationChanged();

        Transform testBtnTf = m_BaseUIObj.transform.Find("TestPrologue");
        m_testButtonObj = (testBtnTf != null) ? testBtnTf.gameObject : null;
        if (m_testButtonObj != null)
        {
            EventDelegate.Set(m_testButtonObj.GetComponent<UIEventTrigger>().onClick, new EventDelegate(OnClickTestButton));
        }

        // Binds the four passcode buttons, indices 0 to 3, to OnClickPasscode by method name and
        // overwrites the first delegate's parameter with the button index, so button 2 appends
        // "2".
        for (int i = 0; i < 4; ++i)
        {
            GameObject passeButtonObj = m_BaseUIObj.transform.Find(string.Format("Passcode/{0}", i)).gameObject;
            UIEventTrigger uiet = passeButtonObj.GetComponent<UIEventTrigger>();
            EventDelegate.Set(uiet.onClick, new EventDelegate(this, "OnClickPasscode"));
            uiet.onClick[0].parameters[0] = new EventDelegate.Parameter(i);
        }

        // 	Scene Unload: In the beginning of Title, it should stop this cinematics
        if (null != this.gameObject.GetComponent<MiniGame>())
        {
            Destroy(this.gameObject.GetComponent<MiniGame>());
        }

        // These tutorial script names are registered as scripts whose state is not saved.
        EventManager.Instance.AddDontSaveScriptName("New_TutorialDefaultCombat");
        EventManager.Instance.AddDontSaveScriptName("New_TutorialDefaultCombatSkip");

        _started = true;

        TableManager.instance.AddTable<ErrorCodeTable>();
    }

    /// <summary>
    /// For AUTH_GALNOVO this can run twice. The static s_DidFinishedCi is already true on the
    /// second call, and only then does the download or intro start here.
    /// </summary>
    void OnFinishObbetroCi()
    {
        m_obbetroCiEnd = true;

        // Auth types other than AUTH_GALNOVO go straight to the test login panel; AUTH_GALNOVO
        // instead requests the UUID and makes the one-shot TryGAuthLogin call.
        if (PlatformManager.Instance.GetAuthType() == PlatformManager.EAuthType.AUTH_GALNOVO)
        {
            if (s_DidFinishedCi)
            {
                // googleCi onFinished 에서 와서 두번째 호출까지 네트워크 처리후 호출
                StartDownloadOrLoadIntro();
            }

            // 네트워크 연결 전까지 GMSCore를 Load하지 못함. 그렇기 때문에 lib_valtevik.cs의 Start()보다 적어도 한프레임 늦게 초기화됨
            PlatformManager.Instance.RequestToGetUUID();

            // EventDispatch의 현재 EventType이 OpenAppWithoutNetwork일 수 있으므로 GameManager의 EventDispatch 초기화 이후에 호출
            TryGAuthLogin();
        }
        else
        {
            StartCoroutine(CrtLoadLoginForTEST());
        }

        // Set after the branch, so the first call in a process sees false and skips
        // StartDownloadOrLoadIntro.
        s_DidFinishedCi = true;
    }

    /// <summary>
    /// Hides the test button after 2 s through Invoke, which looks the method up by name.
    /// </summary>
    void HideTestButtonDelayed()
    {
        Invoke("HideTestButton", 2.0f);
    }

    void HideTestButton()
    {
        m_ShowTestButton = false;
        if (m_testButtonObj != null)
        {
            m_testButtonObj.SetActive(false);
        }
    }

    /// <summary>
    /// Per-frame work that starts only after Start sets _started: the early frame count, the
    /// cached-bundle check requested by StartABDownloading and the poll of the StartDownload stage.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (!_started)
            return;

        if (0 <= m_updateCount)
        {
            m_updateCount++;
            // On frame 3 both logo objects are activated if the scene left them inactive.
            if (m_updateCount == 3)
            {
                GameObject obbetroCiLogoObj = m_BaseUIObj.transform.Find("Obbetro_CI").gameObject;
				GameObject galnovoCiLogoObj = m_BaseUIObj.transform.Find("Galnovo_CI").gameObject;

                if (!obbetroCiLogoObj.activeSelf)
                {
                    obbetroCiLogoObj.SetActive(true);
                }
                if (!galnovoCiLogoObj.activeSelf)
                {
                    galnovoCiLogoObj.SetActive(true);
                }
            }

            if (m_updateCount == 100)
            {
                m_updateCount = -1;
            }
        }

        // Checks the whole list in one frame without loading the bundles; clearing the flag is
        // what lets StartABDownloading continue.
        if (m_processCashedBundles == true)
        {
            for (int i = 0; i < m_cachedBundleNames.Count; ++i)
            {
                string bundleName = m_cachedBundleNames[i];
                ABDownloader.Instance.CheckCachedBundle(bundleName, false, false);
            }

            m_cachedBundleNames.Clear();

            m_processCashedBundles = false;
        }

        // Once the downloader finishes initializing, a manifest starts the bundle download, while
        // a missing manifest moves to Error, shows an error popup and, for the plain panel, shows
        // an error text on the download UI. Either way the state leaves StartDownload, so this
        // block runs once per StartDownload call.
        if (m_State == ETitleModeState.StartDownload)
        {
            if (GameManager.instance.IsDoneInitializeABDownloader() == true)
            {
                if (ABDownloader.Instance.manifest != null)
                {
                    m_State = ETitleModeState.ProgressDownload;
                    StartCoroutine(StartABDownloading());
                }
                else
                {
                    m_State = ETitleModeState.Error;
                    PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Error_Info_Download", "GameUI_Common_Ok", null);
                    if (m_needPrologue == false)
                    {
                        string message = TableManager.instance.GetStringData("GameUI_DownloadProgress_Error");
                        SetDownloadText(message);
                        StartCoroutine(ShowDownloadUI());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the active download panel with its progress reset to 0. A 0.5 s fade out and back in
    /// wraps the switch only when that panel was hidden, so repeated calls do not flash the screen.
    /// Any intro screen is hidden and cameras are cleared to black. On the prologue panel the bar
    /// stays hidden until a movie download or the mini game turns it on.
    /// </summary>
    IEnumerator ShowDownloadUI()
    {
        bool bNeedFade = false;
        if (m_needPrologue == true)
        {
            if (m_PrologueObject.activeSelf == false)
            {
                bNeedFade = true;
            }
        }
        else
        {
            if (m_BaseUIObj.transform.Find("Download").gameObject.activeSelf == false)
            {
                bNeedFade = true;
            }
        }

        if (bNeedFade == true)
        {
            yield return StartCoroutine(Overlay.instance.FadeOut(0.5f));
        }

        if (_introGo != null)
        {
            _introGo.SetActive(false);
        }

        SetCameraBgColorBlack();

        if (m_needPrologue == true)
        {
            m_PrologueObject.SetActive(true);
            m_DownloadProgressBar.gameObject.SetActive(false);
        }
        else
        {
            m_BaseUIObj.transform.Find("Download").gameObject.SetActive(true);
        }

        SetDownloadProgress(0.0f);

        if (bNeedFade == true)
        {
            yield return StartCoroutine(Overlay.instance.FadeIn(0.5f));
        }
    }

    /// <summary>
    /// Hides only the Download sub-panels of the base UI and of the prologue prefab, leaving the
    /// prologue itself visible; each part is checked for null first.
    /// </summary>
    public void HideDownloadIndicatorUI()
    {
        if (m_BaseUIObj != null)
        {
            m_BaseUIObj.transform.Find("Download").gameObject.SetActive(false);
        }

        if (m_PrologueObject != null)
        {
            m_PrologueObject.transform.Find("Download").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Adds the bundles holding a BGM and an ambient sound to the list, skipping empty names, names
    /// without a path, assets in no bundle and duplicates. Both names are resolved through
    /// GetBgmPath. For example, ("BGM_Lair", null) adds at most one bundle.
    /// </summary>
    public static void GetAssetBundleListOfSoundInfo(List<string> assetBundleList, string bgmName, string envName)
    {
        if (!string.IsNullOrEmpty(bgmName))
        {
            string bgmPath = SoundManager.instance.GetBgmPath(bgmName);
            if (!string.IsNullOrEmpty(bgmPath))
            {
                string bundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(bgmPath);
                if (!string.IsNullOrEmpty(bundleName) && !assetBundleList.Contains(bundleName))
                {
                    assetBundleList.Add(bundleName);
                }
            }
        }

        if (!string.IsNullOrEmpty(envName))
        {
            string envPath = SoundManager.instance.GetBgmPath(envName);
            if (!string.IsNullOrEmpty(envPath))
            {
                string bundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(envPath);
                if (!string.IsNullOrEmpty(bundleName) && !assetBundleList.Contains(bundleName))
                {
                    assetBundleList.Add(bundleName);
                }
            }
        }
    }

    /// <summary>
    /// Adds the bundle holding the named asset, once; an asset in no bundle adds nothing.
    /// </summary>
    void GetAssetBundleOfAsst(List<string> assetBundleList, string assetName)
    {
        string bundleName = ABDownloader.Instance.GetAssetBundleNameOfAsset(assetName);
        if (!string.IsNullOrEmpty(bundleName) && !assetBundleList.Contains(bundleName))
        {
            assetBundleList.Add(bundleName);
        }
    }

    /// <summary>
    /// Static gate for StartABDownloading's waits; false means a popup answer or the platform's
    /// download confirmation is still pending.
    /// </summary>
    public static bool canProceedDownload { get; set; }

    /// <summary>
    /// Popup callback for the full-download question; it releases the wait and records a full
    /// download.
    /// </summary>
    void YesToFullDownload()
    {
        canProceedDownload = true;
        m_bFullDownload = true;
    }

    /// <summary>
    /// Popup callback for the full-download question; it releases the wait and records a partial
    /// download.
    /// </summary>
    void NoToFullDownload()
    {
        canProceedDownload = true;
        m_bFullDownload = false;
    }

    /// <summary>
    /// True only for the prologue UI bundle while the prologue or the mini game still has to run;
    /// that bundle is then loaded even from cache and is not unloaded afterwards.
    /// </summary>
    bool IsPrologueBundleAndNeedToDoPrologueOrMinigame(string assetBundleName)
    {
        return assetBundleName == "ui_prologue.unity3d" && (m_needPrologue || m_needMiniGame);
    }

    /// <summary>
    /// Main download coroutine, started by Update when it leaves the StartDownload stage. It shows
    /// the download UI, makes sure the terms were accepted, settles full versus partial download,
    /// builds the ordered bundle list, checks free space and confirmation, fetches missing intro
    /// movies, and then loads the required bundles in order while updating the bar. It ends by
    /// marking DownloadComplete and handing off to the mini game or OnDownloadCompleted. A bundle
    /// download error ends it early.
    /// </summary>
    IEnumerator StartABDownloading()
    {
        SetDownloadText(string.Empty);
        yield return ShowDownloadUI();
        yield return new WaitForSeconds(0.3f);

        // terms of use must be accepted before the first download
        if (PlayerPrefs.GetInt("AcceptRegulation", 0) == 0)
        {
            // Until AcceptRegulation is set, the terms web view opens with the download icon
            // hidden. The coroutine waits two frames so the view is active before the WaitWhile
            // checks it; otherwise the wait could see it as already closed.
            m_BaseUIObj.transform.Find("Download/Icon").gameObject.SetActive(false);
            Overlay.instance.OnOrientationChanged();
            Overlay.instance.WebView_OpenURL_Regulation("https://www.game.example/policy/terms.html");
            yield return null;
            yield return null;
            yield return new WaitWhile(() => Overlay.instance.IsActiveWebView());
            m_BaseUIObj.transform.Find("Download/Icon").gameObject.SetActive(true);
        }

        // A non-zero FullDownload pref, written with the app version code by
        // SaveFullDownloadState, skips the question.
        if (PlayerPrefs.GetInt("FullDownload", 0) != 0)
        {
            m_bFullDownload = true;
        }

        canProceedDownload = true;
        // Only a prologue run asks; a run without a prologue that has no saved full download uses
        // the partial list without asking.
        if (m_needPrologue == true && m_bFullDownload == false)
        {
            canProceedDownload = false;
            PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_Download_Ask_Full_Download", "GameUI_Common_Yes", NoToFullDownload, "GameUI_Common_No", YesToFullDownload);
        }

        yield return new WaitUntil(() => canProceedDownload);

        // requiredFiles becomes the ordered load list, and downloadFiles the part of it that is
        // not yet in cache.
        List<string> bundleFiles = ABDownloader.Instance.GetBundleFileNames();
        List<string> requiredFiles = new List<string>();
        List<string> downloadFiles = new List<string>();

        canProceedDownload = true;

        // Partial download: chapter 1 content, shared scenes and sounds, the general bundles, and
        // every bundle already in cache.
        if (m_bFullDownload == false)
        {
            // collect the bundles needed to play chapter 1
            List<string> chapter1Bundles = new List<string>();
            // Download tables are loaded only for this collection and cleared again once
            // GeneralSetting has been read; short waits separate the steps.
            GameManager.instance.LoadTablesForDownload();
            yield return new WaitForSeconds(0.1f);
            GameUtility.GetAssetBundleListOfMission(302, 1, chapter1Bundles, null);
            yield return new WaitForSeconds(0.1f);
            yield return GameUtility.GetAssetBundleListOfChapterAsync(1, chapter1Bundles);
            yield return new WaitForSeconds(0.1f);

            GeneralSetting generalSetting = TableManager.instance.GetTable<GeneralSetting>();
            GameManager.instance.ClearTablesForDownload();

            GetAssetBundleOfAsst(chapter1Bundles, "A00_Zone_01");

            // Event setting strings are comma-separated. When one contains a comma, its second
            // field names a village scene whose bundle is added; for example "a,b" adds the bundle
            // of b.
            string[] eventChangeSettings = new string[] { generalSetting.EventChangeSceneStartTime, generalSetting.EventChangeSceneEndTime };
            for (int i = 0; i < eventChangeSettings.Length; ++i)
            {
                if (!string.IsNullOrEmpty(eventChangeSettings[i]) && eventChangeSettings[i].IndexOf(',') >= 0)
                {
                    string villageSceneName = eventChangeSettings[i].Split(',')[1];
                    GetAssetBundleOfAsst(chapter1Bundles, villageSceneName);
                }
            }

            // The first comma field of PvpZoneSetting names the PvP scene.
            string pvpSceneName = generalSetting.PvpZoneSetting.Split(',')[0];
            GetAssetBundleOfAsst(chapter1Bundles, pvpSceneName);
            GetAssetBundleOfAsst(chapter1Bundles, "Units/ETC/AdvancementBook/AdvancementBook");
            GetAssetBundleOfAsst(chapter1Bundles, "Nest_Waitting_Room");
            GetAssetBundleOfAsst(chapter1Bundles, "Guild_Room_01");
            GetAssetBundleOfAsst(chapter1Bundles, "Units/Enemy/EffectDummy/effectdummy");

            GetAssetBundleListOfSoundInfo(chapter1Bundles, "BGM_Village", "Sound_AMB_001");
            GetAssetBundleListOfSoundInfo(chapter1Bundles, "BGM_Guitar", "Sound_AMB_001");
            GetAssetBundleListOfSoundInfo(chapter1Bundles, "BGM_Lair", null);
            GetAssetBundleListOfSoundInfo(chapter1Bundles, "BGM_Boss", null);
            GetAssetBundleListOfSoundInfo(chapter1Bundles, null, "Sound_AMB_001");
            GetAssetBundleListOfSoundInfo(chapter1Bundles, null, "Sound_AMB_Dragon");

            // Sound bundles that stay in the partial list even though their names start with
            // sound_.
            List<string> reqSoundFiles = new List<string>(new string[]
            {
                "sound_game.unity3d",
                "sound_archereffect.unity3d",
                "sound_clericeffect.unity3d",
                "sound_warrioreffect.unity3d",
                "sound_sorceresseffect.unity3d",
                "sound_commoneffect.unity3d",
                "sound_effect.unity3d",
            });

            // Filters the manifest's bundles: abdata is skipped, enemy_ and scene_ bundles are
            // left to the chapter list, and sound_ bundles are kept only when listed above or when
            // they start with sound_voice_ or sound_ui_. So sound_ui_main.unity3d is kept,
            // sound_bgm_x.unity3d is dropped unless chapter 1 adds it, and every other name is
            // kept.
            for (int i = 0; i < bundleFiles.Count; ++i)
            {
                string bundleFile = bundleFiles[i];
                if (bundleFile == "abdata")
                    continue;
                if (bundleFile.IndexOf("enemy_") == 0 || bundleFile.IndexOf("scene_") == 0)
                    continue;
                if (bundleFile.IndexOf("sound_") == 0 &&
                    !reqSoundFiles.Contains(bundleFile) &&
                    bundleFile.IndexOf("sound_voice_") != 0 &&
                    bundleFile.IndexOf("sound_ui_") != 0)
                    continue;

                requiredFiles.Add(bundleFile);
            }

            for (int i = 0; i < chapter1Bundles.Count; ++i)
            {
                if (!requiredFiles.Contains(chapter1Bundles[i]))
                {
                    requiredFiles.Add(chapter1Bundles[i]);
                }
            }

            // Every bundle already in cache joins the list, so cached content stays part of the
            // used set.
            for (int i = 0; i < bundleFiles.Count; ++i)
            {
                if (ABDownloader.Instance.IsBundleInCache(bundleFiles[i]) && !requiredFiles.Contains(bundleFiles[i]))
                {
                    requiredFiles.Add(bundleFiles[i]);
                }
            }

            // Extends the list with the bundles these depend on.
            GameUtility.CollectAssetBundleDependencies(requiredFiles);
        }
        else
        {
            // A full download takes every manifest entry, abdata included.
            requiredFiles.AddRange(bundleFiles);
        }

        // the prologue bundle is always loaded first
        requiredFiles.Remove("ui_prologue.unity3d");
        // Moves the prologue bundle to index 0, or adds it there, so the prologue can start before
        // anything else loads.
        requiredFiles.Insert(0, "ui_prologue.unity3d");

        // Missing bundles go to downloadFiles; cached ones are marked as used in the downloader.
        for (int i = 0; i < requiredFiles.Count; ++i)
        {
            if (!ABDownloader.Instance.IsBundleInCache(requiredFiles[i]))
            {
                downloadFiles.Add(requiredFiles[i]);
            }
            else
            {
                ABDownloader.Instance.MarkBundleAsUsed(requiredFiles[i]);
            }
        }

        m_totalDownloadSize = 0;
        m_networkDownloadSize = 0;
        m_downloadedSize = 0;
        // The network size sums only missing bundles; it drives the disk check and the
        // confirmation.
        for (int i = 0; i < downloadFiles.Count; ++i)
        {
            m_networkDownloadSize += ABDownloader.Instance.GetBundleSize(downloadFiles[i]);
        }

        m_totalFileCount = 0;
        // The progress total and the file count also include cached bundles that are loaded
        // anyway: the prologue bundle when needed and bundles kept in memory. For example, 30 MB
        // to download plus a cached 5 MB kept bundle gives a 35 MB total over two files.
        for (int i = 0; i < requiredFiles.Count; ++i)
        {
            string assetBundleName = requiredFiles[i];
            bool keepBundleInMemory = ABDownloader.Instance.ShouldKeepLoadBundle(assetBundleName);
            bool processPrologueBundle = IsPrologueBundleAndNeedToDoPrologueOrMinigame(assetBundleName);
            if (downloadFiles.Contains(assetBundleName) || processPrologueBundle || keepBundleInMemory)
            {
                m_totalDownloadSize += ABDownloader.Instance.GetBundleSize(assetBundleName);
                m_totalFileCount++;
            }
        }

        // Without a prologue, this waits for the mini game answer, and a needed mini game starts
        // now, during the download, through OnPrologFinished.
        if (m_needPrologue == false)
        {
            if (m_needMiniGame == false)
            {
                if (m_getMiniGameState == false)
                {
                    yield return new WaitUntil(() => m_getMiniGameState);
                }
                GLog.Debug.LogError("in StartABDownloading. minigame = " + m_needMiniGame);
            }

            if (m_needMiniGame == true)
            {
                OnPrologFinished();
            }
        }

        long diskSpace = PlatformManager.Instance.GetFreeDiskSpace();
        GLog.Debug.Log(string.Format("downloadSize={0} (real: {1}), diskSpace={2}", m_totalDownloadSize, m_networkDownloadSize, diskSpace));

        // When something must be fetched, enough space plus a network connection asks the platform
        // to confirm the size. Too little space leaves the wait blocked and shows a popup whose OK
        // quits. With no network connection no confirmation is asked.
        if (m_networkDownloadSize > 0)
        {
            GLog.Debug.Log("download size = " + m_networkDownloadSize + ", free space = " + diskSpace);

            long requireSpace = WindowDownload.RequreSpaceOfDownload(m_networkDownloadSize);
            if (diskSpace >= requireSpace)
            {
                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    canProceedDownload = false;
                    PlatformManager.Instance.ConfirmDownload(m_networkDownloadSize);
                }
            }
            else
            {
                canProceedDownload = false;

                // The required space in whole MiB, at least 1, shows as MB below 500 and as GB
                // with one decimal from 500 up. For example, 300 MiB shows "300MB", and 600 MiB
                // gives 600/1024 = 0.59, shown as "0.6GB".
                int reqSizeInMB = (int)(requireSpace / (1024 * 1024));
                if (reqSizeInMB == 0)
                {
                    reqSizeInMB = 1;
                }

                string strReqSize;
                if (reqSizeInMB < 500)
                {
                    strReqSize = string.Format("{0}MB", reqSizeInMB);
                }
                else
                {
                    strReqSize = string.Format("{0:0.0}GB", reqSizeInMB / 1024f);
                }

                string message = string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_DataUpdade_Error"), strReqSize);
                PopupManager.instance.ShowOnebuttonPopup(string.Empty, message, TableManager.instance.GetStringData("GameUI_Common_Ok"), OnClickToConfirmApplicationQuit);
            }
        }

        // Polls twice a second until the gate reopens.
        while (!canProceedDownload)
        {
            yield return new WaitForSeconds(0.5f);
        }

        // The prologue movie is fetched only when its file is missing on disk. If bundles also
        // need downloading it follows without asking; if nothing else is downloaded, a warning
        // popup asks first. With no network connection no popup appears and the wait on
        // m_responseDownload is not released here.
        if (m_needPrologue == true)
        {
            string videoPath = Prolog.GetPrologueMoviePath();
            GLog.Debug.Log("Prolouge videoPath : " + videoPath);

            if (!new FileInfo(videoPath).Exists)
            {
                m_DownloadProgressBar.gameObject.SetActive(true);

                if (Application.internetReachability != NetworkReachability.NotReachable)
                {
                    if (m_networkDownloadSize == 0)
                    {
                        string message = string.Format(TableManager.instance.GetStringData("GameUI_Popup_DownloadWarning"), 7);
                        PopupManager.instance.ShowTwobuttonPopup(message, TableManager.instance.GetStringData("GameUI_Common_Yes"), ConfirmPrologDownload, TableManager.instance.GetStringData("GameUI_Common_No"), RefusePrologDownload);
                    }
                    else
                    {
                        m_responseDownload = true;
                    }
                }

                yield return new WaitUntil(() => m_responseDownload);

                string videoUrl = PatchManager.Instance.GetBasePatchURL() + "Movie/prologue.mp4";
                GLog.Debug.Log("Prolouge videoUrl : " + videoUrl);

                float videoDownloadingTime = 0.0f;
                // WWW download; the bar follows its progress and the label cycles one to three
                // dots every 0.5 s. For example, after 1.2 s, 1.2/0.5 = 2 selects three dots.
                WWW www = new WWW(videoUrl);
                while (!www.isDone)
                {
                    if (null != m_DownloadLabel)
                    {
                        SetDownloadProgress(www.progress);
                        videoDownloadingTime += Time.deltaTime;
                        int dotCount = (int)(videoDownloadingTime / 0.5f) % 3;
                        m_DownloadLabel.text = "Intro Downloading" + (dotCount == 0 ? "." : (dotCount == 1 ? ".." : "..."));
                    }
                    yield return null;
                }

                // The file is written only on success, with CreateNew matching the missing-file
                // check above; an error is only logged and the flow goes on without the movie.
                if (www.isDone && www.error == null)
                {
                    FileStream fs = new FileStream(videoPath, FileMode.CreateNew);
                    BinaryWriter writer = new BinaryWriter(fs);
                    writer.Write(www.bytes);
                    writer.Close();
                    fs.Close();
                }
                else
                {
                    GLog.Debug.Log("Video Download ERROR " + www.error);
                }
            }
        }

        // The same download runs for each missing intro battle movie, paired by index with its
        // file name; unlike the prologue movie, no confirmation is asked.
        string[] introBattleMovieFileNames = new string[] { "IntroBattle_Start.mp4", "IntroBattle_End.mp4" };
        string[] introBattleMoviePaths = Prolog.GetIntroBattleMoviePath();
        for (int i = 0; i < introBattleMoviePaths.Length; ++i)
        {
            string videoPath = introBattleMoviePaths[i];
            GLog.Debug.LogWarning(videoPath);

            if (!new FileInfo(videoPath).Exists)
            {
                m_DownloadProgressBar.gameObject.SetActive(true);

                string videoUrl = PatchManager.Instance.GetBasePatchURL() + "Movie/" + introBattleMovieFileNames[i];

                float videoDownloadingTime = 0.0f;
                WWW www = new WWW(videoUrl);
                while (!www.isDone)
                {
                    if (null != m_DownloadLabel)
                    {
                        SetDownloadProgress(www.progress);
                        videoDownloadingTime += Time.deltaTime;
                        int dotCount = (int)(videoDownloadingTime / 0.5f) % 3;
                        m_DownloadLabel.text = "IntroBattle Downloading" + (dotCount == 0 ? "." : (dotCount == 1 ? ".." : "..."));
                    }
                    yield return null;
                }

                if (www.isDone && www.error == null)
                {
                    FileStream fs = new FileStream(videoPath, FileMode.CreateNew);
                    BinaryWriter writer = new BinaryWriter(fs);
                    writer.Write(www.bytes);
                    writer.Close();
                    fs.Close();
                }
                else
                {
                    GLog.Debug.Log("Video Download ERROR " + www.error);
                }
            }
        }

        // The prologue panel hides its bar again after the movies; the mini game turns it back on.
        if (m_needPrologue == true)
        {
            m_DownloadProgressBar.gameObject.SetActive(false);
        }

        m_currentFileCount = 0;
        // Load loop in list order. Missing bundles, bundles kept in memory and the needed prologue
        // bundle load asynchronously and count toward progress; other cached bundles are queued
        // for the check in Update.
        for (int i = 0; i < requiredFiles.Count; ++i)
        {
            string assetBundleName = requiredFiles[i];
            bool keepBundleInMemory = ABDownloader.Instance.ShouldKeepLoadBundle(assetBundleName);

            m_CurrentDownloadABFile = assetBundleName;
            m_CurrentDownloadABFileSize = ABDownloader.Instance.GetBundleSize(assetBundleName);
            m_CurrentDownloadABFileInCache = ABDownloader.Instance.IsBundleInCache(assetBundleName);

            UpdateDownloadProgress(assetBundleName, m_downloadedSize, 0.0f, "A");

            bool processPrologueBundle = IsPrologueBundleAndNeedToDoPrologueOrMinigame(assetBundleName);
            bool bLoadAsync = downloadFiles.Contains(assetBundleName) || processPrologueBundle || keepBundleInMemory;

            if (bLoadAsync == true)
            {
                // Cached bundles show a "preloading n / total" text; bundles being downloaded get
                // their text inside the wait loop.
                if (m_CurrentDownloadABFileInCache == true)
                {
                    string fileCountText = string.Format("{0} / {1}", m_currentFileCount + 1, m_totalFileCount);
                    SetDownloadText(string.Format(TableManager.instance.GetStringData("GameUI_DownloadProgress_Preload"), fileCountText));
                }

                // The completion listener only sets the flag that ends the wait loop below.
                bool bLoadBundleDone = false;
                ABDownloader.Instance.LoadBundleAsync(assetBundleName, new ABDownloader.LoadBundleCompleteListener((LoadedAssetBundle bundle) => { bLoadBundleDone = true; }), keepBundleInMemory);

                bool bIsValidWWWProgress = false;
                float lastWWWProgress = 0.0f;
                // Each frame while loading, it looks up this bundle's live WWW and estimates bytes
                // done as finished bytes plus file size times progress. For example, 40 MB done
                // and a 10 MB file at 0.5, against a 100 MB total, gives 45 MB, so 0.45 on the
                // bar.
                while (!bLoadBundleDone)
                {
                    WWW www = null;
                    if (!string.IsNullOrEmpty(m_CurrentDownloadABFile) &&
                        ABDownloader.Instance.getDicDownloadingWWWs.TryGetValue(m_CurrentDownloadABFile, out www))
                    {
                        float www_progress = www.progress;

                        // progress is trusted only once it looks like a fresh request
                        if (bIsValidWWWProgress == false)
                        {
                            // The first reading is accepted only below 0.49; after that, any
                            // reading higher than a positive earlier one is accepted. So a first
                            // reading of 0.8 is ignored and a following 0.85 is accepted, and from
                            // then on every reading is used.
                            if ((www_progress > 0f && www_progress < 0.49f) ||
                                (lastWWWProgress > 0f && www_progress > 0f && www_progress > lastWWWProgress))
                            {
                                bIsValidWWWProgress = true;
                            }
                        }
                        lastWWWProgress = www_progress;

                        if (bIsValidWWWProgress == true)
                        {
                            long currentDownloaded = m_downloadedSize + (long)(m_CurrentDownloadABFileSize * www_progress);
                            UpdateDownloadProgress(assetBundleName, currentDownloaded, www_progress, "B");
                        }

                        if (m_CurrentDownloadABFileInCache == false)
                        {
                            SetDownloadText(string.Format(TableManager.instance.GetStringData("GameUI_DownloadProgress_Prologue"), m_currentFileCount + 1, m_totalFileCount));
                        }
                    }

                    // A downloader error clears its flag and shows a bad-network popup whose OK
                    // restarts title mode through RefusePrologDownload; this coroutine then ends.
                    if (ABDownloader.Instance.HaveDownloadingError())
                    {
                        ABDownloader.Instance.ClearDownloadingError();
                        PopupManager.instance.ShowOnebuttonPopup("Alert", TableManager.instance.GetStringData("GameUI_BadNetworkConnection"), TableManager.instance.GetStringData("GameUI_Common_Ok"), RefusePrologDownload);
                        yield break;
                    }

                    yield return null;
                }
            }
            else
            {
                m_cachedBundleNames.Add(assetBundleName);
            }

            // Loaded bundles are unloaded again unless they are the prologue bundle or are meant
            // to stay in memory.
            if (bLoadAsync && !processPrologueBundle && !keepBundleInMemory)
            {
                ABDownloader.Instance.UnloadAssetBundle(assetBundleName, true);
            }

            // Once the prologue bundle is ready, the prologue plays its movie from the local file
            // while later bundles keep loading; OnPrologFinished runs when it ends.
            if (processPrologueBundle && m_needPrologue)
            {
                m_PrologueObject.GetComponent<Prolog>().InitPrologue(OnPrologFinished, "file://" + Prolog.GetPrologueMoviePath());
            }

            // Only loaded files advance the byte and file counters, matching how the totals were
            // summed.
            if (bLoadAsync)
            {
                m_downloadedSize += m_CurrentDownloadABFileSize;
            }

            UpdateDownloadProgress(assetBundleName, m_downloadedSize, 0.0f, "C");

            if (bLoadAsync)
            {
                m_currentFileCount++;
            }
        }

        // A full download is remembered together with the app version code.
        if (m_bFullDownload == true)
        {
            SaveFullDownloadState();
        }

        SetDownloadProgress(1.0f);
        yield return new WaitForSeconds(0.5f);

        HideDownLoadInfoUI();
        yield return new WaitForSeconds(2.0f);

        SetCameraBgColorBlack();

        // cached bundles are checked in Update()
        m_processCashedBundles = true;
        // Waits until Update has finished the cached bundle checks.
        while (m_processCashedBundles)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return Resources.UnloadUnusedAssets();

        // DownloadComplete must be set before the hand-off below, because OnPrologFinished and
        // OnMiniGameFinishedAsync read it.
        m_State = ETitleModeState.DownloadComplete;

        if (GameManager.instance.useBundleUi == true)
        {
            yield return ABDownloader.Instance.LoadBundleAsync("ui_background.unity3d", false);
        }

        // A running mini game is told the download is done. If a mini game is needed but not yet
        // started, OnPrologFinished sees DownloadComplete later; otherwise the flow finishes here.
        if (null != m_miniGame)
        {
            m_miniGame.OnDownloadComplete();
        }
        else if (m_needMiniGame == false)
        {
            OnDownloadCompleted();
        }
    }

    /// <summary>
    /// Needs the label that SetDownloadResourceRef bound.
    /// </summary>
    void SetDownloadText(string text)
    {
        m_DownloadLabel.text = text;
    }

    /// <summary>
    /// Maps bytes done to 0..1 against m_totalDownloadSize; the bundle name, progress and message
    /// arguments are not used.
    /// </summary>
    void UpdateDownloadProgress(string assetBundleName, long currentDownloadedSize, float www_progress, string msg)
    {
        float percent = Mathf.Clamp01((float)currentDownloadedSize / (float)m_totalDownloadSize);
        SetDownloadProgress(percent);
    }

    /// <summary>
    /// Sets the slider and, for the prologue panel, a percent text with two decimals; for example,
    /// 0.4567 shows "45.67 %".
    /// </summary>
    void SetDownloadProgress(float rate)
    {
        m_DownloadProgressBar.value = rate;
        m_DownloadProgressBar.ForceUpdate();

        if (m_needPrologue && m_ProloguePercentLabel != null)
        {
            float percent = Mathf.Clamp(rate * 100, 0f, 100f);
            m_ProloguePercentLabel.text = string.Format("{0} %", percent.ToString("0.00"));
        }
    }

    /// <summary>
    /// Waits for the first logo to finish, then starts the bundle download, or goes straight to
    /// OnDownloadCompleted when bundles are not used.
    /// </summary>
    IEnumerator CrtStartDownload()
    {
        while (!m_obbetroCiEnd)
        {
            yield return null;
        }

        if (GameManager.IsUsingBundle() == true)
        {
            StartDownload();
        }
        else
        {
            OnDownloadCompleted();
        }
    }

    void SaveFullDownloadState()
    {
        int versionCode = PlatformManager.Instance.GetAppVersionCode();
        PlayerPrefs.SetInt("FullDownload", versionCode);
    }

    /// <summary>
    /// Releases the prologue movie wait in StartABDownloading.
    /// </summary>
    void ConfirmPrologDownload()
    {
        m_responseDownload = true;
    }

    /// <summary>
    /// Used when the prologue download is refused or a bundle download fails: it hides the download
    /// indicators and re-enters title mode.
    /// </summary>
    void RefusePrologDownload()
    {
        HideDownloadIndicatorUI();
        GameManager.instance.ChangeMode(GameManager.GameMode.TITLE);
    }

    /// <summary>
    /// Clears the background of every active camera to black.
    /// </summary>
    void SetCameraBgColorBlack()
    {
        Camera[] cameras = UnityEngine.Object.FindObjectsOfType<Camera>();
        foreach (Camera cam in cameras)
        {
            cam.backgroundColor = Color.black;
        }
    }

    /// <summary>
    /// Clears the text and hides either the prologue's download sub-panel or only the base panel's
    /// icon, which leaves the plain bar visible at 100%.
    /// </summary>
    void HideDownLoadInfoUI()
    {
        SetDownloadText(string.Empty);
        if (m_needPrologue == true)
        {
            m_PrologueObject.transform.Find("Download").transform.gameObject.SetActive(false);
        }
        else
        {
            m_BaseUIObj.transform.Find("Download/Icon").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// End of the download flow. It hides the download UI, clears popups, requests the UUID and
    /// starts GameManager initialization on GameManager's own coroutine runner. It then shows the
    /// intro, or moves to login mode when the intro is not shown after the download.
    /// </summary>
    void OnDownloadCompleted()
    {
        GLog.Debug.Log("OnDownloadCompleted");

        if (SHOW_INTRO_AFTER_DOWNLOAD)
        {
            HideDownloadUI();
        }

        PopupManager.instance.ClearAll();
        PlatformManager.Instance.RequestToGetUUID();

        HideTestButton();

        GameManager.instance.StartCoroutine(GameManager.instance.InitGameManager());

        if (SHOW_INTRO_AFTER_DOWNLOAD)
            LoadIntro();
        else
            StartCoroutine(MoveToLoginGameMode());
    }

    /// <summary>
    /// Saving the prologue state here means an intro reached by the closeValtevik path also counts the
    /// prologue as done when it was pending.
    /// </summary>
    public void LoadIntro()
    {
        // Intro state is set first; OnClickIntroStart and the rest of the flow read it.
        m_State = ETitleModeState.Intro;

        SavePrologueState();
        HideDownloadUI();
        LetterBox.instance.Refresh();

        GameObject introPrefab = jRes.LoadData<GameObject>("UI/Intro/Intro", "None");
        if (introPrefab != null)
        {
            _introGo = (GameObject)Instantiate(introPrefab);
            if (_introGo != null)
            {
                _introGo.name = introPrefab.name;
                _introGo.transform.parent = m_BaseUIObj.transform;
                _introGo.transform.localPosition = Vector3.zero;
                _introGo.transform.localScale = Vector3.one;

                var bgTexture = _introGo.transform.Find("Fade/Background").GetComponent<UITexture>();
                StaticFunction.SetBackgroundSizeFullHeight(bgTexture);

                var startBtn = _introGo.transform.Find("Fade/Background").GetComponent<UIButton>();
                startBtn.onClick.Add(new EventDelegate(OnClickIntroStart));

                // Setup Migration Object
                GameObject introObj = _introGo;
                m_MigrationObject = introObj.transform.Find("AccountChange").gameObject;
                EventDelegate.Set(m_MigrationObject.transform.Find("Close").GetComponent<UIButton>().onClick, new EventDelegate(OnClickCloseMigration));
                EventDelegate.Set(m_MigrationObject.transform.Find("BtnOK").GetComponent<UIButton>().onClick, new EventDelegate(OnClickButtonMigration_OK));
                m_InputMigrationEmail = m_MigrationObject.transform.Find("BottomBox/InputBoxList/MailBox/InputBox").GetComponent<UIInput>();
                m_InputMigrationPassword = m_MigrationObject.transform.Find("BottomBox/InputBoxList/PWBox/InputBox").GetComponent<UIInput>();

                m_MigrationObject.SetActive(false);

                var migrationBtn = introObj.transform.Find("Fade/BtnAccountChange").GetComponent<UIButton>();
                EventDelegate.Set(migrationBtn.onClick, new EventDelegate(OnClickStartMigration));
                migrationBtn.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(503f, -292f);

                GameObject obj = introObj.transform.Find("Fade/CopyRightBox").gameObject;
                obj.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(-640f, -360f);

                if (PlatformManager.Instance.GetAuthType() == PlatformManager.EAuthType.AUTH_GALNOVO)
                {
                    migrationBtn.gameObject.SetActive(true);
                }
                else
                {
                    migrationBtn.gameObject.SetActive(false);
                }

                // for old style account name setting.
                m_popupMakeAccountName = _introGo.transform.Find("AccountName").gameObject;
                m_popupMakeAccountName.gameObject.SetActive(false);
                m_inputAccountName = _introGo.transform.Find("AccountName/InputBox/Input_AccountName").GetComponent<UIInput>();

                UIButton okButton = _introGo.transform.Find("AccountName/InputBox/Btn_Ok").GetComponent<UIButton>();
                okButton.onClick.Add(new EventDelegate(OnMakeAccountName));

                // Once per app run, reads tab-separated lines of a locale and its characters from
                // Font/intro_chars and stops at the current locale's line, an empty line or the
                // end. The matched character set goes into the hidden label; with no match the
                // label gets an empty string.
                if (!s_bExpandFontSize)
                {
                    string locale = UIProperty.LocaleType.ToString();
                    TextAsset charsFile = Resources.Load<TextAsset>("Font/intro_chars");
                    byte[] fileData = charsFile.bytes;
                    ByteReader br = new ByteReader(fileData);
                    string chars = string.Empty;
                    string line = string.Empty;
                    string[] split = null;
                    do
                    {
                        line = br.ReadLine();
                        if (string.IsNullOrEmpty(line))
                        {
                            break;
                        }

                        split = line.Split('\t');
                        if (split[0] == locale)
                        {
                            chars = split[1];
                            break;
                        }
                    } while (br.canRead);

                    GameObject hiddenLabelObj = _introGo.transform.Find("Fade/Hidden_Label").gameObject;
                    hiddenLabelObj.GetComponent<UILabel>().text = chars;
                    s_bExpandFontSize = true;
                }
            }
        }

        SoundManager.instance.PlayDefinedBgm("BGM_Title", string.Empty, true);

        // With closeValtevik set, the notice popup opens after the tables finish loading.
        if (PlatformManager.Instance.closeValtevik)
        {
            StartCoroutine(ShowPopupCloseValtevik());
        }
    }

    IEnumerator ShowPopupCloseValtevik()
    {
        yield return GameManager.instance.WaitForLoadTablesAsync();
        PopupManager.instance.ShowPopupCloseValtevik();
    }

    /// <summary>
    /// Test login panel for auth types other than AUTH_GALNOVO. With bundles in use, the downloader
    /// and CDN config come first, and a CDN error stops here. The panel shows the revision and
    /// server type only for server types other than the three listed, and its login button calls
    /// OnLogin.
    /// </summary>
    IEnumerator CrtLoadLoginForTEST()
    {
        if (GameManager.IsUsingBundle() == true)
        {
            GameManager.instance.InitializeABDownloader();
            yield return GameManager.instance.WaitForGetCDNConfigAsync();

            if (m_CDNException == true)
            {
                yield break;
            }
        }

        yield return StartCoroutine(Overlay.instance.FadeOut(0.5f));

        SetCameraBgColorBlack();

        GameObject loginPrefab = jRes.LoadData<GameObject>("UI/Intro/LoginForTEST", "None");
        if (loginPrefab != null)
        {
            GameObject loginGo = (GameObject)Instantiate(loginPrefab);
            if (loginGo != null)
            {
                _logintForTEST = loginGo.transform;
                _logintForTEST.gameObject.name = loginPrefab.name;
                _logintForTEST.parent = m_BaseUIObj.transform;
                _logintForTEST.localPosition = Vector3.zero;
                _logintForTEST.localScale = Vector3.one;

                var bgTexture = _logintForTEST.Find("Background").GetComponent<UITexture>();
                StaticFunction.SetBackgroundSizeFullHeight(bgTexture);

                if (GameManager.IsUsingBundle() == true)
                {
                    UILabel infoLabel = _logintForTEST.Find("Information").GetComponent<UILabel>();
                    TextAsset rev_ta = Resources.Load("ab_revision", typeof(TextAsset)) as TextAsset;
                    if (PatchManager.Instance.GetLogInServerType() != PatchManager.ELogInServerType.JPNREAL &&
                        PatchManager.Instance.GetLogInServerType() != PatchManager.ELogInServerType.REALTEST &&
                        PatchManager.Instance.GetLogInServerType() != PatchManager.ELogInServerType.MASTER)
                    {
                        infoLabel.text = string.Format("Rev.{0} [{1}]", rev_ta.text, PatchManager.Instance.GetLogInServerType());
                        infoLabel.gameObject.SetActive(true);
                    }
                }

                UIInput inputId = _logintForTEST.Find("MainObj/LoginBox/Input_Id").GetComponent<UIInput>();

                UIButton btnLogin = _logintForTEST.Find("MainObj/LoginBox/Btn_Login").GetComponent<UIButton>();
                btnLogin.onClick.Add(new EventDelegate(OnLogin));
            }
        }

        yield return StartCoroutine(Overlay.instance.FadeIn(0.5f));
    }

    /// <summary>
    /// Keeps the entered id for the block inquiry, then sends the start login with id and password.
    /// </summary>
    void OnLogin()
    {
        UIInput id = _logintForTEST.Find("MainObj/LoginBox/Input_Id").GetComponent<UIInput>();
        UIInput password = _logintForTEST.Find("MainObj/LoginBox/Input_Password").GetComponent<UIInput>();

        _userId = id.value;

        MetaNetworkManager.SendStartLogin(OnRecvStartLogin, id.value, password.value);

    }

    /// <summary>
    /// Mini game state reply. A successful reply can only raise m_needMiniGame from false to true,
    /// never clear it. m_getMiniGameState is set even for an error reply, so StartABDownloading's
    /// wait ends once any reply arrives.
    /// </summary>
    public void OnRecvGetMiniGameState(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGetMiniGameState pkt = req as PktGetMiniGameState;

        if (!pkt.IsError())
        {
            JsonMiniGameState jsonMiniGameState = pkt.response;
            if (jsonMiniGameState.success == true)
            {
                if (m_needMiniGame == false)
                {
                    m_needMiniGame = !jsonMiniGameState.CompleteMiniGame;
                }
            }
        }

        m_getMiniGameState = true;
    }

    public void StartDownloadOrLoadIntro()
    {
        StartCoroutine(StartDownloadOrLoadIntroAsync());
    }

    /// <summary>
    /// One-shot guard for TryGAuthLogin.
    /// </summary>
    bool m_doneGAuthLogin = false;

    /// <summary>
    /// Device-ID auth fades out and removes the test login panel first. When the download runs
    /// first, the screen fades back in here only when bundles are not used, since the download UI
    /// fades itself otherwise, and then CrtStartDownload runs. When the intro comes first, the
    /// intro loads after a fade in.
    /// </summary>
    IEnumerator StartDownloadOrLoadIntroAsync()
    {

        if (PlatformManager.Instance.GetAuthType() == PlatformManager.EAuthType.AUTH_DEVICE_ID)
        {
            yield return Overlay.instance.FadeOut(0.5f);
            if (null != _logintForTEST)
            {
                GameObject.Destroy(_logintForTEST.gameObject);
            }
        }

        if (SHOW_INTRO_AFTER_DOWNLOAD)
        {
            if (GameManager.IsUsingBundle() == false)
            {
                yield return Overlay.instance.FadeIn(0.5f);
            }
            yield return CrtStartDownload();
        }
        else
        {
            yield return FadeInAndLoadIntro();
        }
    }

    void TryGAuthLogin()
    {
        // This one-shot guard keeps the second OnFinishObbetroCi call from logging in twice.
        if (m_doneGAuthLogin == true)
            return;

        m_doneGAuthLogin = true;

        PlatformManager.Instance.CheckCloseValtevik();

        // When closeValtevik is set, the server login is skipped. A local ABDownloader is set up with
        // a patch URL built from the app version, and the intro is loaded directly.
        if (PlatformManager.Instance.closeValtevik)
        {
            GameObject abDownloaderGo = gameObject;
            if (null == abDownloaderGo.GetComponent<ABDownloader>())
                abDownloaderGo.AddComponent<ABDownloader>();
            ABDownloader.Instance.Initialize();
            // A single entry carrying the app version code is passed to FindPatchURL, whose result
            // becomes the downloader's root URL.
            List<PktVersionInfo.JsonPatchURL> listJ = new List<PktVersionInfo.JsonPatchURL>();
            PktVersionInfo.JsonPatchURL jVer = new PktVersionInfo.JsonPatchURL();
            jVer.version = PlatformManager.Instance.GetAppVersionCode();
            jVer.revision = "http://patch.example/PATCH/release/~PLATFORM~/230_1/";
            listJ.Add(jVer);
            string sPatchURL = PatchManager.Instance.FindPatchURL(listJ, PlatformManager.Instance.GetAppVersionCode(), true);
            ABDownloader.Instance.rootUrl = sPatchURL;
            GameManager.instance.StartCoroutine(GameManager.instance.InitGameManager());
            LoadIntro();
        }
        else
        {
            StartCoroutine(CrtGAuthLogin());
        }

    }

    /// <summary>
    /// With bundles in use, the downloader and CDN config are prepared first and a CDN error ends
    /// the coroutine; it then waits for the device token and sends the auth request without a
    /// loading indicator.
    /// </summary>
    IEnumerator CrtGAuthLogin()
    {
        if (GameManager.IsUsingBundle() == true)
        {
            GameManager.instance.InitializeABDownloader();
            yield return GameManager.instance.WaitForGetCDNConfigAsync();

            if (m_CDNException == true)
            {
                yield break;
            }
        }

        yield return PlatformManager.Instance.WaitUntilMobilDeviceToken();

        StartGAuthLogin(false);
    }

    void OnEndOfGalnovoCI()
    {

    }

    /// <summary>
    /// for Galnovo.
    /// </summary>
    public override void ShowInputAccountName()
    {
        // Shows the account name popup and hides the intro's touch label.
        m_popupMakeAccountName.SetActive(true);
        HideIntroLabelTouchScreen();
    }

    /// <summary>
    /// Empty names are ignored; one reply handler serves both success and failure.
    /// </summary>
    void OnMakeAccountName()
    {
        if (!string.IsNullOrEmpty(m_inputAccountName.value))
            MetaNetworkManager.SendUpdateNickname(OnRecvUpdateNickname, OnRecvUpdateNickname, m_inputAccountName.value);
    }

    /// <summary>
    /// Reloads the player after every nickname reply, success or not.
    /// </summary>
    public void OnRecvUpdateNickname(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        MetaNetworkManager.SendLoadPlayer(OnRecvLoadPlayer);
    }

    /// <summary>
    /// After login, a player without an account name is created first; otherwise the mini game
    /// state is requested.
    /// </summary>
    protected override void ProcessLogin()
    {
        if (string.IsNullOrEmpty(GameManager.instance.playerData.accountName))
        {
            MetaNetworkManager.SendCreatePlayer(OnRecvCreatePlayer);
        }
        else
        {
            MetaNetworkManager.SendGetMiniGameState(OnRecvGetMiniGameState);
        }

        // For AUTH_GALNOVO the download starts from OnCDNConfigPlayGame or the second logo
        // callback instead.
        if (PlatformManager.Instance.GetAuthType() != PlatformManager.EAuthType.AUTH_GALNOVO)
        {
            // start download (merged with CI) or load intro
            StartDownloadOrLoadIntro();
        }
    }

    /// <summary>
    /// A failed auth login is handled like a missing CDN config: a bad-network popup whose OK
    /// quits.
    /// </summary>
    protected override void OnGAuthLoginFailed()
    {
        OnNoCDNConfigError();
    }

    /// <summary>
    /// After player creation the initial tutorial is set up. If a mini game is already known to be
    /// needed, the state request is skipped and the download or intro flow starts directly.
    /// </summary>
    public void OnRecvCreatePlayer(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        LoginModeController.CreateInitialTutorial();

        if (m_needMiniGame == false)
        {
            MetaNetworkManager.SendGetMiniGameState(OnRecvGetMiniGameState);
        }
        else
        {
            if (SHOW_INTRO_AFTER_DOWNLOAD)
                StartCoroutine(CrtStartDownload());
            else
                StartCoroutine(FadeInAndLoadIntro());
        }
    }

    /// <summary>
    /// Fades in before building the intro.
    /// </summary>
    IEnumerator FadeInAndLoadIntro()
    {
        yield return Overlay.instance.FadeIn(0.5f);
        LoadIntro();
    }

    /// <summary>
    /// Ends passcode input, enters StartDownload and starts downloader initialization; Update
    /// notices when it is done.
    /// </summary>
    void StartDownload()
    {
        DisablePasscode();

        m_State = ETitleModeState.StartDownload;

        GameManager.instance.InitializeABDownloader();

        PlatformManager.Instance.RequestToGetUUID();
    }

    /// <summary>
    /// Hides the base Download panel and, for a prologue run, the whole prologue object.
    /// </summary>
    void HideDownloadUI()
    {
        m_BaseUIObj.transform.Find("Download").gameObject.SetActive(false);
        if (m_needPrologue == true)
        {
            m_PrologueObject.SetActive(false);
        }
    }

    #region cdnconfig
    /// <summary>
    /// Each CDN handler sets m_CDNException, switches off the prologue and the mini game, rebinds
    /// the download UI to the plain panel and shows it empty. This one goes straight to the store
    /// without a popup.
    /// </summary>
    public void OnPostUpdateNoticeGotoStore()
    {
        m_CDNException = true;

        m_needPrologue = false;
        m_needMiniGame = false;

        SetDownloadResourceRef();
        StartCoroutine(ShowDownloadUI());
        SetDownloadProgress(0.0f);
        SetDownloadText(string.Empty);

        OnClickToConfirmApplicationUpdate();
    }

    /// <summary>
    /// Store-update popup showing the minimum app version; OK opens the store and quits.
    /// </summary>
    public void OnCDNConfingGotoStore()
    {
        m_CDNException = true;

        PopupManager.instance.ShowOnebuttonPopup("Alert", string.Format(TableManager.instance.GetStringData("GameUI_Popup_Need_Update_App"), PatchManager.Instance.GetAppMinVersion()), TableManager.instance.GetStringData("GameUI_Common_Ok"), OnClickToConfirmApplicationUpdate);

        m_needPrologue = false;
        m_needMiniGame = false;

        SetDownloadResourceRef();
        StartCoroutine(ShowDownloadUI());
        SetDownloadProgress(0.0f);
        SetDownloadText(string.Empty);
    }

    /// <summary>
    /// Server-down popup with the given message; its button opens the player page and quits.
    /// </summary>
    public void OnCDNConfigServerDown(string message)
    {
        m_CDNException = true;
        PopupManager.instance.ShowOnebuttonPopup("Alert", message, 
                                                 TableManager.instance.GetStringData("GameUI_Popup_Error_Download2"), OnGotoHomePage);
        m_needPrologue = false;
        m_needMiniGame = false;

        SetDownloadResourceRef();
        StartCoroutine(ShowDownloadUI());
        SetDownloadProgress(0.0f);
        SetDownloadText(string.Empty);
    }

    public void OnGotoHomePage()
    {
        Application.runInBackground = true;
        Application.OpenURL(PatchManager.Instance.GetPlayerURL());
        PlatformManager.Instance.QuitGame();
    }

    /// <summary>
    /// Bad-network popup whose OK quits.
    /// </summary>
    public void OnNoCDNConfigError()
    {
        m_CDNException = true;
        PopupManager.instance.ShowOnebuttonPopup("Alert", TableManager.instance.GetStringData("GameUI_BadNetworkConnection"), TableManager.instance.GetStringData("GameUI_Common_Ok"), OnClickToConfirmApplicationQuit);

        m_needPrologue = false;
        m_needMiniGame = false;

        SetDownloadResourceRef();

        StartCoroutine(ShowDownloadUI());
        SetDownloadProgress(0.0f);
        SetDownloadText(string.Empty);
    }

    /// <summary>
    /// For AUTH_GALNOVO, the download or intro starts once the CDN config allows play.
    /// </summary>
    public void OnCDNConfigPlayGame()
    {
        if (PlatformManager.Instance.GetAuthType() == PlatformManager.EAuthType.AUTH_GALNOVO)
        {
            // start download (merged with CI) or load intro
            StartDownloadOrLoadIntro();
        }
    }

    void OnClickToConfirmApplicationQuit()
    {
        PlatformManager.Instance.QuitGame();        // force application quit
    }

    /// <summary>
    /// Opens the market page for iOS or Android, nothing for other OS types, then quits.
    /// </summary>
    void OnClickToConfirmApplicationUpdate()
    {
        Application.runInBackground = true;
        if (GameManager.instance.GetOSType() == OSType.ios)
        {
            Application.OpenURL(PatchManager.Instance.GetIOSMarketURL());
        }
        else if (GameManager.instance.GetOSType() == OSType.android)
        {
            Application.OpenURL(PatchManager.Instance.GetAndroidMarketURL());
        }
        PlatformManager.Instance.QuitGame();
    }
    #endregion

    /// <summary>
    /// A blocked account always goes to the login sequence, before the closeValtevik and logged-in
    /// checks.
    /// </summary>
    public void OnClickIntroStart()
    {
        if (m_accountBlocked)
        {
            StartLoginSequence();
            return;
        }

        if (PlatformManager.Instance.closeValtevik)
        {
            PopupManager.instance.ShowPopupCloseValtevik();
            return;
        }

        // Ignores taps before login completes or after the start was already handled.
        if (!ApiClient.instance.loggedIn || m_bDoneIntroStart)
        {
            return;
        }

        if (SHOW_INTRO_AFTER_DOWNLOAD)
        {
            StartLoginSequence();
        }
        else
        {
            m_bDoneIntroStart = true;

            StartCoroutine(CrtStartDownload());
        }
    }

    /// <summary>
    /// Writes IntroPrologue only while a prologue was pending, so Awake skips the prologue on later
    /// runs.
    /// </summary>
    void SavePrologueState()
    {
        if (m_needPrologue == true)
        {
            PlayerPrefs.SetInt("IntroPrologue", 1);
        }
    }


    /// <summary>
    /// Runs when the prologue ends, or from StartABDownloading when there is no prologue but a mini
    /// game is needed. Any MiniGame component already present is removed. A needed mini game gets a
    /// new component, hides the panel backgrounds, shows the bar, and is told at once if the
    /// download is already complete. Otherwise the flow goes on as if a mini game had finished.
    /// </summary>
    void OnPrologFinished()
    {
        SavePrologueState();

        if (null != m_miniGame)
        {
            Destroy(m_miniGame);
        }

        // 	Scene Unload: In the beginning of Title, stop this cinematics
        if (null != this.gameObject.GetComponent<MiniGame>())
        {
            Destroy(this.gameObject.GetComponent<MiniGame>());
        }

        if (m_needMiniGame == true)
        {
            if (m_needPrologue == true)
            {
                m_PrologueObject.transform.Find("Background").transform.gameObject.SetActive(false);
            }
            m_BaseUIObj.transform.Find("Download/Background").gameObject.SetActive(false);

            this.m_miniGame = this.gameObject.AddComponent<MiniGame>();
            this.m_miniGame.OnMiniGameFinished = OnMiniGameFinished;
            if (m_State == ETitleModeState.DownloadComplete)
            {
                m_miniGame.OnDownloadComplete();
            }

            m_DownloadProgressBar.gameObject.SetActive(true);

        }
        else
        {
            OnMiniGameFinished();
        }
    }

    /// <summary>
    /// Clears m_needMiniGame and notes whether the download was complete at this point. After 1.5 s
    /// the mini game is destroyed. If the download is still running, the panel background comes
    /// back (with the prologue loop) and StartABDownloading later calls OnDownloadCompleted itself,
    /// since m_needMiniGame is now false. If it was complete, OnDownloadCompleted runs here.
    /// </summary>
    IEnumerator OnMiniGameFinishedAsync()
    {
        m_needMiniGame = false;     // For not playing minigame again when it is downloaded after gamestart

        bool downloadCompleted = m_State == ETitleModeState.DownloadComplete;
        bool bGotoLogin = downloadCompleted;
        if (downloadCompleted == true)
        {
            HideDownloadUI();
        }

        yield return new WaitForSeconds(1.5f);

        if (null != m_miniGame)
        {
            Destroy(m_miniGame);
            m_miniGame = null;
        }

        if (downloadCompleted == false)
        {
            if (m_needPrologue == true)
            {
                m_PrologueObject.transform.Find("Background").transform.gameObject.SetActive(true);
                m_PrologueObject.GetComponent<Prolog>().PlayPrologLoop();
            }
            else
            {
                m_BaseUIObj.transform.Find("Download/Background").gameObject.SetActive(true);
            }
        }

        if (bGotoLogin == true)
        {
            OnDownloadCompleted();
        }
    }

    /// <summary>
    /// Runs the finish steps as a coroutine so they can include the delay.
    /// </summary>
    void OnMiniGameFinished()
    {
        StartCoroutine(OnMiniGameFinishedAsync());
    }

    /// <summary>
    /// Needs the intro screen to exist.
    /// </summary>
    void HideIntroLabelTouchScreen()
    {
        _introGo.transform.Find("Fade/Touch_Label").gameObject.SetActive(false);
    }

    protected override void OnSuccessLoadPlayer()
    {
        // m_bDoneIntroStart를 UI가 통이기 전에 true로 셋팅해 버리기 때문에
        // UI를 닫이기 전에는 이 bool만으로는 진행을 막을 수 없으니 UI를 닫는 작업을 추가
        m_bDoneIntroStart = true;        
        HideIntroLabelTouchScreen();
    }

    /// <summary>
    /// Blocks touch and shows a loading indicator until the string tables have loaded, then fades
    /// out and switches to login mode.
    /// </summary>
    public IEnumerator MoveToLoginGameMode()
    {
        GameUtility.LockTouch(true);
        Overlay.instance.ActivateLoadingIndicator(true, "MoveToLoginGameMode");

        yield return GameManager.instance.WaitForStringTablesAsync();

        yield return Overlay.instance.FadeOut(0.5f);
        HideDownloadUI();
        SetCameraBgColorBlack();
        GameManager.instance.ChangeMode(GameManager.GameMode.LOGIN);
    }

    protected override void EndPacketSequence()
    {
        StartCoroutine(EndPacketSequenceAsync());
    }

    /// <summary>
    /// After the login packets the game goes to the intro tutorial or the village, and the village
    /// path skips the next download question; the Lua end hook runs after either.
    /// </summary>
    IEnumerator EndPacketSequenceAsync()
    {
        if (ShouldPlayIntroTutorial())
        {
            yield return MoveToTutorial();
        }
        else
        {
            UILoadingBase.ignoreAskDownloadOnce = true;
            yield return GotoVillage();
        }

        LuaScriptManager.Instance.OnEndTitleScene();
    }

    /// <summary>
    /// The first call marks the account as blocked and releases the mini game wait so the download
    /// can continue; auth types other than AUTH_GALNOVO also start the flow here. Later calls show
    /// the block popup.
    /// </summary>
    public void ProcessBlock()
    {
        if (m_accountBlocked == true)
        {
            ShowPopupBlock();
        }
        else
        {
            m_accountBlocked = true;
            m_getMiniGameState = true;

            if (PlatformManager.Instance.GetAuthType() != PlatformManager.EAuthType.AUTH_GALNOVO)
            {
                // start download (merged with CI) or load intro
                StartDownloadOrLoadIntro();
            }
        }
    }

    /// <summary>
    /// Replaces both buttons' handler lists on each call, so repeated calls do not stack handlers.
    /// </summary>
    public void ShowPopupBlock()
    {
        GameObject popup = m_BaseUIObj.transform.Find("PopupBlock").gameObject;
        popup.SetActive(true);

        UIButton yesButton = popup.transform.Find("Window/BtnYes").GetComponent<UIButton>();
        yesButton.onClick = new List<EventDelegate>();
        yesButton.onClick.Add(new EventDelegate(OnClickInquiry));

        UIButton noButton = popup.transform.Find("Window/BtnNo").GetComponent<UIButton>();
        noButton.onClick = new List<EventDelegate>();
        noButton.onClick.Add(new EventDelegate(OnClickPopupBlockQuit));
    }

    /// <summary>
    /// Closes both the block popup and the inquiry popup.
    /// </summary>
    public void OnClickPopupBlockQuit()
    {
        GameObject popup = m_BaseUIObj.transform.Find("PopupBlock").gameObject;
        popup.SetActive(false);

        GameObject popupInquiry = m_BaseUIObj.transform.Find("PopInquity").gameObject;
        popupInquiry.SetActive(false);
    }

    /// <summary>
    /// Falls back to the device account id when no login id was entered, and sets a fixed account
    /// name for the inquiry; the inquiry view is set to quit after sending.
    /// </summary>
    protected void OnClickInquiry()
    {
        if (string.IsNullOrEmpty(_userId))
        {
            _userId = PlatformManager.Instance.GetDeviceAccountID();
        }

        GameManager.instance.playerData.userId = _userId;
        GameManager.instance.playerData.accountName = "account_blocked";

        GameObject popup = m_BaseUIObj.transform.Find("PopupBlock").gameObject;
        popup.SetActive(false);

        GameObject popupInquiry = m_BaseUIObj.transform.Find("PopInquity").gameObject;
        popupInquiry.SetActive(true);

        popupInquiry.transform.Find("InquiryCheck").GetComponent<InquiryCheckView>().sendAndQuit = true;
        popupInquiry.transform.Find("Inquiry").gameObject.SetActive(true);
    }

    /// <summary>
    /// Acts only for AUTH_GALNOVO. A device without a stored account id registers; one with an id
    /// requests an access token with the same key and device identifiers.
    /// </summary>
    void StartGAuthLogin(bool loadingIndicator)
    {
        if (PlatformManager.Instance.GetAuthType() == PlatformManager.EAuthType.AUTH_GALNOVO)
        {
            string accountId = PlatformManager.Instance.GetDeviceAccountID();
            string idfv = PlatformManager.Instance.GetIDFV();
            string idfa = PlatformManager.Instance.GetIDFA();

            if (string.IsNullOrEmpty(accountId))
            {
                string secretKey = PlatformManager.Instance.GetSecretKey();
                MetaNetworkManager.Send_gAuthRegister(OnRecvGAuthRegister, secretKey, idfv, idfa, loadingIndicator);
            }
            else
            {
                string secretKey = PlatformManager.Instance.GetSecretKey();
                MetaNetworkManager.Send_gAuthAccessToken(OnRecvGAuthAccessToken, OnRecvGAuthAccessToken, secretKey, accountId, idfv, idfa, loadingIndicator);
            }
        }
    }

    /// <summary>
    /// Appends the tapped digit. When the whole string equals the fixed four-digit code, it toggles
    /// a cdn.test file in persistent data: downloads it if missing, deletes it otherwise. Once the
    /// string is longer than four digits it can no longer match.
    /// </summary>
    public void OnClickPasscode(int id)
    {
        if (false == m_usePasscode)
        {
            return;
        }

        m_currentPasscode += id.ToString();

        GLog.Debug.Log("OnClickPasscode: " + m_currentPasscode);

        if (m_currentPasscode == "0312")
        {
            string path = Application.persistentDataPath + "/cdn.test";

            if (!System.IO.File.Exists(path))
            {
                StartCoroutine(DownloadCDNTest());
            }
            else
            {
                File.Delete(path);
                PopupManager.instance.ShowOnebuttonPopup(string.Empty, "Deleted", "Ok", null);
            }
        }
    }

    /// <summary>
    /// On success, saves the fetched text to cdn.test and shows its path; a failed request shows
    /// nothing.
    /// </summary>
    IEnumerator DownloadCDNTest()
    {
        WWW www = new WWW("http://192.168.0.201/Valtevik/cdn.test");
        yield return www;

        if (www.error == null && www.isDone)
        {
            string filePath = Application.persistentDataPath + "/cdn.test";
            StreamWriter sw = new StreamWriter(filePath);

            sw.Write(www.text);

            sw.Flush();
            sw.Close();

            PopupManager.instance.ShowOnebuttonPopup(string.Empty, "Success"+"\n"+filePath, "Ok", null);
        }
    }

    /// <summary>
    /// Also clears all popups.
    /// </summary>
    public void DisablePasscode()
    {
        m_usePasscode = false;
        PopupManager.instance.ClearAll();
    }

    /// <summary>
    /// Destroys the mini game and the prologue instance and unsubscribes from orientation changes.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (null != m_miniGame)
        {
            Destroy(m_miniGame);
        }

        if (m_PrologueObject != null)
        {
            Destroy(m_PrologueObject);
        }

        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }

    /// <summary>
    /// Reapplies the UI Root settings and full-height backgrounds for each screen that exists, then
    /// places the active download panel's indicator, label, percent label and bar for landscape or
    /// portrait from design coordinates; portrait scales the bar to 0.9. It needs m_BaseUIObj and
    /// the download references, so Start subscribes only after finding UI Root, and
    /// SetDownloadResourceRef calls it last.
    /// </summary>
    void OnOrientationChanged()
    {
        RotationManager rotationMgr = RotationManager.Instance;
        rotationMgr.SetUIRootProperties(m_BaseUIObj.GetComponent<UIRoot>());

        var bgTexture = m_BaseUIObj.transform.Find("Download/Background").GetComponent<UITexture>();
        StaticFunction.SetBackgroundSizeFullHeight(bgTexture);

        if (null != _logintForTEST)
        {
            bgTexture = _logintForTEST.Find("Background").GetComponent<UITexture>();
            StaticFunction.SetBackgroundSizeFullHeight(bgTexture);
        }

        if (null != _introGo)
        {
            bgTexture = _introGo.transform.Find("Fade/Background").GetComponent<UITexture>();
            StaticFunction.SetBackgroundSizeFullHeight(bgTexture);

            _introGo.transform.Find("Fade/BtnAccountChange").transform.localPosition = rotationMgr.CalcPosScreenRatio(503.0f, -292.0f);
        }

        if (rotationMgr.isLandscape == true)
        {
            // LandScape background 
            if (m_needPrologue == true)
            {
                m_PrologueObject.transform.Find("Download/LoadingIndicator").transform.localPosition = rotationMgr.CalcPosScreenRatio(-600.0f, 335.0f);
                m_DownloadLabel.transform.localPosition = rotationMgr.CalcPosScreenRatio(-452.0f, 327.0f);
                m_ProloguePercentLabel.transform.localPosition = rotationMgr.CalcPosScreenRatio(-567.0f, 327.0f);
                m_DownloadProgressBar.transform.localScale = Vector3.one * 1.0f;
                m_DownloadProgressBar.transform.localPosition = rotationMgr.CalcPosScreenRatio(0.0f, -320.0f);
            }
            else
            {
                m_BaseUIObj.transform.Find("Download/Icon").transform.localPosition = rotationMgr.CalcPosScreenRatio(-117.0f, -285.0f);
                m_DownloadLabel.transform.localPosition = rotationMgr.CalcPosScreenRatio(-90.0f, -285.0f);
                m_DownloadProgressBar.transform.localScale = Vector3.one * 1.0f;
                m_DownloadProgressBar.transform.localPosition = rotationMgr.CalcPosScreenRatio(0.0f, -320.0f);
            }
        }
        else
        {
            // Portrait background
            if (m_needPrologue == true)
            {
                m_PrologueObject.transform.Find("Download/LoadingIndicator").transform.localPosition = rotationMgr.CalcPosScreenRatio(-326.0f, 615.0f);
                m_DownloadLabel.transform.localPosition = rotationMgr.CalcPosScreenRatio(-178.0f, 607.0f);
                m_ProloguePercentLabel.transform.localPosition = rotationMgr.CalcPosScreenRatio(-293.0f, 607.0f);
                m_DownloadProgressBar.transform.localScale = Vector3.one * 0.9f;  // for Prologue
                m_DownloadProgressBar.transform.localPosition = rotationMgr.CalcPosScreenRatio(0.0f, -600.0f);
            }
            else
            {
                m_BaseUIObj.transform.Find("Download/Icon").transform.localPosition = rotationMgr.CalcPosScreenRatio(-167.0f, -565.0f);
                m_DownloadLabel.transform.localPosition = rotationMgr.CalcPosScreenRatio(-140.0f, -565.0f);
                m_DownloadProgressBar.transform.localScale = Vector3.one * 0.9f;  // for Prologue
                m_DownloadProgressBar.transform.localPosition = rotationMgr.CalcPosScreenRatio(0.0f, -600.0f);
            }
        }
    }

    /// <summary>
    /// Opens the migration panel.
    /// </summary>
    private void OnClickStartMigration()
    {
        m_MigrationObject.SetActive(true);
    }

    /// <summary>
    /// Closing clears both inputs, so typed credentials are not kept on screen.
    /// </summary>
    private void OnClickCloseMigration()
    {
        m_MigrationObject.SetActive(false);

        m_InputMigrationEmail.value = string.Empty;
        m_InputMigrationEmail.UpdateLabel();
        m_InputMigrationPassword.value = string.Empty;
        m_InputMigrationPassword.UpdateLabel();
    }

    /// <summary>
    /// Both fields must be filled; the values are copied only when the user answers Yes.
    /// </summary>
    private void OnClickButtonMigration_OK()
    {
        if (string.IsNullOrEmpty(m_InputMigrationEmail.value) || string.IsNullOrEmpty(m_InputMigrationPassword.value))
            return;

        PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_WindowOption_Migration_PopMsg", "GameUI_Common_Yes", () => {
            m_migrationEmail = m_InputMigrationEmail.value;
            m_migrationPassword = m_InputMigrationPassword.value;
            m_isMigration = true;
            ProcessMigration();
        }, "GameUI_Common_No", null);
    }

    /// <summary>
    /// With a device account id, sends the email migration and clears the stored credentials and
    /// the flag. Without one, it registers a new account instead and leaves m_isMigration and the
    /// credentials set.
    /// </summary>
    protected override void ProcessMigration()
    {
        if (m_isMigration == true)
        {
            string accountId = PlatformManager.Instance.GetDeviceAccountID();
            if (string.IsNullOrEmpty(accountId) == false)
            {
                string secretKey = PlatformManager.Instance.GetSecretKey();
                MetaNetworkManager.Send_gAuthEmailMigrate(OnRecv_gAuthMigration, OnRecv_gAuthMigration, accountId, secretKey, m_migrationEmail, m_migrationPassword);
                m_migrationEmail = string.Empty;
                m_migrationPassword = string.Empty;
                m_isMigration = false;
            }
            else
            {
                // Create gAuth Account
                GLog.Debug.LogError("### ERROR ProcessMigration. Current Device AccountID is not exist !");

                string idfv = PlatformManager.Instance.GetIDFV();
                string idfa = PlatformManager.Instance.GetIDFA();
                string secretKey = PlatformManager.Instance.GetSecretKey();
                MetaNetworkManager.Send_gAuthRegister(OnRecvGAuthRegister, secretKey, idfv, idfa, true);
            }
        }
    }

    /// <summary>
    /// To prevent logout from previous user.
    /// </summary>
    public static void ClearPrevPlayerPref()
    {
        // Reads the prefs to keep, wipes all prefs, writes the pref version again, then restores
        // them. Int prefs are always restored, as 0 if they were absent; string prefs are restored
        // only when non-empty.
        int acceptRegulation = PlayerPrefs.GetInt("AcceptRegulation", 0);
        int introPrologue = PlayerPrefs.GetInt("IntroPrologue", 0);
        string applicationAccessKey = PlayerPrefs.GetString("ApplicationAKey", string.Empty);
        string applicationSecretKey = PlayerPrefs.GetString("ApplicationSKey", string.Empty);
        string mobileToken = PlayerPrefs.GetString("MobileToken", string.Empty);
        int fullDownload = PlayerPrefs.GetInt("FullDownload", 0);

        string applicationAccessKeyInLegacy = GamePlayProperty.SecureLoadPlayerPrefString("ApplicationAKey");
        string applicationSecretKeyInLegacy = GamePlayProperty.SecureLoadPlayerPrefString("ApplicationSKey");

        PlayerPrefs.DeleteAll();
        GamePlayProperty.SavePrefVersion();

        // Restore
        PlayerPrefs.SetInt("AcceptRegulation", acceptRegulation);
        PlayerPrefs.SetInt("IntroPrologue", introPrologue);
        if (!string.IsNullOrEmpty(applicationAccessKey))
        {
            PlayerPrefs.SetString("ApplicationAKey", applicationAccessKey);
        }
        if (!string.IsNullOrEmpty(applicationSecretKey))
        {
            PlayerPrefs.SetString("ApplicationSKey", applicationSecretKey);
        }
        if (!string.IsNullOrEmpty(mobileToken))
        {
            PlayerPrefs.SetString("MobileToken", mobileToken);
        }
        PlayerPrefs.SetInt("FullDownload", fullDownload);
    }

    /// <summary>
    /// On success, the device account id becomes the old device id from the reply, event state and
    /// the previous login are reset, prefs are wiped except the kept keys, and auth runs again with
    /// a loading indicator. The migration panel closes in either case.
    /// </summary>
    void OnRecv_gAuthMigration(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);

        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktGAuthEmailMigrate pkt = req as PktGAuthEmailMigrate;
        if (!pkt.IsError())
        {
            var response = pkt.response;

            PlatformManager.Instance.SetDeviceAccountID(response.old_device_id);
            PopupManager.instance.ShowOnebuttonPopup("Info", TableManager.instance.GetStringData("GameUI_Popup_Migration_Success"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
            EventManager.Instance.DeleteEventState();
            EventManager.Instance.ClearEventState();

            GameManager.instance.ResetPrevLogin();
            ClearPrevPlayerPref();

            StartGAuthLogin(true);
        }
        else
        {
            MetaNetworkManager.Log(pkt.responseErrorText);
        }

        m_MigrationObject.SetActive(false);
    }

}
