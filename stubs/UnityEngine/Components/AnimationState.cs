// Stand-in for the Unity engine: AnimationState (one clip's playback state inside an Animation).
using System;

namespace UnityEngine
{
    // Serialized with its Animation, so a copied object carries its own states.
    [Serializable]
    public class AnimationState
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] string m_Name;
        [SerializeField] float m_Time;
        [SerializeField] float m_Speed;
        [SerializeField] float m_Weight;
        [SerializeField] int m_Layer;
        [SerializeField] bool m_Enabled;
        [SerializeField] WrapMode m_WrapMode;

        internal AnimationState(AnimationClip clip, string name, WrapMode wrapMode)
        {
            m_Clip = clip;
            m_Name = name;
            m_WrapMode = wrapMode;
            m_Speed = 1f;
        }

        public AnimationClip clip { get { return m_Clip; } }
        public string name { get { return m_Name; } set { m_Name = value; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float weight { get { return m_Weight; } set { m_Weight = value; } }
        public int layer { get { return m_Layer; } set { m_Layer = value; } }
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }

        public float normalizedTime
        {
            get { return length > 0f ? m_Time / length : 0f; }
            set { m_Time = value * length; }
        }
    }
}
