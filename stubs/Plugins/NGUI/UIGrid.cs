// Stand-in for NGUI: UIGrid, lays its children out in cells (rows or columns, maxPerLine per line).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
        CellSnap,
    }

    public enum Sorting
    {
        None,
        Alphabetic,
        Horizontal,
        Vertical,
        Custom,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    bool mReposition;

    // Set to lay the grid out on the next Update.
    public bool repositionNow
    {
        set { mReposition = value; }
    }

    void Start()
    {
        Reposition();
        UIScrollView.ContentLaidOut(transform);
    }

    void Update()
    {
        if (!mReposition) return;
        Reposition();
        UIScrollView.ContentLaidOut(transform);
    }

    // Children taking part in the layout, in layout order.
    public List<Transform> GetChildList()
    {
        List<Transform> list = NGUITools.ActiveChildren(transform);
        // Stable sorts: children that compare equal keep their order.
        if (sorting == Sorting.Alphabetic) return list.OrderBy(c => c.name, StringComparer.CurrentCulture).ToList();
        if (sorting == Sorting.Horizontal) return list.OrderBy(c => c.localPosition.x).ToList();
        if (sorting == Sorting.Vertical) return list.OrderByDescending(c => c.localPosition.y).ToList();
        return list;
    }

    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        // A placeholder grid has the children its prefab had (e.g. an item template): missing ones are made blank.
        for (int made = 0; index >= list.Count && made <= index && EngineLoop.IsPlaceholder(gameObject); made++)
        {
            transform.GetChild(transform.childCount);
            list = GetChildList();
        }
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    // Takes the child out of the layout and closes the gap.
    public bool RemoveChild(Transform t)
    {
        List<Transform> list = GetChildList();
        if (!list.Remove(t)) return false;
        ResetPosition(list);
        return true;
    }

    public void Reposition()
    {
        mReposition = false;
        ResetPosition(GetChildList());
    }

    // Height of the laid-out cells.
    public float GetHeight()
    {
        return Lines(GetChildList().Count, arrangement == Arrangement.Vertical) * cellHeight;
    }

    // Number of rows (or, down the columns, cells per column) the children fill.
    int Lines(int count, bool alongColumns)
    {
        if (count == 0) return 0;
        if (alongColumns) return maxPerLine > 0 ? Mathf.Min(count, maxPerLine) : count;
        return maxPerLine > 0 ? (count + maxPerLine - 1) / maxPerLine : 1;
    }

    // Places the children cell by cell from the top-left, then shifts all by the pivot.
    public void ResetPosition(List<Transform> list)
    {
        int x = 0, y = 0, maxX = 0, maxY = 0;
        foreach (Transform t in list)
        {
            Vector3 pos = t.localPosition;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0f) pos.x = Mathf.Round(pos.x / cellWidth) * cellWidth;
                if (cellHeight > 0f) pos.y = Mathf.Round(pos.y / cellHeight) * cellHeight;
            }
            else if (arrangement == Arrangement.Horizontal)
            {
                pos = new Vector3(cellWidth * x, -cellHeight * y, pos.z);
            }
            else
            {
                pos = new Vector3(cellWidth * y, -cellHeight * x, pos.z);
            }
            t.localPosition = pos;
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
        if (pivot == UIWidget.Pivot.TopLeft || arrangement == Arrangement.CellSnap) return;
        Vector2 po = UIWidget.PivotOffset(pivot);
        float cols = arrangement == Arrangement.Horizontal ? maxX : maxY;
        float rows = arrangement == Arrangement.Horizontal ? maxY : maxX;
        float fx = cols * cellWidth * po.x;
        float fy = -rows * cellHeight * (1f - po.y);
        foreach (Transform t in list)
        {
            Vector3 pos = t.localPosition;
            pos.x -= fx;
            pos.y -= fy;
            t.localPosition = pos;
        }
    }
}
