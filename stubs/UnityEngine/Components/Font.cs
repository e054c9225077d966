// Stand-in for the Unity engine: Font (a blank font asset).
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
