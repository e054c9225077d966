// Stand-in for SimpleJSON: a JSON array.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SimpleJSON
{
    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get
            {
                return (aIndex < 0 || aIndex >= items.Count) ? new JSONLazyCreator() : items[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= items.Count)
                {
                    items.Add(value);
                }
                else
                {
                    items[aIndex] = value;
                }
            }
        }

        public override int Count
        {
            get { return items.Count; }
        }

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
