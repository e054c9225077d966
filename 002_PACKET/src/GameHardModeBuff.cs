/*
 * Shows a status effect's icon and a description popup that appears while the buff is pressed.
 * SetStatusEffectInfo must run first to find the child objects and fill them; until then Update
 * does nothing. OnPress sets the show flag and restarts the shared timer. Update then fades the
 * popup in over 0.2 seconds, or after release waits 1 second, fades it out over 0.5 seconds and
 * hides it.
 */
using UnityEngine;

public class GameHardModeBuff : MonoBehaviour
{
    private Transform _tfDesc;
    private UILabel _descLabel;
    private UISprite _descSprite;
    private bool _showDesc;

    /// <summary>
    /// Seconds elapsed in the current fade phase; OnPress resets it to zero on both press and
    /// release.
    /// </summary>
    private float t;

    private void Awake()
    {
    }

    private void Update()
    {
        if (null == _tfDesc)
        {
            return;
        }

        if (_showDesc)
        {
            if (_tfDesc.gameObject.activeSelf == false)
            {
                _tfDesc.gameObject.SetActive(true);
            }
         
            // The background is refitted every frame while shown, so it follows the label's
            // current size.
            ResizeDescBgSprite();

            float targetAlpha = 0.2f;
            if (t < targetAlpha)
            {
                // Alpha rises linearly with time, e.g. t = 0.1 gives 0.5.
                float alpha = 0f + 1f * (t / targetAlpha);
                _descLabel.alpha = alpha;
                _descSprite.alpha = alpha;
                t += Time.deltaTime;
            }
        }
        else
        {
            float targetAlpha = 0.5f;
            if (_tfDesc.gameObject.activeSelf == true)
            {
                if (t < 1f)
                {
                    t += Time.deltaTime;
                }
                else if (t < 1f + targetAlpha)
                {
                    // Alpha falls linearly after the 1 second hold, e.g. t = 1.25 gives 1 -
                    // 0.25/0.5 = 0.5.
                    float alpha = 1f + -1f * ((t - 1f) / targetAlpha);
                    _descLabel.alpha = alpha;
                    _descSprite.alpha = alpha;
                    t += Time.deltaTime;
                }
                else
                {
                    _tfDesc.gameObject.SetActive(false);
                }
            }
        }
    }

    public void SetStatusEffectInfo(StatusEffectDataInfo info)
    {
        if (info == null) 
        {
            return;
        }

        _tfDesc = transform.FindChild("Desc");
        _tfDesc.gameObject.SetActive(true);
        transform.FindChild("Icon").GetComponent<UISprite>().spriteName = info.iconSpriteName;

        _descLabel = _tfDesc.FindChild("Label").GetComponent<UILabel>();
        _descLabel.SetTextByLocalizedString(info.descriptionStringId);

        _descSprite = _tfDesc.FindChild("Sprite").GetComponent<UISprite>();
        // The background is sized to the label plus 28 by 16 of padding while Desc is active, then
        // Desc stays hidden until a press.
        _descSprite.width = _descLabel.width + 28;
        _descSprite.height = _descLabel.height + 16;
        _tfDesc.gameObject.SetActive(false);
    }

    private void ResizeDescBgSprite()
    {
        if (null != _descLabel && null != _descSprite)
        {
            _descSprite.width = _descLabel.width + 28;
            _descSprite.height = _descLabel.height + 16;
        }
    }

    void OnPress(bool isPress)
    {
        _showDesc = isPress;
        t = 0f;
    }

    void OnClick()
    {

    }
}
