using UnityEngine;

/// <summary>
/// Keeps its children hidden for delayTime seconds after the effect starts, shows them for
/// lifeTime seconds (0: for good), then reports the object as finished.
/// </summary>
public class ChildrenDelayScript : MonoBehaviour
{
    public float delayTime;
    public float lifeTime;

    private float _time;
    private bool _shown;

    void OnEnable()
    {
        _time = 0f;
        _shown = false;
        SetChildrenActive(delayTime <= 0f);
        _shown = delayTime <= 0f;
    }

    void Update()
    {
        _time += Time.deltaTime;
        if (_shown == false && _time >= delayTime)
        {
            _shown = true;
            SetChildrenActive(true);
        }
    }

    private void SetChildrenActive(bool active)
    {
        for (int i = 0; i < transform.childCount; ++i)
            transform.GetChild(i).gameObject.SetActive(active);
    }

    public bool IsEndObjectScript()
    {
        if (lifeTime <= 0f)
            return _shown;
        return _time >= delayTime + lifeTime;
    }
}
