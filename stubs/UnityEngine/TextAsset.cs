// Stand-in for the Unity engine: TextAsset, a text or binary file loaded as an asset.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] m_Bytes;
        private string m_Text;

        /// <summary>
        /// Unity also offers a public constructor that takes text; this stub has only this internal
        /// one.
        /// </summary>
        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public string text
        {
            get
            {
                if (m_Text == null)
                {
                    using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
                    {
                        m_Text = reader.ReadToEnd();
                    }
                }
                return m_Text;
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
