using UnityEngine;

/// <summary>
/// One thing a delayed button does when pressed: show or hide an object, play a tween on it
/// forward or back, or run an event.
/// </summary>
public class ObjectState
{
    public ObjectType Type = ObjectType.Event;
    public GameObject obj;
    public EventDelegate onEvent;

    public void Apply()
    {
        switch (Type)
        {
            case ObjectType.Enable:
                if (obj != null) obj.SetActive(true);
                break;
            case ObjectType.Disable:
                if (obj != null) obj.SetActive(false);
                break;
            case ObjectType.TweenOn:
                if (obj != null)
                {
                    obj.SetActive(true);
                    UITweener tween = obj.GetComponent<UITweener>();
                    if (tween != null) tween.PlayForward();
                }
                break;
            case ObjectType.TweenOff:
                if (obj != null)
                {
                    UITweener tween = obj.GetComponent<UITweener>();
                    if (tween != null) tween.PlayReverse();
                }
                break;
            case ObjectType.Event:
                if (onEvent != null) onEvent.Execute();
                break;
        }
    }
}
