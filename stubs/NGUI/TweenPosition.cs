// Stand-in for the NGUI toolkit: TweenPosition, tweens the local position.
using UnityEngine;

/// <summary>Tweens the object's local position from <see cref="from"/> to <see cref="to"/>.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    /// <summary>The tweened value.</summary>
    public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

    /// <inheritdoc/>
    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    /// <summary>Tweens the object's position from where it is to pos.</summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}
