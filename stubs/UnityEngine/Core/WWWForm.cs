// Stand-in for Unity's engine (UnityEngine.WWWForm): form fields to POST with WWW.
using System.Text;

namespace UnityEngine
{
    /// <summary>URL-encoded form data for a POST request.</summary>
    public class WWWForm
    {
        readonly StringBuilder m_data = new StringBuilder();

        /// <summary>Adds a text field.</summary>
        public void AddField(string fieldName, string value)
        {
            if (m_data.Length > 0) m_data.Append('&');
            m_data.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value ?? ""));
        }
        /// <summary>The encoded body.</summary>
        public byte[] data { get { return Encoding.UTF8.GetBytes(m_data.ToString()); } }
    }
}
