using System;
using System.Collections;
using System.IO;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Bridge to the device: app info, auth and store type, device and account ids, keys, memory and
/// disk figures, photo album and permissions. Native calls go through the Java bridge object
/// (AndroidDummyJavaClass off-device), whose answers come back through the On* methods.
/// Ids made on this machine are kept in PlayerPrefs.
/// </summary>
public class PlatformManager : MonoBehaviour
{
    public enum EAuthType
    {
        AUTH_DEVICE_ID = 0,
        AUTH_GALNOVO = 1,
    }

    public enum EStoreType
    {
        STORE_GOOGLE = 0,
        STORE_APPLE = 1,
        STORE_ONESTORE = 2,
    }

    public delegate void DelegateGetMemory(long memory);
    public delegate void DelegateGetString(string value);

    // Debug switch read by GameManager ("1" no rotation manager, "2" rotation unlocked).
    public static string debugString = string.Empty;

    // PlayerPrefs keys; TitleModeController.ClearPrevPlayerPref keeps these across a logout.
    private const string KEY_DEVICE_ACCOUNT_ID = "ApplicationAKey";
    private const string KEY_SECRET_KEY = "ApplicationSKey";
    private const string KEY_MOBILE_TOKEN = "MobileToken";
    private const string KEY_IDFV = "DeviceVendorID";

    private static PlatformManager _instance = null;

