// Stand-in for Unity's engine (UnityEngine.ContextMenu): a method the inspector's context menu runs.
using System;

namespace UnityEngine
{
    /// <summary>Adds the method to the component's context menu (the console's "menu NAME ITEM" runs it).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        /// <summary>The menu item's text.</summary>
        public readonly string menuItem;
        /// <summary>A menu item with this text.</summary>
        public ContextMenu(string itemName) { menuItem = itemName; }
    }
}
