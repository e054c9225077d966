/*
 * Decides whether the asset bundles for a chapter, for event, nest, weekly or dark-lair content,
 * or for a single quest or dark-lair mission are missing from the cache, and if so offers or opens
 * the WindowDownload window. Each Init method sets the download type and PlayerPrefs key, runs the
 * ShouldCheckDownload gate, and starts a coroutine that fills m_requiredFiles. The coroutine then
 * calls CheckAskDownload or CheckAskDownload_Single. Those narrow the list to uncached bundles in
 * m_downloadFiles and total their sizes. For every type but Single, the key stores the app version
 * code once the check is settled, so the same content is not checked again until that code rises.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChapterDownloader : MonoBehaviour
{
    /// <summary>
    /// Chooses both the PlayerPrefs key built in SetDownloadType and the coroutine
    /// InitEtcDownloader starts. Single skips the version-code test in ShouldCheckDownload, and
    /// SaveState never writes it.
    /// </summary>
    public enum BundleDownloadType
    {
        Chapter = 0,
        DarkLair,
        Event,
        Weekly,
        Nest,
        Single,
    }

    // 每循环判断一次的MissionData个数 //
    private const int MISSION_YIELD_RATE = 3;

    /// <summary>
    /// Bundle names gathered by the current check coroutine. Every coroutine shares this list and
    /// clears it before gathering, so only the latest check's names remain.
    /// </summary>
    private List<string> m_requiredFiles = new List<string>();
    private int m_chapterID;
    /// <summary>
    /// Becomes true once a check is settled, either skipped by the gate or finished by a coroutine.
    /// While true, InitChpaterDownloader and InitEtcDownloader return at once. The single-item Init
    /// methods set it back to false first, so they check on every call.
    /// </summary>
    private bool m_checkedDownload;

    /// <summary>
    /// PlayerPrefs key under which SaveState and WindowDownload store the app version code for this
    /// content.
    /// </summary>
    private string m_saveStateKeyName;
    private BundleDownloadType m_downloadType;

    /// <summary>
    /// The part of m_requiredFiles not yet in the cache, rebuilt by both ask methods and handed to
    /// WindowDownload.
    /// </summary>
    private List<string> m_downloadFiles = new List<string>();

    void Start()
    {
    }

    void Awake()
    {
    }

    /// <summary>
    /// Must run before ShouldCheckDownload and SaveState, because both read the key built here. A
    /// chapter key includes m_chapterID, so chapter 5 gives "ChapterDownload5"; other types use the
    /// enum name, so Weekly gives "EtcDownloadWeekly" and Single gives "EtcDownloadSingle".
    /// </summary>
    void SetDownloadType(BundleDownloadType downType)
    {
        m_downloadType = downType;

        if (m_downloadType == BundleDownloadType.Chapter)
        {
            m_saveStateKeyName = "ChapterDownload" + m_chapterID;
        }
        else
        {
            string extraName = m_downloadType.ToString();
            m_saveStateKeyName = "EtcDownload" + extraName;
        }
    }

    /// <summary>
    /// Tests run in order, and the first that matches returns. Single checks whenever the global
    /// conditions pass. Other types check only when the stored version code is below the current
    /// one: nothing stored reads as 0, which is below any positive current code, so it checks; a
    /// stored value equal to the current code returns false.
    /// </summary>
    bool ShouldCheckDownload()
    {
        if (GameManager.instance.IsTutorialWidgetActive())
        {
            return false;
        }

        if (!GameManager.IsUsingBundle())
        {
            return false;
        }

        if (ABDownloader.Instance.IsFullyDownloaded())
        {
            return false;
        }

        if (PlayerPrefs.GetInt("FullDownload", 0) != 0)
        {
            return false;
        }

        // a chapter 1 can download ingame
        if (m_downloadType == BundleDownloadType.Chapter && m_chapterID == 1)
        {
            return false;
        }

        if (m_downloadType == BundleDownloadType.Single)
        {
            return true;
        }

        int curVersionCode = PlatformManager.Instance.GetAppVersionCode();
        if (PlayerPrefs.GetInt(m_saveStateKeyName, 0) < curVersionCode)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Ignored while m_checkedDownload is true, even for a different chapterID. The coroutine runs
    /// on ABDownloader.Instance, so it follows that object's lifetime rather than this component's.
    /// </summary>
    public void InitChpaterDownloader(int chapterID)
    {
        if (m_checkedDownload == true)
        {
            return;
        }
        m_chapterID = chapterID;
        SetDownloadType(BundleDownloadType.Chapter);

        if (!ShouldCheckDownload())
        {
            m_checkedDownload = true;
            return;
        }

        ABDownloader.Instance.StartCoroutine(CheckDownloadResoucesOfChapter(chapterID));
    }

    /// <summary>
    /// Only Event, DarkLair, Nest and Weekly start a coroutine here; any other value only runs the
    /// gate. m_chapterID is zeroed after the key is built, and non-chapter keys do not use it.
    /// </summary>
    public void InitEtcDownloader(BundleDownloadType downType)
    {
        if (m_checkedDownload == true)
        {
            return;
        }
        SetDownloadType(downType);
        m_chapterID = 0;

        if (!ShouldCheckDownload())
        {
            m_checkedDownload = true;
            return;
        }

        if (downType == BundleDownloadType.Event)
        {
            ABDownloader.Instance.StartCoroutine(CheckDownloadResoucesOfEvent());
        }
        else if (downType == BundleDownloadType.DarkLair)
        {
            ABDownloader.Instance.StartCoroutine(CheckDownloadResoucesOfDarkLair());
        }
        else if (downType == BundleDownloadType.Nest)
        {
            ABDownloader.Instance.StartCoroutine(CheckDownloadResoucesOfNest());
        }
        else if (downType == BundleDownloadType.Weekly)
        {
            ABDownloader.Instance.StartCoroutine(CheckDownloadResoucesOfWeekly());
        }
    }

    /// <summary>
    /// When the gate says no check is needed, listener runs at once. Otherwise the coroutine
    /// decides whether it runs right after the check or is handed to the download window to run on
    /// completion.
    /// </summary>
    public void InitSingleQuestDownloader(int questID, System.Action listener)
    {
        m_checkedDownload = false;

        SetDownloadType(BundleDownloadType.Single);

        if (!ShouldCheckDownload())
        {
            m_checkedDownload = true;
            if (listener != null)
            {
                listener();
            }
            return;
        }

        StartCoroutine(CheckDownloadResoucesOfSingleQuest(questID, listener));
    }

    /// <summary>
    /// Same flow as InitSingleQuestDownloader, but the bundles are gathered for one dark-lair
    /// mission.
    /// </summary>
    public void InitSingleDarkLairDownloader(DarkLairMissionData dlmd, System.Action listener)
    {
        m_checkedDownload = false;

        SetDownloadType(BundleDownloadType.Single);

        if (!ShouldCheckDownload())
        {
            m_checkedDownload = true;
            if (listener != null)
            {
                listener();
            }
            return;
        }

        StartCoroutine(CheckDownloadResoucesOfSingleDarkLair(dlmd, listener));
    }

    /// <summary>
    /// Waits 0.5 s under the loading indicator, then awaits the async chapter lookup before asking.
    /// If bundles are no longer in use by then, nothing is gathered and m_checkedDownload stays
    /// false, so a later InitChpaterDownloader call checks again.
    /// </summary>
    IEnumerator CheckDownloadResoucesOfChapter(int chapterID)
    {
        Overlay.instance.ActivateLoadingIndicator(true, "CheckDownloadResoucesOfChapter");

        yield return new WaitForSeconds(0.5f);

        if (GameManager.IsUsingBundle())
        {
            m_requiredFiles.Clear();

            yield return GameUtility.GetAssetBundleListOfChapterAsync(chapterID, m_requiredFiles);

            GLog.Debug.Log("check chapter done " + chapterID);
            m_checkedDownload = true;

            CheckAskDownload();
        }

        Overlay.instance.ActivateLoadingIndicator(false, "CheckDownloadResoucesOfChapter");
    }

    /// <summary>
    /// Yields one frame so the indicator appears before the synchronous lookup. callListener stays
    /// true unless CheckAskDownload_Single took over the listener. The listener therefore runs here
    /// when a tutorial widget is active, the device is offline, or less than WindowDownload.MB_SIZE
    /// is missing.
    /// </summary>
    IEnumerator CheckDownloadResoucesOfSingleQuest(int questID, System.Action listener)
    {
        Overlay.instance.ActivateLoadingIndicator(true, "CheckDownloadResoucesOfSingleQuest");

        yield return null;

        bool callListener = true;

        if (GameManager.IsUsingBundle())
        {
            m_requiredFiles.Clear();
            GameUtility.GetAssetBundleListOfSingleQuest(questID, m_requiredFiles);

            GLog.Debug.Log("check single quest done " + questID);
            m_checkedDownload = true;

            if (CheckAskDownload_Single(null, null, listener) == true)
            {
                callListener = false;
            }
        }

        if (callListener && listener != null)
        {
            listener();
        }

        Overlay.instance.ActivateLoadingIndicator(false, "CheckDownloadResoucesOfSingleQuest");
    }

    IEnumerator CheckDownloadResoucesOfSingleDarkLair(DarkLairMissionData dlmd, System.Action listener)
    {
        Overlay.instance.ActivateLoadingIndicator(true, "CheckDownloadResoucesOfSingleDarkLair");

        yield return null;

        // The mission ID is stored as a string and parsed here; the monster level is passed to the
        // bundle lookup with it.
        int darkLairMissionID = int.Parse(dlmd.m_DarkLairMissionID);
        int monLevel = dlmd.m_MonsterLevel;

        bool callListener = true;

        if (GameManager.IsUsingBundle())
        {
            m_requiredFiles.Clear();
            GameUtility.GetAssetBundleListOfMission(darkLairMissionID, monLevel, m_requiredFiles);

            GLog.Debug.Log("check single darklair done mission=" + darkLairMissionID);
            m_checkedDownload = true;

            if (CheckAskDownload_Single(null, null, listener) == true)
            {
                callListener = false;
            }
        }


        if (callListener && listener != null)
        {
            listener();
        }

        Overlay.instance.ActivateLoadingIndicator(false, "CheckDownloadResoucesOfSingleDarkLair");
    }

    /// <summary>
    /// Walks each of the player's event quests, looks up its event chapter, and gathers bundles for
    /// every quest's mission and monster level. The lookups share one UILoadingTool on a temporary
    /// GameObject, which is destroyed once gathering ends.
    /// </summary>
    IEnumerator CheckDownloadResoucesOfEvent()
    {
        Overlay.instance.ActivateLoadingIndicator(true, "CheckDownloadResoucesOfEvent");

        yield return new WaitForSeconds(0.5f);

        if (GameManager.IsUsingBundle())
        {
            m_requiredFiles.Clear();

            GameObject go = new GameObject("LoadingTool_Event", new System.Type[] { typeof(UILoadingTool) });
            UILoadingTool loading = go.GetComponent<UILoadingTool>();

            for (int i = 0; i < GameManager.instance.playerData.eventQuestList.Count; i++)
            {
                var data = GameManager.instance.playerData.eventQuestList[i];
                int chapterID = data.ChapterID;
                QuestTable.ChapterData chapterData = TableManager.instance.GetTable<QuestTable>().GetEventChapterData(chapterID);
                if (chapterData == null)
                {
                    continue;
                }

                for (int j = 0; j < chapterData.questList.Count; ++j)
                {
                    QuestInfo qi = chapterData.questList[j];
                    // Quests whose type equals the enum's default value gather no bundles.
                    if (qi.questType == default(QuestType))
                    {
                        continue;
                    }
                    int missionID = qi.missionID;
                    int monsterLevel = qi.monsterLevel;

                    GameUtility.GetAssetBundleListOfMission(missionID, monsterLevel, m_requiredFiles, loading);

                    // Yields on non-skipped indexes 0, 3, 6 and so on, so a seven-quest chapter
                    // gives up the frame at most three times. The counter restarts for each
                    // chapter.
                    if (j % MISSION_YIELD_RATE == 0)
                    {
                        yield return null;
                    }
                }
            }

            GLog.Debug.Log("check event quest done ");

            GameObject.Destroy(go);
            m_checkedDownload = true;

            CheckAskDownload();
        }

        Overlay.instance.ActivateLoadingIndicator(false, "CheckDownloadResoucesOfEvent");
    }

    /// <summary>
    /// Same gathering as the event check, but over the player's nest list, with chapters found by
    /// NestID.
    /// </summary>
    IEnumerator CheckDownloadResoucesOfNest()
    {
        Overlay.instance.ActivateLoadingIndicator(true, "CheckDownloadResoucesOfNest");

        yield return new WaitForSeconds(0.5f);

        if (GameManager.IsUsingBundle())
        {
            m_requiredFiles.Clear();

            GameObject go = new GameObject("LoadingTool_Nest", new System.Type[] { typeof(UILoadingTool) });
            UILoadingTool loading = go.GetComponent<UILoadingTool>();

            for (int i = 0; i < GameManager.instance.playerData.nestQuestList.Count; i++)
            {
                var data = GameManager.instance.playerData.nestQuestList[i];

                QuestTable.ChapterData chapterData = TableManager.instance.GetTable<QuestTable>().GetNestChapterData(data.NestID);
                if (chapterData == null)
                {
                    continue;
                }

                for (int j = 0; j < chapterData.questList.Count; ++j)
                {
                    QuestInfo qi = chapterData.questList[j];
                    if (qi.questType == default(QuestType))
                    {
                        continue;
                    }
                    int missionID = qi.missionID;
                    int monsterLevel = qi.monsterLevel;

                    GameUtility.GetAssetBundleListOfMission(missionID, monsterLevel, m_requiredFiles, loading);

                    if (j % MISSION_YIELD_RATE == 0)
                    {
                        yield return null;
                    }
                }
            }

            GLog.Debug.Log("check nest quest done ");

            GameObject.Destroy(go);
            m_checkedDownload = true;

            CheckAskDownload();
        }

        Overlay.instance.ActivateLoadingIndicator(false, "CheckDownloadResoucesOfNest");
    }


    /// <summary>
    /// Same gathering as the event check, but over the weekly list. Null entries are skipped, and
    /// the chapter ID is parsed from a string before the lookup.
    /// </summary>
    IEnumerator CheckDownloadResoucesOfWeekly()
    {
        Overlay.instance.ActivateLoadingIndicator(true, "CheckDownloadResoucesOfWeekly");

        yield return new WaitForSeconds(0.5f);

        if (GameManager.IsUsingBundle())
        {
            m_requiredFiles.Clear();

            GameObject go = new GameObject("LoadingTool_Weekly", new System.Type[] { typeof(UILoadingTool) });
            UILoadingTool loading = go.GetComponent<UILoadingTool>();

            List<JsonWeeklyQuest> weeklyQuestList = GameManager.instance.playerData.weeklyQuestList;

            for (int i = 0; i < weeklyQuestList.Count; i++)
            {
                if (weeklyQuestList[i] == null) continue;

                var data = weeklyQuestList[i];
                int chapterId = int.Parse(data.ChapterId);
                QuestTable.ChapterData chapterData = TableManager.instance.GetTable<QuestTable>().GetweekChapterData(chapterId);

                if (chapterData == null)
                {
                    continue;
                }

                for (int j = 0; j < chapterData.questList.Count; ++j)
                {
                    QuestInfo qi = chapterData.questList[j];
                    if (qi.questType == default(QuestType))
                    {
                        continue;
                    }
                    int missionID = qi.missionID;
                    int monsterLevel = qi.monsterLevel;

                    GameUtility.GetAssetBundleListOfMission(missionID, monsterLevel, m_requiredFiles, loading);

                    if (j % MISSION_YIELD_RATE == 0)
                    {
                        yield return null;
                    }
                }
            }

            GLog.Debug.Log("check weekly quest done ");

            GameObject.Destroy(go);
            m_checkedDownload = true;

            CheckAskDownload();
        }

        Overlay.instance.ActivateLoadingIndicator(false, "CheckDownloadResoucesOfWeekly");
    }

    /// <summary>
    /// Gathers bundles for every mission in every group named by the dark-lair settings, not only
    /// the player's missions, and looks each one up at monster level 1. If the table is absent, the
    /// list stays empty, the check is still marked done, and CheckAskDownload finds nothing to
    /// fetch and saves the state.
    /// </summary>
    IEnumerator CheckDownloadResoucesOfDarkLair()
    {
        Overlay.instance.ActivateLoadingIndicator(true, "CheckDownloadResoucesOfDarkLair");

        yield return new WaitForSeconds(0.5f);

        if (GameManager.IsUsingBundle())
        {
            m_requiredFiles.Clear();

            DarkLairTable dlt = TableManager.instance.GetTable<DarkLairTable>();
            if (dlt != null)
            {
                GameObject go = new GameObject("LoadingTool_DarkLair", new System.Type[] { typeof(UILoadingTool) });
                UILoadingTool loading = go.GetComponent<UILoadingTool>();

                Dictionary<int, DarkLairSettingData>.Enumerator etor = dlt.GetDarkLairSettingEnumerator();
                while (etor.MoveNext())
                {
                    DarkLairSettingData setData = etor.Current.Value;

                    List<DarkLairMissionData> dlMissionList = dlt.GetDarkLairMissionListOfGroup(setData.m_DarkLairGroup);

                    for (int i = 0; i < dlMissionList.Count; ++i)
                    {
                        DarkLairMissionData dlMission = dlMissionList[i];

                        int dlMissionID = int.Parse(dlMission.m_DarkLairMissionID);

                        GameUtility.GetAssetBundleListOfMission(dlMissionID, 1, m_requiredFiles, loading);

                        // i restarts for each group, so a group of four missions yields at i = 0
                        // and i = 3.
                        if (i % MISSION_YIELD_RATE == 0)
                        {
                            yield return null;
                        }
                    }
                }

                GameObject.Destroy(go);
            }

            GLog.Debug.Log("check darklair done ");
            m_checkedDownload = true;

            CheckAskDownload();
        }

        Overlay.instance.ActivateLoadingIndicator(false, "CheckDownloadResoucesOfDarkLair");
    }

    void Update()
    {
        // Nothing
    }

    /// <summary>
    /// Stores the current app version code under the key, making ShouldCheckDownload return false
    /// for this content until that code rises. Single is excluded because all single checks share
    /// one key.
    /// </summary>
    void SaveState()
    {
        if (m_downloadType != BundleDownloadType.Single)
        {
            int curVersionCode = PlatformManager.Instance.GetAppVersionCode();
            PlayerPrefs.SetInt(m_saveStateKeyName, curVersionCode);
        }
    }

    /// <summary>
    /// Totals the sizes of uncached required bundles and collects their names. At
    /// WindowDownload.MB_SIZE (1,048,576 bytes) or more it asks; below that it saves the state
    /// silently. For example, three missing 400 KB bundles total 1,228,800 bytes and trigger the
    /// popup, while two do not. With a tutorial widget active it returns without saving, so a later
    /// check asks again.
    /// </summary>
    void CheckAskDownload()
    {
        if (GameManager.instance.IsTutorialWidgetActive())
        {
            return;
        }

        long totalDownSize = 0;

        m_downloadFiles.Clear();
        for (int i = 0; i < m_requiredFiles.Count; i++)
        {
            if (ABDownloader.Instance.IsBundleInCache(m_requiredFiles[i]) == false)
            {
                totalDownSize += ABDownloader.Instance.GetBundleSize(m_requiredFiles[i]);
                m_downloadFiles.Add(m_requiredFiles[i]);
            }
        }

        if (totalDownSize >= WindowDownload.MB_SIZE)
        {
            // Yes opens the window without starting the download; No saves the state so the
            // question is not repeated for this version.
            PopupManager.instance.ShowTwobuttonPopupLocalized("GameUI_Popup_WinDownload_Ask_Download", "GameUI_Common_Yes", OpenDownloadWindow, "GameUI_Common_No", DontOpenDownloadWindow);
            PopupManager.instance.RemoveOpenDelay();
        }
        else
        {
            SaveState();
        }
    }

    /// <summary>
    /// Returns true only when the device is online and at least MB_SIZE is missing. Before
    /// returning, it asks for a free-disk-space refresh whose callback opens the window with
    /// listener and presses Start, which runs the window's space check and confirmation popup. True
    /// tells the caller the window now owns the listener; false means the caller must run it.
    /// </summary>
    bool CheckAskDownload_Single(EventDelegate.Callback ConfirmDownload, EventDelegate.Callback RefuseDownload, System.Action listener)
    {
        if (GameManager.instance.IsTutorialWidgetActive())
        {
            return false;
        }

        bool ret = false;
        long totalDownSize = 0;

        m_downloadFiles.Clear();
        for (int i = 0; i < m_requiredFiles.Count; i++)
        {
            if (ABDownloader.Instance.IsBundleInCache(m_requiredFiles[i]) == false)
            {
                totalDownSize += ABDownloader.Instance.GetBundleSize(m_requiredFiles[i]);
                m_downloadFiles.Add(m_requiredFiles[i]);
            }
        }

        if (Application.internetReachability != NetworkReachability.NotReachable && totalDownSize >= WindowDownload.MB_SIZE)
        {
			// Runs only when UpdateFreeDiskSpace calls back. Its string argument is unused here,
			// because the window reads disk space itself in InitDownloadWindow.
			PlatformManager.DelegateGetString OpenWindow = (x)=>
			{
	            WindowDownload window = WindowManager.instance.GetWindow<WindowDownload>();
	            window.SetWindowActive(true);
	            window.InitDownloadWindow(m_saveStateKeyName, m_downloadFiles, listener);
	            window.OnClickButtonStart();
			};

            PlatformManager.Instance.UpdateFreeDiskSpace(OpenWindow);
            ret = true;
        }

        return ret;
    }

    /// <summary>
    /// Yes handler. It opens the window with the key and missing files but no listener, so the user
    /// must start the download; the window saves the key when it succeeds.
    /// </summary>
    void OpenDownloadWindow()
    {
        WindowDownload window = WindowManager.instance.GetWindow<WindowDownload>();
        window.SetWindowActive(true);
        window.InitDownloadWindow(m_saveStateKeyName, m_downloadFiles);
    }

    /// <summary>
    /// No handler. It records the version code so this content is not offered again until the app
    /// version code rises.
    /// </summary>
    void DontOpenDownloadWindow()
    {
        SaveState();
    }
}
