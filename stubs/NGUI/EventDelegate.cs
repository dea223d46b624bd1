// Stand-in for the NGUI toolkit: EventDelegate, a callback kept in the event lists of buttons, tweens and inputs.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback: a delegate, or a target MonoBehaviour and the name of one of its parameterless methods.
/// </summary>
public class EventDelegate
{
    /// <summary>The delegate form of a callback.</summary>
    public delegate void Callback();

    MonoBehaviour mTarget;
    string mMethodName;
    Callback mCallback;

    /// <summary>Removed from its list after it runs once.</summary>
    public bool oneShot;

    public EventDelegate(Callback call) { mCallback = call; }

    public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

    /// <summary>The target object.</summary>
    internal MonoBehaviour target { get { return mCallback != null ? mCallback.Target as MonoBehaviour : mTarget; } }

    /// <summary>The method's name.</summary>
    internal string methodName { get { return mCallback != null ? mCallback.Method.Name : mMethodName; } }

    /// <summary>Runs the callback; false when there is nothing to run.</summary>
    public bool Execute()
    {
        if (mCallback != null) { mCallback(); return true; }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        MethodInfo m = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
        if (m == null) { Debug.LogError("EventDelegate: no method " + mTarget.GetType().Name + "." + mMethodName + "()"); return false; }
        m.Invoke(mTarget, null);
        return true;
    }

    bool Is(Callback call) { return mCallback != null && mCallback.Equals(call); }

    /// <summary>Runs every callback of the list, dropping the one-shot ones.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
        {
            if (del == null) continue;
            if (del.oneShot) list.Remove(del);
            del.Execute();
        }
    }

    /// <summary>Adds a callback unless it is already there; returns its entry.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

    /// <summary>Adds a callback, optionally one-shot, unless it is already there.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        foreach (EventDelegate d in list) if (d != null && d.Is(callback)) return d;
        EventDelegate ed = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(ed);
        return ed;
    }

    /// <summary>Adds an entry (for example a target and method name) unless an equal one is there.</summary>
    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        foreach (EventDelegate d in list) if (d != null && d.target == ev.target && d.methodName == ev.methodName) return;
        list.Add(ev);
    }

    /// <summary>Replaces the list's contents with one callback.</summary>
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        return Add(list, callback);
    }

    /// <summary>Removes a callback; true when it was there.</summary>
    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        return list != null && list.RemoveAll(d => d != null && d.Is(callback)) > 0;
    }
}
