using UnityEngine;

/// <summary>
/// The tutorial help window (opened by tutorial scripts): the help window under its own prefab.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WINDOWUI__WindowHelpTuto)]
public class WindowHelpTuto : WindowHelp
{
}
