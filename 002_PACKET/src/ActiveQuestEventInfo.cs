using System.Collections.Generic;
using System.Text;

/// <summary>
/// A running event script (tutorial or quest event): which of its triggers wait for an event
/// (pending), which are running (active), and which finished triggers still wait for one of their
/// successors (parent pending).
///
/// A pending trigger fires when its event arrives (a trigger with no event type fires at once) and
/// its activate condition holds: its activate script runs and it becomes active. An active trigger
/// ends when its deactivate condition holds: its deactivate script runs and its successors become
/// pending. Conditions are Lua expressions. When nothing is pending or active the script is over.
/// </summary>
public class ActiveQuestEventInfo
{
    private const string CONDITION_RESULT = "__event_condition_result";

    public string m_questID;
    public bool m_bSaveState;

    public List<PendingEventTriggerInfo> m_pendingTriggers = new List<PendingEventTriggerInfo>();
    public List<BaseEventTrigger> m_activeTriggers = new List<BaseEventTrigger>();
    public List<BaseEventTrigger> m_parentPendingTriggers = new List<BaseEventTrigger>();

    private bool m_terminated = false;

    public bool IsActive()
    {
        return m_pendingTriggers.Count > 0 || m_activeTriggers.Count > 0;
    }

    public void AddPendingeTrigger(BaseEventTrigger parent, BaseEventTrigger trigger)
    {
        if (trigger == null)
            return;

        for (int i = 0; i < m_pendingTriggers.Count; ++i)
        {
            if (m_pendingTriggers[i].m_event == trigger)
                return;
        }

        bool isFirst = trigger.dataType == EventTriggerType.FirstEventTrigger;
        m_pendingTriggers.Add(new PendingEventTriggerInfo(parent, trigger, isFirst));
        m_terminated = false;

        EventManager.Instance.OnPendingEventChanged();
    }

    /// <summary>
    /// The trigger has finished: each of its successors waits now, and the trigger is kept as
    /// their parent until one of them fires.
    /// </summary>
    public void AddNextSubPendingTriggers(BaseEventTrigger trigger)
    {
        if (trigger == null)
            return;

        bool added = false;
        for (int i = 0; i < trigger.GetNextTriggersCount(); ++i)
        {
            BaseEventTrigger next = trigger.GetNextTriggers(i);
            if (next == null)
                continue;

            AddPendingeTrigger(trigger, next);
            added = true;
        }

        if (added && !m_parentPendingTriggers.Contains(trigger))
            m_parentPendingTriggers.Add(trigger);
    }

    public void AddActiveTrigger(BaseEventTrigger trigger)
    {
        if (trigger == null || m_activeTriggers.Contains(trigger))
            return;

        m_activeTriggers.Add(trigger);
        m_terminated = false;

        EventManager.Instance.OnActiveEventChanged();
    }

    /// <summary>
    /// An event arrived: pending triggers waiting for it fire. True when one did.
    /// </summary>
    public bool ProcessPendingTrigger(E_EVENT_TYPE eventType, int eventValue)
    {
        bool changed = false;

        int i = 0;
        while (i < m_pendingTriggers.Count)
        {
            PendingEventTriggerInfo pending = m_pendingTriggers[i];
            BaseEventTrigger trigger = pending.m_event;

            if (trigger != null && trigger.GetEventType() == eventType && IsEventValueMatch(trigger, eventValue)
                && CheckCondition(trigger.GetActivateEvent()))
            {
                ActivatePending(pending);
                changed = true;
                // The list may have lost several entries; start over.
                i = 0;
                continue;
            }

            ++i;
        }

        return changed;
    }

    /// <summary>
    /// Once a frame: triggers without an event fire when their condition holds, and active
    /// triggers end when theirs does. A script with nothing left reports its end.
    /// </summary>
    public void Update()
    {
        int i = 0;
        while (i < m_pendingTriggers.Count)
        {
            PendingEventTriggerInfo pending = m_pendingTriggers[i];
            if (pending.m_event != null && pending.m_event.GetEventType() == E_EVENT_TYPE.NONE
                && CheckCondition(pending.m_event.GetActivateEvent()))
            {
                ActivatePending(pending);
                i = 0;
                continue;
            }

            ++i;
        }

        i = 0;
        while (i < m_activeTriggers.Count)
        {
            BaseEventTrigger trigger = m_activeTriggers[i];
            if (trigger != null && CheckCondition(trigger.GetDeactivateEvent()))
            {
                m_activeTriggers.RemoveAt(i);
                RunScript(trigger.GetDeactivateEvent());
                AddNextSubPendingTriggers(trigger);

                EventManager.Instance.OnActiveEventChanged();
                continue;
            }

            ++i;
        }

        if (!IsActive() && !m_terminated)
        {
            m_terminated = true;
            EventManager.Instance.OnNotifyEventTerminated(m_questID);
        }
    }

