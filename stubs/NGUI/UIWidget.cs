// Stand-in for the NGUI toolkit: UIWidget, a rectangle with colour, size, depth and pivot.
using UnityEngine;

/// <summary>
/// A drawable rectangle: keeps its colour, alpha, size, depth and pivot; nothing is drawn.
/// </summary>
public class UIWidget : UIRect
{
    /// <summary>The point of the rectangle that sits on the transform's position.</summary>
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;
    protected bool mChanged = true;

    /// <summary>Colour, alpha included.</summary>
    public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; mChanged = true; } } }

    /// <summary>The colour's alpha.</summary>
    public override float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }

    /// <summary>Width in pixels.</summary>
    public int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 0); mChanged = true; } }

    /// <summary>Height in pixels.</summary>
    public int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 0); mChanged = true; } }

    /// <summary>Drawing order inside the panel.</summary>
    public int depth { get { return mDepth; } set { mDepth = value; mChanged = true; } }

    /// <summary>The pivot point.</summary>
    public Pivot pivot { get { return mPivot; } set { mPivot = value; mChanged = true; } }

    /// <summary>The panel that draws this widget: the nearest UIPanel above.</summary>
    public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

    /// <summary>The pivot as a fraction of the size (0,0 bottom-left).</summary>
    internal Vector2 pivotOffset
    {
        get
        {
            int p = (int)mPivot;
            return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
        }
    }

    /// <summary>Corners in local space: bottom-left, top-left, top-right, bottom-right.</summary>
    internal Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
        }
    }

    /// <inheritdoc/>
    public override Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; ++i) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }

    /// <summary>The rectangle's centre in world space.</summary>
    public Vector3 worldCenter { get { Vector3[] c = worldCorners; return Vector3.Lerp(c[0], c[2], 0.5f); } }

    /// <summary>Marks the widget to be redrawn.</summary>
    public void SetDirty() { mChanged = true; }

    /// <summary>Sets width and height.</summary>
    public void SetDimensions(int w, int h) { width = w; height = h; }

    /// <summary>Anchors the four sides to a target with relative points and pixel offsets, then applies them.</summary>
    public void SetAnchor(GameObject go, float left, int leftOffset, float bottom, int bottomOffset, float right, int rightOffset, float top, int topOffset)
    {
        Transform t = go != null ? go.transform : null;
        Set(leftAnchor, t, left, leftOffset);
        Set(bottomAnchor, t, bottom, bottomOffset);
        Set(rightAnchor, t, right, rightOffset);
        Set(topAnchor, t, top, topOffset);
        ResetAnchors();
        UpdateAnchors();
    }

    static void Set(AnchorPoint a, Transform t, float rel, int abs) { a.target = t; a.relative = rel; a.absolute = abs; }

    /// <summary>Follows the anchors every frame, as NGUI's default anchor update does.</summary>
    protected virtual void Update() { UpdateAnchors(); }

    /// <inheritdoc/>
    protected override void OnAnchor()
    {
        Vector3[] c = localCorners;
        Vector3 pos = transform.localPosition;
        float l = AnchorValue(leftAnchor, 0, pos.x + c[0].x), r = AnchorValue(rightAnchor, 0, pos.x + c[2].x);
        float b = AnchorValue(bottomAnchor, 1, pos.y + c[0].y), t = AnchorValue(topAnchor, 1, pos.y + c[2].y);
        mWidth = Mathf.Max(0, Mathf.RoundToInt(r - l));
        mHeight = Mathf.Max(0, Mathf.RoundToInt(t - b));
        Vector2 po = pivotOffset;
        transform.localPosition = new Vector3(Mathf.Lerp(l, r, po.x), Mathf.Lerp(b, t, po.y), pos.z);
        mChanged = true;
    }
}
