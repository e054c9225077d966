using UnityEngine;

/// <summary>
/// Keeps the particles below it at real-time speed while game time is slowed (menus and
/// tutorial pauses).
/// </summary>
public class ParticleRealTimeUpdater : MonoBehaviour
{
    private ParticleSystem[] _systems;

    void Start()
    {
        _systems = GetComponentsInChildren<ParticleSystem>(true);
    }

    void Update()
    {
        if (_systems == null)
            return;

        float speed = Time.timeScale > 0.01f ? 1f / Time.timeScale : 100f;
        for (int i = 0; i < _systems.Length; ++i)
        {
            if (_systems[i] != null)
                _systems[i].playbackSpeed = speed;
        }
    }
}
