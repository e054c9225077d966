using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives an object separate tap and hold actions: a tap runs the click list, holding it runs the
/// hold list instead (and the release that follows is not a tap).
/// </summary>
public class UI_ButtonOnOffDelayByHold : MonoBehaviour
{
    public float holdTime = 0.5f;

    private readonly List<ObjectState> _clickList = new List<ObjectState>();
    private readonly List<ObjectState> _holdList = new List<ObjectState>();
    private bool _pressed;
    private bool _held;
    private float _pressTime;

    public void AddObjectListByClick(ObjectState state)
    {
        _clickList.Add(state);
    }

    public void AddObjectListByHold(ObjectState state)
    {
        _holdList.Add(state);
    }

    public void ClearAllList()
    {
        _clickList.Clear();
        _holdList.Clear();
    }

    void OnPress(bool isPressed)
    {
        if (!enabled)
        {
            return;
        }

        _pressed = isPressed;
        if (isPressed)
        {
            _held = false;
            _pressTime = Time.unscaledTime;
        }
    }

    void Update()
    {
        if (_pressed && !_held && _holdList.Count > 0 && Time.unscaledTime - _pressTime >= holdTime)
        {
            _held = true;
            Run(_holdList);
        }
    }

    void OnClick()
    {
        if (!enabled || _held)
        {
            _held = false;
            return;
        }

        Run(_clickList);
    }

    private static void Run(List<ObjectState> list)
    {
        // Copied first: an event may change the lists (an icon re-registering itself).
        ObjectState[] states = list.ToArray();
        for (int i = 0; i < states.Length; ++i)
        {
            states[i].Apply();
        }
    }
}
