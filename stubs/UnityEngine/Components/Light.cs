// Stand-in for the Unity engine: Light (lights nothing).
namespace UnityEngine
{
    public class Light : Behaviour
    {
    }
}
