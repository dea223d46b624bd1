// Stand-in for Unity's engine: the pending MonoBehaviour.Invoke/InvokeRepeating calls.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>A method call of a script planned at a time of scaled time, optionally repeating.</summary>
    internal sealed class Invocation
    {
        static readonly List<Invocation> s_pending = new List<Invocation>();
        MonoBehaviour m_target;
        string m_method;
        float m_time;
        float m_repeat;

        internal static void Add(MonoBehaviour target, string method, float delay, float repeat)
        {
            s_pending.Add(new Invocation { m_target = target, m_method = method, m_time = Time.time + delay, m_repeat = repeat });
        }
        internal static void Cancel(MonoBehaviour target, string method) { s_pending.RemoveAll(i => i.m_target == (object)target && (method == null || i.m_method == method)); }
        internal static bool Pending(MonoBehaviour target, string method) { return s_pending.Exists(i => i.m_target == (object)target && (method == null || i.m_method == method)); }
        internal static void Clear() { s_pending.Clear(); }

        /// <summary>Calls the invocations that are due.</summary>
        internal static void Run()
        {
            foreach (Invocation i in s_pending.ToArray())
            {
                if (i.m_time > Time.time + 1e-5f || !s_pending.Contains(i)) continue;
                if (i.m_target.m_destroyed) { s_pending.Remove(i); continue; }
                if (i.m_repeat > 0f) i.m_time += i.m_repeat; else s_pending.Remove(i);
                if (!i.m_target.gameObject.activeInHierarchy) continue;
                MethodInfo m = EngineLoop.FindMethod(i.m_target.GetType(), i.m_method, null, true);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.m_target.GetType().Name + "." + i.m_method + " couldn't be called.");
                else EngineLoop.Call(i.m_target, m);
            }
        }
    }
}
