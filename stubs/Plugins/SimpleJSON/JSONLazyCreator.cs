// Stand-in for SimpleJSON: what a missing member reads as; it compares equal to null, reads as empty text and 0.
using Newtonsoft.Json;

namespace SimpleJSON
{
    internal class JSONLazyCreator : JSONNode
    {
        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(); }
        }

        internal override void Write(JsonWriter writer)
        {
            writer.WriteNull();
        }
    }
}
