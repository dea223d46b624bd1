// Stand-in for the NGUI toolkit: UIButtonColor, tints a widget by the button's state.
using UnityEngine;

/// <summary>
/// Tints the widget on the same object by state: normal, hover, pressed or disabled.
/// </summary>
public class UIButtonColor : MonoBehaviour
{
    /// <summary>A button's visual state.</summary>
    public enum State { Normal, Hover, Pressed, Disabled }

    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;

    protected State mState = State.Normal;
    Color mDefaultColor;
    bool mInitDone;

    UIWidget tweenTarget { get { return NGUITools.Get<UIWidget>(gameObject); } }

    void Init()
    {
        if (mInitDone) return;
        mInitDone = true;
        UIWidget w = tweenTarget;
        mDefaultColor = w != null ? w.color : Color.white;
    }

    /// <summary>The colour in the normal state.</summary>
    public Color defaultColor { get { Init(); return mDefaultColor; } set { Init(); mDefaultColor = value; } }

    /// <summary>The current state; setting it tints the widget.</summary>
    public State state { get { return mState; } set { SetState(value, false); } }

    /// <summary>Changes the state and tints the widget.</summary>
    public virtual void SetState(State state, bool instant)
    {
        Init();
        mState = state;
        UpdateColor(instant);
    }

    /// <summary>Tints the widget with the colour of the current state.</summary>
    public void UpdateColor(bool instant)
    {
        Init();
        UIWidget w = tweenTarget;
        if (w == null) return;
        switch (mState)
        {
            case State.Hover: w.color = hover; break;
            case State.Pressed: w.color = pressed; break;
            case State.Disabled: w.color = disabledColor; break;
            default: w.color = mDefaultColor; break;
        }
    }

    /// <summary>Pressed state while held (UICamera message).</summary>
    protected virtual void OnPress(bool isPressed)
    {
        if (enabled && mState != State.Disabled) SetState(isPressed ? State.Pressed : State.Normal, false);
    }
}