    public void CloseAllActiveTriggers(bool runDeactivateScript)
    {
        if (runDeactivateScript)
        {
            for (int i = 0; i < m_activeTriggers.Count; ++i)
            {
                if (m_activeTriggers[i] != null)
                    RunScript(m_activeTriggers[i].GetDeactivateEvent());
            }
        }

        m_activeTriggers.Clear();
    }

    public void Clear()
    {
        m_pendingTriggers.Clear();
        m_activeTriggers.Clear();
        m_parentPendingTriggers.Clear();
    }

    public string GetDebugString()
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < m_pendingTriggers.Count; ++i)
        {
            PendingEventTriggerInfo pending = m_pendingTriggers[i];
            sb.AppendFormat("  Pending {0} (parent {1}) event={2} value={3}\n",
                pending.m_event != null ? pending.m_event.id : -1,
                pending.m_parent != null ? pending.m_parent.id : -1,
                pending.m_event != null ? pending.m_event.GetEventType().ToString() : string.Empty,
                pending.m_event != null ? pending.m_event.GetEventValue() : string.Empty);
        }

        for (int i = 0; i < m_activeTriggers.Count; ++i)
        {
            if (m_activeTriggers[i] != null)
                sb.AppendFormat("  Active {0}\n", m_activeTriggers[i].id);
        }

        for (int i = 0; i < m_parentPendingTriggers.Count; ++i)
        {
            if (m_parentPendingTriggers[i] != null)
                sb.AppendFormat("  PendingParent {0}\n", m_parentPendingTriggers[i].id);
        }

        return sb.ToString();
    }

    private void ActivatePending(PendingEventTriggerInfo pending)
    {
        BaseEventTrigger trigger = pending.m_event;
        m_pendingTriggers.Remove(pending);

        // Siblings of a keep-only-first trigger stop waiting once it fires.
        if (pending.m_parent != null)
        {
            if (trigger.GetKeepOnlyFirstTrigger())
            {
                m_pendingTriggers.RemoveAll(x => x.m_parent == pending.m_parent);
            }

            bool parentStillWaits = m_pendingTriggers.Exists(x => x.m_parent == pending.m_parent);
            if (!parentStillWaits)
                m_parentPendingTriggers.Remove(pending.m_parent);
        }

        RunScript(trigger.GetActivateEvent());
        AddActiveTrigger(trigger);

        EventManager.Instance.OnPendingEventChanged();
    }

    /// <summary>
    /// A trigger's value is a number or the name of a Lua constant; an empty value matches any.
    /// </summary>
    private static bool IsEventValueMatch(BaseEventTrigger trigger, int eventValue)
    {
        string value = trigger.GetEventValue();
        if (string.IsNullOrEmpty(value))
            return true;

        int number;
        if (int.TryParse(value, out number))
            return number == eventValue;

        return LuaScriptManager.Instance.GetLuaConstValue(value, true) == eventValue;
    }

    private static bool CheckCondition(EventTriggerData data)
    {
        if (data == null)
            return true;

        string condition = data.GetCondition();
        if (string.IsNullOrEmpty(condition))
            return true;

        condition = condition.Trim();
        if (condition == "true")
            return true;
        if (condition == "false")
            return false;

        // The expression is evaluated by Lua and its truth read back as 1 or 0 (0 when it fails).
        LuaScriptManager.Instance.ExecuteString(string.Format("{0} = 0 {0} = (({1}) and 1 or 0)", CONDITION_RESULT, condition));
        return LuaScriptManager.Instance.GetLuaConstValue(CONDITION_RESULT, true) == 1;
    }

    private static void RunScript(EventTriggerData data)
    {
        if (data == null)
            return;

        string script = data.GetScript();
        if (!string.IsNullOrEmpty(script))
            LuaScriptManager.Instance.ExecuteString(script);
    }
}
