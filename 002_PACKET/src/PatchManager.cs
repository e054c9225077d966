/*
 * Gets the server setup at startup by one of two paths. The first is a version-info request
 * answered in OnRecvVersionInfo; the second is a JSON config file that GetCDNConfigFile downloads
 * and StartDownLoadConfig parses. Both paths fill the same fields with server addresses, URLs and
 * version numbers, choose a login server type from version checks, and report to
 * GameManager.OnGetCDNConfigFile. A local test file whose decrypted text matches a code makes that
 * report use server state Ok. Separate channel and relay status requests choose the chat start
 * channel and a relay server, and the getters expose the stored values.
 */
using System;
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class PatchManager : MonoBehaviour
{
    private delegate void DelegateLog(string logMsg);

    /// <summary>
    /// Appended to the root URL passed to GetCDNConfigFile to build the download address.
    /// </summary>
    const string CDN_CONFIG_FILE = "cdnconfig.json";
    const string CDNTEST_FILE_NAME = "cdn.test";
    public const string CDNTEST_CODE = "Let's play";
    public const string CDNTEST_PW = "00000";
    public const string CDNTEST_SALT = "99999";

    const string KEY_NOTICE_UPDATE = "notice_update";

    /// <summary>
    /// FindPatchURL replaces these placeholders in a patch URL with the platform name, the app
    /// version code and the minimum version.
    /// </summary>
    const string ARG_PLATFORM = "~PLATFORM~";
    const string ARG_VERSION = "~VERSION~";
    const string ARG_VERSION_MIN = "~VERSION_MIN~";

    static PatchManager _instance = null;

    /// <summary>
    /// Only LoadCDNTestFile sets this, and nothing here clears it, so after one match every later
    /// report uses server state Ok.
    /// </summary>
    bool m_bIgnoreServerStatus = false;
	/// <summary>
	/// Holds the password for the test file: the config's comment_a when present, otherwise
	/// CDNTEST_PW.
	/// </summary>
	string m_CDNTestPW = null;

    /// <summary>
    /// True once a config has been parsed or a version-info reply stored. GetCDNConfigFile clears
    /// it so the coroutine downloads again.
    /// </summary>
    bool bLoaded;
    int m_ServerState;
    string m_ServerMessage;
    string m_StoreURL;
    string m_NoticeURL;
    string m_FAQURL;
    string m_SiteURL;
    string m_PlayerURL;
    string m_AndroidURL;
    string m_IOSURL;
    int m_AppVersionMin;
    int m_AppVersionCurrent;
    int m_VersionReview = 0;
    string m_BasePatchURL;
    string m_GameServer;
    string m_ChatServer;
    string m_RelayServer;
    int m_RelayServerPort;
    ELogInServerType m_LogInServerType;

    List<RelayStatusData> m_RelayServerStatus = new List<RelayStatusData>();
	
    static DelegateLog Log = (logMsg) => { };

    /// <summary>
    /// Bytes: 3 * 1024 * 1024 * 1024 = 3,221,225,472, until the config's ab_size replaces it.
    /// </summary>
    long m_MaxAssetBundleCacheSize = 3L * 1024L * 1024L * 1024L;

    static uint m_ChatStartChannel = 1; // 게임서버 기준 1채널

    public static uint ChatStartChannel
    {
        get { return m_ChatStartChannel; }
    }
	
    public static PatchManager Instance
    {
        get
        {
            // If _instance hasn't been set yet, we grab it from the scene!
            // This will only happen the first time this reference is used.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType(typeof(PatchManager)) as PatchManager;
                
                // If it is still null, create a new instance
                if (_instance == null)
                {
                    GameObject obj = new GameObject("PatchManager");
                    // AddComponent runs Awake at once, so a newly created instance is also kept
                    // across scene loads.
                    _instance = obj.AddComponent<PatchManager>();
                }
            }

            return _instance;
        }
    }

    public PatchManager GetInstance()
    {
        return Instance;
    }

    public static void EnableLog()
    {
        // Log does nothing until this runs.
        Log = (logMsg) => { Debug.Log(logMsg); };
    }

    void Awake()
    {
        // Keeps this object and its loaded setup alive when scenes change.
        DontDestroyOnLoad(gameObject);
    }

	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    /// <summary>
    /// Reads the whole file as encrypted text, decrypts it with the password and CDNTEST_SALT, and
    /// compares the result with CDNTEST_CODE. A missing file, empty content or a mismatch leaves
    /// the flag as it was.
    /// </summary>
    void LoadCDNTestFile()
    {
        string cdntestPath = Application.persistentDataPath + "/" + CDNTEST_FILE_NAME;
        if (File.Exists(cdntestPath))
        {
            StreamReader sr = new StreamReader(cdntestPath);
            string sSalt = sr.ReadToEnd();
            sr.Close();

            if (string.IsNullOrEmpty(sSalt) == false)
            {
				// On the version-info path no config has supplied a password, so the constant is
				// used.
				if(string.IsNullOrEmpty(m_CDNTestPW))
				{
					m_CDNTestPW = CDNTEST_PW;
				}
                string sCDNTest = CipherHelper.DecryptAES(sSalt, m_CDNTestPW, CDNTEST_SALT, true);
                if (sCDNTest == CDNTEST_CODE)
                {
                    m_bIgnoreServerStatus = true;
                }
            }
        }
    }


    public void SendVersionInfo(string cdnhost, string server)
    {
        MetaNetworkManager.SendVersionInfo(cdnhost, server, OnRecvVersionInfo);
    }

    /// <summary>
    /// Takes the revision whose version equals the app's version code, falls back to the first
    /// entry, and starts from an empty string when the list is empty. It then fills the
    /// placeholders and can store the text before the first placeholder as the base patch URL.
    /// </summary>
    public string FindPatchURL(List<PktVersionInfo.JsonPatchURL> list, int versionMin, bool bSaveBasePatchURL)
    {
        int Version = PlatformManager.Instance.GetAppVersionCode();

        string Url = list.Count <= 0 ? string.Empty : list[0].revision;
        for(int i=0; i<list.Count; ++i)
        {
            if (list[i].version == Version)
            {
                Url = list[i].revision;
                break;
            }
        }

        int MinIndexOf = 10000;
        string[] IndexOfTexts = { ARG_PLATFORM, ARG_VERSION, ARG_VERSION_MIN };

		bool isPlatformCheck = false;

        for(int i=0; i<IndexOfTexts.Length; ++i)
        {
            string IndexOfText = IndexOfTexts[i];
            int IndexOf = Url.IndexOf(IndexOfText);

            MinIndexOf = IndexOf >= 0 && IndexOf < MinIndexOf ? IndexOf : MinIndexOf;

            if (IndexOf >= 0)
            {
                string TargetText = string.Empty;

                switch (IndexOfText)
                {
                    case ARG_PLATFORM: TargetText = ABUtil.GetPlatformName();
                        isPlatformCheck = true;
                        break;
                    case ARG_VERSION: TargetText = Version.ToString();
                        break;
                    case ARG_VERSION_MIN: TargetText = versionMin.ToString();
                        break;
                }

                Url = Url.Replace(IndexOfText, TargetText);
            }
        }
        if (bSaveBasePatchURL)
        {
            if (MinIndexOf < 10000)
                this.m_BasePatchURL = Url.Substring(0, MinIndexOf);
            else
                this.m_BasePatchURL = Url;
        }
        // Without a platform placeholder, the platform name and "/" go onto the returned URL only,
        // not the stored base. An empty list therefore returns just the platform name and "/".
        if (!isPlatformCheck)
        {
            Url = Url + ABUtil.GetPlatformName() + "/";
        }

        return Url;
    }

    void OnRecvVersionInfo(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        PktVersionInfo pkt = (PktVersionInfo)req;

        if (pkt.IsError() == false)
        {
            bLoaded = true;

            string PatchURL = FindPatchURL(pkt.response.patch_url, pkt.response.version_min, true);
            
            m_GameServer = pkt.response.game_server;
            m_ChatServer = pkt.response.chat_server;
            ChatManager.instance.SetServerAddress(m_ChatServer);
            m_AppVersionMin = pkt.response.version_min;
            m_AppVersionCurrent = pkt.response.version_current;
            m_VersionReview = pkt.response.version_review;
            m_ServerState = pkt.response.server_state;
            m_ServerMessage = pkt.response.service_message;
            m_NoticeURL = pkt.response.notice_url;
            m_FAQURL = pkt.response.faq_url;
            m_SiteURL = pkt.response.site_url;
            m_PlayerURL = pkt.response.player_url;
            m_AndroidURL = pkt.response.android_store_url;
            m_IOSURL = pkt.response.apple_store_url;

            m_LogInServerType = GameManager.instance.cdnSetting.GetLoginServerType();

            int AppVersion = PlatformManager.Instance.GetAppVersionCode();

            // For the review build this asks again with server "review_setup" and stops. The new
            // reply comes back into this method and reports from there.
            if (m_VersionReview > 0 && m_VersionReview == AppVersion)
            {
                SendVersionInfo(GameManager.instance.buildSettings.baseHost, "review_setup");
                return;
            }
            else
            {
                // Below the minimum gives NeedUpdate. NoticeUpdate is set only when the current
                // version is newer than the one stored under KEY_NOTICE_UPDATE, whose default is
                // the app's own version. Example: app 100, current 102, nothing stored: 102 > 100
                // gives NoticeUpdate and stores 102. On the next launch 102 > 102 fails, so the
                // cdnSetting type stays.
                if (m_AppVersionMin > AppVersion)
                {
                    m_LogInServerType = ELogInServerType.NeedUpdate;
                }
                else if (m_AppVersionCurrent > AppVersion)
                {
                    bool noticeUpdate = false;
                    if (m_AppVersionCurrent > PlayerPrefs.GetInt(KEY_NOTICE_UPDATE, AppVersion))
                    {
                        noticeUpdate = true;
                    }

                    if (noticeUpdate)
                    {
                        m_LogInServerType = ELogInServerType.NoticeUpdate;
                        PlayerPrefs.SetInt(KEY_NOTICE_UPDATE, m_AppVersionCurrent);
                    }
                }
            }

            LoadCDNTestFile();

            // This path passes the full URL from FindPatchURL as the patch URL, not the base plus
            // the platform.
            GameManager.instance.OnGetCDNConfigFile(m_bIgnoreServerStatus ? (int)EServerState.Ok : m_ServerState, m_ServerMessage, PatchURL,
                m_AppVersionMin, m_LogInServerType, true);

            ApiClient.instance.SetIndexHost(m_GameServer);
        }
        else
        {
            // Retries through GameManager while its versionInfoTryCount is below 2, then reports
            // Cdn_error with an empty patch URL.
            if (GameManager.instance.versionInfoTryCount < 2)
            {
                GameManager.instance.SendVersionInfo();
            }
			else
			{
                GameManager.instance.OnGetCDNConfigFile((int)EServerState.Cdn_error, "error", string.Empty, 0, ELogInServerType.None, true);
			}
        }
    }

    public void GetCDNConfigFile(string rootURL)
    {
        bLoaded = false;

        string CDNConfigPath = rootURL + CDN_CONFIG_FILE;

        // StartCoroutine runs the coroutine up to its first yield before returning, so the
        // indicator turns on after the download has started.
        StartCoroutine(LoadCDNConfigFile(CDNConfigPath));

        Overlay.instance.ActivateLoadingIndicator(true, "GetCDNConfigFile");
    }

    public IEnumerator LoadCDNConfigFile(string CDNConfigPath)
    {
        // With no network, or when bLoaded is already true, nothing is downloaded. The stored
        // values are reported if loaded; otherwise Cdn_error is reported.
        if (bLoaded == false && Application.internetReachability != NetworkReachability.NotReachable) // 통신이 안될때는 호출하지 않도록
        {
			Log("config: " + CDNConfigPath);
			WWW www = new WWW(CDNConfigPath);
            float startT = RealTime.time;
            bool isTimeOut = false;

			while (true)
			{
                // Polls every 0.1 s and stops at whichever comes first: done, error, or 15 seconds
                // of RealTime.
                if ((RealTime.time - startT) > 15f)
                {
                    isTimeOut = true;
                }

				if (www.isDone || www.error != null || isTimeOut)
				{
					break;
				}
				
				yield return new WaitForSeconds(0.1f);
			}

            // Waits for StartDownLoadConfig to finish so bLoaded reflects the parse before it is
            // checked.
            yield return StartDownLoadConfig(www,isTimeOut);
        }

        //성공 유무에 상관없이 (실패하면 OnGetCDNConfigFile 여기서 자동으로 넘어감.) 한번만 체크 되도록.
        if (bLoaded == true)
        {
            LoadCDNTestFile();

            // Here the patch URL is the base URL plus the platform name and "/".
            string ResultPatchURL = m_BasePatchURL + ABUtil.GetPlatformName() + "/";
            GameManager.instance.OnGetCDNConfigFile(m_bIgnoreServerStatus ? (int)EServerState.Ok : m_ServerState, m_ServerMessage, ResultPatchURL, m_AppVersionMin, m_LogInServerType, true);
        }
		else
		{
			GameManager.instance.OnGetCDNConfigFile((int)EServerState.Cdn_error, "error", string.Empty, 0, ELogInServerType.None, true);
		}
    }

    void LoadServerSetup(JSONNode json)
    {
        // Copies one setup's addresses and URLs; the relay port is not set here.
        m_BasePatchURL = (string)json["patch_url"];
        m_GameServer = (string)json["game_server"];
        m_ChatServer = (string)json["chat_server"];
        m_RelayServer = (string)json["relay_server"];
        m_NoticeURL = (string)json["notice_url"];
        m_FAQURL = (string)json["faq_url"];
        m_SiteURL = (string)json["site_url"];
        m_PlayerURL = (string)json["player_url"];
        m_AndroidURL = (string)json["android_store_url"];
        m_IOSURL = (string)json["apple_store_url"];
        // server_state is read as a string and passed to int.Parse, so a missing or non-numeric
        // value throws.
        m_ServerState = int.Parse((string)json["server_state"]);
    }

    void LoadVersionConfig(JSONNode json)
    {
        m_AppVersionMin = json["version_min"].AsInt;
        m_AppVersionCurrent = json["version_current"].AsInt;
        m_VersionReview = json["version_review"].AsInt;
    }

    void LoadAssetBundleConfig(JSONNode json)
    {
        // Parsed with long.Parse, so a non-numeric value throws. An empty or missing value keeps
        // the default, and GameManager is not told.
        string AssetBundleCacheSize = (string)json["ab_size"];

        if (string.IsNullOrEmpty(AssetBundleCacheSize) == false)
        {
            m_MaxAssetBundleCacheSize = long.Parse(AssetBundleCacheSize);

            GameManager.instance.SetMaxAssetBundleCacheSize(m_MaxAssetBundleCacheSize);
        }
    }

    public IEnumerator StartDownLoadConfig(WWW www, bool isTimeOut)
    {
		// A timeout or an error only logs, leaving bLoaded false so the caller reports Cdn_error.
		// Only a successful parse sets bLoaded.
		if (isTimeOut)
		{
			Log("WWW Error!!! - TimeOut, url = " + www.url);
        }
		else if (www.error != null)
        {
			Log(string.Format("WWW Error!!! url = {0}, error = {1}", www.url, www.error));
			yield break;
        }
        else
        {
            JSONNode json = JSONNode.Parse(www.text);

            m_ServerMessage = (string)json["server_message"];
            m_CDNTestPW = (string)json["comment_a"];
            if(string.IsNullOrEmpty(m_CDNTestPW))
            {
				m_CDNTestPW = CDNTEST_PW;
            }

            //Asset Bundle 설정관련 패치 및 적용
            LoadAssetBundleConfig(json);

            // The store URL is chosen by store type. Any other store type also skips the whole
            // version and server block, so the login type keeps its earlier value.
            PlatformManager.EStoreType storeType = PlatformManager.Instance.GetStoreType();

            if (storeType == PlatformManager.EStoreType.STORE_GOOGLE)
            {
                m_StoreURL = (string)json["android_store_url"];
            }
            else if (storeType == PlatformManager.EStoreType.STORE_APPLE)
            {
                m_StoreURL = (string)json["apple_store_url"];
            }

            int AppVersion = PlatformManager.Instance.GetAppVersionCode();

            Log("storeType : " + storeType + ", AppVersion : " + AppVersion + ", m_VersionReview : " + m_VersionReview);

            if (storeType == PlatformManager.EStoreType.STORE_GOOGLE || storeType == PlatformManager.EStoreType.STORE_APPLE)
            {
                // The live setup's versions decide review and update; a forced server reads its own setup's below.
                LoadVersionConfig(json["jpnreal_setup"]);
                // Each forced selection sets its login type and replaces both version numbers and
                // servers with its own setup. The checks run in order, and the first match wins.
                if (GameManager.instance.cdnSetting.CDNConfigServerSelection == CDNConfigServerType.Force_QA)
                {
                    m_LogInServerType = ELogInServerType.QA;

                    JSONNode jsonSetup = json["qb_setup"];
                    LoadVersionConfig(jsonSetup);
                    LoadServerSetup(jsonSetup);
                }
                else if (GameManager.instance.cdnSetting.CDNConfigServerSelection == CDNConfigServerType.Force_DEV)
                {
                    m_LogInServerType = ELogInServerType.DEV;

                    JSONNode jsonSetup = json["dev_setup"];
                    LoadVersionConfig(jsonSetup);
                    LoadServerSetup(jsonSetup);
                }
                else if (GameManager.instance.cdnSetting.CDNConfigServerSelection == CDNConfigServerType.Force_TB)
                {
                    m_LogInServerType = ELogInServerType.TB;

                    JSONNode jsonSetup = json["tb_setup"];
                    LoadVersionConfig(jsonSetup);
                    LoadServerSetup(jsonSetup);
                }
				else if (GameManager.instance.cdnSetting.CDNConfigServerSelection == CDNConfigServerType.Force_QB)
				{
					m_LogInServerType = ELogInServerType.QB;
					
					JSONNode jsonSetup = json["qb_setup"];
					LoadVersionConfig(jsonSetup);
					LoadServerSetup(jsonSetup);
				}
                else if (GameManager.instance.cdnSetting.CDNConfigServerSelection == CDNConfigServerType.Force_REALTEST)
				{
					m_LogInServerType = ELogInServerType.REALTEST;
					
					JSONNode jsonSetup = json["rt_setup"];
					LoadVersionConfig(jsonSetup);
					LoadServerSetup(jsonSetup);
				}
                else if (GameManager.instance.cdnSetting.CDNConfigServerSelection == CDNConfigServerType.Force_MASTER)
                {
                    m_LogInServerType = ELogInServerType.MASTER;

                    JSONNode jsonSetup = json["master_setup"];
                    LoadVersionConfig(jsonSetup);
                    LoadServerSetup(jsonSetup);
                }
                else if (m_VersionReview > 0 && m_VersionReview == AppVersion)
                {
                    m_LogInServerType = ELogInServerType.Review;

                    JSONNode jsonSetup = json["review_setup"];
                    LoadServerSetup(jsonSetup);
                }
                else if (m_AppVersionMin <= AppVersion)
                {
                    m_LogInServerType = ELogInServerType.JPNREAL;

                    JSONNode jsonSetup = json["jpnreal_setup"];
                    LoadServerSetup(jsonSetup);
                }

                // Runs after every branch, so an app below the minimum of whichever setup was read
                // ends as NeedUpdate, even under a forced selection.
                if (m_AppVersionMin > AppVersion)
                {
                    m_LogInServerType = ELogInServerType.NeedUpdate;
                }
            }

            // Also reached when the store type skipped the version block, so any parsed config
            // counts as loaded.
            bLoaded = true;

            Log(string.Format("OnGetCDNConfigFile - use:{0}, text:{1}, version:{2}, versionMin:{3}, versionReview:{4}, loginServer:{5}", m_ServerState, m_ServerMessage, AppVersion, m_AppVersionMin, m_VersionReview, m_LogInServerType));
        }
        yield break;
    }

    public ELogInServerType GetLogInServerType()
    {
        return m_LogInServerType;
    }

    public string GetNoticeURL()
    {
        return m_NoticeURL;
    }

    public string GetFAQURL()
    {
        return m_FAQURL;
    }

    public string GetSiteURL()
    {
        return m_SiteURL;
    }

    public string GetPlayerURL()
    {
        return m_PlayerURL;
    }

    public string GetAndroidMarketURL()
    {
        return m_AndroidURL;
    }

    public string GetIOSMarketURL()
    {
        return m_IOSURL;
    }

    public string GetBasePatchURL()
    {
        return m_BasePatchURL;
    }

    public string GetGameServerURL()
    {
        return m_GameServer;
    }

    public string ChatServerIP()
    {
        return m_ChatServer;
    }

    public uint ChatServerStartChannel()
    {
        return m_ChatStartChannel;
    }

    public string RelayGameServerIP()
    {
        return m_RelayServer;
    }

    public int RelayGameServerPort()
    {
        return m_RelayServerPort;
    }

    public List<RelayStatusData> RelayServerStatus()
    {
        return m_RelayServerStatus;
    }

    public string GetStoreURL()
    {
        return m_StoreURL;
    }

    public string GetServerMessage()
    {
        return m_ServerMessage;
    }

    public int GetAppMinVersion()
    {
        return m_AppVersionMin;
    }

    public void RefreshChannelStatus()
    {
        MetaNetworkManager.SendChannelStatus(OnRecvChannelStatus);
    }

    public void RefreshRelayStatus()
    {
        MetaNetworkManager.SendRelayStatus(OnRecvRelayStatus);
    }

    void OnRecvChannelStatus(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        PktChannelStatus pkt = (PktChannelStatus)req;

        if (pkt.IsError() == false)
        {
            if (pkt.response.success == true)
            {
                List<int> ChannelStatus = pkt.response.ChannelStatus.CHANNEL_USER_COUNT;

                int MinUserCount = int.MaxValue;
                int ChannelIndex = 0;

                // Index 0 is skipped, so channels count from 1. A channel is kept only when it
                // beats the lowest count so far, and the loop stops once that count is under
                // ChannelUserMax. Example: counts [0, 300, 120, 50] with max 100: 300 is kept,
                // then 120, then 50 (under 100), which stops the loop and gives channel 3.
                for (int i = 0; i < ChannelStatus.Count; ++i)
                {
					if( i == 0)
						continue;

                    if (ChannelStatus[i] < MinUserCount)
                    {
                        MinUserCount = ChannelStatus[i];
                        ChannelIndex = i;

                        if (MinUserCount < pkt.response.ChannelUserMax)
                            break;
                    }
                }

                // When no channel was picked (zero or one entries), the start channel becomes the
                // entry count, 0 or 1.
                if (0 < ChannelIndex)
                {
                    m_ChatStartChannel = (uint)ChannelIndex;
                }
                else
                {
                    m_ChatStartChannel = (uint)ChannelStatus.Count;
                }
            }
        }
    }

    void OnRecvRelayStatus(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        PktRelayStatus pkt = (PktRelayStatus)req;

        // Starts as Failed and becomes Success only after a server is chosen; an empty list
        // returns early, still Failed.
        SimulationManager.instance.relayClient.receiveRelayStatus = RelayClient.ReceiveRelayStatus.Failed;

        if (pkt.IsError() == false)
        {
            if (pkt.response.success == true)
            {
                m_RelayServerStatus.Clear();
                for (int i = 0; i < pkt.response.RelayStatus.Count; ++i)
                {
                    m_RelayServerStatus.Add(pkt.response.RelayStatus[i]);
                }

                RelayStatusData minUserIDStatus = new RelayStatusData();
                // Among entries within NESTCHANNEL_DISTRIBUTE_COUNT, the one with the most
                // channels wins, so servers fill up before new ones are used. Example: limit 10
                // with counts 4, 9 and 12: 12 is skipped and 9 beats 4.
                for (int i = 0; i < m_RelayServerStatus.Count; ++i)
                {
                    if (m_RelayServerStatus[i].CHANNEL_COUNT > GameManager.instance.gameSetupTable.NESTCHANNEL_DISTRIBUTE_COUNT)
                        continue;

                    if (m_RelayServerStatus[i].CHANNEL_COUNT > minUserIDStatus.CHANNEL_COUNT)
                    {
                        minUserIDStatus = m_RelayServerStatus[i];
                    }
                }

                if (!string.IsNullOrEmpty(minUserIDStatus.IP))
                {
                    m_RelayServer = minUserIDStatus.IP;
                    m_RelayServerPort = minUserIDStatus.PORT;
                }
                else
                {
                    // If no entry fits the limit, the one with the fewest channels is taken. If
                    // that has no IP, the first entry is used.
                    minUserIDStatus.CHANNEL_COUNT = int.MaxValue;
                    for(int i =0; i < m_RelayServerStatus.Count; i++)
                    {
                        if(m_RelayServerStatus[i].CHANNEL_COUNT < minUserIDStatus.CHANNEL_COUNT)
                        {
                            minUserIDStatus = m_RelayServerStatus[i];
                        }
                    }
                    if (!string.IsNullOrEmpty(minUserIDStatus.IP))
                    {
                        m_RelayServer = minUserIDStatus.IP;
                        m_RelayServerPort = minUserIDStatus.PORT;
                    }
                    else if (m_RelayServerStatus.Count > 0)
                    {
                        m_RelayServer = m_RelayServerStatus[0].IP;
                        m_RelayServerPort = m_RelayServerStatus[0].PORT;
                    }
                    else { return; }
                }
                SimulationManager.instance.relayClient.receiveRelayStatus = RelayClient.ReceiveRelayStatus.Success;
            }
        }
        else
        {
            SimulationManager.instance.relayClient.receiveRelayStatus = RelayClient.ReceiveRelayStatus.Failed;
        }
    }

    /// <summary>
    /// Matches a relay entry by ID. On no match the refs stay unchanged and the method returns
    /// false.
    /// </summary>
    public bool GetRelayServerInfo(int channel, ref string serverIP, ref int serverPort)
    {
        for (int i = 0; i < m_RelayServerStatus.Count; ++i)
        {
            if (m_RelayServerStatus[i].ID == channel)
            {
                serverIP = m_RelayServerStatus[i].IP;
                serverPort = m_RelayServerStatus[i].PORT;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the entry with the fewest users, keeping the first on ties. An empty list returns a
    /// fresh instance whose USER_COUNT is int.MaxValue.
    /// </summary>
    public RelayStatusData GetMinUserRelayServerInfo()
    {
        RelayStatusData minUserIDStatus = new RelayStatusData();
        minUserIDStatus.USER_COUNT = int.MaxValue;
        for (int i = 0; i < m_RelayServerStatus.Count; ++i)
        {
            if (m_RelayServerStatus[i].USER_COUNT < minUserIDStatus.USER_COUNT)
            {
                minUserIDStatus = m_RelayServerStatus[i];
            }
        }
        return minUserIDStatus;
    }

    /// <summary>
    /// NeedUpdate and NoticeUpdate replace the server type when the version checks require it; the
    /// other values name the setup whose servers were loaded.
    /// </summary>
    public enum ELogInServerType
    {
        None = 0,
        NeedUpdate = 1,
        NoticeUpdate = 2,
        JPNREAL = 3,
        Review = 4,
        QA = 5,
        DEV = 6,
        TB = 7,
        QB = 8,
        REALTEST = 9,
        MASTER = 10,
    };
}
