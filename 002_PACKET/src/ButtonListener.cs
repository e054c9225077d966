using UnityEngine;

/// <summary>
/// Passes NGUI taps, presses and drags on its object to the delegates set on it. index tells
/// several listeners apart (team slot number); by default it is the number in the object's or
/// its parent's name ("Team2" -> 2).
/// </summary>
public class ButtonListener : MonoBehaviour
{
    public delegate void ClickedDelegate(ButtonListener btn);
    public delegate void PressedDelegate(ButtonListener btn, bool isPress);
    public delegate void DragedDelegate(ButtonListener btn, Vector2 delta);

    public int index = -1;

    public ClickedDelegate OnClicked;
    public PressedDelegate OnPressed;
    public DragedDelegate OnDraged;

    void Awake()
    {
        if (index < 0)
        {
            index = ReadIndex(name);
            if (index < 0 && transform.parent != null)
            {
                index = ReadIndex(transform.parent.name);
            }

            if (index < 0)
            {
                index = 0;
            }
        }
    }

    private static int ReadIndex(string objName)
    {
        int end = objName.Length;
        int start = end;
        while (start > 0 && char.IsDigit(objName[start - 1]))
        {
            --start;
        }

        int value;
        if (start < end && int.TryParse(objName.Substring(start), out value))
        {
            return value;
        }

        return -1;
    }

    void OnClick()
    {
        if (OnClicked != null) OnClicked(this);
    }

    void OnPress(bool isPress)
    {
        if (OnPressed != null) OnPressed(this, isPress);
    }

    void OnDrag(Vector2 delta)
    {
        if (OnDraged != null) OnDraged(this, delta);
    }
}
