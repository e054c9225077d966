// Stand-in for the Unity engine: Coroutine, a running IEnumerator stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Routine,
            Async,
            Custom,
            Web
        }

        internal readonly MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal bool m_Done;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();

        internal Wait m_Wait;
        internal int m_ResumeFrame;
        internal float m_Deadline;
        internal object m_WaitTarget;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        // Whether what it waits on is over, for the given phase of the frame.
        internal bool IsReady(Wait phase)
        {
            if (m_Done)
            {
                return false;
            }
            if (phase == Wait.EndOfFrame)
            {
                return m_Wait == phase && Time.frameCount >= m_ResumeFrame;
            }
            if (Time.frameCount < m_ResumeFrame)
            {
                return false;
            }
            switch (m_Wait)
            {
                case Wait.NextFrame:
                    return true;
                case Wait.Seconds:
                    return Time.time + 1e-5f >= m_Deadline;
                case Wait.Routine:
                    return ((Coroutine)m_WaitTarget).m_Done;
                case Wait.Async:
                    return ((AsyncOperation)m_WaitTarget).isDone;
                case Wait.Web:
                    return ((WWW)m_WaitTarget).isDone;
                case Wait.Custom:
                    return !((CustomYieldInstruction)m_WaitTarget).keepWaiting;
                default:
                    return false;
            }
        }

        // Runs the routine until it yields something to wait on, or ends.
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        m_Done = true;
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    m_Stack.Push((IEnumerator)y);
                    continue;
                }
                SetWait(y);
                return;
            }
        }

        private void SetWait(object y)
        {
            m_WaitTarget = y;
            m_ResumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds)
            {
                m_Wait = Wait.Seconds;
                m_Deadline = Time.time + ((WaitForSeconds)y).m_Seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                m_Wait = Wait.EndOfFrame;
                m_ResumeFrame = EngineLoop.InEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
            }
            else if (y is Coroutine)
            {
                m_Wait = Wait.Routine;
            }
            else if (y is AsyncOperation)
            {
                m_Wait = Wait.Async;
            }
            else if (y is WWW)
            {
                m_Wait = Wait.Web;
            }
            else if (y is CustomYieldInstruction)
            {
                m_Wait = Wait.Custom;
                bool unused = ((CustomYieldInstruction)y).keepWaiting;
            }
            else
            {
                m_Wait = Wait.NextFrame;
            }
        }
    }
}
