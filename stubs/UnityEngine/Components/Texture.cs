// Stand-in for the Unity engine: Texture (a blank image asset with a size).
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }
}
