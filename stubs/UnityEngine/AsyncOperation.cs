// Stand-in for the Unity engine: AsyncOperation, a load that finishes over frames (yield it in a coroutine).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private float m_Progress;

        public bool allowSceneActivation { get; set; }
        public int priority { get; set; }

        internal AsyncOperation()
        {
            allowSceneActivation = true;
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_Progress; }
            internal set { m_Progress = value; }
        }

        internal void Finish()
        {
            if (m_IsDone)
            {
                return;
            }
            m_Progress = 1f;
            m_IsDone = true;
        }

        // Called once a frame by the loop while the operation is pending.
        internal virtual void Advance()
        {
        }
    }
}
