using UnityEngine;

/// <summary>
/// One running event buff in the event-buff window: icon, name, description, bonus rate and
/// period.
/// </summary>
public class EventBuffListItem : MonoBehaviour
{
    private JsonEventBuff _eventBuff;

    public JsonEventBuff eventBuff
    {
        get { return _eventBuff; }
    }

    public void SetData(WindowEventBuff window, JsonEventBuff buff, EventBuffData data)
    {
        _eventBuff = buff;
        transform.Find("Icon").GetComponent<UISprite>().spriteName = data.IconImg;
        transform.Find("LabelName").GetComponent<UILabel>().SetTextByLocalizedString(data.EventName);
        transform.Find("LabelDesc").GetComponent<UILabel>().SetTextByLocalizedString(data.Desc, buff.Rate);
        transform.Find("LabelPeriod").GetComponent<UILabel>().text = string.Format("{0} ~ {1}", buff.Start, buff.End);
    }
}
