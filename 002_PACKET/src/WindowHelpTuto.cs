using UnityEngine;

/// <summary>
/// The tutorial help window (opened by tutorial scripts): pages of explanations turned with Prev / Next, closed with Close or Back.
/// </summary>
[WindowPrefab(WindowPrefabPath.M4_UI__WINDOWUI__WindowHelpTuto)]
public class WindowHelpTuto : BaseSubWindow
{
    private int _page;

    void Awake()
    {
        EventDelegate.Set(transform.Find("Window/BtnPrev").GetComponent<UIButton>().onClick, OnClickPrev);
        EventDelegate.Set(transform.Find("Window/BtnNext").GetComponent<UIButton>().onClick, OnClickNext);
        EventDelegate.Set(transform.Find("Window/BtnClose").GetComponent<UIButton>().onClick, OnClickBackButton);
    }

    void OnEnable()
    {
        ShowPage(0);
    }

    private int PageCount
    {
        get { return Mathf.Max(1, transform.Find("Window/Pages").childCount); }
    }

    private void ShowPage(int page)
    {
        _page = Mathf.Clamp(page, 0, PageCount - 1);
        Transform pages = transform.Find("Window/Pages");
        for (int i = 0; i < pages.childCount; ++i)
        {
            pages.GetChild(i).gameObject.SetActive(i == _page);
        }

        transform.Find("Window/LabelPage").GetComponent<UILabel>().text = string.Format("{0}/{1}", _page + 1, PageCount);
    }

    void OnClickPrev()
    {
        ShowPage(_page - 1);
    }

    void OnClickNext()
    {
        ShowPage(_page + 1);
    }

    public override void OnClickBackButton()
    {
        SetWindowActive(false);
    }
}
