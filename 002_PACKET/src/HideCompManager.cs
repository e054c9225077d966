/*
 * Each Update casts a ray from the camera to its lock-on target against the PropWall layer and
 * collects the renderers it hits. Hidden renderers that are no longer hit, or have been destroyed,
 * are re-enabled and forgotten. Newly hit renderers are disabled and remembered in _hidden, so
 * only walls this class turned off are ever turned back on. Update has to be called repeatedly for
 * the walls to follow the camera.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hides the renderers of walls standing between the camera and what it follows, and shows them
/// again once they no longer block the view.
/// </summary>
public class HideCompManager
{
    private readonly Camera3D _camera;
    private readonly List<Renderer> _hidden = new List<Renderer>();
    private readonly List<Renderer> _blocking = new List<Renderer>();

    public HideCompManager(Camera3D camera)
    {
        _camera = camera;
    }

    public void Update()
    {
        // _blocking is rebuilt from scratch on each call, so with no camera or no target every
        // hidden wall reappears below.
        _blocking.Clear();

        if (_camera != null && _camera.lockOnObject != null)
        {
            Vector3 from = _camera.transform.position;
            Vector3 to = _camera.lockOnObject.transform.position;
            Vector3 dir = to - from;
            float distance = dir.magnitude;
            if (distance > 0f)
            {
                int mask = 1 << LayerMask.NameToLayer("PropWall");
                // RaycastAll returns every hit along the segment, not just the nearest, so all
                // walls in between are hidden.
                RaycastHit[] hits = Physics.RaycastAll(from, dir / distance, distance, mask);
                for (int i = 0; hits != null && i < hits.Length; ++i)
                {
                    if (hits[i].collider == null)
                        continue;
                    Renderer renderer = hits[i].collider.GetComponent<Renderer>();
                    if (renderer != null)
                        _blocking.Add(renderer);
                }
            }
        }

        // The loop runs backwards so RemoveAt does not skip the entry that shifts into the removed
        // slot.
        for (int i = _hidden.Count - 1; i >= 0; --i)
        {
            // Renderers that have been destroyed compare equal to null under Unity's object check,
            // so they are just dropped.
            if (_hidden[i] == null || _blocking.Contains(_hidden[i]) == false)
            {
                if (_hidden[i] != null)
                    _hidden[i].enabled = true;
                _hidden.RemoveAt(i);
            }
        }

        for (int i = 0; i < _blocking.Count; ++i)
        {
            // Skips walls already hidden, and also a renderer collected twice through several
            // colliders on one object.
            if (_hidden.Contains(_blocking[i]))
                continue;
            _blocking[i].enabled = false;
            _hidden.Add(_blocking[i]);
        }
    }
}
