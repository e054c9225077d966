/// <summary>
///     EventState가 EventTrigger의 id에 대기하기 위한 상태 세팅 전용 클래스
/// </summary>
public class PendingEventTriggerInfo
{
    /// <summary>
    /// Records which trigger led to m_event and whether it is a first trigger.
    /// </summary>
    public PendingEventTriggerInfo(BaseEventTrigger _parent, BaseEventTrigger _event, bool _isFirst)
    {
        m_parent = _parent;
        m_event = _event;
        m_isFirst = _isFirst;
    }

    public bool m_isFirst;
    public BaseEventTrigger m_parent;
    public BaseEventTrigger m_event;
}
