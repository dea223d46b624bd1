// Stand-in for the NGUI toolkit: UIButton, runs its onClick callbacks when clicked.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A button: when clicked (UICamera's OnClick message) and enabled, runs its onClick list with
/// <see cref="current"/> set to itself.
/// </summary>
public class UIButton : UIButtonColor
{
    /// <summary>The button whose callbacks are running.</summary>
    public static UIButton current;

    /// <summary>Callbacks run on click.</summary>
    public List<EventDelegate> onClick = new List<EventDelegate>();

    bool mIsEnabled = true;

    /// <summary>Whether it reacts to clicks; setting it shows the disabled or normal state.</summary>
    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            if (mIsEnabled == value) return;
            mIsEnabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    /// <inheritdoc/>
    public override void SetState(State state, bool instant)
    {
        if (!mIsEnabled && state != State.Disabled) state = State.Disabled;
        base.SetState(state, instant);
    }

    /// <summary>Runs the onClick callbacks (UICamera message).</summary>
    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = null; }
    }
}
