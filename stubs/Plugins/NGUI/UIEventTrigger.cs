// Stand-in for NGUI: UIEventTrigger, runs its delegate lists on the UI events it receives.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onPress = new List<EventDelegate>();

    void OnPress(bool pressed)
    {
        if (pressed) EventDelegate.Execute(onPress);
    }

    void OnClick()
    {
        EventDelegate.Execute(onClick);
    }
}
