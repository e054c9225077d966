// Stand-in for the Unity AssetBundle Manager sample: loads one asset from a loaded AssetBundle (or, with no bundle, from Resources) asynchronously.
using System;
using UnityEngine;

public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
{
    private readonly AsyncOperation request;

    public AssetBundleLoadAssetOperationFull(AssetBundle bundle, string assetName, Type type)
    {
        if (bundle != null)
        {
            request = bundle.LoadAssetAsync(assetName, type);
        }
        else
        {
            request = Resources.LoadAsync(assetName, type);
        }
    }

    public override T GetAsset<T>()
    {
        if (request == null || !request.isDone)
        {
            return null;
        }
        AssetBundleRequest bundleRequest = request as AssetBundleRequest;
        UnityEngine.Object asset = bundleRequest != null ? bundleRequest.asset : ((ResourceRequest)request).asset;
        return asset as T;
    }

    public override bool IsDone()
    {
        return request == null || request.isDone;
    }
}
