// Stand-in for the NGUI toolkit: UIPanel, the area that draws and clips its widgets.
using UnityEngine;

/// <summary>
/// Draws the widgets below it: keeps alpha, depth and the clip offset; its area is the screen's, in UI units,
/// centred on the panel and moved by the clip offset.
/// </summary>
public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth = 0;
    [SerializeField] Vector2 mClipOffset = Vector2.zero;

    /// <inheritdoc/>
    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

    /// <summary>Drawing order among panels.</summary>
    public int depth { get { return mDepth; } set { mDepth = value; } }

    /// <summary>Offset of the clipped area, in the panel's space.</summary>
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

    /// <summary>Size of the area in the panel's space: the screen at the root's scale.</summary>
    public Vector2 GetViewSize()
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
        float h = root != null ? root.activeHeight : Screen.height;
        return new Vector2(h * Screen.width / Mathf.Max(1f, Screen.height), h);
    }

    /// <inheritdoc/>
    public override Vector3[] worldCorners
    {
        get
        {
            Vector2 s = GetViewSize() * 0.5f;
            Vector2 o = mClipOffset;
            return new[] {
                transform.TransformPoint(o.x - s.x, o.y - s.y, 0f), transform.TransformPoint(o.x - s.x, o.y + s.y, 0f),
                transform.TransformPoint(o.x + s.x, o.y + s.y, 0f), transform.TransformPoint(o.x + s.x, o.y - s.y, 0f) };
        }
    }

    /// <summary>True when the rectangle given by four world corners overlaps the panel's area.</summary>
    public bool IsVisible(Vector3 a, Vector3 b, Vector3 c, Vector3 d)
    {
        Vector2 s = GetViewSize() * 0.5f;
        float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
        foreach (Vector3 w in new[] { a, b, c, d })
        {
            Vector3 p = transform.InverseTransformPoint(w);
            minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x); minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
        }
        return maxX >= mClipOffset.x - s.x && minX <= mClipOffset.x + s.x && maxY >= mClipOffset.y - s.y && minY <= mClipOffset.y + s.y;
    }
}