    public static PlatformManager Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("PlatformManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<PlatformManager>();
            }
            return _instance;
        }
    }

    public bool closeValtevik = false;
    public bool gotGooglePlayKey = false;

    private AndroidDummyJavaClass _bridge = new AndroidDummyJavaClass();
    private bool _appInfoLoaded = false;
    private bool _serviceClosed = false;
    private EStoreType _storeType = EStoreType.STORE_GOOGLE;
    private EAuthType _authType = EAuthType.AUTH_GALNOVO;
    private int _appVersionCode = 1;
    private string _appVersionName = "1.0";
    private string _googlePlayKey = string.Empty;
    private string _accessToken = string.Empty;
    private string _photoAlbumPath = string.Empty;
    private long _freeDiskSpace = 0;
    private int _memoryWarningCount = 0;
    private string _clipboard = string.Empty;

    private DelegateGetMemory _freeMemoryListener;
    private DelegateGetMemory _usedMemoryListener;
    private DelegateGetString _photoAlbumListener;
    private DelegateGetString _writeStorageListener;
    private DelegateGetString _freeDiskSpaceListener;

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this);
            return;
        }
        _instance = this;
        LoadAppInfo();
    }

    public PlatformManager GetInstance()
    {
        return this;
    }

    #region app info

    private void LoadAppInfo()
    {
        if (_appInfoLoaded)
        {
            return;
        }
        _appInfoLoaded = true;

        try
        {
            _bridge.Call("getAppInfo");
        }
        catch (Exception e)
        {
            // No app info beside the data folder: the defaults stay.
            GLog.Debug.LogWarning("PlatformManager: no app info (" + e.Message + ")");
        }

        if (string.IsNullOrEmpty(_appVersionName))
        {
            _appVersionName = Application.version;
        }
        gotGooglePlayKey = true;
    }

    /// <summary>
    /// App info from the native side as JSON: store, auth, versionname, versioncode, close.
    /// </summary>
    public void OnGetAppInfo(string json)
    {
        JSONNode info = JSONNode.Parse(json);
        if (info == null)
        {
            return;
        }

        string store = info["store"].Value;
        if (store == "apple")
        {
            _storeType = EStoreType.STORE_APPLE;
        }
        else if (store == "onestore")
        {
            _storeType = EStoreType.STORE_ONESTORE;
        }
        else
        {
            _storeType = EStoreType.STORE_GOOGLE;
        }

        _authType = info["auth"].Value == "galnovo" ? EAuthType.AUTH_GALNOVO : EAuthType.AUTH_DEVICE_ID;

        int versionCode;
        if (int.TryParse(info["versioncode"].Value, out versionCode) && versionCode > 0)
        {
            _appVersionCode = versionCode;
        }
        if (!string.IsNullOrEmpty(info["versionname"].Value))
        {
            _appVersionName = info["versionname"].Value;
        }
        _serviceClosed = info["close"].Value == "true";
        if (!string.IsNullOrEmpty(info["googlekey"].Value))
        {
            _googlePlayKey = info["googlekey"].Value;
        }
    }

    public void ShowDebugLog(string message)
    {
        GLog.Debug.Log("PlatformManager: store=" + _storeType + " auth=" + _authType + " version=" + _appVersionName + "(" + _appVersionCode + ") " + message);
    }

    public int GetAppVersionCode()
    {
        LoadAppInfo();
        return _appVersionCode;
    }

    public string GetAppVersionName()
    {
        LoadAppInfo();
        return _appVersionName;
    }

    public EAuthType GetAuthType()
    {
        LoadAppInfo();
        return _authType;
    }

    public EStoreType GetStoreType()
    {
        LoadAppInfo();
        return _storeType;
    }

    public string GetGooglePlayPublicKey()
    {
        return _googlePlayKey;
    }

    public string GetOSVersion()
    {
        Version v = Environment.OSVersion.Version;
        return v.Major + "." + v.Minor;
    }

    /// <summary>
    /// End of service: set when the app info says the service is closed ("close"). Then no
    /// server login is made and the closing popup is shown.
    /// </summary>
    public void CheckCloseValtevik()
    {
        LoadAppInfo();
        closeValtevik = _serviceClosed;
    }

    #endregion

    #region ids and keys

    /// <summary>
    /// The device account id from gauth registration; empty until the first registration.
    /// </summary>
    public string GetDeviceAccountID()
    {
        return PlayerPrefs.GetString(KEY_DEVICE_ACCOUNT_ID, string.Empty);
    }

    public void SetDeviceAccountID(string deviceAccountId)
    {
        PlayerPrefs.SetString(KEY_DEVICE_ACCOUNT_ID, deviceAccountId ?? string.Empty);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The app secret key sent with gauth calls. Made once on this machine and then kept.
    /// </summary>
    public string GetSecretKey()
    {
        string key = PlayerPrefs.GetString(KEY_SECRET_KEY, string.Empty);
        if (string.IsNullOrEmpty(key))
        {
            RequestToGetSKey(false);
            key = PlayerPrefs.GetString(KEY_SECRET_KEY, string.Empty);
        }
        return key;
    }

    public void SetSecretKey(string secretKey)
    {
        PlayerPrefs.SetString(KEY_SECRET_KEY, secretKey ?? string.Empty);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Asks the native side for a new secret key; with renew the old one is dropped first.
    /// </summary>
    public void RequestToGetSKey(bool renew)
    {
        if (renew)
        {
            PlayerPrefs.DeleteKey(KEY_SECRET_KEY);
        }
        _bridge.Call("getSKey");
    }

    public void OnGetSKey(string sKey)
    {
        SetSecretKey(sKey);
    }

    public string GetAccessToken()
    {
        return _accessToken;
    }

    public void SetAccessToken(string accessToken)
    {
        _accessToken = accessToken ?? string.Empty;
    }

    /// <summary>
    /// Vendor id of this install, made here once and kept.
    /// </summary>
    public string GetIDFV()
    {
        string idfv = PlayerPrefs.GetString(KEY_IDFV, string.Empty);
        if (string.IsNullOrEmpty(idfv))
        {
            idfv = Guid.NewGuid().ToString("N").ToUpperInvariant();
            PlayerPrefs.SetString(KEY_IDFV, idfv);
            PlayerPrefs.Save();
        }
        return idfv;
    }

    /// <summary>
    /// Advertising id: ad tracking is limited here, which the platforms report as all zeros.
    /// </summary>
    public string GetIDFA()
    {
        return "00000000-0000-0000-0000-000000000000";
    }

    /// <summary>
    /// Makes sure the vendor id exists before the first gauth call.
    /// </summary>
    public void RequestToGetUUID()
    {
        GetIDFV();
    }

    public string GetMobileDeviceToken()
    {
        return PlayerPrefs.GetString(KEY_MOBILE_TOKEN, string.Empty);
    }

    /// <summary>
    /// Waits until the device token is known. Without a push service the token is made here.
    /// </summary>
    public IEnumerator WaitUntilMobilDeviceToken()
    {
        if (string.IsNullOrEmpty(GetMobileDeviceToken()))
        {
            PlayerPrefs.SetString(KEY_MOBILE_TOKEN, GetIDFV());
            PlayerPrefs.Save();
        }
        while (string.IsNullOrEmpty(GetMobileDeviceToken()))
        {
            yield return null;
        }
    }

    #endregion

    #region memory and disk

    private static long TotalMemoryBytes()
    {
        return GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
    }

    /// <summary>
    /// 0 for under 2 GB of memory, 1 for under 3 GB, 2 above.
    /// </summary>
    public int GetTotalMemoryLevel()
    {
        long total = TotalMemoryBytes();
        const long GB = 1024L * 1024L * 1024L;
        if (total < 2 * GB)
        {
            return 0;
        }
        if (total < 3 * GB)
        {
            return 1;
        }
        return 2;
    }

    /// <summary>
    /// How many low-memory warnings came since the last reset.
    /// </summary>
    public int GetLowMemoryLevel()
    {
        return _memoryWarningCount;
    }

    public void ResetMemoryWarningCount()
    {
        _memoryWarningCount = 0;
    }

    void OnApplicationLowMemory()
    {
        ++_memoryWarningCount;
    }

    public void GetFreeMemory(DelegateGetMemory listener)
    {
        _freeMemoryListener = listener;
        long free = TotalMemoryBytes() - System.Diagnostics.Process.GetCurrentProcess().WorkingSet64;
        OnGetFreeMemory(Math.Max(0L, free).ToString());
    }

    public void OnGetFreeMemory(string value)
    {
        DelegateGetMemory listener = _freeMemoryListener;
        _freeMemoryListener = null;
        if (listener != null)
        {
            listener(long.Parse(value));
        }
    }

    public void GetUsedMemory(DelegateGetMemory listener)
    {
        _usedMemoryListener = listener;
        OnGetUsedMemory(System.Diagnostics.Process.GetCurrentProcess().WorkingSet64.ToString());
    }

    public void OnGetUsedMemory(string value)
    {
        DelegateGetMemory listener = _usedMemoryListener;
        _usedMemoryListener = null;
        if (listener != null)
        {
            listener(long.Parse(value));
        }
    }

    /// <summary>
    /// Free bytes on the disk holding the save folder, as last measured.
    /// </summary>
    public long GetFreeDiskSpace()
    {
        if (_freeDiskSpace <= 0)
        {
            _freeDiskSpace = MeasureFreeDiskSpace();
        }
        return _freeDiskSpace;
    }

    private static long MeasureFreeDiskSpace()
    {
        try
        {
            string path = Path.GetFullPath(string.IsNullOrEmpty(Application.persistentDataPath) ? "." : Application.persistentDataPath);
            return new DriveInfo(Path.GetPathRoot(path)).AvailableFreeSpace;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// Measures the free disk space again and hands it (as text) to the listener.
    /// </summary>
    public void UpdateFreeDiskSpace(DelegateGetString listener)
    {
        _freeDiskSpaceListener = listener;
        _freeDiskSpace = MeasureFreeDiskSpace();
        OnUpdateFreeDiskSpace(_freeDiskSpace.ToString());
    }

    public void OnUpdateFreeDiskSpace(string value)
    {
        long.TryParse(value, out _freeDiskSpace);
        DelegateGetString listener = _freeDiskSpaceListener;
        _freeDiskSpaceListener = null;
        if (listener != null)
        {
            listener(value);
        }
    }

    #endregion

    #region album and permissions

    public void CheckStoragePermission(DelegateGetString listener, bool requestPermission)
    {
        _writeStorageListener = listener;
        _bridge.Call("getStoragePermissionCheck", requestPermission ? 1 : 0);
    }

    public void CheckAlbumWritePemission(DelegateGetString listener)
    {
        _writeStorageListener = listener;
        OnGetWriteStorage("true");
    }

    public void OnGetWriteStorage(string value)
    {
        DelegateGetString listener = _writeStorageListener;
        _writeStorageListener = null;
        if (listener != null)
        {
            listener(value);
        }
    }

    public void GetPhotoAlbumPath(DelegateGetString listener)
    {
        _photoAlbumListener = listener;
        _bridge.Call("getPhotoAlbumPath");
    }

    public void OnGetPhotoAlbumPath(string path)
    {
        _photoAlbumPath = path;
        DelegateGetString listener = _photoAlbumListener;
        _photoAlbumListener = null;
        if (listener != null)
        {
            listener(path);
        }
    }

    /// <summary>
    /// Copies the image into the album folder (the save folder's "Album"); answers "done" or
    /// "failed".
    /// </summary>
    public void SaveToPhotoAlbum(string filePath, DelegateGetString listener)
    {
        string result = "failed";
        try
        {
            string album = Path.Combine(Application.persistentDataPath, "Album");
            Directory.CreateDirectory(album);
            File.Copy(filePath, Path.Combine(album, Path.GetFileName(filePath)), true);
            result = "done";
        }
        catch (Exception e)
        {
            GLog.Debug.LogWarning("SaveToPhotoAlbum: " + e.Message);
        }
        if (listener != null)
        {
            listener(result);
        }
    }

    public void RefreshPhotoAlbum(string filePath)
    {
        GLog.Debug.Log("PhotoAlbum: " + filePath);
    }

    #endregion

    #region device actions

    /// <summary>
    /// Asks the player to confirm a download over the network; yes lets the title download go on,
    /// no quits.
    /// </summary>
    public void ConfirmDownload(long downloadSize)
    {
        string msg = string.Format("{0:0.0} MB", downloadSize / (1024.0 * 1024.0));
        PopupManager.instance.ShowTwobuttonPopup(msg, "OK",
            delegate () { TitleModeController.canProceedDownload = true; },
            "Cancel",
            delegate () { QuitGame(); });
    }

    /// <summary>
    /// The clipboard of this player: the last text copied.
    /// </summary>
    public void CopyToClipboard(string text)
    {
        _clipboard = text ?? string.Empty;
        GLog.Debug.Log("Copied to clipboard: " + _clipboard);
    }

    /// <summary>
    /// Web pages are not opened from here; the address is only logged.
    /// </summary>
    public void OpenURL(string url)
    {
        GLog.Debug.Log("OpenURL (not opened): " + url);
    }

    public void RequestAppReview()
    {
        GLog.Debug.Log("RequestAppReview");
    }

    public void VibrateDevice()
    {
    }

    public void QuitGame()
    {
        PlayerPrefs.Save();
        Application.Quit();
    }

    #endregion
}
