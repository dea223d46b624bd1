// Stand-in for Unity's engine (UnityEngine.PropertyAttribute): base of the inspector's field attributes.
using System;

namespace UnityEngine
{
    /// <summary>Base of the attributes that change how the inspector shows a field.</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public abstract class PropertyAttribute : Attribute
    {
        /// <summary>Order among several such attributes of a field.</summary>
        public int order { get; set; }
    }
}
