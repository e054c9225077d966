// Stand-in for SimpleJSON: a JSON array.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override void Add(string aKey, JSONNode aItem)
        {
            items.Add(aItem);
        }

        internal override void Write(JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (JSONNode item in items)
            {
                if (item == null)
                {
                    writer.WriteNull();
                }
                else
                {
                    item.Write(writer);
                }
            }
            writer.WriteEndArray();
        }
    }
}
