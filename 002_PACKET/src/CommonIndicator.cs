using UnityEngine;

/// <summary>
/// A badge put on a menu button that shows while its condition holds. The condition is checked
/// again every second; the badge's content ("Content") appears and disappears with it.
/// </summary>
public class CommonIndicator : MonoBehaviour
{
    private const float CHECK_INTERVAL = 1.0f;

    private _conditionChecker _checker;
    private UILabel _titleLabel;
    private GameObject _content;
    private bool _isShown;
    private float _nextCheck;

    /// <summary>Makes the badge from its prefab under the button and sets it up.</summary>
    public static CommonIndicator Create(GameObject parent, GameObject prefab, string title, _conditionChecker checker)
    {
        GameObject obj = NGUITools.AddChild(parent, prefab);
        obj.name = prefab != null ? prefab.name : "Indicator";
        CommonIndicator indicator = obj.GetComponent<CommonIndicator>();
        if (indicator == null)
        {
            indicator = obj.AddComponent<CommonIndicator>();
        }

        indicator.Initialize();
        indicator.SetIndicator(title, checker);
        return indicator;
    }

    protected virtual void Initialize()
    {
        _content = transform.Find("Content").gameObject;
        _titleLabel = transform.Find("Content/Label").GetComponent<UILabel>();
        _content.SetActive(false);
        _isShown = false;
    }

    public virtual void SetIndicator(string inTitle, _conditionChecker delConditionChecker)
    {
        _checker = delConditionChecker;
        if (_titleLabel != null)
        {
            _titleLabel.text = inTitle;
        }

        Show();
    }

    /// <summary>Shows the badge if its condition holds now (hides it otherwise).</summary>
    public void Show()
    {
        if (_content == null)
        {
            return;
        }

        bool show = _checker != null && _checker();
        _content.SetActive(show);
        if (show && !_isShown)
        {
            DoSomethingWhenShow();
        }

        _isShown = show;
        _nextCheck = Time.unscaledTime + CHECK_INTERVAL;
    }

    public void Close()
    {
        if (_content != null)
        {
            _content.SetActive(false);
        }

        _isShown = false;
    }

    /// <summary>The subclass's animation when the badge appears.</summary>
    protected virtual void DoSomethingWhenShow()
    {
    }

    void Update()
    {
        if (_checker != null && Time.unscaledTime >= _nextCheck)
        {
            Show();
        }
    }
}
