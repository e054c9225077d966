/*
 * Keeps a health bar positioned over a freeze effect's transform each frame once Init supplies
 * that transform, and UpdateHpRatio sets the bar's fill. The slider's object is shown or hidden
 * according to whether the effect is in view, and the bar is placed in UI-root coordinates.
 */
using UnityEngine;

public class GameFreezeHp : MonoBehaviour
{
    public UISlider hpSlider;

    private Transform _fxTransform;
    private Vector3 _hpPos;

    public void Init(Transform freezeFxTransform)
    {
        _fxTransform = freezeFxTransform;
        hpSlider.gameObject.SetActive(true);
        hpSlider.value = 1f;
    }

    public void UpdateHpRatio(float ratio)
    {
        hpSlider.value = ratio;
    }

    void LateUpdate()
    {
        if (null == _fxTransform)
        {
            return;
        }

        // Assumes the 3D camera and its valtevikCamera exist whenever a transform is set.
        _hpPos = CameraController.camera3d.valtevikCamera.WorldToViewportPoint(_fxTransform.position);

        // A point counts as visible only when viewport x and y both lie within 0 to 1 and z is not
        // negative; for example, (1.2, 0.5, 5) hides the slider.
        bool isInsideScreen = false;
        if (IsInsideScreen(_hpPos))
        {
            isInsideScreen = true;
        }

        if (isInsideScreen)
        {
            if (!hpSlider.gameObject.activeSelf)
            {
                hpSlider.gameObject.SetActive(true);
            }

            Vector3 pos = _hpPos;
            pos.x = pos.x * RotationManager.Instance.uirootWidth;
            pos.y = pos.y * RotationManager.Instance.uirootHeight;
            pos.z = 0f;
            transform.localPosition = pos;
        }
        else
        {
            if (hpSlider.gameObject.activeSelf)
            {
                hpSlider.gameObject.SetActive(false);
            }
        }
    }

    bool IsInsideScreen(Vector3 position)
    {
        if (position.x < 0 || position.x > 1)
            return false;

        if (position.y < 0 || position.y > 1)
            return false;

        // behind
        if (position.z < 0)
            return false;

        return true;
    }
}
