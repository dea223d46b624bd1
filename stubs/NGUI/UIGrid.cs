// Stand-in for the NGUI toolkit: UIGrid, lays its active children out in fixed-size cells.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the active children out in sibling order in cells of cellWidth x cellHeight, left to right (or top to
/// bottom), starting at the grid's origin, wrapping after maxPerLine when it is above zero.
/// </summary>
public class UIGrid : MonoBehaviour
{
    /// <summary>Direction of the rows.</summary>
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool animateSmoothly = false;
    public bool hideInactive = true;

    /// <summary>Set to lay out again on the next update.</summary>
    public bool repositionNow = false;

    protected bool mInitDone = false;
    protected UIPanel mPanel;

    /// <summary>Finds the panel.</summary>
    protected virtual void Init()
    {
        mInitDone = true;
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
    }

    protected virtual void Start()
    {
        if (!mInitDone) Init();
        Reposition();
    }

    protected virtual void Update()
    {
        if (repositionNow) Reposition();
    }

    /// <summary>The children laid out: active ones (or all when hideInactive is off), in sibling order.</summary>
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        return list;
    }

    /// <summary>The i-th laid-out child, or null.</summary>
    public Transform GetChild(int index)
    {
        List<Transform> list = GetChildList();
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    /// <summary>Places the children in their cells now.</summary>
    public void Reposition()
    {
        if (!mInitDone) Init();
        repositionNow = false;
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; ++i)
        {
            int along = maxPerLine > 0 ? i % maxPerLine : i, across = maxPerLine > 0 ? i / maxPerLine : 0;
            int x = arrangement == Arrangement.Horizontal ? along : across, y = arrangement == Arrangement.Horizontal ? across : along;
            Transform t = list[i];
            t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z);
        }
    }
}
