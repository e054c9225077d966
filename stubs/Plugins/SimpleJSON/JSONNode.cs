// Stand-in for SimpleJSON: a JSON tree read with Newtonsoft.Json; values are kept as text and read back as Value or AsInt.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
        public virtual JSONNode this[string aKey]
        {
            get { return null; }
        }

        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual int AsInt
        {
            get
            {
                int i;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
                {
                    return i;
                }
                // Unlike SimpleJSON, whose AsInt gives 0 when the text is not an integer, this
                // stub falls back to a float parse and truncates, so "2.9" gives 2 here.
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
            }
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        public void Add(JSONNode aItem)
        {
            Add(string.Empty, aItem);
        }

        internal abstract void Write(JsonWriter writer);

        public override string ToString()
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                Write(writer);
            }
            return text.ToString();
        }

        public static implicit operator string(JSONNode d)
        {
            return (d == null) ? null : d.Value;
        }

        // A missing member reads as null, as SimpleJSON's placeholder node does.
        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a is JSONLazyCreator;
            bool bNull = ReferenceEquals(b, null) || b is JSONLazyCreator;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>Reads JSON text; numbers, true/false and null become text values. Like SimpleJSON it does not
        /// throw on malformed text (the game parses "{[NONE]}"): that gives an empty object.</summary>
        public static JSONNode Parse(string aJSON)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(aJSON)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Decimal;
                try
                {
                    return reader.Read() ? ReadNode(reader) : null;
                }
                catch (JsonReaderException)
                {
                    return new JSONClass();
                }
            }
        }

        private static JSONNode ReadNode(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                {
                    JSONClass obj = new JSONClass();
                    while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                    {
                        string key = (string)reader.Value;
                        reader.Read();
                        obj.Add(key, ReadNode(reader));
                    }
                    return obj;
                }
                case JsonToken.StartArray:
                {
                    JSONArray array = new JSONArray();
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        array.Add(ReadNode(reader));
                    }
                    return array;
                }
                case JsonToken.Boolean:
                    return new JSONData((bool)reader.Value ? "true" : "false");
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return new JSONData("null");
                case JsonToken.Integer:
                case JsonToken.Float:
                    return new JSONData(Convert.ToString(reader.Value, CultureInfo.InvariantCulture));
                default:
                    return new JSONData(reader.Value == null ? string.Empty : reader.Value.ToString());
            }
        }
    }
}
