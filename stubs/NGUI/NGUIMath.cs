// Stand-in for the NGUI toolkit: NGUIMath, widget bounds.
using UnityEngine;

/// <summary>Math helpers of the UI.</summary>
public static class NGUIMath
{
    /// <summary>Bounds of the active widgets under t (t included), in t's local space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform t)
    {
        bool any = false;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            foreach (Vector3 c in w.worldCorners)
            {
                Vector3 p = t.InverseTransformPoint(c);
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                else b.Encapsulate(p);
            }
        }
        return b;
    }
}
