/*
 * Defines the serializable base for event triggers that link to each other by id inside an
 * EventScriptObject. Each trigger holds an activate and a deactivate condition and script pair, a
 * list of ids for the triggers that follow it, and a keep-only-first flag. Serialize and
 * Deserialize map these to and from a string-keyed dictionary, and subclasses can store AI
 * transition lists through the protected helpers, which write them as four parallel lists.
 * CreateEventTrigger picks the concrete subclass from a type enum. Following a connection looks
 * the id up in the owner's dictionary at call time, so the owner must be assigned before
 * GetNextTriggers returns anything.
 */
using System;
using System.Collections.Generic;
using Ai;
using JetBrains.Annotations;

/// <summary>
///     데이터 로드를 위한 클래스
/// </summary>
public class EventTriggerData
{
    public string m_Condition;

    public string m_Script;

    /// <summary>
    /// A fresh trigger has the condition "true" and an empty script for both its activate and
    /// deactivate data.
    /// </summary>
    public EventTriggerData()
    {
        m_Condition = "true";
        m_Script = string.Empty;
    }

    public string GetCondition()
    {
        return m_Condition;
    }

    public string GetScript()
    {
        return m_Script;
    }
}

/// <summary>
///     Trigger 간 연결 포트 관리를 위한 클래스
/// </summary>
public class GUIPort
{
    /// <summary>
    /// Identifies one connection point by its slot index on the owning trigger and a screen
    /// position; it is the type of BaseEventTrigger.clickedPort.
    /// </summary>
    public int index;
    public BaseEventTrigger parent;

    public UnityEngine.Vector2 pos;

    public GUIPort(int _index, BaseEventTrigger _parent, UnityEngine.Vector2 _pos)
    {
        index = _index;
        parent = _parent;
        pos = _pos;
    }
}

/// <summary>
///     자식 EventTrigger의 기본형
/// </summary>
public class BaseEventTrigger : ISerializable
{
    public const int MAX_CONNECTION = 100;

    public EventTriggerType dataType;
    /// <summary>
    /// Connections store ids like this one rather than references, and they are resolved through
    /// the owner's m_dataDic.
    /// </summary>
    public int id;
    public bool m_KeepOnlyFirstTrigger;
    private static UnityEngine.Texture m_arrowTexture;

    public EventScriptObject m_ownerEventScript; // 해당 데이터 리스트를 가지고 있는 스크립트

    // Runtime variable /////////////////
    public List<int> connections = new List<int>();
    public E_EVENT_TYPE m_EventType = E_EVENT_TYPE.UI_CLICK;
    public string m_EventValue = string.Empty;

    // ~Runtime variable

    // FSM related //////////////////////
    public EventTriggerData m_ActivateData = new EventTriggerData();

    public EventTriggerData m_DeactivateData = new EventTriggerData();

    // ~FSM related
    

    public EventTriggerState currentAiState => EventTriggerState.None;

    /// <summary>
    /// Static, so all triggers share one clicked port.
    /// </summary>
    public static GUIPort clickedPort { get; set; }

    public BaseEventTrigger()
    {
		// Defaults to true. Deserialize passes true along with the "KeepOnlyFirst" key, which
		// matches this default.
		m_KeepOnlyFirstTrigger = true;
	}

    /// <summary>
    /// Writes only the shared fields, and the dictionary holds the connections list itself rather
    /// than a copy. m_EventType, m_EventValue and the owner are not stored. Subclasses override
    /// this to add their own keys and use SerializeAiTransition for transition lists.
    /// </summary>
    public virtual Dictionary<string, object> Serialize()
    {
        var dic = new Dictionary<string, object>();
        dic.Add("dataType", dataType);
        dic.Add("id", id);
        dic.Add("connections", connections);
        dic.Add("ActivateCondition", m_ActivateData.m_Condition);
        dic.Add("ActivateScript", m_ActivateData.m_Script);
        dic.Add("DeactivateCondition", m_DeactivateData.m_Condition);
        dic.Add("DeactivateScript", m_DeactivateData.m_Script);
        dic.Add("KeepOnlyFirst", m_KeepOnlyFirstTrigger);
        return dic;
    }

    /// <summary>
    /// Splits the transitions into four parallel lists (type, range, value and change id), so entry
    /// i of every list describes trList[i]. Enums are stored as ints. Keys are added with Add, so
    /// calling this twice on one dictionary throws.
    /// </summary>
    protected void SerializeAiTransition(List<AiTransitionData> trList, ref Dictionary<string, object> dic)
    {
        var typeList = new List<int>();
        for (var i = 0; i < trList.Count; i++)
        {
            typeList.Add((int) trList[i].transitionType);
        }
        dic.Add("trTypeList", typeList);

        var rangeList = new List<int>();
        for (var i = 0; i < trList.Count; i++)
        {
            rangeList.Add((int) trList[i].transitionRange);
        }
        dic.Add("trRangeList", rangeList);

        var valueList = new List<float>();
        for (var i = 0; i < trList.Count; i++)
        {
            valueList.Add(trList[i].value);
        }
        dic.Add("trValueList", valueList);

        var chIdList = new List<int>();
        for (var i = 0; i < trList.Count; i++)
        {
            chIdList.Add(trList[i].changeId);
        }
        dic.Add("trChangeIdList", chIdList);
    }

