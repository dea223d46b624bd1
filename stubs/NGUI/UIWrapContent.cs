// Stand-in for the NGUI toolkit: UIWrapContent, an endless row of children in a scroll view.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps its children itemSize apart along the scroll view's direction and moves the ones that left one end
/// of the panel's area to the other end, so that the row seems endless.
/// </summary>
public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;

    bool Horizontal()
    {
        UIScrollView sv = NGUITools.FindInParents<UIScrollView>(gameObject);
        return sv == null || sv.movement != UIScrollView.Movement.Vertical;
    }

    List<Transform> Children()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i) list.Add(transform.GetChild(i));
        return list;
    }

    /// <summary>Moves the children that are more than half the row away from the area's centre to the other end.</summary>
    public void WrapContent()
    {
        List<Transform> list = Children();
        UIPanel p = NGUITools.FindInParents<UIPanel>(gameObject);
        if (p == null || list.Count == 0) return;
        Vector3[] c = p.worldCorners;
        Vector3 center = transform.InverseTransformPoint(Vector3.Lerp(c[0], c[2], 0.5f));
        float extents = itemSize * list.Count * 0.5f;
        bool h = Horizontal();
        foreach (Transform t in list)
        {
            Vector3 pos = t.localPosition;
            float d = h ? pos.x - center.x : pos.y - center.y;
            float shift = d < -extents ? extents * 2f : d > extents ? -extents * 2f : 0f;
            if (h) pos.x += shift; else pos.y += shift;
            t.localPosition = pos;
        }
    }

    /// <summary>Orders the children by name, puts them itemSize apart from the origin and wraps them.</summary>
    public void SortAlphabetically()
    {
        List<Transform> list = Children();
        list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        bool h = Horizontal();
        for (int i = 0; i < list.Count; ++i)
        {
            list[i].SetSiblingIndex(i);
            Vector3 pos = list[i].localPosition;
            list[i].localPosition = h ? new Vector3(i * itemSize, pos.y, pos.z) : new Vector3(pos.x, -i * itemSize, pos.z);
        }
        WrapContent();
    }
}
