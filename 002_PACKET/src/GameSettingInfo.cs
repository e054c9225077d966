/*
 * Holds an event script's triggers, keyed by integer id, with id 0 used as the entry trigger, plus
 * two trigger kinds. A script with no triggers counts as invalid, and saved trigger ids are
 * resolved through the id lookup.
 */
using System.Collections.Generic;

public class EventScriptObject
{
    public string m_scriptName;
    public Dictionary<int, BaseEventTrigger> m_dataDic;

    /// <summary>
    /// Returns null for an unknown id, such as -1 from a string id that failed to parse.
    /// </summary>
    public BaseEventTrigger GetEventTriggerOfID(int int_id)
    {
        BaseEventTrigger trigger = null;
        if (m_dataDic.TryGetValue(int_id, out trigger) == true)
        {
            return trigger;
        }

        return null;
    }

    public BaseEventTrigger GetFirstTrigger()
    {
        return GetEventTriggerOfID(0);
    }

    /// <summary>
    /// Gives each trigger a back reference to this script.
    /// </summary>
    public void SetTriggerOwner()
    {
        if (m_dataDic != null)
        {
            foreach (var itr in m_dataDic)
            {
                itr.Value.m_ownerEventScript = this;
            }
        }
    }

    public bool IsValid()
    {
        // m_dataDic must be non-null here, unlike in SetTriggerOwner.
        return m_dataDic.Count > 0 ? true : false;
    }
}

public class FirstEventTrigger : BaseEventTrigger
{
    public FirstEventTrigger()
    {
        this.dataType = EventTriggerType.FirstEventTrigger;

        this.id = 0;
        // Both conditions are the constant "true", and the event type is NONE.
        m_ActivateData.m_Condition = "true";
        m_DeactivateData.m_Condition = "true";
        m_EventType = E_EVENT_TYPE.NONE;
    }
}

public class NormalEventTrigger : BaseEventTrigger
{
    public NormalEventTrigger()
    {
        this.dataType = EventTriggerType.NormalEventTrigger;

        this.id = 0;
    }

    override public Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> ret = base.Serialize();
        {
            ret.Add("EventType", m_EventType);
            ret.Add("EventValue", m_EventValue);
        }

        return ret;
    }

    override public void Deserialize(Dictionary<string, object> dic)
    {
        base.Deserialize(dic);
        m_EventType = dic.GetEnum<E_EVENT_TYPE>("EventType");
        m_EventValue = dic.GetString("EventValue");
    }

    public override E_EVENT_TYPE GetEventType()
    {
        return m_EventType;
    }
}