    /// <summary>
    /// Reads the keys written by Serialize. m_ownerEventScript is not set here, so GetNextTriggers
    /// returns null until the owner is assigned.
    /// </summary>
    public virtual void Deserialize(Dictionary<string, object> dic)
    {
        id = dic.GetInt("id");
        connections = dic.GetBaseTypeList<int>("connections");
        dataType = dic.GetEnum<EventTriggerType>("dataType");
        m_ActivateData.m_Condition = dic.GetString("ActivateCondition");
        m_ActivateData.m_Script = dic.GetString("ActivateScript");
        m_DeactivateData.m_Condition = dic.GetString("DeactivateCondition");
        m_DeactivateData.m_Script = dic.GetString("DeactivateScript");
        m_KeepOnlyFirstTrigger = dic.GetBool("KeepOnlyFirst", true);
    }

    protected void DeserializeAiTransition(Dictionary<string, object> dic, ref List<AiTransitionData> trList)
    {
        trList = new List<AiTransitionData>();
        var typeList = dic.GetBaseTypeList<int>("trTypeList");
        var rangeList = dic.GetBaseTypeList<int>("trRangeList");
        if (typeList != null)
        {
            // A missing or shorter range list is padded with 0 up to the length of the type list;
            // for example, 3 types and 1 range give the ranges [r0, 0, 0].
            if (rangeList == null)
            {
                rangeList = new List<int>();
            }
            while (typeList.Count > rangeList.Count)
            {
                rangeList.Add(0);
            }
        }
        var valueList = dic.GetBaseTypeList<float>("trValueList");
        var chIdList = dic.GetBaseTypeList<int>("trChangeIdList");
        // If any of the four lists is absent, the result stays empty rather than partial. The loop
        // length follows typeList.
        if (typeList != null && rangeList != null && valueList != null && chIdList != null)
        {
            for (var i = 0; i < typeList.Count; i++)
            {
                trList.Add(new AiTransitionData(
                    (AiTransitionType) typeList[i],
                    (AiTransitionRange) rangeList[i],
                    valueList[i], string.Empty, 0, chIdList[i]));
            }
        }
    }

    /// <summary>
    /// Copies only dataType and a new copy of connections into an existing instance, and does
    /// nothing when the target is null. The target keeps its own id, conditions, scripts and flag.
    /// Subclasses override this to copy their own fields.
    /// </summary>
    public virtual void Clone([CanBeNull] ref BaseEventTrigger data)
    {
        if (data == null)
        {
            return;
        }
        data.dataType = dataType;
        var newList = new List<int>(connections);
        data.connections = newList;
    }

    /// <summary>
    /// Rebuilds each transition with the same type, range, value and change id. The string and int
    /// arguments are reset to empty and 0, as in DeserializeAiTransition.
    /// </summary>
    protected List<AiTransitionData> CloneAiTransitionList(List<AiTransitionData> trList)
    {
        List<AiTransitionData> newList = new List<AiTransitionData>();
        for (var i = 0; i < trList.Count; i++)
        {
            newList.Add(new AiTransitionData(
                trList[i].transitionType,
                trList[i].transitionRange,
                trList[i].value, string.Empty, 0, trList[i].changeId));
        }
        return newList;
    }


    /// <summary>
    /// Any type without a case logs an error and returns null, so callers must check the result.
    /// </summary>
    [CanBeNull]
    public static BaseEventTrigger CreateEventTrigger(EventTriggerType type)
    {
        BaseEventTrigger newEventTrigger = null;
        switch (type)
        {
            case EventTriggerType.FirstEventTrigger:
                newEventTrigger = new FirstEventTrigger();
                break;
            case EventTriggerType.NormalEventTrigger:
                newEventTrigger = new NormalEventTrigger();
                break;
        }
        if (newEventTrigger == null)
        {
            GLog.Debug.LogError.Invoke(type + "의 구현이 필요합니다.");
        }
        return newEventTrigger;
    }

    public bool GetKeepOnlyFirstTrigger()
    {
        return m_KeepOnlyFirstTrigger;
    }

    public int GetNextTriggersCount()
    {
        return connections.Count;
    }

    /// <summary>
    /// Returns null when there is no owner, when the owner has no dictionary, or when the id is not
    /// in that dictionary.
    /// </summary>
    private BaseEventTrigger GetEventTriggerOfID(int id)
    {
        Dictionary<int, BaseEventTrigger> data = null;
        if (m_ownerEventScript != null)
        {
            data = m_ownerEventScript.m_dataDic;
            if (data != null && data.ContainsKey(id))
            {
                return data[id];
            }
        }
        return null;
    }

    /// <summary>
    /// The index is a position in connections, from 0 to Count-1, and the id stored there is
    /// resolved through the owner. An index outside that range returns null.
    /// </summary>
    public BaseEventTrigger GetNextTriggers(int index)
    {
        if (index >= 0 && index < connections.Count)
        {
            var trId = connections[index];
            return GetEventTriggerOfID(trId);
        }
        return null;
    }

    public string GetEventValue()
    {
        return m_EventValue;
    }

    /// <summary>
    /// The base returns NONE whatever m_EventType holds. Subclasses override this to report their
    /// own event type.
    /// </summary>
    public virtual E_EVENT_TYPE GetEventType()
    {
        return E_EVENT_TYPE.NONE;
    }

    public EventTriggerData GetActivateEvent()
    {
        return m_ActivateData;
    }

    public EventTriggerData GetDeactivateEvent()
    {
        return m_DeactivateData;
    }
}
