/*
 * Deactivates its object lifetime seconds after each enable, restarting the timer on every
 * re-enable.
 */
using UnityEngine;

public class DisableAfterTime : MonoBehaviour
{
    public float lifetime;

    void OnEnable()
    {
        CancelInvoke("Disable");
        Invoke("Disable", lifetime);
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }
}
