// Stand-in for the Unity engine: MonoBehaviour, the base of the game's scripts (messages, coroutines, Invoke).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs each lifecycle message once per state. Awake registers the behaviour with EngineLoop
    /// before calling Awake through Lifecycle, and OnEnable and OnDisable alternate through
    /// m_EnabledCalled. Changes to enabled count only after Awake on an active object, and a Start
    /// that returns IEnumerator becomes a coroutine. Coroutines and Invoke calls are handed to
    /// EngineLoop, which tracks them per behaviour.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnabledCalled;

        // ---- lifecycle, driven by the engine ----

        internal void EngineAwake()
        {
            if (m_Awoken || m_Destroyed)
            {
                return;
            }
            m_Awoken = true;
            EngineLoop.RegisterBehaviour(this);
            Lifecycle.Call(this, "Awake");
        }

        internal void EngineEnable()
        {
            if (m_EnabledCalled || m_Destroyed)
            {
                return;
            }
            m_EnabledCalled = true;
            Lifecycle.Call(this, "OnEnable");
        }

        internal void EngineDisable()
        {
            if (!m_EnabledCalled)
            {
                return;
            }
            m_EnabledCalled = false;
            Lifecycle.Call(this, "OnDisable");
        }

        internal void EngineStart()
        {
            if (m_Started)
            {
                return;
            }
            m_Started = true;
            MethodInfo start = Lifecycle.Find(GetType(), "Start", 0);
            if (start == null)
            {
                return;
            }
            object result = Lifecycle.Invoke(start, this, null);
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !m_Destroyed)
            {
                StartCoroutine(routine);
            }
        }

        internal override void OnEnabledChanged()
        {
            if (!m_Awoken || m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (enabled)
            {
                EngineEnable();
            }
            else
            {
                EngineDisable();
            }
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, null);
            EngineLoop.StartCoroutine(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Lifecycle.FindForMessage(GetType(), methodName, value != null);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = Lifecycle.Invoke(m, this, value != null ? new object[] { value } : null) as IEnumerator;
            Coroutine c = StartCoroutine(routine);
            if (c != null)
            {
                c.m_MethodName = methodName;
            }
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineLoop.StopCoroutines(this, routine, null);
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, null, methodName);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopAllCoroutines(this);
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineLoop.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.CancelInvoke(this, methodName);
        }
    }
}
