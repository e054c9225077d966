/*
 * Fills the odds popup of a gacha box. SetRatioLabel shows how many results the box has and the
 * sum of their ratio weights. SetListView turns each result into a GachaListItemData and hands the
 * rows, with a fixed layout, to the ListView under the scroll view. The label and the ListView are
 * looked up on first use and cached.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The odds popup of a gacha box: every possible result with its chance, as a list.
/// </summary>
public class PopGachaList : MonoBehaviour
{
    private const string ITEM_PREFAB_PATH = "UI/M4_UI/ScrollViewItem/GachaListItem";

    private ListView _listView;
    private UILabel _ratioLabel;

    public void SetRatioLabel(GachaBoxData gachaBox)
    {
        if (_ratioLabel == null)
        {
            _ratioLabel = transform.Find("Window/LabelRatio").GetComponent<UILabel>();
        }

        // Sums the integer weights: three results with ratios 10, 30 and 60 show as "3 / 100".
        int totalRatio = 0;
        for (int i = 0; i < gachaBox.randomBoxItemData.Count; ++i)
        {
            totalRatio += gachaBox.randomBoxItemData[i].Ratio;
        }

        _ratioLabel.text = string.Format("{0} / {1}", gachaBox.randomBoxItemData.Count, totalRatio);
    }

    /// <summary>Lists the box's results; each row is a GachaListItem.</summary>
    public void SetListView(List<RandomBoxItemData> itemDatas)
    {
        gameObject.SetActive(true);
        GameObject listRoot = transform.Find("Window/Scroll View").gameObject;
        if (_listView == null)
        {
            // Reuses the scroll view's ListView and adds one if the prefab has none.
            _listView = listRoot.GetComponent<ListView>();
            if (_listView == null)
            {
                _listView = listRoot.AddComponent<ListView>();
            }
        }

        List<ListItemData> datas = new List<ListItemData>(itemDatas.Count);
        for (int i = 0; i < itemDatas.Count; ++i)
        {
            // Each row gets its index in the result list along with its data.
            datas.Add(new GachaListItemData(i, itemDatas[i]));
        }

        ListProperties prop = new ListProperties();
        prop.isVertical = true;
        prop.max_lineCount = 6;
        prop.listWidth = 640;
        prop.listHeight = 480;
        prop.itemWidth = 640;
        prop.itemHeight = 90;
        // The list's top edge is half of the 480 height, so the first row's centre sits at 240 −
        // 45 = 195.
        prop.itemTopPosition = 240 - prop.itemHeight * 0.5f;

        GameObject prefab = jRes.LoadData_UI<GameObject>(ITEM_PREFAB_PATH);
        _listView.CreateList<GachaListItem>(prefab, prop, datas, null);
    }

    public void OnClickClose()
    {
        gameObject.SetActive(false);
    }
}
