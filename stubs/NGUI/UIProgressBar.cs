// Stand-in for the NGUI toolkit: UIProgressBar, a value from 0 to 1 with change callbacks.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A value from 0 to 1 shown by a foreground widget over a background widget; changing it runs onChange
/// with <see cref="current"/> set.
/// </summary>
public class UIProgressBar : MonoBehaviour
{
    /// <summary>The bar whose onChange callbacks are running.</summary>
    public static UIProgressBar current;

    public UIWidget foregroundWidget;
    public UIWidget backgroundWidget;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] float mValue = 1f;

    /// <summary>The value, 0 to 1.</summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            if (current != null) return;
            current = this;
            try { EventDelegate.Execute(onChange); }
            finally { current = null; }
        }
    }
}
