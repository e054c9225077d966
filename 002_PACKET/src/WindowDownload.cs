/*
 * Shows and runs the download of a given list of asset bundles. InitDownloadWindow stores the list
 * and PlayerPrefs key, and RefreshEstimateDownloadSize narrows it to bundles neither cached nor
 * already being fetched and displays their total. Start checks free disk space and network, then a
 * confirmation popup leads to BeginDownload. ProcessDownloading loads each bundle through
 * ABDownloader in turn, polling the WWW progress every frame for the slider. On success it writes
 * the app version code under the key, closes after half a second and runs the completion listener
 * once; Stop and Close only raise a flag that the coroutine reads between frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowDownload)]
public class WindowDownload : BaseSubWindow
{
    /// <summary>
    /// One mebibyte in bytes. ChapterDownloader also uses it as the least missing size worth
    /// offering.
    /// </summary>
    public const long MB_SIZE = 1024 * 1024;

    UIButton m_btnClose;
    UIButton m_btnStartDownload;
    UIButton m_btnStopDownload;
    UISlider m_sliderProgress { get; set; }

    GameObject m_loadingIconObj;
    UILabel m_labelStatus;

    /// <summary>
    /// True only while ProcessDownloading runs. ForceStopDownloading sets the cancel flag only in
    /// that case, and the coroutine clears both flags when it exits.
    /// </summary>
    private bool m_isDownloading = false;
    private bool m_cancelDownloading = false;
    private bool m_completedChecking { get; set; }

    private string m_saveStateKeyName;

    private List<string> m_requiredFiles = new List<string>();
    private List<string> m_downloadFiles = new List<string>();

    /// <summary>
    /// Total size of m_downloadFiles, recomputed by RefreshEstimateDownloadSize; it is the
    /// denominator of the progress bar.
    /// </summary>
    private long m_totalDownloadSize = 0;

    /// <summary>
    /// Bytes of the files fully finished in this run. RefreshEstimateDownloadSize resets it to 0.
    /// </summary>
    private long m_downloadedSize = 0;
    private string m_currentDownloadFile = null;
    private long m_currentDownloadFileSize = 0;

    private System.Action m_completeListener;

    // 추가용량 확인 //
    private long m_FreeDiskSpace;

    /// <summary>
    /// For example, 1,572,864 bytes gives 1.5 and shows "1.5". Only exactly zero gives "0"; a few
    /// bytes still show "0.0".
    /// </summary>
    public static string GetStrSizeInMB(long size)
    {
        double valueMB = size / (double)MB_SIZE;
        if (valueMB == 0)
        {
            return "0";
        }
        return valueMB.ToString("0.0");
    }

    /// <summary>
    /// The child paths must match the prefab hierarchy; each button's click list is replaced, not
    /// appended.
    /// </summary>
    void Awake()
    {
        m_btnClose = transform.Find("Frame/ButtonClose").GetComponent<UIButton>();
        EventDelegate.Set(m_btnClose.onClick, (OnClickButtonClose));

        m_btnStartDownload = transform.Find("Frame/Download/Buttons/ButtonStart").GetComponent<UIButton>();
        EventDelegate.Set(m_btnStartDownload.onClick, (OnClickButtonStart));

        m_btnStopDownload = transform.Find("Frame/Download/Buttons/ButtonStop").GetComponent<UIButton>();
        EventDelegate.Set(m_btnStopDownload.onClick, (OnClickButtonStop));

        m_sliderProgress = transform.Find("Frame/Download/Slider").GetComponent<UISlider>();

        m_loadingIconObj = transform.Find("Frame/Download/LoadingIcon").gameObject;
        m_labelStatus = transform.Find("Frame/Download/Label").GetComponent<UILabel>();
    }

    /// <summary>
    /// Marks the village HUD's main-menu button group for this window while it is shown, and
    /// OnDisable clears the mark; both are skipped when no HUD exists.
    /// </summary>
    void OnEnable()
    {
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
        {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowDownload, true);
        }
    }

    void OnDisable()
    {
        if (VillageHud.instance != null && VillageHud.instance.GetVillageHudUI() != null)
        {
            VillageHud.instance.GetVillageHudUI().SetMainMenuButtonGroupState(WindowPrefabPath.M4_UI__WindowUI__WindowDownload, false);
        }
    }


    void Start()
    {
    }

    /// <summary>
    /// Closes the window on any frame in which a tutorial widget is active.
    /// </summary>
    void Update()
    {
        if (GameManager.instance.IsTutorialWidgetActive())
        {
            Close();
        }
    }

    public override void Close()
    {
        SetWindowActive(false);
    }

    /// <summary>
    /// Resets the UI to the stopped state and copies downloadFiles, so later changes to the
    /// caller's list do not affect the window. Free space is read at once, then refreshed by a
    /// callback that parses its string. A Start press before that callback arrives uses the earlier
    /// value. The listener replaces any previous one.
    /// </summary>
    public void InitDownloadWindow(string saveStateKeyName, List<string> downloadFiles, System.Action completeListener = null)
    {
        SetStopUI();
        m_completedChecking = true;

        m_saveStateKeyName = saveStateKeyName;

        m_requiredFiles.Clear();
        m_requiredFiles.AddRange(downloadFiles);

        RefreshEstimateDownloadSize();

        // 디스크 용량 체크 //
        m_FreeDiskSpace = PlatformManager.Instance.GetFreeDiskSpace();
        // 윈도우가 켜지는 시점에는
        PlatformManager.Instance.UpdateFreeDiskSpace((x)=>
        {
            m_FreeDiskSpace = long.Parse(x);
        });

        m_completeListener = completeListener;
    }

    void SetStartUI()
    {
        m_loadingIconObj.SetActive(true);
        SetButtonsStart();
        SetEnableDownloadButton(true);
    }

    /// <summary>
    /// Also clears the current file and slider, so a reopened window starts from zero.
    /// </summary>
    void SetStopUI()
    {
        m_loadingIconObj.SetActive(false);
        SetButtonsStop();
        SetEnableDownloadButton(true);

        m_currentDownloadFile = string.Empty;
        m_currentDownloadFileSize = 0;
        m_sliderProgress.value = 0.0f;
    }

    // 캐싱사이즈보정값 //
    public static long CalcCacheSize( long size )
    {
        // Adds 75% and truncates the fraction, so 100 MB becomes 175 MB and 3 bytes become 5.
        long downSize = size + (long)(size * 0.75);

        return downSize;
    }

    // 다운받기 위해 필요한 익스트라 PC공간으로강제 캐싱되는 폴더에 있는 만큼의 용량을 제거해준다. //
    public static long RequreSpaceOfDownload(long downSize)
    {
        // Subtracts any part of the padded size that would push Unity's cache past its maximum.
        // For example, with 900 MB occupied, a 1000 MB maximum and 175 MB needed, the total is
        // 1075, the excess is 75, and 100 MB is returned.
        long requireCacheSize = CalcCacheSize(downSize);

        long isFullSpace = Caching.spaceOccupied + requireCacheSize;
        long needFreeSpace = 0;
        if (isFullSpace > Caching.maximumAvailableDiskSpace)
        {
            needFreeSpace = isFullSpace - Caching.maximumAvailableDiskSpace;
        }

        long realRequireSpace = requireCacheSize - needFreeSpace;

        return realRequireSpace;
    }

    // 공간확인 //
    bool CheckFreeSpace(long downSize)
    {
        // m_FreeDiskSpace comes from InitDownloadWindow or its refresh callback; the popup reports
        // the required space, not the free space.
        long isFreeSpace = m_FreeDiskSpace;
        long wantSpace = RequreSpaceOfDownload(downSize);

        if (isFreeSpace < wantSpace)
        {
            string isFreeSpaceString = "0";
            // Rounds down to whole MB with a minimum of 1; from 500 MB up it switches to GB with
            // one decimal, so 1536 MB shows "1.5GB".
            int freeMB = (int)(wantSpace / MB_SIZE);
            if (freeMB == 0)
            {
                freeMB = 1;
            }

            if (freeMB < 500)
            {
                // MB로표현가능 //
                isFreeSpaceString = string.Format("{0}MB", freeMB);
            }
            else
            {
                float freeGB = (float)freeMB / 1024.0f;
                isFreeSpaceString = string.Format("{0:0.0}GB", freeGB);
            }

            string contents = string.Format(TableManager.instance.GetStringData("GameUI_Popup_YesNo_DataUpdade_Error"), isFreeSpaceString);
            PopupManager.instance.ShowOnebuttonPopup(string.Empty, contents, TableManager.instance.GetStringData("GameUI_Common_Ok"), null);

            return false;
        }

        return true;
    }
    /// <summary>
    /// The space check runs before the network check. Yes on the popup calls BeginDownload and No
    /// does nothing; offline, only a notice is shown.
    /// </summary>
    public void OnClickButtonStart()
    {
        if (CheckFreeSpace(m_totalDownloadSize) == false)
        {
            return;
        }

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            string strText = string.Format(TableManager.instance.GetStringData("GameUI_Popup_DownloadWarning"), GetStrSizeInMB(m_totalDownloadSize));

            PopupManager.instance.ShowTwobuttonPopup(strText, TableManager.instance.GetStringData("GameUI_Common_Yes"), BeginDownload, TableManager.instance.GetStringData("GameUI_Common_No"), CancelDownload);
        }
        else
        {
            PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_No_Network", "GameUI_Common_Ok", null);
        }
    }

    /// <summary>
    /// The running coroutine stops at its next loop check. The estimate is then recomputed, and
    /// files still listed as in-flight WWWs are left out.
    /// </summary>
    void OnClickButtonStop()
    {
        ForceStopDownloading();
        SetStopUI();
        RefreshEstimateDownloadSize();
    }

    /// <summary>
    /// Refreshes first so m_downloadFiles excludes bundles now cached or in flight and
    /// m_downloadedSize starts at 0. The coroutine runs on ABDownloader.Instance.
    /// </summary>
    void BeginDownload()
    {
        SetStartUI();
        RefreshEstimateDownloadSize();
        ABDownloader.Instance.StartCoroutine(ProcessDownloading());
    }

    void CancelDownload()
    {
    }


    void OnOkDownloadError()
    {
    }

    /// <summary>
    /// Cancelling the delayed auto-close also means the completion listener is not run when the
    /// window is closed during that half second.
    /// </summary>
    public void OnClickButtonClose()
    {
        ForceStopDownloading();

        CancelInvoke("AutoCloseDelayed");
        Close();
        

        if (GameTestProperty.bSimulationMode && m_totalDownloadSize > 0)
        {
            SimulationManager.instance.ForceLeaveNest(false);
        }
    }

    void LoadBundleCompleteListener(LoadedAssetBundle bundle)
    {
        // local 내부 callback
    }

    /// <summary>
    /// Files are fetched one at a time: each load is started, then polled every frame until its
    /// callback fires, a cancel is requested, or ABDownloader reports an error.
    /// </summary>
    IEnumerator ProcessDownloading()
    {
        m_isDownloading = true;
        m_cancelDownloading = false;

        ABDownloader.Instance.ClearDownloadingError();

        for (int i = 0; i < m_downloadFiles.Count; ++i)
        {
            string downloadFile = m_downloadFiles[i];
            m_currentDownloadFile = downloadFile;
            long downloadFileSize = ABDownloader.Instance.GetBundleSize(downloadFile);
            m_currentDownloadFileSize = downloadFileSize;

            bool downloadCompleted = false;

            // Captures this iteration's downloadFile and flag; it unloads the bundle right after
            // loading, so the download only fills the cache.
            ABDownloader.LoadBundleCompleteListener listener = (bundle) =>
            {
                downloadCompleted = true;

                ABDownloader.Instance.UnloadAssetBundle(downloadFile, true);

                GLog.Debug.Log("unloaded " + downloadFile);

            };

            ABDownloader.Instance.LoadBundleAsync(downloadFile, listener);

            bool bIsValidWWWProgress = false;
            float lastWWWProgress = 0;

            while (downloadCompleted == false && m_cancelDownloading == false)
            {
                WWW www = null;
                if (string.IsNullOrEmpty(m_currentDownloadFile) == false && ABDownloader.Instance.getDicDownloadingWWWs.TryGetValue(m_currentDownloadFile, out www))
                {
                    float www_progress = www.progress;

                    if (bIsValidWWWProgress == false)
                    {
                        // A reading is trusted once it lies between 0 and 0.49, or once it rises
                        // above an earlier nonzero reading. A first reading of 0.5 or more is
                        // ignored until a later one exceeds it, and the slider is not updated
                        // before that.
                        if ((www_progress > 0 && www_progress < 0.49f) || (lastWWWProgress > 0 && www_progress > 0 && www_progress > lastWWWProgress))
                        {
                            bIsValidWWWProgress = true;
                        }
                    }

                    lastWWWProgress = www_progress;

                    if (bIsValidWWWProgress)
                    {
                        // For example, with 10 MB finished, a 4 MB file at 0.5 and a 20 MB total,
                        // curDown is 12 MB and the slider shows 0.6.
                        long curDown = m_downloadedSize + (long)((float)m_currentDownloadFileSize * www_progress);
                        float rate = Mathf.Clamp01((float)curDown / m_totalDownloadSize);

                        m_sliderProgress.value = rate;

                        m_labelStatus.text = string.Format(TableManager.instance.GetStringData("GameUI_WinDownload_Progress"), GetStrSizeInMB(curDown), GetStrSizeInMB(m_totalDownloadSize));
                    }
                }

                // Any reported error cancels the whole run and clears the error, so the loop exits
                // and no state is saved.
                if (ABDownloader.Instance.HaveDownloadingError())
                {
                    m_cancelDownloading = true;
                    ABDownloader.Instance.ClearDownloadingError();

                    PopupManager.instance.ShowOnebuttonPopup("Alert", TableManager.instance.GetStringData("GameUI_BadNetworkConnection"), TableManager.instance.GetStringData("GameUI_Common_Ok"), OnOkDownloadError);
                }

                yield return null;
            }

            // A file's size is counted only when its load completed; a cancel leaves the remaining
            // files unfetched.
            if (m_cancelDownloading == false)
            {
                m_downloadedSize += downloadFileSize;
            }
            else
            {
                break;
            }
        }

        m_currentDownloadFile = string.Empty;
        m_currentDownloadFileSize = 0;

        if (m_cancelDownloading == false)
        {
            m_labelStatus.text = TableManager.instance.GetStringData("GameUI_WinDownload_Complete");
            m_sliderProgress.value = 1.0f;
            SetEnableDownloadButton(false);

            // The key is written only if no error was flagged after the last poll; otherwise an
            // error popup is shown and the flag cleared.
            if (ABDownloader.Instance.HaveDownloadingError() == false)
            {
                int curVersionCode = PlatformManager.Instance.GetAppVersionCode();
                PlayerPrefs.SetInt(m_saveStateKeyName, curVersionCode);
            }
            else
            {
                PopupManager.instance.ShowOnebuttonPopupLocalized(string.Empty, "GameUI_Popup_Error_Download", "GameUI_Common_Ok", null);
                ABDownloader.Instance.ClearDownloadingError();
            }
        }

        m_loadingIconObj.SetActive(false);

        // The delayed close, and with it the completion listener, follows only a run that was not
        // cancelled.
        if (m_cancelDownloading == false)
        {
            Invoke("AutoCloseDelayed", 0.5f);
        }

        m_isDownloading = false;
        m_cancelDownloading = false;
        SetButtonsStop();
    }

    void AutoCloseDelayed()
    {
        Close();
        HandleCompleteListener();
    }

    /// <summary>
    /// The field is cleared before the call, so the listener runs at most once, and one set by a
    /// new InitDownloadWindow inside it survives.
    /// </summary>
    void HandleCompleteListener()
    {
        System.Action listener = m_completeListener;
        m_completeListener = null;

        if (listener != null)
        {
            listener();
            listener = null;
        }
    }

    /// <summary>
    /// Only requests a stop; the coroutine acts on it the next time its loop condition is checked.
    /// </summary>
    void ForceStopDownloading()
    {
        if (m_isDownloading)
        {
            m_cancelDownloading = true;
        }
    }

    /// <summary>
    /// Skips bundles already cached or currently being fetched by ABDownloader. A total of zero
    /// disables both buttons.
    /// </summary>
    void RefreshEstimateDownloadSize()
    {
        m_downloadedSize = 0;
        m_totalDownloadSize = 0;

        m_downloadFiles.Clear();
        for (int i = 0; i < m_requiredFiles.Count; i++)
        {
            if (ABDownloader.Instance.IsBundleInCache(m_requiredFiles[i]) == false && ABDownloader.Instance.getDicDownloadingWWWs.ContainsKey(m_requiredFiles[i]) == false)
            {
                m_totalDownloadSize += ABDownloader.Instance.GetBundleSize(m_requiredFiles[i]);
                m_downloadFiles.Add(m_requiredFiles[i]);
            }
        }

        m_labelStatus.SetTextByLocalizedString("GameUI_WinDownload_Estimated_Size", GetStrSizeInMB(m_totalDownloadSize));

        if (m_totalDownloadSize == 0)
        {
            SetEnableDownloadButton(false);
        }
    }

    void SetButtonsStop()
    {
        m_btnStopDownload.gameObject.SetActive(false);
        m_btnStartDownload.gameObject.SetActive(true);
    }

    void SetButtonsStart()
    {
        m_btnStopDownload.gameObject.SetActive(true);
        m_btnStartDownload.gameObject.SetActive(false);
    }

    /// <summary>
    /// Enables or disables the start and stop buttons together and forces their visual state to
    /// match.
    /// </summary>
    void SetEnableDownloadButton(bool isEnable)
    {
        if (isEnable == true)
        {
            m_btnStartDownload.isEnabled = true;
            m_btnStartDownload.SetState(UIButtonColor.State.Normal, true);
            m_btnStopDownload.isEnabled = true;
            m_btnStopDownload.SetState(UIButtonColor.State.Normal, true);
        }
        else
        {
            m_btnStartDownload.isEnabled = false;
            m_btnStartDownload.SetState(UIButtonColor.State.Disabled, true);
            m_btnStopDownload.isEnabled = false;
            m_btnStopDownload.SetState(UIButtonColor.State.Disabled, true);
        }
    }
}
