using UnityEngine;

/// <summary>
/// The mission objective banner ("defeat all enemies", "survive 60s"...): a string-table text
/// with arguments, hidden after a while unless told to stay.
/// </summary>
public class ShowMissionMsg : MonoBehaviour
{
    private const float SHOW_TIME = 3.0f;

    private UILabel _label;
    private float _remain;

    private UILabel label
    {
        get
        {
            if (_label == null)
            {
                _label = transform.Find("Label").GetComponent<UILabel>();
            }

            return _label;
        }
    }

    public void Show(string stringID, bool isAutoDisable, params object[] args)
    {
        gameObject.SetActive(true);
        label.SetTextByLocalizedString(stringID, args);
        _remain = isAutoDisable ? SHOW_TIME : 0f;
    }

    public void Hide()
    {
        _remain = 0f;
        gameObject.SetActive(false);
    }

    void Update()
    {
        if (_remain <= 0f)
        {
            return;
        }

        _remain -= Time.deltaTime;
        if (_remain <= 0f)
        {
            gameObject.SetActive(false);
        }
    }
}
