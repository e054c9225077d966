// Stand-in for NGUI: UIScrollBar, a slider with a thumb size (barSize) that the game sets.
using UnityEngine;

public class UIScrollBar : UISlider
{
    float mSize = 1f;

    public float barSize
    {
        get { return mSize; }
        set { mSize = Mathf.Clamp01(value); }
    }
}
