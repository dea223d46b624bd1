// Stand-in for Firebase.Analytics.Parameter: a named event parameter with a text or integer value.
namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string m_name;
        internal readonly object m_value;

        /// <summary>A parameter with a text value.</summary>
        public Parameter(string parameterName, string parameterValue) { m_name = parameterName; m_value = parameterValue; }

        /// <summary>A parameter with an integer value.</summary>
        public Parameter(string parameterName, long parameterValue) { m_name = parameterName; m_value = parameterValue; }

        public override string ToString() { return m_name + "=" + m_value; }
    }
}
