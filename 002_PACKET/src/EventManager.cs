/*
 * Keeps one persistent Unity component that tracks which event scripts are running, passes game
 * events into them and saves their progress. Scripts start at once or through queues that Update
 * drains each frame, along with countdown timers and events delayed by a frame. TriggerEvent gives
 * each event to every active script and records it in a per-type list, which LateUpdate clears
 * after the Lua game-state scripts have run. Progress is saved two ways: as XML in PlayerPrefs
 * keyed by player GUID, and as a tab-separated string with a header that is sent to the server. At
 * login, LoadEventState either rebuilds from the local trigger states or restores the script list
 * from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Xml;

public class EventManager : MonoBehaviour
{
    /// <summary>
    /// Cached singleton, filled lazily by Instance.
    /// </summary>
    private static EventManager _instance;

    /// <summary>
    /// Running scripts keyed by script name, with at most one entry per name. Dictionary.Add throws
    /// on a duplicate key, so every insert first checks GetActiveEventScript.
    /// </summary>
    protected Dictionary<string, ActiveQuestEventInfo> m_activeQuestEvents = new Dictionary<string, ActiveQuestEventInfo>();
    /// <summary>
    /// Names queued by OnNotifyEventTerminated and removed in Update after the loop over active
    /// scripts. Removing from a Dictionary while it is being enumerated throws.
    /// </summary>
    protected List<string> m_delActiveQuestEvents = new List<string>();
    /// <summary>
    /// Names queued by LatentPushEventScript. The next Update starts them without a per-script
    /// server save and then requests one server save for the batch.
    /// </summary>
    protected List<string> m_pushedQuestEvents = new List<string>();
    /// <summary>
    /// Script names that are left out of the local XML and the server string, are skipped when
    /// loading, and never request a server save on push.
    /// </summary>
    protected HashSet<string> m_DontSaveScripts = new HashSet<string>();
    /// <summary>
    /// Running countdowns. Each one fires a TIMER event carrying its index when it expires.
    /// </summary>
    protected List<EventTimerObject> m_EventTimers = new List<EventTimerObject>();

    /// <summary>
    /// One countdown. m_Time is the number of seconds left and is reduced by unscaled frame time,
    /// so it keeps running while Time.timeScale is zero.
    /// </summary>
    protected class EventTimerObject
    {
        public int m_TimerIndex;
        public float m_Time;
    }

    /// <summary>
    /// Event held back for later Update passes. m_CountToTrigger is the number of passes it waits.
    /// At 1 (LatentTriggerEvent), the first Update lowers it to 0 and the second Update fires it.
    /// </summary>
    protected class LatentEvent
    {
        public E_EVENT_TYPE m_EventType;
        public int m_EventValue;
        public int m_CountToTrigger;
    }

    protected List<LatentEvent> m_latentEvents = new List<LatentEvent>();
    /// <summary>
    /// Written as "v" in the server header. In LoadEventState, a server header with another version
    /// causes a re-upload when no pushes are queued.
    /// </summary>
    public const int SAVE_VERSION = 3;
    /// <summary>
    /// Version stored on the XML root. Local data with a lower version is deleted and rebuilt from
    /// the server string.
    /// </summary>
    public const int EVENT_STATE_VERSION = 3;

    /// <summary>
    /// One list per event type, indexed by (int)E_EVENT_TYPE, holding the values triggered since
    /// the last clear. Awake allocates 20 slots, so enum values must stay below 20.
    /// </summary>
    protected List<int>[] m_SavedEvents;
    /// <summary>
    /// Unscaled time of the last SaveEvent. Zero means there is nothing to clear.
    /// </summary>
    protected float m_LastEventSaveTime = 0f;

    /// <summary>
    /// Written as "i" in the server header: 1 when true, 0 when false.
    /// </summary>
    private static bool s_introTutorialCompleted = true;
    /// <summary>
    /// Last string sent to the server. TryToSaveToServer sends nothing when the new string equals
    /// it.
    /// </summary>
    private static string s_lastServerSaveText;
    /// <summary>
    /// Server login time, stored as the "t" header field and as the "time" attribute of the XML
    /// Player element.
    /// </summary>
    public static string s_lastServerLoginTimeStr;

    /// <summary>
    /// Uses an EventManager already in the scene, or else creates a GameObject holding one. Awake
    /// runs during that creation, so the saved-event lists exist before the getter returns.
    /// </summary>
    public static EventManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(EventManager)) as EventManager;

                if (_instance == null)
                {
                    GameObject eventManager = new GameObject("EventManager", typeof(EventManager));
                    _instance = eventManager.GetComponent<EventManager>();
                }
            }

            return _instance;
        }
    }

    public EventManager GetInstance()
    {
        return Instance;
    }

    /// <summary>
    /// True between Start and OnDestroy. While it is false, GetEventTriggerState reports None.
    /// </summary>
    public static bool readyToDebug
    {
        get;
        set;
    }

    private void Awake()
    {
        // Survives scene loads, so active scripts, queues and timers carry over between scenes.
        DontDestroyOnLoad(gameObject);

        m_SavedEvents = new List<int>[20];

        for (int i = 0; i < m_SavedEvents.Length; ++i)
        {
            m_SavedEvents[i] = new List<int>();
        }

        // Tutorial input-name script state is never saved or loaded.
        AddDontSaveScriptName("TutorialInputNameFix");
    }

    void Start()
    {
        readyToDebug = true;
    }

    void OnDestroy()
    {
        readyToDebug = false;
    }

    /// <summary>
    /// Fixed order each frame: timers, queued pushes, latent events, per-script updates, then
    /// queued removals. After these come at most one local XML save and one server save.
    /// </summary>
    void Update()
    {
        bool changedEvent = false;
        bool requestSaveToServer = false;

        if (m_EventTimers.Count > 0)
        {
            for (int i = 0; i < m_EventTimers.Count; ++i)
            {
                EventTimerObject timer = m_EventTimers[i];

                // Unscaled time, so pausing through timeScale does not stop timers.
                timer.m_Time -= Time.unscaledDeltaTime;

                if (timer.m_Time <= 0)
                {
                    TriggerEvent(E_EVENT_TYPE.TIMER, timer.m_TimerIndex);
                    // Drops the expired timer after firing its TIMER event.
                    m_EventTimers.RemoveAt(i);
                }
            }
        }

        if (m_pushedQuestEvents.Count > 0)
        {
            for (int i = 0; i < m_pushedQuestEvents.Count; ++i)
            {
                string scriptName = m_pushedQuestEvents[i];
                // Server saving is turned off per script here, because requestSaveToServer below
                // sends one save for the whole batch.
                PushEventScript(scriptName, false);
            }

            m_pushedQuestEvents.Clear();
            changedEvent = true;
            requestSaveToServer = true;
        }

        if (m_latentEvents.Count > 0)
        {
            int i = 0;
            while (i < m_latentEvents.Count)
            {
                LatentEvent _event = m_latentEvents[i];
                // Fires once its wait count has reached zero; otherwise the count drops by one and
                // the event waits for the next pass.
                if (_event.m_CountToTrigger <= 0)
                {
                    TriggerEvent(_event.m_EventType, _event.m_EventValue);
                    m_latentEvents.RemoveAt(i);
                }
                else
                {
                    _event.m_CountToTrigger--;
                    i++;
                }
            }
        }

        foreach (var itr in m_activeQuestEvents)
        {
            ActiveQuestEventInfo activeEvent = itr.Value;
            activeEvent.Update();
        }

        // Removals run here, after the foreach over m_activeQuestEvents, so popping a script
        // cannot change the dictionary during enumeration.
        if (m_delActiveQuestEvents.Count > 0)
        {
            for (int i = 0; i < m_delActiveQuestEvents.Count; ++i)
            {
                string scriptName = m_delActiveQuestEvents[i];
                PopEventScript(scriptName);
            }

            m_delActiveQuestEvents.Clear();
            // Keeps it to one server save per frame. Pops request a save only when pushes have not
            // already done so and no pushes are still queued.
            if (requestSaveToServer == false)
            {
                if (m_pushedQuestEvents.Count == 0)
                {
                    requestSaveToServer = true;
                }
            }

            changedEvent = true;
        }

        if (changedEvent == true)
        {
            // Rewrites the local XML once for everything that changed this frame.
            OnNotifyEventChanged();
        }

        if (requestSaveToServer == true)
        {
            TryToSaveToServer();
        }
    }

    /// <summary>
    /// Runs the Lua game-state scripts after every Update, then clears recorded events. An event
    /// recorded in frame N has time T_N, and T_N &lt; T_N is false, so it survives that frame's
    /// LateUpdate and is cleared in frame N+1.
    /// </summary>
    void LateUpdate()
    {
        if (LuaScriptManager.wasInitialized == true)
        {
            LuaScriptManager.Instance.UpdateAllGameStateScript();
            ClearSavedEvents();
        }
    }

    /// <summary>
    /// Starts a script with its trigger 0 pending. Nothing happens if the table has no valid script
    /// of that name or the script is already active, and in those cases no save is made either.
    /// </summary>
    public void PushEventScript(string scriptName, bool saveServer = true)
    {
        bool changedEvent = false;
        EventScriptObject evtScriptObject = TableManager.instance.GetEventScriptObject(scriptName);
        if (evtScriptObject != null && evtScriptObject.IsValid() == true)
        {
            ActiveQuestEventInfo activeEvent = GetActiveEventScript(scriptName);
            if (activeEvent == null)
            {
                GLog.Debug.Log("quest event pushed: name = " + scriptName);

                activeEvent = new ActiveQuestEventInfo();
                activeEvent.m_questID = scriptName;
                // False makes SaveEventState write this script's first trigger as a PendingParent
                // element.
                activeEvent.m_bSaveState = false;
                activeEvent.AddPendingeTrigger(null, evtScriptObject.GetFirstTrigger());

                m_activeQuestEvents.Add(scriptName, activeEvent);
                changedEvent = true;
            }
        }

        // Scripts on the don't-save list never request a server save, but they still request a
        // local save, which then leaves them out.
        if (ShouldSaveOrLoadScript(scriptName) == false)
        {
            saveServer = false;
        }

        if (changedEvent == true)
        {
            Instance.OnNotifyEventChanged();

            if (saveServer == true)
            {
                TryToSaveToServer();
            }
        }
    }

    /// <summary>
    /// Validity is checked now, but the start waits for the next Update. The name is queued only
    /// once, and only if the script is not already running.
    /// </summary>
    public void LatentPushEventScript(string scriptName)
    {
        EventScriptObject evtScriptObject = TableManager.instance.GetEventScriptObject(scriptName);
        if (evtScriptObject != null && evtScriptObject.IsValid() == true)
        {
            ActiveQuestEventInfo activeEvent = GetActiveEventScript(scriptName);
            if (activeEvent == null)
            {
                if (m_pushedQuestEvents.Contains(scriptName) == false)
                {
                    m_pushedQuestEvents.Add(scriptName);
                }
            }
        }
    }

    /// <summary>
    /// Does not remove the script at once. It goes through OnNotifyEventTerminated, so the UI is
    /// told now and Update removes the script.
    /// </summary>
    public void LatentPopEventScript(string scriptName)
    {
        EventScriptObject evtScriptObject = TableManager.instance.GetEventScriptObject(scriptName);
        if (evtScriptObject != null && evtScriptObject.IsValid() == true)
        {
            ActiveQuestEventInfo activeEvent = GetActiveEventScript(scriptName);
            if (activeEvent != null)
            {
                OnNotifyEventTerminated(scriptName);
            }
        }
    }

    /// <summary>
    /// Adds a script entry with no triggers. Callers add pending or active triggers afterwards, as
    /// the load and restore paths do.
    /// </summary>
    private void CreateEventScript(string scriptName, bool saveState)
    {
        ActiveQuestEventInfo activeEvent = GetActiveEventScript(scriptName);
        if (activeEvent == null)
        {
            GLog.Debug.Log("quest event created: name = " + scriptName);

            activeEvent = new ActiveQuestEventInfo();
            activeEvent.m_questID = scriptName;
            activeEvent.m_bSaveState = saveState;
            m_activeQuestEvents.Add(scriptName, activeEvent);
        }
    }

    /// <summary>
    /// Closes the script's triggers, clears it and removes it. This must not run while
    /// m_activeQuestEvents is being enumerated, which is why Update calls it only after its loop.
    /// </summary>
    public void PopEventScript(string scriptName)
    {
        ActiveQuestEventInfo activeEvent = GetActiveEventScript(scriptName);
        if (activeEvent != null)
        {            
            activeEvent.CloseAllActiveTriggers(false);
            activeEvent.Clear();
            m_activeQuestEvents.Remove(scriptName);
            GLog.Debug.Log("### Quest Event Popped: name = " + scriptName);
        }
    }

    public ActiveQuestEventInfo GetActiveEventScript(string questID)
    {
        ActiveQuestEventInfo activeEvent = null;
        if (m_activeQuestEvents.TryGetValue(questID, out activeEvent))
        {
            return activeEvent;
        }
        return null;
    }

    public bool IsExistActiveEventScript(string questID)
    {
        ActiveQuestEventInfo activeEvent = GetActiveEventScript(questID);
        if (activeEvent != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Fires on the second Update after the call, because m_CountToTrigger starts at 1.
    /// </summary>
    public void LatentTriggerEvent(E_EVENT_TYPE eventType, int eventValue)
    {
        LatentEvent latentEvent = new LatentEvent();
        latentEvent.m_EventType = eventType;
        latentEvent.m_EventValue = eventValue;
        latentEvent.m_CountToTrigger = 1;

        m_latentEvents.Add(latentEvent);
    }

    /// <summary>
    /// Resolves the Lua constant name to an int and fires a CUSTOM event with it at once.
    /// </summary>
    public void TriggerCustomEvent(string luaConstID)
    {
        int value = LuaScriptManager.Instance.GetLuaConstValue(luaConstID, false);

        Instance.TriggerEvent(E_EVENT_TYPE.CUSTOM, value);
    }

    public void LatentTriggerCustomEvent(string luaConstID)
    {
        int value = LuaScriptManager.Instance.GetLuaConstValue(luaConstID, false);

        Instance.LatentTriggerEvent(E_EVENT_TYPE.CUSTOM, value);
    }

    public void LatentTriggerCustomEvent(int luaConst)
    {
        Instance.LatentTriggerEvent(E_EVENT_TYPE.CUSTOM, luaConst);
    }

    /// <summary>
    /// Offers the event to every active script and saves locally if any script processed it. The
    /// value is recorded for IsEventTriggered even when no script used it.
    /// </summary>
    public void TriggerEvent(E_EVENT_TYPE eventType, int eventValue)
    {
        bool changedEvent = false;

        foreach (var itr in m_activeQuestEvents)
        {
            ActiveQuestEventInfo activeEvent = itr.Value;
            if (activeEvent.IsActive() && activeEvent.ProcessPendingTrigger(eventType, eventValue) == true)
            {
                changedEvent = true;
            }
        }

        if (changedEvent == true)
        {
            OnNotifyEventChanged();
        }

        SaveEvent(eventType, eventValue);
    }

    public string GetStringID_EventTrigger(BaseEventTrigger et)
    {
        // Trigger id 7 gives "EVENT_TRIGGER_7". GetIntID_EventTrigger turns it back into 7.
        string id_string = "EVENT_TRIGGER_" + et.id.ToString();
        return id_string;
    }

    public int GetIntID_EventTrigger(string id_string)
    {
        // The remainder must parse as an int; "EVENT_TRIGGER_x7" gives -1, which
        // GetEventTriggerOfID will not find.
        string id_string2 =  id_string.Replace("EVENT_TRIGGER_", string.Empty);
        int value = 0;
        if (int.TryParse(id_string2, out value))
        {
            return value;
        }

        return -1;
    }

    /// <summary>
    /// Removes only the current player's Player element from the stored XML; other players' entries
    /// stay. Does nothing when not logged in, when there is no stored XML or when the player GUID
    /// is empty.
    /// </summary>
    public void DeleteEventState()
    {
        if (ApiClient.instance == null || ApiClient.instance.loggedIn == false)
        {
            return;
        }

        XmlDocument xmlDoc = new XmlDocument();
        // Null resolver stops the parser from fetching external DTDs or entities.
        xmlDoc.XmlResolver = null;

        string xmlString = string.Empty;
        xmlString = PlayerPrefs.GetString("EventScriptData");
        if (string.IsNullOrEmpty(xmlString))
        {
            return;
        }

        xmlDoc.LoadXml(xmlString);
        XmlElement eventRootEl = xmlDoc.LastChild as XmlElement;
        PlayerKeyType pkey = GameManager.instance.playerGUID;
        string playerKey = (string)pkey;
        if (string.IsNullOrEmpty(playerKey))
        {
            return;
        }

        for (int i = 0; i < eventRootEl.ChildNodes.Count; ++i)
        {
            XmlElement playerEl = eventRootEl.ChildNodes.Item(i) as XmlElement;
            if (playerEl != null)
            {
                if (playerEl.GetAttribute("uid") == playerKey)
                {
                    eventRootEl.RemoveChild(playerEl);
                    PlayerPrefs.SetString("EventScriptData", xmlDoc.OuterXml);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the current player's element: &lt;Event version&gt;&lt;Player uid
    /// time&gt;&lt;EventScript id&gt;&lt;PendingParent&gt;EVENT_TRIGGER_0&lt;/PendingParent&gt;.
    /// Inactive and don't-save scripts are left out. Requires login and a non-empty player GUID.
    /// </summary>
    public void SaveEventState()
    {
        if (ApiClient.instance == null || ApiClient.instance.loggedIn == false)
        {
            return;
        }
    
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        string xmlString = string.Empty;
        xmlString = PlayerPrefs.GetString("EventScriptData");
        if (string.IsNullOrEmpty(xmlString))
        {
            // With nothing stored yet, starts a new document whose root carries the current
            // EVENT_STATE_VERSION.
            xmlString += "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"no\" ?>\n\n";
            xmlString += "<Event version=\"" + EVENT_STATE_VERSION + "\"></Event>";
        }

        xmlDoc.LoadXml(xmlString);
        XmlElement eventRootEl = xmlDoc.LastChild as XmlElement;

        PlayerKeyType pkey = GameManager.instance.playerGUID;
        string playerKey = (string)pkey;
        if (string.IsNullOrEmpty(playerKey))
        {
            return;
        }

        XmlElement playerEl = null;
        for (int i = 0; i < eventRootEl.ChildNodes.Count; ++i)
        {
            XmlElement playerEl2 = eventRootEl.ChildNodes.Item(i) as XmlElement;
            if (playerEl2 != null)
            {
                if (playerEl2.GetAttribute("uid") == playerKey)
                {
                    playerEl = playerEl2;
                    // RemoveAll also drops attributes, so uid and time are set again.
                    playerEl.RemoveAll();
                    playerEl.SetAttribute("uid", playerKey);
                    playerEl.SetAttribute("time", s_lastServerLoginTimeStr);
                    break;
                }
            }
        }

        if (playerEl == null)
        {
            playerEl = xmlDoc.CreateElement("Player");
            playerEl.SetAttribute("uid", playerKey);
            playerEl.SetAttribute("time", s_lastServerLoginTimeStr);
            eventRootEl.AppendChild(playerEl);
        }

        foreach (var itr in m_activeQuestEvents)
        {
            ActiveQuestEventInfo questInfo = itr.Value;
            if (questInfo.IsActive() == false)
            {
                continue;
            }

            string questScriptName = questInfo.m_questID;

            if (ShouldSaveOrLoadScript(questScriptName) == false)
            {
                continue;
            }

            XmlElement questNode = xmlDoc.CreateElement("EventScript");
            questNode.SetAttribute("id", questScriptName);
            playerEl.AppendChild(questNode);

            // Only scripts with m_bSaveState false get their first trigger written. Others are
            // stored as an empty EventScript element.
            if (questInfo.m_bSaveState == false)
            {
                EventScriptObject evtScriptObject = TableManager.instance.GetEventScriptObject(questScriptName);

                if (evtScriptObject.GetFirstTrigger() != null)
                {
                    string trigger_string_ID = GetStringID_EventTrigger(evtScriptObject.GetFirstTrigger());
                    XmlElement pendingParentNode = xmlDoc.CreateElement("PendingParent");

                    pendingParentNode.AppendChild(xmlDoc.CreateTextNode(trigger_string_ID));

                    questNode.AppendChild(pendingParentNode);
                }
            }
        }

        PlayerPrefs.SetString("EventScriptData", xmlDoc.OuterXml);
    }

    /// <summary>
    /// Clears all scripts, then picks a source. "[NONE]" starts fresh: the intro is marked complete
    /// and the state is saved. Missing local data, a forced restore, an older local version, no
    /// Player element or a newer server time each restore from the server. Otherwise trigger states
    /// are rebuilt from the XML. Either way the Lua login hook runs, and a re-upload is made when
    /// needed.
    /// </summary>
    public void LoadEventState(string serverSaveText)
    {
        GLog.Debug.Log("LoadEventState: " + serverSaveText);

        ClearEventState();
        if (serverSaveText == "[NONE]")
        {
            SetCompleteIntroTutorial(true);
            SaveEventState();
            TryToSaveToServer();
            return;
        }

        int version;
        int appversion;
        string timeString;
        bool playedIntro;
        bool forceRestore;

        ParseServerSaveHeader(serverSaveText, out version, out appversion, out timeString, out playedIntro, out forceRestore);

        string xmlString = PlayerPrefs.GetString("EventScriptData");
        // Forced restore comes from header "i" equal to 2.
        if (string.IsNullOrEmpty(xmlString) || forceRestore == true)
        {
            RestoreServerEventState(serverSaveText, version, appversion);
            return;
        }

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(xmlString);

        GLog.Debug.Log("LOAD Event: " + xmlString);

        XmlElement eventRootEl = xmlDoc.LastChild as XmlElement;
        string verString = eventRootEl.GetAttribute("version");
        if (string.IsNullOrEmpty(verString))
        {
            verString = "0";
        }

        int playerDataVersion = int.Parse(verString);
        if (playerDataVersion < EVENT_STATE_VERSION)
        {
            PlayerPrefs.DeleteKey("EventScriptData");
            RestoreServerEventState(serverSaveText, version, appversion);
            return;
        }

        string playerKey = (string)GameManager.instance.playerGUID;
        XmlElement playerEl = null;
        for (int i = 0; i < eventRootEl.ChildNodes.Count; ++i)
        {
            XmlElement playerEl2 = eventRootEl.ChildNodes.Item(i) as XmlElement;
            if (playerEl2 != null)
            {
                if (playerEl2.GetAttribute("uid") == playerKey)
                {
                    playerEl = playerEl2;
                    break;
                }
            }
        }

        if (playerEl != null)
        {
            string lastTimeStr2 = playerEl.GetAttribute("time");
            // The time check runs only when both times exist and the server string has a header
            // (version > 0). The server wins when it is more than 5 seconds newer: with a local
            // time of 10:00:00, a server time of 10:00:04 keeps local and 10:00:06 restores from
            // the server.
            if (string.IsNullOrEmpty(lastTimeStr2) == false && string.IsNullOrEmpty(timeString) == false && 0 < version)
            {
                DateTime localTime;
                DateTime serverTime;

                if (DateTime.TryParse(lastTimeStr2, out localTime) == true &&
                    DateTime.TryParse(timeString, out serverTime) == true &&
                    serverTime > localTime + TimeSpan.FromSeconds(5))
                {
                    RestoreServerEventState(serverSaveText, version, appversion);
                    return;
                }
            }

            XmlNodeList questNodeList = playerEl.SelectNodes("EventScript");

            for (int i = 0; i < questNodeList.Count; ++i)
            {
                XmlElement questNode = questNodeList.Item(i) as XmlElement;
                if (questNode != null)
                {
                    string questScriptName = questNode.GetAttribute("id");
                    if (string.IsNullOrEmpty(questScriptName))
                    {
                        continue;;
                    }

                    if (ShouldSaveOrLoadScript(questScriptName) == false)
                    {
                        continue;
                    }

                    EventScriptObject evtScriptObject = TableManager.instance.GetEventScriptObject(questScriptName);
                    if (evtScriptObject == null || evtScriptObject.IsValid() == false)
                    {
                        continue;
                    }

                    CreateEventScript(questScriptName, false);
                    ActiveQuestEventInfo activeEvent = GetActiveEventScript(questScriptName);

                    // Each child element names a trigger by its string id. Active runs the
                    // trigger's activation Lua and marks it active. PendingChild makes it pending.
                    // PendingParent runs its deactivation Lua and makes the triggers after it
                    // pending.
                    for (int j = 0; j < questNode.ChildNodes.Count; ++j)
                    {
                        XmlElement triggerNode = questNode.ChildNodes.Item(j) as XmlElement;
                        XmlText id_text = triggerNode.FirstChild as XmlText;

                        if (id_text != null)
                        {
                            string id_string = id_text.Value;
                            int event_id = GetIntID_EventTrigger(id_string);

                            BaseEventTrigger eventTrigger = evtScriptObject.GetEventTriggerOfID(event_id);
                            if (eventTrigger != null)
                            {
                                if (triggerNode.Name == "Active")
                                {
                                    if (eventTrigger.GetActivateEvent() != null)
                                    {
                                        string script = eventTrigger.GetActivateEvent().GetScript();

                                        LuaScriptManager.Instance.ExecuteString(script);
                                    }
                                    activeEvent.AddActiveTrigger(eventTrigger);
                                }
                                else if (triggerNode.Name == "PendingChild")
                                {
                                    activeEvent.AddPendingeTrigger(null, eventTrigger);
                                }
                                else if (triggerNode.Name == "PendingParent")
                                {
                                    string script = eventTrigger.GetDeactivateEvent().GetScript();

                                    LuaScriptManager.Instance.ExecuteString(script);

                                    activeEvent.AddNextSubPendingTriggers(eventTrigger);
                                }
                            }
                            else
                            {
                                GLog.Debug.LogError(string.Format("LoadEventState: event trigger is not found, trigerID={0}", id_string));
                            }
                        }
                    }
                }
            }
        }
        else
        {
            RestoreServerEventState(serverSaveText, version, appversion);
            return;
        }

        bool changedEvent = false;
        // Tells Lua about the login and app version only after all scripts are rebuilt.
        LuaScriptManager.Instance.OnUserLogin(appversion);

        if (m_pushedQuestEvents.Count > 0)
        {
            changedEvent = true;
        }

        string saveText = GetCurrentTutorialSaveString();
        // Re-uploads when the script lists differ, ignoring headers, or when the server version
        // differs from SAVE_VERSION and no pushes are queued; queued pushes already cause a save
        // in Update.
        if (GetServerSaveBody(saveText) != GetServerSaveBody(serverSaveText) || 
            (version != SAVE_VERSION && changedEvent == false))
        {
            SaveToServer(saveText);
            SaveEventState();
        }
    }

    /// <summary>
    /// The header is the text before the first tab, wrapped in braces and parsed as JSON. Example:
    /// "v":"3","i":"2","a":"41" then a tab and the names gives ver 3, forceRestore true and appver
    /// 41. Text containing ';' is the older headerless form and returns false with defaults (ver 0,
    /// playedIntro true).
    /// </summary>
    public static bool ParseServerSaveHeader(string serverSaveText, out int ver, out int appver, out string timeStr, out bool playedIntro, out bool forceRestore)
    {
        ver = 0;
        appver = 0;
        timeStr = string.Empty;
        playedIntro = true;
        forceRestore = false;

        if (string.IsNullOrEmpty(serverSaveText) == false)
        {
            if (serverSaveText.IndexOf(';') < 0)
            {
                string[] tokens = serverSaveText.Split('\t');
                if (tokens != null && tokens.Length > 0)
                {
                    if (string.IsNullOrEmpty(tokens[0]) == false)
                    {
                        string header = "{" + tokens[0] + "}";
                        var parsedNode = SimpleJSON.JSONNode.Parse(header);

                        if (parsedNode != null)
                        {
                            ver = parsedNode["v"].AsInt;
                            timeStr = (string)parsedNode["t"];
                            // "i" is read only from version 2 onward: 0 clears playedIntro and 2
                            // forces a restore. Any other value keeps the defaults.
                            if (ver >= 2)
                            {
                                int playIntro = parsedNode["i"].AsInt;
                                if (playIntro == 0)
                                {
                                    playedIntro = false;
                                }
                                else if (playIntro == 2)
                                {
                                    forceRestore = true;
                                }
                            }
                            if (ver >= 3)
                            {
                                appver = parsedNode["a"].AsInt;
                            }

                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the text after the first tab: "H\tA\tB" gives "A\tB". With no tab, or only a
    /// trailing tab, it returns empty, so header-only strings compare as equal.
    /// </summary>
    private string GetServerSaveBody(string serverSaveText)
    {
        string body = string.Empty;

        int index = serverSaveText.IndexOf("\t");
        if (0 <= index && index + 1 < serverSaveText.Length)
        {
            body = serverSaveText.Substring(index + 1);
        }
        
        return body;
    }

    /// <summary>
    /// Starts each valid script named in the server string. Version 0 means a ';'-separated list
    /// without a header. Later versions are tab-separated, with token 0 being the header, which is
    /// skipped. It then saves locally, runs the Lua login hook and re-uploads under the same rule
    /// as LoadEventState.
    /// </summary>
    private void RestoreServerEventState(string serverSaveText, int ver, int appversion)
    {
        GLog.Debug.Log("Restore Event:" + serverSaveText);

        if (string.IsNullOrEmpty(serverSaveText) == false)
        {
            char split_char = ';';
            if (0 < ver)
            {
                split_char = '\t';
            }

            string[] questScriptNames = serverSaveText.Split(split_char);
            if (questScriptNames != null && questScriptNames.Length > 0)
            {
                for(int i = 0; i < questScriptNames.Length; ++i)
                {
                    if (0 < ver && i == 0)
                    {
                        continue;
                    }

                    string questScriptName = questScriptNames[i];

                    EventScriptObject evtScriptObject = TableManager.instance.GetEventScriptObject(questScriptName);
                    if (evtScriptObject != null && evtScriptObject.IsValid() == true)
                    {
                        CreateEventScript(questScriptName, false);
                        ActiveQuestEventInfo activeEvent = GetActiveEventScript(questScriptName);

                        if (activeEvent != null)
                        {
                            BaseEventTrigger startEvent = evtScriptObject.GetEventTriggerOfID(0);
                            if (startEvent != null)
                            {
                                // Makes the triggers that follow trigger 0 pending, rather than
                                // trigger 0 itself as PushEventScript does.
                                activeEvent.AddNextSubPendingTriggers(startEvent);
                            }
                        }
                    }
                }
            }
        }


        SaveEventState();

        bool changedEvent = false;
        LuaScriptManager.Instance.OnUserLogin(appversion);

        if (m_pushedQuestEvents.Count > 0)
        {
            changedEvent = true;
        }

        string saveText = GetCurrentTutorialSaveString();
        if (GetServerSaveBody(saveText) != GetServerSaveBody(serverSaveText) ||
            (ver != SAVE_VERSION && changedEvent == false))
        {
            SaveToServer(saveText);
        }
    }

    public void OnPendingEventChanged()
    {
    }
    
    public void OnActiveEventChanged()
    {
    }

    /// <summary>
    /// Every change notification rewrites the whole local XML.
    /// </summary>
    public void OnNotifyEventChanged()
    {
        SaveEventState();
    }

    public void TryToSaveToServer()
    {
        // Sends only when the current string differs from the last one sent.
        string saveText = Instance.GetCurrentTutorialSaveString();
        if (saveText != s_lastServerSaveText)
        {
            SaveToServer(saveText);
        }
    }

    private void SaveToServer(string saveText)
    {
        // Recorded before sending, so later TryToSaveToServer calls compare against this text.
        SetLastServerSaveText(saveText);
        MetaNetworkManager.SendSaveTutorialState(saveText);
    }

    public static void SetLastServerSaveText(string saveText)
    {
        s_lastServerSaveText = saveText;
    }

    public static string GetLastServerSaveText()
    {
        return s_lastServerSaveText;
    }

    public static void SetServerLoginTime(string serverTimeText)
    {
        s_lastServerLoginTimeStr = serverTimeText;
    }

    public static void SetCompleteIntroTutorial(bool complete)
    {
        s_introTutorialCompleted = complete;
    }

    public static bool IsCompletedIntroTutorial()
    {
        return s_introTutorialCompleted;
    }

    public void OnNotifyEventTerminated(string ID)
    {
        // Removal waits for Update, but the tutorial UI is told at once.
        m_delActiveQuestEvents.Add(ID);

        if (UITutorial.Instance != null)
        {
            UITutorial.Instance.OnFinishedTutorial(ID);
        }
    }
    
    /// <summary>
    /// Clears only the active scripts and queued removals. Queued pushes, latent events, timers and
    /// recorded events stay.
    /// </summary>
    public void ClearEventState()
    {
        m_activeQuestEvents.Clear();
        m_delActiveQuestEvents.Clear();
    }

    private void SaveEvent(E_EVENT_TYPE eventType, int eventValue)
    {
        // The enum value is the slot index. The timestamp marks the frame in which the event was
        // recorded, for ClearSavedEvents.
        m_SavedEvents[(int)eventType].Add(eventValue);
        m_LastEventSaveTime = Time.unscaledTime;
    }

    /// <summary>
    /// True if this value was triggered since the last clear, so a check made in the same or the
    /// next frame's Update can see it.
    /// </summary>
    public bool IsEventTriggered(E_EVENT_TYPE eventType, int eventValue)
    {
        int eventindex = (int)eventType;
        if (m_SavedEvents[eventindex].IndexOf(eventValue) >= 0)
        {
            return true;
        }
        return false;
    }

    private void ClearSavedEvents()
    {
        // Clears only when the last record came from an earlier frame, which leaves this frame's
        // events visible until the next LateUpdate.
        if (m_LastEventSaveTime > 0f &&
            m_LastEventSaveTime < Time.unscaledTime)
        {
            m_LastEventSaveTime = 0f;

            for (int i = 0; i < m_SavedEvents.Length; ++i)
            {
                if (m_SavedEvents[i].Count > 0)
                {
                    m_SavedEvents[i].Clear();
                }
            }
        }
    }

    /// <summary>
    /// Fires a TIMER event with timerIndex once duration seconds of unscaled time have passed, as
    /// counted in Update.
    /// </summary>
    public void TriggerTimerEvent(int timerIndex, float duration)
    {
        EventTimerObject timerEvt = new EventTimerObject();
        timerEvt.m_Time = duration;
        timerEvt.m_TimerIndex = timerIndex;

        m_EventTimers.Add(timerEvt);
    }

    /// <summary>
    /// Checks pending, then active, then parent-pending triggers, and returns the first match.
    /// Returns None for unknown scripts and while readyToDebug is false.
    /// </summary>
    public EventTriggerState GetEventTriggerState(string scriptName, int id)
    {
        if (readyToDebug == false)
        {
            return EventTriggerState.None;
        }

        ActiveQuestEventInfo activeEvent = GetActiveEventScript(scriptName);
        if (activeEvent != null)
        {
            for (int i = 0; i < activeEvent.m_pendingTriggers.Count; ++i)
            {
                PendingEventTriggerInfo pending = activeEvent.m_pendingTriggers[i];
                if (pending.m_event != null && pending.m_event.id == id)
                {
                    return EventTriggerState.Pending;
                }
            }

            for (int i = 0; i < activeEvent.m_activeTriggers.Count; ++i)
            {
                BaseEventTrigger activeTrigger = activeEvent.m_activeTriggers[i];
                if (activeTrigger != null && activeTrigger.id == id)
                {
                    return EventTriggerState.Active;
                }
            }

            for (int i = 0; i < activeEvent.m_parentPendingTriggers.Count; ++i)
            {
                BaseEventTrigger parPending = activeEvent.m_parentPendingTriggers[i];
                if (parPending != null && parPending.id == id)
                {
                    return EventTriggerState.PendingParent;
                }
            }
        }

        return EventTriggerState.None;
    }

    /// <summary>
    /// Collects the debug text of active scripts and writes it through LogError only when bPrintLog
    /// is true; otherwise the text is thrown away.
    /// </summary>
    public void DumpQuestEvent(bool bPrintLog)
    {
        string dumpLog = string.Empty;

        foreach (var itr in m_activeQuestEvents)
        {
            ActiveQuestEventInfo activeEvent = itr.Value;

            if (activeEvent.IsActive() == false)
            {
                continue;
            }

            {
                dumpLog += string.Format("Event Script : {0}\n", itr.Key);
                string _str = activeEvent.GetDebugString();

                dumpLog += _str;
            }
        }

        if (bPrintLog)
        {
            dumpLog = "=================================================\n" + dumpLog + "=================================================\n";
            GLog.Debug.LogError(dumpLog);
        }
    }

    /// <summary>
    /// Builds the header, then one tab-separated name per active, savable script in dictionary
    /// order, e.g. "v":"3","t":"&lt;login time&gt;","i":"1","a":"&lt;app version code&gt;" then a
    /// tab and ScriptA. ParseServerSaveHeader reads this format back.
    /// </summary>
    public string GetCurrentTutorialSaveString()
    {
        int tutorialSaveVersion = SAVE_VERSION;
        string result = string.Format("\"v\":\"{0}\",\"t\":\"{1}\",\"i\":\"{2}\",\"a\":\"{3}\"",
                                        tutorialSaveVersion,
                                        s_lastServerLoginTimeStr,
                                        (IsCompletedIntroTutorial() == false ? 0 : 1),
                                        PlatformManager.Instance.GetAppVersionCode());

        foreach (var itr in m_activeQuestEvents)
        {
            ActiveQuestEventInfo activeEvent = itr.Value;

            if (activeEvent.IsActive() == false)
            {
                continue;
            }

            {
                if (ShouldSaveOrLoadScript(itr.Key) == false)
                {
                    continue;
                }

                result += "\t" + itr.Key;
            }
        }

        return result;
    }

    /// <summary>
    /// Names added here are left out of saving and loading, both local and server.
    /// </summary>
    public void AddDontSaveScriptName(string scriptName)
    {
        if(m_DontSaveScripts.Contains(scriptName) == false)
        {
            m_DontSaveScripts.Add(scriptName);
        }
    }

    private bool ShouldSaveOrLoadScript(string scriptName)
    {
        if (m_DontSaveScripts.Contains(scriptName) == true)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fires WINDOW_ENTER with the window id at once.
    /// </summary>
    public void TriggerWindowEnter(int int_windowID)
    {
        this.TriggerEvent(E_EVENT_TYPE.WINDOW_ENTER, int_windowID);
    }

    public void LateTriggerWindowEnter(int int_windowID)
    {
        // Same event, deferred by LatentTriggerEvent until the second Update.
        this.LatentTriggerEvent(E_EVENT_TYPE.WINDOW_ENTER, int_windowID);
    }
}
