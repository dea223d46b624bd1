// Stand-in for Unity's engine (UnityEngine.RangeAttribute): a slider limiting a number field in the inspector.
namespace UnityEngine
{
    /// <summary>Limits a float or int field to a range in the inspector.</summary>
    public sealed class RangeAttribute : PropertyAttribute
    {
        /// <summary>Lowest value.</summary>
        public readonly float min;
        /// <summary>Highest value.</summary>
        public readonly float max;
        /// <summary>A range from min to max.</summary>
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
}
