// Stand-in for the Unity engine: RuntimeAnimatorController (a blank controller asset).
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }
}
