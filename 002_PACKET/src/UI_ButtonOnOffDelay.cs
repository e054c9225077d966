using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button that, a moment after it is tapped (so its press animation shows), switches objects
/// on and off. Entry 0 is the object to show, entry 1 the one to hide.
/// </summary>
public class UI_ButtonOnOffDelay : MonoBehaviour
{
    public float delay = 0.1f;
    public List<ObjectState> objectList = new List<ObjectState>();

    private bool _running;

    public void SetObject(int index, GameObject obj)
    {
        while (objectList.Count <= index)
        {
            ObjectState state = new ObjectState();
            state.Type = objectList.Count == 0 ? ObjectType.Enable : ObjectType.Disable;
            objectList.Add(state);
        }

        objectList[index].obj = obj;
    }

    void OnClick()
    {
        if (!enabled || _running)
        {
            return;
        }

        StartCoroutine(ApplyDelayed());
    }

    private IEnumerator ApplyDelayed()
    {
        _running = true;
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        _running = false;
        // Shown objects first, so a hidden parent cannot swallow the one being shown.
        for (int i = 0; i < objectList.Count; ++i)
        {
            objectList[i].Apply();
        }
    }
}
