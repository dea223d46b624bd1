// Stand-in for the NGUI toolkit: SpringPanel, eases a scroll view's panel to a target position.
using UnityEngine;

/// <summary>
/// Eases the panel's local position towards <see cref="target"/> (the clip offset follows the opposite way),
/// then disables itself and calls onFinished.
/// </summary>
public class SpringPanel : MonoBehaviour
{
    /// <summary>Called when the target is reached.</summary>
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    void Update()
    {
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done) after = target;
        transform.localPosition = after;
        UIPanel p = NGUITools.Get<UIPanel>(gameObject);
        if (p != null) p.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
        UIScrollView sv = NGUITools.Get<UIScrollView>(gameObject);
        if (sv != null) sv.UpdateScrollbars();
        if (done)
        {
            enabled = false;
            if (onFinished != null) onFinished();
        }
    }

    /// <summary>Starts (or retargets) the spring on the object.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = NGUITools.Get<SpringPanel>(go);
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }
}
