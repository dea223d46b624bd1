// Stand-in for the NGUI toolkit: UITweener, the base of tweens (interpolation over game time).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a factor from 0 to 1 (or back) over <see cref="duration"/> seconds of game time after
/// <see cref="delay"/>, shaped by <see cref="method"/> and <see cref="animationCurve"/>, and hands the
/// result to the subclass. Runs while enabled; a Once tween disables itself at the end and runs onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    /// <summary>The easing applied before the curve.</summary>
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }

    /// <summary>Play once, loop, or go back and forth.</summary>
    public enum Style { Once, Loop, PingPong }

    /// <summary>The tween whose onFinished callbacks are running.</summary>
    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public bool ignoreTimeScale = true;
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted;
    float mStartTime;
    float mDuration;
    float mAmountPerDelta = 1000f;
    float mFactor;

    /// <summary>Change of the factor per second; its sign is the direction.</summary>
    float amountPerDelta
    {
        get
        {
            if (duration == 0f) return 1000f;
            if (mDuration != duration)
            {
                mDuration = duration;
                mAmountPerDelta = Mathf.Abs(1f / duration) * Mathf.Sign(mAmountPerDelta);
            }
            return mAmountPerDelta;
        }
    }

    protected virtual void Start() { DoUpdate(); }

    protected virtual void Update() { DoUpdate(); }

    void DoUpdate()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
        if (!mStarted)
        {
            delta = 0f;
            mStarted = true;
            mStartTime = time + delay;
        }
        if (time < mStartTime) return;

        mFactor += duration == 0f ? 1f : amountPerDelta * delta;
        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            if (current == null)
            {
                current = this;
                try { EventDelegate.Execute(onFinished); }
                finally { current = null; }
            }
        }
        else Sample(mFactor, false);
    }

    /// <summary>Applies the tween at a factor, after easing and the curve.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); break;
            case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); break;
            case Method.EaseInOut: val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI); break;
            case Method.BounceIn: val = Bounce(val); break;
            case Method.BounceOut: val = 1f - Bounce(1f - val); break;
        }
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
    }

    static float Bounce(float v)
    {
        if (v < 0.363636f) return 7.5625f * v * v;
        if (v < 0.727272f) { v -= 0.545454f; return 7.5625f * v * v + 0.75f; }
        if (v < 0.90909f) { v -= 0.818181f; return 7.5625f * v * v + 0.9375f; }
        v -= 0.9545454f;
        return 7.5625f * v * v + 0.984375f;
    }

    /// <summary>Plays forward.</summary>
    public void PlayForward() { Play(true); }

    /// <summary>Plays backward.</summary>
    public void PlayReverse() { Play(false); }

    /// <summary>Plays in the given direction from where it is.</summary>
    public void Play(bool forward)
    {
        mAmountPerDelta = Mathf.Abs(amountPerDelta);
        if (!forward) mAmountPerDelta = -mAmountPerDelta;
        if (!enabled) enabled = true;
        DoUpdate();
    }

    /// <summary>Goes back to the start of the current direction; the delay counts again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    /// <summary>Applies the shaped factor to the tweened value.</summary>
    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>Adds (or reuses) a tween of type T on the object, reset to play forward over the duration.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = NGUITools.Get<T>(go);
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        comp.enabled = true;
        return comp;
    }
}
