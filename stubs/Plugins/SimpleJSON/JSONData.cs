// Stand-in for SimpleJSON: a JSON value kept as text (strings, numbers, true/false alike).
using Newtonsoft.Json;

namespace SimpleJSON
{
    public class JSONData : JSONNode
    {
        private readonly string data;

        public JSONData(string aData)
        {
            data = aData;
        }

        public override string Value
        {
            get { return data; }
        }

        internal override void Write(JsonWriter writer)
        {
            writer.WriteValue(data);
        }
    }
}
