// Stand-in for Unity's engine (UnityEngine.HeaderAttribute): a header above fields in the inspector.
using System;

namespace UnityEngine
{
    /// <summary>Shows a header above the field in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        /// <summary>The header text.</summary>
        public readonly string header;
        /// <summary>A header with this text.</summary>
        public HeaderAttribute(string header) { this.header = header; }
    }
}
