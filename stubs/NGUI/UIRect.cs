// Stand-in for the NGUI toolkit: UIRect, the base of widgets and panels (anchors, alpha, corners).
using UnityEngine;

/// <summary>
/// Base of widgets and panels: four side anchors, an alpha that multiplies down the hierarchy and world corners.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
    /// <summary>
    /// One side's anchor: a target, a relative point along the target's rectangle (0 left/bottom, 1 right/top)
    /// and a pixel offset. Not serialized: the scene loader leaves it alone.
    /// </summary>
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
        internal UIRect rect;

        public AnchorPoint(float relative) { this.relative = relative; }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    /// <summary>The transform (NGUI caches it).</summary>
    public Transform cachedTransform { get { return transform; } }

    /// <summary>Own alpha.</summary>
    public abstract float alpha { get; set; }

    /// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
    public abstract Vector3[] worldCorners { get; }

    /// <summary>Alpha times the alpha of the rectangles above it.</summary>
    public float finalAlpha
    {
        get
        {
            UIRect parent = transform.parent != null ? NGUITools.FindInParents<UIRect>(transform.parent) : null;
            return alpha * (parent != null ? parent.finalAlpha : 1f);
        }
    }

    /// <summary>True when any side has an anchor target.</summary>
    public bool isAnchored
    {
        get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
    }

    /// <summary>Looks the anchor targets' rectangles up again (after targets changed).</summary>
    public void ResetAnchors()
    {
        foreach (AnchorPoint a in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
        {
            a.rect = a.target != null ? NGUITools.Get<UIRect>(a.target.gameObject) : null;
        }
    }

    /// <summary>Moves and resizes to follow the anchors.</summary>
    public void UpdateAnchors()
    {
        if (isAnchored) OnAnchor();
    }

    /// <summary>Applies the anchors; only widgets resize.</summary>
    protected virtual void OnAnchor() { }

    /// <summary>The point of an anchor on its target, in the parent's space, along one axis (0 x, 1 y).</summary>
    protected float AnchorValue(AnchorPoint a, int axis, float fallback)
    {
        if (a.target == null) return fallback;
        if (a.rect == null || a.rect.transform != a.target) a.rect = NGUITools.Get<UIRect>(a.target.gameObject);
        Transform parent = transform.parent;
        Vector3 p;
        if (a.rect != null)
        {
            Vector3[] c = a.rect.worldCorners;
            Vector3 lo = parent != null ? parent.InverseTransformPoint(c[0]) : c[0];
            Vector3 hi = parent != null ? parent.InverseTransformPoint(c[2]) : c[2];
            p = Vector3.Lerp(lo, hi, a.relative);
        }
        else
        {
            p = parent != null ? parent.InverseTransformPoint(a.target.position) : a.target.position;
        }
        return (axis == 0 ? p.x : p.y) + a.absolute;
    }
}
