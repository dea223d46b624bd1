// Stand-in for the NGUI toolkit: TweenAlpha, tweens the alpha of a widget or panel.
using UnityEngine;

/// <summary>Tweens the alpha of the widget or panel on the object from <see cref="from"/> to <see cref="to"/>.</summary>
public class TweenAlpha : UITweener
{
    [Range(0f, 1f)] public float from = 1f;
    [Range(0f, 1f)] public float to = 1f;

    /// <summary>The tweened value.</summary>
    public float value
    {
        get { UIRect r = NGUITools.Get<UIRect>(gameObject); return r != null ? r.alpha : 1f; }
        set { UIRect r = NGUITools.Get<UIRect>(gameObject); if (r != null) r.alpha = value; }
    }

    /// <inheritdoc/>
    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

    /// <summary>Tweens the alpha from what it is to alpha.</summary>
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}
