// Stand-in for the Unity AssetBundle Manager sample: the load of one asset, read with GetAsset once done.
public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
{
    /// <summary>The loaded asset as T, or null when it is missing or of another type.</summary>
    public abstract T GetAsset<T>() where T : UnityEngine.Object;
}
