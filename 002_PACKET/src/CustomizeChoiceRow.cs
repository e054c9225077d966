using UnityEngine;

/// <summary>
/// Character creation: a row of choices (eye colour, hair colour, hair, face). Init selects the first one.
/// </summary>
public class CustomizeChoiceRow : MonoBehaviour
{
    public int selectIndex = 0;

    public void Init()
    {
        Select(0);
    }

    /// <summary>Marks choice index (its "Select" child) and unmarks the others.</summary>
    public void Select(int index)
    {
        selectIndex = index;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform mark = transform.GetChild(i).Find("Select");
            if (mark != null)
            {
                mark.gameObject.SetActive(i == index);
            }
        }
    }
}
