using UnityEngine;

/// <summary>
/// A speech bubble over an actor in battle: the text for a while, following the actor's screen
/// position the HUD passes in each frame, then hidden.
/// </summary>
public class GameBubbleText : MonoBehaviour
{
    public UISprite sprBubble;

    private UILabel _label;
    private Actor _actor;
    private float _remain;

    public Actor actor
    {
        get { return _actor; }
    }

    private void Bind()
    {
        if (sprBubble == null) sprBubble = transform.Find("Bubble").GetComponent<UISprite>();
        if (_label == null) _label = transform.Find("Bubble/Label").GetComponent<UILabel>();
    }

    public void Activate(bool active, Actor target, string stringId, float displayTime)
    {
        Bind();
        _actor = target;
        gameObject.SetActive(active);
        if (!active)
        {
            return;
        }

        _label.text = TableManager.instance.GetStringData(stringId);
        _remain = displayTime;
    }

    /// <summary>Moves the bubble to its place for this frame and counts its time down.</summary>
    public void UpdateTime(float deltaTime, Vector3 screenPos)
    {
        transform.localPosition = screenPos;
        _remain -= deltaTime;
        if (_remain <= 0f)
        {
            gameObject.SetActive(false);
        }
    }
}
