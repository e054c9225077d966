// Stand-in for the Unity engine: Mesh (a blank mesh asset with bounds).
namespace UnityEngine
{
    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
}
