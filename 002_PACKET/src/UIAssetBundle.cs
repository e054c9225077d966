/*
 * When GameManager uses bundle UI, points a sibling UISprite at an atlas, or a UITexture at a
 * texture, loaded by path through jRes. m_IsFinished marks a completed pass: Awake loads once,
 * OnEnable reloads only if the reference was cleared, and OnDisable releases only after a pass.
 * OnDisable clears the reference and calls jRes.FreeData only when the platform's low-memory level
 * is not 0. A sibling LocalizeAtlas that has not yet replaced its asset holds the load back.
 */
using UnityEngine;

// 해당 애들은 번들UI를 사용하지 않아도 사용
// 번들UI를 사용하지 않으면 그냥 리소스에서 로드

//아틀라스를 가르키고 있는 소스
//UISprite, UITexture이 먼저 실행되야 한다.
public class UIAssetBundle : MonoBehaviour
{
    public string m_AssetPathName;

    private bool m_IsFinished = false;

    //출력
    public void RefreshAssetReference()
    {
        if (string.IsNullOrEmpty(m_AssetPathName))
            return;

        if (m_IsFinished)
            return;

        LocalizeAtlas localizeAltas = GetComponent<LocalizeAtlas>();

        // Returns without setting m_IsFinished, so a later call can retry once the LocalizeAtlas
        // has replaced its asset.
        if (localizeAltas != null && !localizeAltas.isReplacedAsset)
            return;

        string assetPathName    = GetAssetPathForLoading();
        if (GameManager.instance.useBundleUi)
        {
            UISprite uiSprite     = GetComponent<UISprite>();
            UITexture uiTexture   = GetComponent<UITexture>();
            if (uiSprite != null)
            {
                GameObject go = jRes.LoadData_UI<GameObject>(assetPathName);
                if (go != null)
                {
                    uiSprite.atlas = go.GetComponent<UIAtlas>();
                }

                WindowManager.instance.usedUIBundle = true;
            }
            else if (uiTexture != null)
            {
                Texture tex = jRes.LoadData_UI<Texture>(assetPathName);
                if (tex != null)
                {
                    uiTexture.mainTexture = tex;
                }

                WindowManager.instance.usedUIBundle = true;
            }
        }


        // Set even when bundle UI is off or there is no UISprite or UITexture, so later calls
        // return early.
        m_IsFinished = true;
    }
    void Awake()
    {
        RefreshAssetReference();
	}
	
    void Start()
    {

    }

    void OnEnable()
    {
        if (m_IsFinished)
        {
            if (GameManager.instance.useBundleUi)
            {
                UISprite uiSprite = GetComponent<UISprite>();
                UITexture uiTexture = GetComponent<UITexture>();
                if (uiSprite != null)
                {
                    UIAtlas atlas = uiSprite.atlas;
                    if (atlas == null)
                    {
                        m_IsFinished = false;
                        RefreshAssetReference();
                    }
                }
                else if (uiTexture != null && uiTexture.mainTexture == null)
                {
                    m_IsFinished = false;
                    RefreshAssetReference();
                }
            }
        }
    }

    void OnDisable()
    {
        if (GameManager.isShuttingDown)
            return;

        //Low Memory 레벨이 0이면 바로 끝낸다.
        if (PlatformManager.Instance != null && PlatformManager.Instance.GetLowMemoryLevel() == 0)
            return;

        // A sprite is released only if it still holds an atlas, while a texture is always cleared
        // and freed. The freed path is the same one that was loaded, in the "UI" group.
        if (m_IsFinished && GameManager.instance != null && GameManager.instance.useBundleUi)
        {
            UISprite uiSprite = GetComponent<UISprite>();
            UITexture uiTexture = GetComponent<UITexture>();

            if (uiSprite != null)
            {
                if (uiSprite.atlas != null)
                {
                    uiSprite.atlas = null;
                    string assetPathName = GetAssetPathForLoading();

                    jRes.FreeData(assetPathName, "UI");
                }
            }
            else if (uiTexture != null)
            {
                uiTexture.mainTexture = null;

                string assetPathName = GetAssetPathForLoading();
                jRes.FreeData(assetPathName, "UI");
            }
        }
    }
    
    private string GetAssetPathForLoading()
    {
        // Turns backslashes into slashes and strips a leading "Assets/Resources/" (17 characters).
        // For example, "Assets\Resources\UI\Icon" becomes "UI/Icon".
        string assetPathName = m_AssetPathName.Replace('\\', '/');
        if (assetPathName.IndexOf("Assets/Resources/") == 0)
        {
            assetPathName = assetPathName.Substring(17);
        }

        return assetPathName;
    }
}
