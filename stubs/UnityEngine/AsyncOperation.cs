// Stand-in for the Unity engine: AsyncOperation, a load that finishes over frames (yield it in a coroutine).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;

        internal AsyncOperation()
        {
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        internal void Finish()
        {
            m_IsDone = true;
        }

        // Called once a frame by the loop while the operation is pending.
        internal virtual void Advance()
        {
        }
    }
}
