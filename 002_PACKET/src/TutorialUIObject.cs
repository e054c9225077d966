/*
 * Holds a settable string key on a Unity component.
 */
using UnityEngine;

public class TutorialUIObject : MonoBehaviour
{
    public string TargetUINameKey { get; set; }
}
