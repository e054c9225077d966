using UnityEngine;

/// <summary>
/// A popup PopupManager loads from its [PopupPrefab]. Init receives the parameter it was queued
/// or shown with; Close runs when the manager takes it down.
/// </summary>
public abstract class BasePopup : MonoBehaviour
{
    public abstract void Init(object init);

    public abstract void Close();
}
