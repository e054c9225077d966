// Stand-in for SimpleJSON: a JSON object, members kept in insertion order.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SimpleJSON
{
    public class JSONClass : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> members = new List<KeyValuePair<string, JSONNode>>();

        private int IndexOf(string aKey)
        {
            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].Key == aKey)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// This stub's indexer can only read; SimpleJSON's JSONClass indexer also has a setter that
        /// adds the member or replaces its value.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get
            {
                int i = IndexOf(aKey);
                return i >= 0 ? members[i].Value : new JSONLazyCreator();
            }
        }

        /// <summary>Adds the member, or replaces the value of a member with that key.</summary>
        public override void Add(string aKey, JSONNode aItem)
        {
            int i = string.IsNullOrEmpty(aKey) ? -1 : IndexOf(aKey);
            if (string.IsNullOrEmpty(aKey))
            {
                aKey = System.Guid.NewGuid().ToString();
            }
            if (i >= 0)
            {
                members[i] = new KeyValuePair<string, JSONNode>(aKey, aItem);
            }
            else
            {
                members.Add(new KeyValuePair<string, JSONNode>(aKey, aItem));
            }
        }

        internal override void Write(JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JSONNode> member in members)
            {
                writer.WritePropertyName(member.Key);
                if (member.Value == null)
                {
                    writer.WriteNull();
                }
                else
                {
                    member.Value.Write(writer);
                }
            }
            writer.WriteEndObject();
        }
    }
}
