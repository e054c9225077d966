/*
 * Drives a full-screen tinted quad by animating the alpha of its material's _Color in LateUpdate.
 * FadeIn, FadeOut, FadeOn and FadeOff set m_Style, the timers and the color, resize the quad to
 * cover the screen and show or hide the object. LateUpdate then advances whichever fade m_Style
 * selects until it ends.
 */
using UnityEngine;

public class ScreenFlash : MonoBehaviour {
    private MeshRenderer m_Renderer;

    private float m_FadeTime;
    private float m_FadeTimes;

    private Color m_Color = Color.white;

    private float m_StartAlpha = 1.0f;

    private Vector3 m_vScale = Vector3.one;

    /// <summary>
    /// -1 before any call, 0 idle, 1 alpha counting down to zero and then hiding, 2 alpha counting
    /// up to one and then staying visible.
    /// </summary>
    private int m_Style = -1;

    void Awake() {
        GetMeshRenderer();
    }

    /// <summary>
    /// Its body runs once. The first call caches the renderer, makes the color transparent and
    /// deactivates the object, so the public methods call it before they activate the object rather
    /// than after.
    /// </summary>
    private void GetMeshRenderer() {
        if (m_Renderer == null) {
            m_Renderer = this.transform.GetComponent<MeshRenderer>();
            m_Color.a = 0.0f;
            m_Renderer.material.SetColor("_Color", m_Color);
            gameObject.SetActive(false);
        }
    }

    // Use this for initialization
    void Start() {
    }

    //Function which is called after all update frame terminates.
    private void LateUpdate() {
        switch (m_Style) {
        case 1:
            m_FadeTime -= Time.deltaTime;
            if (m_FadeTime < 0f) {
                m_FadeTime = 0f;
                m_Color.a = 0f;
                m_Style = 0;
                gameObject.SetActive(false);
            } else {
                // Linear fade: with m_FadeTimes 0.5 and 0.25 seconds left, alpha is half the starting
                // alpha. A fade time of zero divides by zero here.
                m_Color.a = m_StartAlpha * m_FadeTime / m_FadeTimes;
                m_Renderer.material.SetColor("_Color", m_Color);
            }
            break;
        // Alpha rises to 1 whatever alpha the caller passed. With m_FadeTimes 0.5, after 0.2
        // seconds alpha is 0.4. The object stays active when the fade ends.
        case 2:
            m_FadeTime += Time.deltaTime;
            if (m_FadeTime > m_FadeTimes) {
                m_FadeTime = m_FadeTimes;
                m_Style = 0;
            }
            m_Color.a = m_FadeTime / m_FadeTimes;
            m_Renderer.material.SetColor("_Color", m_Color);
            break;
        }
    }

    public void FadeIn(Color color, float fFadeTime) {
        GetMeshRenderer();
        m_Style = 1;
        m_FadeTimes = fFadeTime;
        m_FadeTime = m_FadeTimes;
        m_StartAlpha = color.a;
        // Height is uirootHeight plus 2, and width follows the screen aspect: uirootHeight 720 on
        // a 1920x1080 screen gives 722 by about 1283.6.
        float fRotScale_ = RotationManager.Instance.uirootHeight + 2;
        m_vScale.Set(fRotScale_ * Screen.width / Screen.height, fRotScale_, 1.0f);
        this.transform.localScale = m_vScale;
        m_Color = color;
        m_Renderer.material.SetColor("_Color", m_Color);
        gameObject.SetActive(true);
    }

    public void FadeOut(Color color, float fFadeTime) {
        GetMeshRenderer();
        m_Style = 2;
        m_FadeTimes = fFadeTime;
        m_FadeTime = 0;
        float fRotScale_ = RotationManager.Instance.uirootHeight + 2;
        m_vScale.Set(fRotScale_ * Screen.width / Screen.height, fRotScale_, 1.0f);
        this.transform.localScale = m_vScale;
        m_Color = color;
        m_Color.a = 0f;
        m_Renderer.material.SetColor("_Color", m_Color);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the color at its own alpha with no animation; m_Style 0 leaves LateUpdate idle.
    /// </summary>
    public void FadeOn(Color color) {
        GetMeshRenderer();
        m_Style = 0;
        float fRotScale_ = RotationManager.Instance.uirootHeight + 2;
        m_vScale.Set(fRotScale_ * Screen.width / Screen.height, fRotScale_, 1.0f);
        this.transform.localScale = m_vScale;
        m_Color = color;
        m_Renderer.material.SetColor("_Color", m_Color);
        gameObject.SetActive(true);
    }

    public void FadeOff() {
        GetMeshRenderer();
        m_Style = 0;
        gameObject.SetActive(false);
    }
}
