// Stand-in for the Unity engine: Mesh (a blank mesh asset).
namespace UnityEngine
{
    public class Mesh : Object
    {
    }
}
