// Stand-in for the NGUI toolkit: TweenScale, tweens the local scale.
using UnityEngine;

/// <summary>Tweens the object's local scale from <see cref="from"/> to <see cref="to"/>.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    /// <summary>The tweened value.</summary>
    public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

    /// <inheritdoc/>
    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    /// <summary>Tweens the object's scale from what it is to scale.</summary>
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}
