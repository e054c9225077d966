using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads resources (icons and the like) asynchronously, from bundles when the game uses them,
/// and keeps what it loaded until Clear.
/// </summary>
public class ResourceManager : MonoBehaviour
{
    private static ResourceManager _instance = null;

    public static ResourceManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("ResourceManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ResourceManager>();
            }
            return _instance;
        }
    }

    private Dictionary<string, UnityEngine.Object> _loaded = new Dictionary<string, UnityEngine.Object>();

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Hands the resource at path (or null when missing) to onLoaded, a frame later at the
    /// earliest.
    /// </summary>
    public void LoadResourceAsync<T>(string path, Action<UnityEngine.Object> onLoaded) where T : UnityEngine.Object
    {
        StartCoroutine(LoadCoroutine<T>(path, onLoaded));
    }

    private IEnumerator LoadCoroutine<T>(string path, Action<UnityEngine.Object> onLoaded) where T : UnityEngine.Object
    {
        UnityEngine.Object asset = null;
        if (string.IsNullOrEmpty(path))
        {
            yield return null;
        }
        else if (_loaded.TryGetValue(path, out asset) && asset != null)
        {
            yield return null;
        }
        else if (GameManager.IsUsingBundle() && ABDownloader.Instance.IsAssetExistInAssetBundle(path))
        {
            yield return StartCoroutine(ABDownloader.Instance.LoadBundleOfAssetAsync(path));
            asset = ABDownloader.Instance.GetLoadedAsset<T>(path, false);
        }
        else
        {
            ResourceRequest request = Resources.LoadAsync(path, typeof(T));
            yield return request;
            asset = request.asset;
        }

        if (asset != null && !string.IsNullOrEmpty(path))
        {
            _loaded[path] = asset;
        }
        if (onLoaded != null)
        {
            onLoaded(asset);
        }
    }

    /// <summary>
    /// Forgets the loaded resources and stops loads in flight.
    /// </summary>
    public void Clear()
    {
        StopAllCoroutines();
        _loaded.Clear();
    }
}
