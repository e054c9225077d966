/// <summary>
/// Holds a Unity asset bundle with the URL and hash needed to fetch it again. Unload frees the
/// bundle and resets the reference count, and Reload (blocking) or ReloadAsync (coroutine) fetch it
/// again only when it is null. Both reload paths share the isReloading flag, so a second attempt
/// during a reload is refused.
/// </summary>
public class LoadedAssetBundle {
    public UnityEngine.AssetBundle assetBundle;
    public string url;
    public UnityEngine.Hash128 hash;
    public bool isReloading;
    public int referencedCount;

    public LoadedAssetBundle(UnityEngine.AssetBundle assetBundle, string _url, UnityEngine.Hash128 _hash) {
        this.assetBundle = assetBundle;
        url = _url;
        hash = _hash;
        // A new instance counts as referenced once; Unload resets this to 0.
        referencedCount = 1;
    }

    public void Reload(bool noError = false) {
        if (assetBundle == null) {
            if (isReloading) {
                GLog.Debug.LogError.Invoke("ERROR: duplicated attempt to reload asset bundle " + PathUtility.GetObjectName(url));
                return;
            }
            isReloading = true;
            using (UnityEngine.WWW download = UnityEngine.WWW.LoadFromCacheOrDownload(url, hash)) {
                // Blocks the calling thread, polling every millisecond, until the download
                // completes.
                while (!download.isDone) {
                    System.Threading.Thread.Sleep(1);
                }
                assetBundle = download.assetBundle;
                download.Dispose();
                if (!noError) {
                    GLog.Debug.LogError.Invoke("DEPRECATED: asset bundle reloaded. " + PathUtility.GetObjectName(url));
                }
            }
            isReloading = false;
        }
    }

    public void Unload(bool fullyUnload) {
        if (assetBundle != null) {
            assetBundle.Unload(fullyUnload);
            assetBundle = null;
            referencedCount = 0;
        }
    }

    public System.Collections.IEnumerator ReloadAsync() {
        if (assetBundle == null) {
            // A second caller waits until the first reload ends or 15 seconds of game time pass,
            // then returns without loading anything itself.
            if (isReloading) {
                GLog.Debug.LogError.Invoke("ERROR: duplicated attempt to reload async asset bundle " + PathUtility.GetObjectName(url));
                float ut = UnityEngine.Time.time + 15f;
                yield return new UnityEngine.WaitWhile(new System.Func<bool>(() => {
                    return isReloading && UnityEngine.Time.time < ut;
                } ));
                yield break;
            }
            isReloading = true;
            using (UnityEngine.WWW download = UnityEngine.WWW.LoadFromCacheOrDownload(url, hash)) {
                // Yielding the WWW object suspends the coroutine until the download is done.
                yield return download;
                assetBundle = download.assetBundle;
                download.Dispose();
            }
            isReloading = false;
        }
    }
}
