// Stand-in for the NGUI toolkit: UIScrollView, content that is dragged inside a panel's area.
using UnityEngine;

/// <summary>
/// Content dragged inside its panel's area: a drag moves the transform and shifts the panel's clip
/// offset the opposite way, so the area stays where it is on screen while the content scrolls.
/// </summary>
public class UIScrollView : MonoBehaviour
{
    /// <summary>Directions the content can move.</summary>
    public enum Movement { Horizontal, Vertical, Unrestricted }

    /// <summary>Notification of the drag's progress.</summary>
    public delegate void OnDragNotification();

    public Movement movement = Movement.Horizontal;
    /// <summary>The bar that shows the position (the horizontal one, or the vertical one of a vertical view).</summary>
    public UIProgressBar horizontalScrollBar;

    public OnDragNotification onDragStarted;
    public OnDragNotification onMomentumMove;
    public OnDragNotification onStoppedMoving;

    bool mPressed;
    bool mDragStarted;

    /// <summary>The panel on the same object.</summary>
    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    /// <summary>Moves the content by a local offset, keeping the panel's area in place.</summary>
    internal void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
        UpdateScrollbars();
    }

    /// <summary>Moves the content so that its top-left corner sits at the area's top-left corner.</summary>
    public void ResetPosition()
    {
        UIPanel p = panel;
        if (p == null) return;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
        Vector2 half = p.GetViewSize() * 0.5f;
        Vector2 co = p.clipOffset;
        float dx = movement != Movement.Vertical ? (b.min.x + half.x) - co.x : 0f;
        float dy = movement != Movement.Horizontal ? (b.max.y - half.y) - co.y : 0f;
        MoveRelative(new Vector3(-dx, -dy, 0f));
    }

    /// <summary>Sets the scroll bar's value from the content's position in the area (0 at the start, 1 at the end).</summary>
    public void UpdateScrollbars()
    {
        UIPanel p = panel;
        if (p == null) return;
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
        Vector2 size = p.GetViewSize();
        Vector2 co = p.clipOffset;
        if (horizontalScrollBar == null) return;
        if (movement == Movement.Vertical)
            horizontalScrollBar.value = b.size.y > size.y ? Mathf.Clamp01((b.max.y - (co.y + size.y * 0.5f)) / (b.size.y - size.y)) : 0f;
        else
            horizontalScrollBar.value = b.size.x > size.x ? Mathf.Clamp01((co.x - size.x * 0.5f - b.min.x) / (b.size.x - size.x)) : 0f;
    }

    /// <summary>A finger went down on (true) or up from (false) the content.</summary>
    internal void Press(bool pressed)
    {
        mPressed = pressed;
        if (pressed)
        {
            mDragStarted = false;
            SpringPanel sp = NGUITools.Get<SpringPanel>(gameObject);
            if (sp != null) sp.enabled = false;
            return;
        }
        if (!mDragStarted) return;
        mDragStarted = false;
        if (onMomentumMove != null) onMomentumMove();
        foreach (UICenterOnChild c in GetComponentsInChildren<UICenterOnChild>()) if (c.enabled) c.Recenter();
        if (onStoppedMoving != null) onStoppedMoving();
    }

    /// <summary>The finger moved by delta screen pixels while pressed.</summary>
    internal void Drag(Vector2 delta)
    {
        if (!mPressed) return;
        if (!mDragStarted)
        {
            mDragStarted = true;
            if (onDragStarted != null) onDragStarted();
        }
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        float scale = root != null ? (float)root.activeHeight / Mathf.Max(1, Screen.height) : 1f;
        Vector3 d = new Vector3(delta.x, delta.y, 0f) * scale;
        if (movement == Movement.Horizontal) d.y = 0f;
        else if (movement == Movement.Vertical) d.x = 0f;
        MoveRelative(d);
    }
}
