// Stand-in for NGUI: UIScrollBar, a slider whose thumb size (barSize) shows the visible share of a scroll view.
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
