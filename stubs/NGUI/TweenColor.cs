// Stand-in for the NGUI toolkit: TweenColor, tweens the colour of a widget.
using UnityEngine;

/// <summary>Tweens the colour of the widget on the object from <see cref="from"/> to <see cref="to"/>.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    /// <summary>The tweened value.</summary>
    public Color value
    {
        get { UIWidget w = NGUITools.Get<UIWidget>(gameObject); return w != null ? w.color : Color.white; }
        set { UIWidget w = NGUITools.Get<UIWidget>(gameObject); if (w != null) w.color = value; }
    }

    /// <inheritdoc/>
    protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

    /// <summary>Tweens the colour from what it is to color.</summary>
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}
