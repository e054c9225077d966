using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The parts of a control, in ControlUiMode order. Filled from the children when empty.
/// </summary>
public class ButtonList : MonoBehaviour
{
    public List<Transform> m_ButtonList = new List<Transform>();

    void Awake()
    {
        if (m_ButtonList.Count == 0)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                m_ButtonList.Add(transform.GetChild(i));
            }
        }
    }
}
