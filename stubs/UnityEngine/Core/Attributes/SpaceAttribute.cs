// Stand-in for Unity's engine (UnityEngine.SpaceAttribute): a gap above a field in the inspector.
using System;

namespace UnityEngine
{
    /// <summary>Shows a gap of some pixels above the field in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        /// <summary>The gap in pixels.</summary>
        public readonly float height;
        /// <summary>A gap of this many pixels.</summary>
        public SpaceAttribute(float height) { this.height = height; }
    }
}
