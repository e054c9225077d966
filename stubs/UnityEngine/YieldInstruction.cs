// Stand-in for the Unity engine: YieldInstruction, the base of what a coroutine can wait on.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
