// Stand-in for the NGUI toolkit: UICenterOnChild, springs the scroll view so a child is centred.
using UnityEngine;

/// <summary>
/// Centres one child of this object in the scroll view's area by springing the scroll view; when enabled
/// (and after each drag) it centres the child nearest to the centre.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;
    public SpringPanel.OnFinished onFinished;

    GameObject mCenteredObject;

    /// <summary>The child centred last.</summary>
    public GameObject centeredObject { get { return mCenteredObject; } }

    void OnEnable() { Recenter(); }

    /// <summary>Centres the active child nearest to the area's centre.</summary>
    internal void Recenter()
    {
        UIPanel p = ScrollPanel();
        if (p == null) return;
        Vector3[] c = p.worldCorners;
        Vector3 center = Vector3.Lerp(c[0], c[2], 0.5f);
        Transform best = null;
        float min = float.MaxValue;
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            float d = Vector3.SqrMagnitude(t.position - center);
            if (d < min) { min = d; best = t; }
        }
        if (best != null) CenterOn(best);
    }

    UIPanel ScrollPanel()
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        return sv != null ? sv.panel : null;
    }

    /// <summary>Springs the scroll view so that target sits at the centre of its area.</summary>
    public void CenterOn(Transform target)
    {
        UIPanel p = ScrollPanel();
        if (p == null || target == null) return;
        UIScrollView sv = NGUITools.Get<UIScrollView>(p.gameObject);
        Vector3[] c = p.worldCorners;
        Vector3 center = Vector3.Lerp(c[0], c[2], 0.5f);
        Transform pt = p.transform;
        Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(center);
        if (sv != null && sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
        if (sv != null && sv.movement == UIScrollView.Movement.Vertical) offset.x = 0f;
        offset.z = 0f;
        mCenteredObject = target.gameObject;
        SpringPanel.Begin(p.gameObject, pt.localPosition - offset, springStrength).onFinished = onFinished;
    }
}
