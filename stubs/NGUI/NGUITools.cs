// Stand-in for the NGUI toolkit: NGUITools, helpers for activation, children and lookups.
using UnityEngine;

/// <summary>
/// Helpers: activate, add and destroy children, find components up the hierarchy.
/// </summary>
public static class NGUITools
{
    /// <summary>
    /// Activates or deactivates an object. When activating an object none of whose children is active,
    /// its children are activated too (all the way down), as NGUI's compatibility mode does.
    /// </summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (state) Activate(go.transform);
        else go.SetActive(false);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; ++i) if (t.GetChild(i).gameObject.activeSelf) return;
        for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i));
    }

    /// <summary>Instantiates a prefab under a parent, keeping the prefab's name, at the parent's origin.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        go.name = prefab.name;
        Attach(parent, go);
        return go;
    }

    /// <summary>Makes a new child object carrying a T.</summary>
    public static T AddChild<T>(GameObject parent) where T : Component
    {
        string name = typeof(T).Name;
        GameObject go = new GameObject(name.StartsWith("UI") ? name.Substring(2) : name);
        Attach(parent, go);
        return go.AddComponent<T>();
    }

    static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null) return;
        Transform t = go.transform;
        t.SetParent(parent.transform, false);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }

    /// <summary>Makes a new child widget of 100 x 100; depth int.MaxValue means above every widget under go.</summary>
    public static T AddWidget<T>(GameObject go, int depth) where T : UIWidget
    {
        if (depth == int.MaxValue)
        {
            depth = -1;
            foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
            ++depth;
        }
        T widget = AddChild<T>(go);
        widget.width = 100;
        widget.height = 100;
        widget.depth = depth;
        return widget;
    }

    /// <summary>The first T on the object or above it; null when there is none.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        return go != null ? FindInParents<T>(go.transform) : null;
    }

    /// <summary>The first T on the transform or above it; null when there is none.</summary>
    public static T FindInParents<T>(Transform t) where T : Component
    {
        for (; t != null; t = t.parent)
        {
            T found = Get<T>(t.gameObject);
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>The first T on the object, or null; unlike GetComponent it never adds one to a placeholder.</summary>
    internal static T Get<T>(GameObject go) where T : Component
    {
        T[] found = go.GetComponents<T>();
        return found.Length > 0 ? found[0] : null;
    }

    /// <summary>Destroys an object; a GameObject is first taken out of its parent.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.SetParent(null);
        Object.Destroy(obj);
    }

    /// <summary>Destroys every child, taking them out of the parent at once.</summary>
    public static void DestroyChildren(Transform t)
    {
        while (t.childCount > 0) Destroy(t.GetChild(0).gameObject);
    }

    /// <summary>Fits the object's box collider to its widget.</summary>
    public static void UpdateWidgetCollider(GameObject go)
    {
        BoxCollider box = Get<BoxCollider>(go);
        UIWidget w = Get<UIWidget>(go);
        if (box == null || w == null) return;
        Vector3[] c = w.localCorners;
        box.center = Vector3.Lerp(c[0], c[2], 0.5f);
        box.size = new Vector3(w.width, w.height, 0f);
    }
}
