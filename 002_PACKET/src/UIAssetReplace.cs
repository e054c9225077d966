/*
 * Swaps a component's atlas or material for a localized asset looked up by key, during Awake so
 * the swap happens before Start. Subclasses do the swap in ReplaceAsset. The base then sets the
 * flag and asks a UIAssetBundle on the same object, if there is one, to refresh its references.
 */
using UnityEngine;

public class BaseLocalizeAsset : MonoBehaviour
{
    public string m_ResourceNameKey;

    public bool isReplacedAsset { get; protected set; }

    void Awake()
    {
        ReplaceAsset();
        // The flag is set even when the key is empty or no asset was found, so it means the
        // attempt ran, not that it succeeded.
        isReplacedAsset = true;
        
        UIAssetBundle uibundle = GetComponent<UIAssetBundle>();
        if (uibundle != null)
            uibundle.RefreshAssetReference();
    }
    void Start()
    {
    }

    protected virtual void ReplaceAsset() { }
}

public class LocalizeAtlas : BaseLocalizeAsset
{
    protected override void ReplaceAsset()
    {
        UISprite uisprite = GetComponent<UISprite>();
        if (uisprite != null && string.IsNullOrEmpty(m_ResourceNameKey) == false)
        {
            UIAtlas rightLoad = WindowManager.instance.GetLocalizedAsset(m_ResourceNameKey) as UIAtlas;
            
            if (rightLoad != null)
            {
                uisprite.atlas = rightLoad;
            }
        }
    }
}

public class LocalizeMaterial : BaseLocalizeAsset
{
    protected override void ReplaceAsset()
    {
        Renderer uiRenderer = GetComponent<Renderer>();
        if (uiRenderer != null && string.IsNullOrEmpty(m_ResourceNameKey) == false)
        {
            Material rightLoad = WindowManager.instance.GetLocalizedAsset(m_ResourceNameKey) as Material;

            if (rightLoad != null)
            {
                uiRenderer.material = rightLoad;
            }
        }
    }
}
