/*
 * Lazily creates one shared instance and relays each touch event to a multicast delegate field
 * that listeners combine with +=. Button2D raises press, then stationary each frame while held
 * without dragging, drag while moving, and on release a click (only if never dragged) before the
 * release itself. Dispose empties every field, so listeners must subscribe again afterwards.
 */
using UnityEngine;

/// <summary>
/// Hands the touches that the battle controls (Button2D) receive to whoever listens: press,
/// click, stationary hold, drag and release, each with the control's name and the touch id.
/// </summary>
public class ButtonManager
{
    public delegate void PressHandler(string sender, int id, Vector3 pos);
    public delegate void ClickHandler(string sender, int id);
    public delegate void StationaryHandler(string sender, int id);
    /// <summary>
    /// center is the press position and pos the position accumulated from drag deltas, both in
    /// UI-root units.
    /// </summary>
    public delegate void DragHandler(string sender, int id, Vector3 center, Vector3 pos);
    public delegate void ReleaseHandler(string sender, int id);

    private static ButtonManager _instance;

    public PressHandler pressHanders;
    public ClickHandler clickHandlers;
    public StationaryHandler stationaryHandlers;
    public DragHandler dragHandlers;
    public ReleaseHandler releaseHandlers;

    public static ButtonManager instance
    {
        get
        {
            if (_instance == null)
            {
                // Dispose never clears this instance, so the same object lives on with empty
                // handler fields.
                _instance = new ButtonManager();
            }

            return _instance;
        }
    }

    public void OnPress(string sender, int id, Vector3 pos)
    {
        // A field with no subscribers is null, so each relay does nothing then.
        if (pressHanders != null) pressHanders(sender, id, pos);
    }

    public void OnClick(string sender, int id)
    {
        if (clickHandlers != null) clickHandlers(sender, id);
    }

    public void OnStationary(string sender, int id)
    {
        if (stationaryHandlers != null) stationaryHandlers(sender, id);
    }

    public void OnDrag(string sender, int id, Vector3 center, Vector3 pos)
    {
        if (dragHandlers != null) dragHandlers(sender, id, center, pos);
    }

    public void OnRelease(string sender, int id)
    {
        if (releaseHandlers != null) releaseHandlers(sender, id);
    }

    /// <summary>Drops every listener (on leaving a battle).</summary>
    public void Dispose()
    {
        pressHanders = null;
        clickHandlers = null;
        stationaryHandlers = null;
        dragHandlers = null;
        releaseHandlers = null;
    }
}
