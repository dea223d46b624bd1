// Stand-in for Unity's engine (UnityEngine.TextAsset): a text or binary file of the game's data.
using System.Text;

namespace UnityEngine
{
    /// <summary>The contents of a data file (Resources.Load reads it from the Resources folder).</summary>
    public class TextAsset : Object
    {
        byte[] m_bytes;

        /// <summary>An empty text asset.</summary>
        public TextAsset() : this("") { }
        /// <summary>A text asset with this text.</summary>
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { m_name = name; m_bytes = bytes; }

        /// <summary>The contents as UTF-8 text (without a byte order mark).</summary>
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
        /// <summary>The raw contents.</summary>
        public byte[] bytes { get { return m_bytes; } }
        /// <summary>The text.</summary>
        public override string ToString() { return text; }
    }
}
