// Stand-in for the Unity AssetBundle Manager sample: an asset load that is already done (the asset was loaded directly).
public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
{
    private readonly UnityEngine.Object simulatedObject;

    public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
    {
        this.simulatedObject = simulatedObject;
    }

    public override T GetAsset<T>()
    {
        return simulatedObject as T;
    }

    public override bool Update()
    {
        return false;
    }

    public override bool IsDone()
    {
        return true;
    }
}
