using UnityEngine;

/// <summary>
/// A battle control (stick, attack, special, evasion, slider). NGUI presses and drags on it are
/// passed to ButtonManager under the control's name, with positions in UI-root units.
/// </summary>
public class Button2D : MonoBehaviour
{
    private float _widthRatio = 1f;
    private float _heightRatio = 1f;
    private bool _pressed;
    private bool _dragged;
    private int _touchID;
    private Vector3 _pressPos;
    private Vector3 _lastPos;

    void Awake()
    {
        CalcScreenSize();
    }

    /// <summary>Screen pixels to UI-root units; call again after the orientation changes.</summary>
    public void CalcScreenSize()
    {
        if (RotationManager.Instance != null && Screen.width > 0 && Screen.height > 0)
        {
            _widthRatio = (float)RotationManager.Instance.uirootWidth / Screen.width;
            _heightRatio = (float)RotationManager.Instance.uirootHeight / Screen.height;
        }
    }

    private Vector3 ToRootPos(Vector2 screenPos)
    {
        return new Vector3(screenPos.x * _widthRatio, screenPos.y * _heightRatio, 0f);
    }

    void OnPress(bool isPressed)
    {
        _touchID = UICamera.currentTouchID;
        if (isPressed)
        {
            _pressed = true;
            _dragged = false;
            _pressPos = ToRootPos(UICamera.lastEventPosition);
            _lastPos = _pressPos;
            ButtonManager.instance.OnPress(name, _touchID, _pressPos);
        }
        else
        {
            if (_pressed && !_dragged)
            {
                ButtonManager.instance.OnClick(name, _touchID);
            }

            Clear();
            ButtonManager.instance.OnRelease(name, _touchID);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (!_pressed)
        {
            return;
        }

        _dragged = true;
        _lastPos += new Vector3(delta.x * _widthRatio, delta.y * _heightRatio, 0f);
        ButtonManager.instance.OnDrag(name, _touchID, _pressPos, _lastPos);
    }

    void Update()
    {
        if (_pressed && !_dragged)
        {
            ButtonManager.instance.OnStationary(name, _touchID);
        }
    }

    /// <summary>Forgets the touch in progress (the control was hidden or the battle ended).</summary>
    public void Clear()
    {
        _pressed = false;
        _dragged = false;
    }

    void OnDisable()
    {
        Clear();
    }
}
