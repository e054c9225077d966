/*
 * Overrides the ListView layout to fill each line with max_gridCount cells before starting the
 * next. Content length is measured in lines, so the scroll bar tracks lines rather than items.
 */
using UnityEngine;

/// <summary>
/// A ListView laying items out in lines of max_gridCount cells (inventory grids).
/// </summary>
public class GridListView : ListView
{
    protected override void LayoutItems()
    {
        // A count of 0 or less is treated as 1, giving one item per line.
        int perLine = Mathf.Max(1, _property.max_gridCount);
        for (int i = 0; i < _items.Count; ++i)
        {
            int line = i / perLine;
            int cell = i % perLine;
            if (_property.isVertical)
            {
                float x = _property.offset_gridPosition + cell * _property.itemWidth;
                float y = _property.itemTopPosition - line * _property.itemHeight + _totalDistance;
                _items[i].transform.localPosition = new Vector3(x, y, _property.itemPosZ);
            }
            else
            {
                // Horizontally, lines become columns running to the right, and cells stack
                // downward within each column.
                float x = -_property.itemTopPosition + line * _property.itemWidth - _totalDistance;
                float y = _property.offset_gridPosition - cell * _property.itemHeight;
                _items[i].transform.localPosition = new Vector3(x, y, _property.itemPosZ);
            }
        }
    }

    protected override float GetContentLength()
    {
        int perLine = Mathf.Max(1, _property.max_gridCount);
        // This rounds up: 9 items at 4 per line need 3 lines.
        int lines = (_itemDatas.Count + perLine - 1) / perLine;
        return lines * (_property.isVertical ? _property.itemHeight : _property.itemWidth);
    }
}
