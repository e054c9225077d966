using UnityEngine;

////////////////////////////////////////////////////////////////////////////
// 텍스쳐로 컷신하기
// 텍스쳐를 사용하여 Render하고 3D 연출을 하는 기능
////////////////////////////////////////////////////////////////////////////
public class DirectingTexture : MonoBehaviour
{
    ////////////////////
    // Texture 설정
    ////////////////////
    public int width = 1280;
    public int height = 720;
    public int antiAliasing = 1; // ( 1 | 2 | 4 | 8 ) - Quality of anti-aliasing when the texture gets rendered into. None (1), 2x (2), 4x (4) or 8x (8).

    public float originY;
    UITexture _uiTexture = null;
    public RenderTexture renderTexture { get; set; }
    public Camera renderCamera { get; set; } // 3D 장면이 렌더되는 카메라

    // Use this for initialization
    void Awake()
    {
        // Keeps the camera's starting local Y; needs a child Camera present at Awake.
        originY = GetComponentInChildren<Camera>().transform.localPosition.y;
    }

    void OnEnable()
    {
        RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
        // Rebuilds the render texture right away, because the size may have changed while
        // disabled.
        OnOrientationChanged();
    }
    void OnDisable()
    {
        RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
    }
    // 텍스쳐로 만든다.
    public void SetTextureTo(UITexture uiTexture)
    {
        if (uiTexture == null)
            return;

        // Does nothing until GameManager exists, leaving the UITexture untouched.
        if (GameManager.instance != null)
        {
	        width = RotationManager.Instance.uirootWidth;
	        height = RotationManager.Instance.uirootHeight;
            // The size follows the current UI root, so the texture matches the screen after a
            // rotation.
            RenderTexture previousTexture = renderTexture;
            renderTexture = RenderTexture.GetTemporary(width, height, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, antiAliasing);
            renderCamera = GetComponentInChildren<Camera>();
            renderCamera.targetTexture = renderTexture;
            uiTexture.mainTexture = renderTexture;
            if (previousTexture != null && previousTexture != renderTexture)
                RenderTexture.ReleaseTemporary(previousTexture);
            uiTexture.width = width;
            uiTexture.height = height;
            // The UITexture must have a BoxCollider, resized here so touches cover the whole
            // image.
            uiTexture.GetComponent<BoxCollider>().size = new Vector3(width, height, 1);
            _uiTexture = uiTexture;
        }
    }

    public void OnOrientationChanged()
    {
        // Before any SetTextureTo call, _uiTexture is null and this returns at once.
        SetTextureTo(_uiTexture); // 텍스쳐를 WindowScene에서 활용해활 수 있도록 텍스쳐 구성하기
    }
}
