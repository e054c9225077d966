// Stand-in for the Unity engine: legacy Animation (holds clips and their states; playing states advance with game time; no pose is applied).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> m_States = new List<AnimationState>();

        public Animation()
        {
            playAutomatically = true;
        }

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; }

        public AnimationState this[string name]
        {
            get { return FindOrBlank(name); }
        }

        AnimationState Find(string name)
        {
            CatchUp();
            foreach (AnimationState s in m_States)
            {
                if (s.name == name) return s;
            }
            return null;
        }

        public int GetClipCount() { return m_States.Count; }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = FindOrBlank(name);
            return s != null ? s.clip : null;
        }

        // On a placeholder model (its prefab is not written) a clip asked for by name is a blank clip of BlankClipLength.
        private const float BlankClipLength = 1f;

        AnimationState FindOrBlank(string name)
        {
            AnimationState s = Find(name);
            if (s == null && !string.IsNullOrEmpty(name) && gameObject.m_IsPlaceholder)
            {
                AddClip(new AnimationClip { name = name, length = BlankClipLength }, name);
                s = Find(name);
            }
            return s;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            CatchUp();
            if (clip == null) return;
            RemoveClip(newName);
            m_States.Add(new AnimationState(clip, newName, clip.wrapMode));
            if (this.clip == null) this.clip = clip;
        }

        public void RemoveClip(string clipName)
        {
            AnimationState s = Find(clipName);
            if (s != null) m_States.Remove(s);
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = Find(name);
            return s != null && s.enabled;
        }

        // Stops the others on the same layer and plays this state at full weight; an already playing state keeps its time.
        public bool Play(string animation)
        {
            AnimationState target = Find(animation);
            if (target == null) return false;
            foreach (AnimationState s in m_States)
            {
                if (s == target) continue;
                if (s.layer == target.layer)
                {
                    s.enabled = false;
                    s.weight = 0f;
                    s.time = 0f;
                }
            }
            target.enabled = true;
            target.weight = 1f;
            return true;
        }

        public void Stop()
        {
            CatchUp();
            foreach (AnimationState s in m_States)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }

        // Applies the enabled states' pose at their current time; there is no pose here.
        public void Sample() { }

        // Iterates over a copy, so states may be removed while iterating.
        public IEnumerator GetEnumerator()
        {
            CatchUp();
            return new List<AnimationState>(m_States).GetEnumerator();
        }

        // Playing states advance with game time. The time passed since the last look is applied
        // whenever the component is used, so states read between frames are up to date.
        float m_LastTime = -1f;

        void CatchUp()
        {
            float now = Time.time;
            float dt = m_LastTime < 0f ? 0f : now - m_LastTime;
            m_LastTime = now;
            if (dt <= 0f) return;
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                WrapMode mode = s.wrapMode;
                if ((mode == WrapMode.Once || mode == WrapMode.Default) && s.time >= s.length)
                {
                    s.enabled = false;
                    s.weight = 0f;
                    s.time = 0f;
                }
                else if (mode == WrapMode.ClampForever && s.time > s.length)
                {
                    s.time = s.length;
                }
            }
        }

        internal override void OnAttached()
        {
            CatchUp();
            if (playAutomatically && clip != null) Play(clip.name);
        }
    }
}
