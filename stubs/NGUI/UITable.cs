// Stand-in for the NGUI toolkit: UITable, lays its active children out by their widgets' sizes.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the active children out in sibling order, each in a cell as large as its widgets plus padding,
/// going down; a row holds <see cref="columns"/> children (the game's tables are single-column lists).
/// </summary>
public class UITable : MonoBehaviour
{
    public int columns = 1;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;

    /// <summary>Set to lay out again on the next update.</summary>
    public bool repositionNow = false;

    void Start() { Reposition(); }

    void Update() { if (repositionNow) Reposition(); }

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

    /// <summary>Places the children now.</summary>
    public void Reposition()
    {
        repositionNow = false;
        List<Transform> list = GetChildList();
        int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
        Bounds[] bounds = new Bounds[list.Count];
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[(list.Count + cols - 1) / cols];
        for (int i = 0; i < list.Count; ++i)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
        }
        float y = 0f;
        for (int row = 0; row < rowHeight.Length; ++row)
        {
            float x = 0f;
            for (int col = 0; col < cols && row * cols + col < list.Count; ++col)
            {
                int i = row * cols + col;
                Transform t = list[i];
                t.localPosition = new Vector3(x + padding.x - bounds[i].min.x, -(y + padding.y) - bounds[i].max.y, t.localPosition.z);
                x += colWidth[col] + padding.x * 2f;
            }
            y += rowHeight[row] + padding.y * 2f;
        }
    }
}
