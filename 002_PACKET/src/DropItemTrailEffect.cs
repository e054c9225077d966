using UnityEngine;

/// <summary>
/// The trail a dropped item draws while it flies to the player; active until it arrives after
/// flyTime seconds.
/// </summary>
public class DropItemTrailEffect : MonoBehaviour
{
    public float flyTime = 1f;
    private float _time;

    void OnEnable()
    {
        _time = 0f;
    }

    void Update()
    {
        _time += Time.deltaTime;
    }

    public bool IsActive()
    {
        return _time < flyTime;
    }
}
