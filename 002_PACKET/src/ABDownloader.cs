/*
 * Keeps a catalogue of asset bundles parsed from a tab-separated text resource, works out which
 * bundles are already cached on disk, downloads missing ones through the engine cache and hands
 * out assets by resource path. Initialize must run first, because almost every lookup needs the
 * manifest it fills; without it, lookups return empty, zero or false. Loading a bundle loads its
 * dependencies first, records failures in a shared error map rather than throwing, and stores the
 * result in a map of handles that survives unloading, so a bundle can be reloaded later. Asset
 * reads find the owning bundle by longest path prefix and fall back to Resources when the bundle
 * lacks the asset. Keep-in-memory rules decide which bundles bulk unloads spare: an explicit set,
 * name prefixes and a memory level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Asset bundle downloader and loader. The bundle manifest (AssetBundle/manifest, one bundle a
/// line: name, size, asset paths, dependencies, scenes; tab separated, lists comma separated)
/// says which bundle holds which resource paths. Bundles are downloaded from the patch server
/// (rootUrl + name) into the engine's bundle cache, then kept loaded by name; assets are read by
/// resource path.
/// </summary>
public class ABDownloader : MonoBehaviour
{
    public delegate void LoadAssetCompleteListener<T>(T obj) where T : UnityEngine.Object;
    public delegate void LoadBundleCompleteListener(LoadedAssetBundle bundle);

    private const string MANIFEST_PATH = "AssetBundle/manifest";

    /// <summary>
    /// One bundle of the manifest.
    /// </summary>
    public class BundleInfo
    {
        public string name;
        public long size;
        /// <summary>
        /// Derived only from name and size (see HashOf), so a bundle's cache version changes only
        /// when its name or listed size changes.
        /// </summary>
        public Hash128 hash;
        /// <summary>
        /// Resource path prefixes this bundle owns, matched case-insensitively by
        /// GetAssetBundleNameOfAsset.
        /// </summary>
        public List<string> assets = new List<string>();
        /// <summary>
        /// Bundle names that LoadBundleAsync loads before this one.
        /// </summary>
        public List<string> dependencies = new List<string>();
        /// <summary>
        /// Scene names that GetBundleOfLevel matches exactly.
        /// </summary>
        public List<string> scenes = new List<string>();
    }

    /// <summary>
    /// The bundle list read from the manifest.
    /// </summary>
    public class BundleManifest
    {
        /// <summary>
        /// bundles is keyed by name for lookups; bundleNames keeps file order, which decides ties
        /// in asset and scene lookups and sets the order of every walk over the manifest.
        /// </summary>
        public Dictionary<string, BundleInfo> bundles = new Dictionary<string, BundleInfo>();
        public List<string> bundleNames = new List<string>();
    }

    private static ABDownloader _instance = null;

    /// <summary>
    /// Created lazily on a new GameObject that is kept across scene loads; Awake on any instance
    /// overwrites the reference, so the most recently woken component is the one returned.
    /// </summary>
    public static ABDownloader Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("ABDownloader");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ABDownloader>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Only drops the reference and does not destroy the existing GameObject, so the next Instance
    /// access creates a new one.
    /// </summary>
    public static void ClearInstance()
    {
        _instance = null;
    }

    /// <summary>
    /// Joined to bundle names by plain concatenation, so it needs its own trailing separator: a
    /// root ending in '/' plus 'ui_common' gives the full address.
    /// </summary>
    public string rootUrl = string.Empty;

    private BundleManifest _manifest = null;

    public BundleManifest manifest
    {
        get { return _manifest; }
    }

    /// <summary>
    /// Handles by bundle name; unloading keeps the entry with a null assetBundle, so an entry alone
    /// does not mean loaded (see IsBundleLoaded).
    /// </summary>
    private Dictionary<string, LoadedAssetBundle> _loadedBundles = new Dictionary<string, LoadedAssetBundle>();
    /// <summary>
    /// Requests still in flight, exposed through getDicDownloadingWWWs; LoadBundleAsync removes
    /// each entry once its request finishes.
    /// </summary>
    private Dictionary<string, WWW> _downloadingWWWs = new Dictionary<string, WWW>();
    /// <summary>
    /// Errors by bundle name; entries are never removed one by one, and ClearDownloadingError
    /// empties them all.
    /// </summary>
    private Dictionary<string, string> _downloadingErrors = new Dictionary<string, string>();
    private HashSet<string> _usedBundles = new HashSet<string>();
    /// <summary>
    /// Bundles spared by UnloadAllAssetBundle and FindUnloadAssetBundle; filled by keepInMemory
    /// arguments and AddPreventUnloadBundleList, and emptied only by ForceUnloadAllAssetBundle.
    /// </summary>
    private HashSet<string> _preventUnloadBundles = new HashSet<string>();
    /// <summary>
    /// Names taken as present in the engine cache: rebuilt by RefreshState from files on disk and
    /// extended by AddLoaded after each successful load.
    /// </summary>
    private HashSet<string> _cachedBundles = new HashSet<string>();
    /// <summary>
    /// While _overrideKeepEquip is set, _keepEquip replaces the memory-level rule for equip_
    /// bundles.
    /// </summary>
    private bool _overrideKeepEquip = false;
    private bool _keepEquip = false;

    public Dictionary<string, WWW> getDicDownloadingWWWs
    {
        get { return _downloadingWWWs; }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        // Clears the reference only if it points to this component, so destroying a stale
        // duplicate leaves the current instance reachable.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    #region manifest

    /// <summary>
    /// Reads the bundle manifest (right away, so a call that is not yielded still has it) and the
    /// cache state.
    /// </summary>
    public IEnumerator Initialize()
    {
        // The manifest must be read before RefreshState, which walks it; with no manifest
        // resource, RefreshState just empties the cache set.
        _manifest = ReadManifest();
        RefreshState();
        // Returns an enumerator that ends at once, so yielding on it costs one step and all the
        // work is already done.
        return DoneEnumerator();
    }

    private static IEnumerator DoneEnumerator()
    {
        yield break;
    }

    private static BundleManifest ReadManifest()
    {
        // A missing resource leaves the manifest null, and every lookup then returns empty, zero
        // or false.
        TextAsset text = Resources.Load(MANIFEST_PATH, typeof(TextAsset)) as TextAsset;
        if (text == null)
        {
            GLog.Debug.LogError("ABDownloader: no bundle manifest at " + MANIFEST_PATH);
            return null;
        }

        BundleManifest result = new BundleManifest();
        string[] lines = text.text.Replace("\r\n", "\n").Split('\n');
        for (int i = 0; i < lines.Length; ++i)
        {
            string line = lines[i].Trim();
            // Blank lines and lines starting with '#' are skipped; Trim also strips any stray
            // carriage return.
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            // Example: the line 'ui_common<TAB>1024<TAB>UI/Common,UI/Fonts<TAB>font_main' gives
            // name ui_common, size 1024, two asset prefixes and one dependency; missing columns
            // give empty lists.
            string[] cols = line.Split('\t');
            BundleInfo info = new BundleInfo();
            info.name = cols[0].Trim();
            long size = 0;
            if (cols.Length > 1)
            {
                // A missing or unparsable size leaves 0, and that 0 still feeds the hash.
                long.TryParse(cols[1].Trim(), out size);
            }
            info.size = size;
            info.assets = SplitList(cols, 2);
            info.dependencies = SplitList(cols, 3);
            info.scenes = SplitList(cols, 4);
            // Example: 'ui_common:1024' is hashed, so any change to the listed size gives a
            // different cache version and a fresh download.
            info.hash = HashOf(info.name + ":" + info.size);

            // A repeated name keeps its first line; later duplicates are dropped without a
            // message.
            if (!result.bundles.ContainsKey(info.name))
            {
                result.bundles.Add(info.name, info);
                result.bundleNames.Add(info.name);
            }
        }
        return result;
    }

    /// <summary>
    /// Splits one comma-separated column, trimming each entry and dropping empty ones; a column
    /// past the end of the line gives an empty list.
    /// </summary>
    private static List<string> SplitList(string[] cols, int index)
    {
        List<string> list = new List<string>();
        if (cols.Length <= index)
        {
            return list;
        }
        string[] parts = cols[index].Split(',');
        for (int i = 0; i < parts.Length; ++i)
        {
            string p = parts[i].Trim();
            if (p.Length > 0)
            {
                list.Add(p);
            }
        }
        return list;
    }

    private static Hash128 HashOf(string text)
    {
        // The 16-byte MD5 digest becomes 32 hex characters, the text form that Hash128.Parse
        // reads.
        using (MD5 md5 = MD5.Create())
        {
            byte[] digest = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < digest.Length; ++i)
            {
                sb.Append(digest[i].ToString("x2"));
            }
            return Hash128.Parse(sb.ToString());
        }
    }

    private string BundleUrl(string bundleName)
    {
        return rootUrl + bundleName;
    }

    private BundleInfo GetInfo(string bundleName)
    {
        BundleInfo info = null;
        // Null when there is no manifest, the name is empty or the name is unknown.
        if (_manifest != null && !string.IsNullOrEmpty(bundleName))
        {
            _manifest.bundles.TryGetValue(bundleName, out info);
        }
        return info;
    }

    /// <summary>
    /// Re-reads which bundles are already in the cache.
    /// </summary>
    public void RefreshState()
    {
        _cachedBundles.Clear();
        if (_manifest == null)
        {
            return;
        }
        // A bundle counts as cached only when a file named '<name>_<hash>' exists directly under
        // persistentDataPath/UnityCache; clearing the set first drops names whose file has gone.
        string cacheFolder = Path.Combine(Application.persistentDataPath, "UnityCache");
        for (int i = 0; i < _manifest.bundleNames.Count; ++i)
        {
            BundleInfo info = _manifest.bundles[_manifest.bundleNames[i]];
            if (File.Exists(Path.Combine(cacheFolder, info.name + "_" + info.hash.ToString())))
            {
                _cachedBundles.Add(info.name);
            }
        }
    }

    public List<string> GetBundleFileNames()
    {
        // Returns a copy, so callers can change the list without touching manifest order.
        return _manifest != null ? new List<string>(_manifest.bundleNames) : new List<string>();
    }

    public long GetBundleSize(string bundleName)
    {
        BundleInfo info = GetInfo(bundleName);
        return info != null ? info.size : 0;
    }

    public long GetTotalBundleSize()
    {
        // Sums the listed sizes of every bundle, cached or not; 0 without a manifest.
        long total = 0;
        if (_manifest != null)
        {
            foreach (BundleInfo info in _manifest.bundles.Values)
            {
                total += info.size;
            }
        }
        return total;
    }

    public string[] GetAssetBundleDependencies(string bundleName)
    {
        BundleInfo info = GetInfo(bundleName);
        // Gives direct dependencies only, as listed; their own dependencies are not expanded.
        return info != null ? info.dependencies.ToArray() : new string[0];
    }

    /// <summary>
    /// The bundle whose listed path is the longest prefix of the asset path; empty when none.
    /// </summary>
    public string GetAssetBundleNameOfAsset(string assetPath)
    {
        if (_manifest == null || string.IsNullOrEmpty(assetPath))
        {
            return string.Empty;
        }
        // Only the asset path is turned to forward slashes; manifest prefixes are compared as
        // written.
        string path = assetPath.Replace('\\', '/');
        string best = string.Empty;
        int bestLength = -1;
        for (int i = 0; i < _manifest.bundleNames.Count; ++i)
        {
            BundleInfo info = _manifest.bundles[_manifest.bundleNames[i]];
            for (int j = 0; j < info.assets.Count; ++j)
            {
                string prefix = info.assets[j];
                // Only a strictly longer prefix replaces the best, so on equal length the bundle
                // earlier in the manifest wins. Example: 'UI/' (3) and 'UI/Icons/' (9) both match
                // 'ui/icons/a.png' ignoring case, and the second wins.
                if (prefix.Length > bestLength && path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    best = info.name;
                    bestLength = prefix.Length;
                }
            }
        }
        return best;
    }

    public bool IsAssetExistInAssetBundle(string assetPath)
    {
        return !string.IsNullOrEmpty(GetAssetBundleNameOfAsset(assetPath));
    }

    private string GetBundleOfLevel(string sceneName)
    {
        if (_manifest == null)
        {
            return string.Empty;
        }
        for (int i = 0; i < _manifest.bundleNames.Count; ++i)
        {
            BundleInfo info = _manifest.bundles[_manifest.bundleNames[i]];
            // Exact, case-sensitive match on the scene name; the first bundle in manifest order
            // that lists it is returned.
            if (info.scenes.Contains(sceneName))
            {
                return info.name;
            }
        }
        return string.Empty;
    }

    public bool IsLevelExistInAssetBundle(string sceneName)
    {
        return !string.IsNullOrEmpty(GetBundleOfLevel(sceneName));
    }

    #endregion

    #region cache and download

    public bool IsBundleInCache(string bundleName)
    {
        // Reflects the last RefreshState plus later successful loads, not a fresh disk check.
        return _cachedBundles.Contains(bundleName);
    }

    public bool IsFullyDownloaded()
    {
        if (_manifest == null)
        {
            return false;
        }
        // An empty manifest counts as fully downloaded, since no name is missing.
        for (int i = 0; i < _manifest.bundleNames.Count; ++i)
        {
            if (!_cachedBundles.Contains(_manifest.bundleNames[i]))
            {
                return false;
            }
        }
        return true;
    }

    public void MarkBundleAsUsed(string bundleName)
    {
        _usedBundles.Add(bundleName);
    }

    public void MarkBundleAsUsed_All()
    {
        if (_manifest != null)
        {
            for (int i = 0; i < _manifest.bundleNames.Count; ++i)
            {
                _usedBundles.Add(_manifest.bundleNames[i]);
            }
        }
    }

    public bool HaveDownloadingError()
    {
        return _downloadingErrors.Count > 0;
    }

    public void ClearDownloadingError()
    {
        _downloadingErrors.Clear();
    }

    public void AddDownloadError(string bundleName, string error)
    {
        // A later error for the same name replaces the earlier one.
        _downloadingErrors[bundleName] = error;
    }

    /// <summary>
    /// True when the download error was an abort (AddDownloadError("Aborted", ...)).
    /// </summary>
    public bool DownloadAborted()
    {
        return _downloadingErrors.ContainsKey("Aborted");
    }

    /// <summary>
    /// Loads a bundle that is already in the cache; returns whether it is loaded. With loadBundle
    /// false it only checks the cache.
    /// </summary>
    public bool CheckCachedBundle(string bundleName, bool loadBundle = true, bool keepInMemory = false)
    {
        if (IsBundleLoaded(bundleName))
        {
            return true;
        }
        if (!IsBundleInCache(bundleName))
        {
            return false;
        }
        // keepInMemory is recorded even when loadBundle is false, so the bundle is spared by bulk
        // unloads once it does load.
        if (keepInMemory)
        {
            _preventUnloadBundles.Add(bundleName);
        }
        if (!loadBundle)
        {
            return true;
        }
        BundleInfo info = GetInfo(bundleName);
        // The bundle is taken only when the request has already finished at this point; otherwise
        // this returns false and the request is disposed.
        WWW www = WWW.LoadFromCacheOrDownload(BundleUrl(bundleName), info.hash);
        bool loaded = www.isDone && string.IsNullOrEmpty(www.error) && www.assetBundle != null;
        if (loaded)
        {
            AddLoaded(bundleName, www.assetBundle, info);
        }
        www.Dispose();
        return loaded;
    }

    public IEnumerator CheckCachedBundleAsync(string bundleName, bool loadBundle = true, bool keepInMemory = false)
    {
        // Does nothing for bundles missing from the cache set, so this path never starts a
        // download.
        if (IsBundleLoaded(bundleName) || !IsBundleInCache(bundleName))
        {
            yield break;
        }
        yield return StartCoroutine(LoadBundleAsync(bundleName, keepInMemory));
    }

    /// <summary>
    /// After an unload, reuses the existing handle, putting the new bundle in it and raising its
    /// referencedCount; otherwise creates a new handle. In both cases the name joins the cache set.
    /// </summary>
    private void AddLoaded(string bundleName, AssetBundle bundle, BundleInfo info)
    {
        LoadedAssetBundle loaded;
        if (_loadedBundles.TryGetValue(bundleName, out loaded))
        {
            loaded.assetBundle = bundle;
            ++loaded.referencedCount;
        }
        else
        {
            _loadedBundles[bundleName] = new LoadedAssetBundle(bundle, BundleUrl(bundleName), info.hash);
        }
        _cachedBundles.Add(bundleName);
    }

    /// <summary>
    /// Downloads (into the cache) and loads a bundle and its dependencies; an unknown bundle or a
    /// failed read is a downloading error.
    /// </summary>
    public IEnumerator LoadBundleAsync(string bundleName, bool keepInMemory = false)
    {
        // Recorded before the loaded check, so asking again with keepInMemory also protects a
        // bundle that is already loaded.
        if (keepInMemory)
        {
            _preventUnloadBundles.Add(bundleName);
        }
        if (IsBundleLoaded(bundleName))
        {
            yield break;
        }

        BundleInfo info = GetInfo(bundleName);
        // An unknown name becomes a recorded error, not an exception.
        if (info == null)
        {
            AddDownloadError(bundleName, "Unknown asset bundle " + bundleName);
            yield break;
        }

        // Dependencies load one after another, before the bundle itself, each recursively with the
        // same keepInMemory; a failed dependency only adds its own error, and this bundle still
        // loads.
        for (int i = 0; i < info.dependencies.Count; ++i)
        {
            if (!IsBundleLoaded(info.dependencies[i]))
            {
                yield return StartCoroutine(LoadBundleAsync(info.dependencies[i], keepInMemory));
            }
        }

        // The version comes from the manifest hash, so an unchanged hash reads from the cache and
        // a changed one downloads again.
        WWW www = WWW.LoadFromCacheOrDownload(BundleUrl(bundleName), info.hash);
        // Visible through getDicDownloadingWWWs until the request finishes.
        _downloadingWWWs[bundleName] = www;
        while (!www.isDone)
        {
            yield return null;
        }
        _downloadingWWWs.Remove(bundleName);

        // A request with no error text but no bundle still counts as a failure, recorded as 'No
        // asset bundle'.
        if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
        {
            AddDownloadError(bundleName, string.IsNullOrEmpty(www.error) ? "No asset bundle" : www.error);
        }
        else
        {
            AddLoaded(bundleName, www.assetBundle, info);
        }
        www.Dispose();
    }

    public void LoadBundleAsync(string bundleName, LoadBundleCompleteListener listener, bool keepInMemory = false)
    {
        StartCoroutine(LoadBundleWithListener(bundleName, listener, keepInMemory));
    }

    private IEnumerator LoadBundleWithListener(string bundleName, LoadBundleCompleteListener listener, bool keepInMemory)
    {
        yield return StartCoroutine(LoadBundleAsync(bundleName, keepInMemory));
        if (listener != null)
        {
            // The listener always runs and gets null for unknown names or a failed first load;
            // after a failed reload it can get a handle whose assetBundle is null.
            LoadedAssetBundle loaded = null;
            _loadedBundles.TryGetValue(bundleName, out loaded);
            listener(loaded);
        }
    }

    /// <summary>
    /// Loads the bundle that holds the asset (nothing when no bundle does).
    /// </summary>
    public IEnumerator LoadBundleOfAssetAsync(string assetPath, bool keepInMemory = false)
    {
        string bundleName = GetAssetBundleNameOfAsset(assetPath);
        // Paths that no bundle owns finish at once, without an error.
        if (string.IsNullOrEmpty(bundleName))
        {
            yield break;
        }
        yield return StartCoroutine(LoadBundleAsync(bundleName, keepInMemory));
    }

    #endregion

    #region loaded bundles

    public bool IsBundleLoaded(string bundleName)
    {
        LoadedAssetBundle loaded;
        // An entry whose assetBundle is null, as after UnloadAssetBundle, counts as not loaded.
        return !string.IsNullOrEmpty(bundleName) && _loadedBundles.TryGetValue(bundleName, out loaded) && loaded.assetBundle != null;
    }

    public LoadedAssetBundle GetLoadedAssetBundle(string bundleName, out string error)
    {
        LoadedAssetBundle loaded;
        // Unloaded handles are returned too, with an empty error; otherwise the error is the
        // recorded download error or a generic message.
        if (_loadedBundles.TryGetValue(bundleName, out loaded))
        {
            error = string.Empty;
            return loaded;
        }
        if (!_downloadingErrors.TryGetValue(bundleName, out error))
        {
            error = "Asset bundle " + bundleName + " is not loaded";
        }
        return null;
    }

    /// <summary>
    /// Matches prefixes ignoring case, and the break adds a name that matches several prefixes only
    /// once; unloaded handles stay in _loadedBundles, so they are listed as well.
    /// </summary>
    private List<string> LoadedNamesStartingWith(params string[] prefixes)
    {
        List<string> names = new List<string>();
        foreach (string name in _loadedBundles.Keys)
        {
            for (int i = 0; i < prefixes.Length; ++i)
            {
                if (name.StartsWith(prefixes[i], StringComparison.OrdinalIgnoreCase))
                {
                    names.Add(name);
                    break;
                }
            }
        }
        return names;
    }

    /// <summary>
    /// Loaded (or unloaded but still held) character bundles: army_*, enemy_*, npc_*.
    /// </summary>
    public List<string> GetLoadedCharacterAssetBundleNames()
    {
        return LoadedNamesStartingWith("army_", "enemy_", "npc_");
    }

    public List<string> GetLoadedCharacterIconAssetBundleNames()
    {
        return LoadedNamesStartingWith("icon_character", "ui_charactericon");
    }

    public List<string> GetLoadedUIAssetBundleNames()
    {
        return LoadedNamesStartingWith("ui_");
    }

    public void AddPreventUnloadBundleList(string bundleName)
    {
        _preventUnloadBundles.Add(bundleName);
    }

    public bool ShouldKeepLoadBundle(string bundleName)
    {
        // Checks run in this order: the explicit set, then the always-kept prefixes font_, data_
        // and fx_, then equip_ by the memory rule. These prefix tests are case-sensitive, unlike
        // LoadedNamesStartingWith.
        if (_preventUnloadBundles.Contains(bundleName))
        {
            return true;
        }
        if (bundleName.StartsWith("font_") || bundleName.StartsWith("data_") || bundleName.StartsWith("fx_"))
        {
            return true;
        }
        if (bundleName.StartsWith("equip_"))
        {
            return ShouldKeepLoadedResourcesInMemory_Equip();
        }
        return false;
    }

    /// <summary>
    /// Stays in force until ClearOverrideKeepLoadedResourcesInMemory.
    /// </summary>
    public void OverrideKeepLoadedResourcesInMemory_Equip(bool keep)
    {
        _overrideKeepEquip = true;
        _keepEquip = keep;
    }

    public void ClearOverrideKeepLoadedResourcesInMemory()
    {
        _overrideKeepEquip = false;
        _keepEquip = false;
    }

    /// <summary>
    /// Equipment resources stay in memory on devices with enough memory, unless overridden.
    /// </summary>
    public bool ShouldKeepLoadedResourcesInMemory_Equip()
    {
        if (_overrideKeepEquip)
        {
            return _keepEquip;
        }
        // Without an override, equipment is kept when PlatformManager reports a total memory level
        // of 2 or more.
        return PlatformManager.Instance.GetTotalMemoryLevel() >= 2;
    }

    public bool ShouldKeepLoadedResourcesInMemory_Effect()
    {
        // Uses a lower threshold, level 1 or more; ShouldKeepLoadBundle keeps fx_ bundles
        // regardless of this.
        return PlatformManager.Instance.GetTotalMemoryLevel() >= 1;
    }

    /// <summary>
    /// Unloads the bundle but keeps its handle, so it can be reloaded.
    /// </summary>
    public void UnloadAssetBundle(string bundleName, bool unloadAllLoadedObjects = false)
    {
        LoadedAssetBundle loaded;
        if (_loadedBundles.TryGetValue(bundleName, out loaded))
        {
            // Unknown names are ignored.
            loaded.Unload(unloadAllLoadedObjects);
        }
    }

    /// <summary>
    /// Unloads the bundle holding the asset, unless it is kept in memory.
    /// </summary>
    public void FindUnloadAssetBundle(string assetPath)
    {
        string bundleName = GetAssetBundleNameOfAsset(assetPath);
        if (!string.IsNullOrEmpty(bundleName) && !ShouldKeepLoadBundle(bundleName))
        {
            UnloadAssetBundle(bundleName);
        }
    }

    /// <summary>
    /// Unloads every bundle that is not kept in memory.
    /// </summary>
    public void UnloadAllAssetBundle(bool unloadAllLoadedObjects)
    {
        // Entries stay in the map with their handles, unlike in ForceUnloadAllAssetBundle.
        foreach (KeyValuePair<string, LoadedAssetBundle> pair in _loadedBundles)
        {
            if (!ShouldKeepLoadBundle(pair.Key))
            {
                pair.Value.Unload(unloadAllLoadedObjects);
            }
        }
    }

    public void ForceUnloadAllAssetBundle()
    {
        // Unloads everything, kept bundles and their loaded objects included, then forgets the
        // handles and the keep-in-memory set. The cache set is untouched, so later loads read from
        // the cache.
        foreach (LoadedAssetBundle loaded in _loadedBundles.Values)
        {
            loaded.Unload(true);
        }
        _loadedBundles.Clear();
        _preventUnloadBundles.Clear();
    }

    #endregion

    #region assets

    /// <summary>
    /// An asset of a loaded bundle (or of the data when no bundle holds it).
    /// </summary>
    public T GetLoadedAsset<T>(string assetPath, bool logMissing = true) where T : UnityEngine.Object
    {
        string bundleName = GetAssetBundleNameOfAsset(assetPath);
        LoadedAssetBundle loaded = null;
        // An unloaded handle is skipped, and a bundle that does not return the asset also falls
        // through to Resources.
        if (!string.IsNullOrEmpty(bundleName) && _loadedBundles.TryGetValue(bundleName, out loaded) && loaded.assetBundle != null)
        {
            T fromBundle = loaded.assetBundle.LoadAsset<T>(assetPath);
            if (fromBundle != null)
            {
                return fromBundle;
            }
        }
        // Fallback for paths that no bundle owns or that the bundle did not return.
        T asset = Resources.Load(assetPath, typeof(T)) as T;
        if (asset == null && logMissing)
        {
            GLog.Debug.LogWarning("ABDownloader: asset not found " + assetPath);
        }
        return asset;
    }

    /// <summary>
    /// Like GetLoadedAsset, but reloads the bundle first when it was unloaded.
    /// </summary>
    public T GetLoadedAssetReloadable<T>(string assetPath) where T : UnityEngine.Object
    {
        string bundleName = GetAssetBundleNameOfAsset(assetPath);
        LoadedAssetBundle loaded;
        // Only handles that were loaded once can be reloaded; a bundle that was never loaded is
        // not fetched here, and the read falls back to Resources.
        if (!string.IsNullOrEmpty(bundleName) && _loadedBundles.TryGetValue(bundleName, out loaded) && loaded.assetBundle == null)
        {
            loaded.Reload(true);
        }
        return GetLoadedAsset<T>(assetPath, true);
    }

    /// <summary>
    /// Loads a data asset (a table) from the data bundle; yield on the result, then GetAsset.
    /// </summary>
    public AssetBundleLoadAssetOperation LoadDataAssetAsync<T>(string assetPath, bool unloadBundle = false) where T : UnityEngine.Object
    {
        string bundleName = GetAssetBundleNameOfAsset(assetPath);
        // Loads synchronously from the cache when it can; if the bundle is not cached, or the
        // request has not finished at once, the operation is built with a null bundle.
        if (!string.IsNullOrEmpty(bundleName) && !IsBundleLoaded(bundleName))
        {
            CheckCachedBundle(bundleName, true, false);
        }
        LoadedAssetBundle loaded = null;
        AssetBundle bundle = null;
        if (!string.IsNullOrEmpty(bundleName) && _loadedBundles.TryGetValue(bundleName, out loaded))
        {
            bundle = loaded.assetBundle;
        }
        return new AssetBundleLoadAssetOperationFull(bundle, assetPath, typeof(T));
    }

    /// <summary>
    /// Loads an asset from its (already loaded) bundle; yield on the result, then GetAsset.
    /// </summary>
    public AssetBundleLoadAssetOperation LoadAssetAsync<T>(string assetPath, bool unloadBundle) where T : UnityEngine.Object
    {
        // Takes the same path as LoadDataAssetAsync, including the synchronous cache load.
        return LoadDataAssetAsync<T>(assetPath, unloadBundle);
    }

    /// <summary>
    /// Loads the asset's bundle if needed, then hands the asset to the listener (null when it is
    /// missing).
    /// </summary>
    public void LoadAssetAsync<T>(string assetPath, LoadAssetCompleteListener<T> listener, bool keepBundleInMemory = true) where T : UnityEngine.Object
    {
        StartCoroutine(LoadAssetCoroutine<T>(assetPath, listener, keepBundleInMemory));
    }

    private IEnumerator LoadAssetCoroutine<T>(string assetPath, LoadAssetCompleteListener<T> listener, bool keepBundleInMemory) where T : UnityEngine.Object
    {
        // keepBundleInMemory defaults to true on the public overload, so bundles loaded this way
        // are spared by bulk unloads.
        yield return StartCoroutine(LoadBundleOfAssetAsync(assetPath, keepBundleInMemory));
        // Missing assets are not logged here; the listener just gets null.
        T asset = GetLoadedAsset<T>(assetPath, false);
        if (listener != null)
        {
            listener(asset);
        }
    }

    /// <summary>
    /// Loads the scene's bundle, then the scene.
    /// </summary>
    public IEnumerator LoadLevelAsync(string sceneName)
    {
        string bundleName = GetBundleOfLevel(sceneName);
        // Scenes that no bundle lists go straight to the scene load, which then depends on the
        // build's own scene list.
        if (!string.IsNullOrEmpty(bundleName))
        {
            yield return StartCoroutine(LoadBundleAsync(bundleName, false));
        }
        yield return SceneManager.LoadSceneAsync(sceneName);
    }

    /// <summary>
    /// Loads a scene whose bundle is already loaded.
    /// </summary>
    public IEnumerator LoadLevelAsync_Loaded(string sceneName)
    {
        // Neither checks nor loads the bundle.
        yield return SceneManager.LoadSceneAsync(sceneName);
    }

    #endregion
}
