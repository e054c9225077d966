// Stand-in for the Unity engine: GameObject, a named node holding components, with active state, tag and layer.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity's CompareTag, TryGetComponent, FindWithTag and SendMessageUpwards are absent from this
    /// stub.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal bool m_IsPlaceholder;
        // How many levels of wired references (Placeholders.Wire) this placeholder lies below the one that made it.
        internal int m_PlaceholderDepth;
        internal int m_SceneHandle;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool asAsset)
        {
            this.name = name;
            m_IsAsset = asAsset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asAsset)
            {
                m_SceneHandle = SceneManagement.SceneManager.ActiveHandle;
                EngineLoop.RegisterObject(this);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept here, whereas Unity rejects layers outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any string is stored here, whereas Unity throws for a tag that is not defined in its
            // tag list.
            set { m_Tag = value; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // Active, and part of a running scene (not a loaded prefab asset).
        internal bool IsLive
        {
            get { return !m_IsAsset && !m_Destroyed && activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            m_ActiveSelf = value;
            EngineLoop.RefreshActive(this);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponent(componentType, false);
        }

        // wire: a placeholder rule adds it, so its serialized references are filled before it wakes.
        internal Component AddComponent(Type componentType, bool wire)
        {
            if (componentType == typeof(Transform))
            {
                return m_Transform;
            }
            if (componentType.IsAbstract || componentType.IsInterface || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("Cannot add component of type " + componentType.Name + ": it is abstract or not a component");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            // Only the first type named by each RequireComponent is added here, whereas Unity adds
            // every type the attribute names, up to three.
            foreach (RequireComponentAttribute a in componentType.GetCustomAttributes(typeof(RequireComponentAttribute), true))
            {
                if (!m_Components.Exists(x => a.m_Type0.IsInstanceOfType(x)))
                {
                    AddComponent(a.m_Type0);
                }
            }
            c.OnAttached();
            if (wire)
            {
                Placeholders.Wire(c);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && IsLive)
            {
                mb.EngineAwake();
                if (mb.enabled && IsLive && !mb.m_Destroyed)
                {
                    mb.EngineEnable();
                }
            }
            return c;
        }

        // A placeholder (stand-in for an unwritten prefab or scene object) grows the concrete component asked for,
        // unless the caller adds it itself when missing (then the prefab did not carry it).
        private Component AddForPlaceholder(Type type)
        {
            if (!m_IsPlaceholder || m_Destroyed || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters
                || !typeof(Component).IsAssignableFrom(type) || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                || Placeholders.CallerAddsItself(type))
            {
                return null;
            }
            return Placeholders.AddGrown(this, type);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                {
                    return (T)(object)c;
                }
            }
            // Unity gives null when no component matches. Here a placeholder may add the missing
            // one instead.
            Component added = AddForPlaceholder(typeof(T));
            return added != null ? (T)(object)added : default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return AddForPlaceholder(type);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        // Under a placeholder, a concrete T found nowhere below is added blank to the object itself.
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            if (c == null && (includeInactive || activeInHierarchy))
            {
                c = AddForPlaceholder(typeof(T));
            }
            return c != null ? (T)(object)c : default(T);
        }

        internal Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            GetComponentsInChildren<T>(includeInactive, list);
            return list.ToArray();
        }

        private void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list, false);
            foreach (Component c in list)
            {
                results.Add((T)(object)c);
            }
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    list.Add(c);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.m_GameObject.CollectInChildren(type, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0)
                {
                    return;
                }
            }
        }

        // Under a placeholder, the game's code asking for a concrete T above finds one (its prefab had it): if none is
        // there, a blank one is added to the object itself. The stand-ins' own lookups get none.
        public T GetComponentInParent<T>()
        {
            Component c = GetComponentInParent(typeof(T));
            if (c == null && m_IsPlaceholder && activeInHierarchy && !Placeholders.CallerIsStandIn())
            {
                c = AddForPlaceholder(typeof(T));
            }
            return c != null ? (T)(object)c : default(T);
        }

        internal Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        private bool Broadcast(string methodName, object parameter)
        {
            bool any = Deliver(methodName, parameter);
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                any |= child.m_GameObject.Broadcast(methodName, parameter);
            }
            return any;
        }

        // Calls the method on every script of this object (messages reach active objects only).
        private bool Deliver(string methodName, object value)
        {
            if (m_Destroyed || !activeInHierarchy)
            {
                return false;
            }
            bool any = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed)
                {
                    continue;
                }
                MethodInfo m = Lifecycle.FindForMessage(c.GetType(), methodName, value != null);
                if (m == null)
                {
                    continue;
                }
                any = true;
                Lifecycle.Invoke(m, c, m.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            return any;
        }

        // ---- finding ----

        public static GameObject Find(string name)
        {
            // Unity returns null when no object matches the name. Here a placeholder is made
            // instead.
            GameObject found = EngineLoop.FindByPath(name);
            if (found != null)
            {
                return found;
            }
            // Scenes are not written: whatever the scene would hold is a placeholder.
            return Placeholders.MakeScenePath(name);
        }
    }
}
