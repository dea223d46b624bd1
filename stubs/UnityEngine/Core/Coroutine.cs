// Stand-in for Unity's engine (UnityEngine.Coroutine): a running coroutine, and the scheduler that resumes it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A coroutine started by MonoBehaviour.StartCoroutine; another coroutine may yield it to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        /// <summary>
        /// Every started coroutine sits in one static list: Start runs its first step at once, and
        /// Run resumes, in the frame or end-of-frame pass it is given, each coroutine whose wait is
        /// over. Advance steps a stack of enumerators, stepping a yielded IEnumerator before its
        /// parent, until a yield to wait on or the end.
        /// </summary>
        static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal string m_methodName;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        int m_waitFrame;
        float m_waitUntil;
        internal bool m_done;

        Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            c.m_stack.Push(routine);
            s_running.Add(c);
            c.Advance();
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_running.ToArray()) if (c.m_owner == (object)owner && !c.m_done && match(c)) c.End();
        }

        internal static void Clear() { s_running.Clear(); }

        void End() { m_done = true; m_stack.Clear(); s_running.Remove(this); }

        /// <summary>Resumes the coroutines whose wait is over (endOfFrame: only those waiting for WaitForEndOfFrame).</summary>
        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine c in s_running.ToArray())
            {
                if (c.m_done) continue;
                if (c.m_owner.m_destroyed) { c.End(); continue; }
                if (c.Ready(endOfFrame)) c.Advance();
            }
        }

        bool Ready(bool endOfFrame)
        {
            if (m_wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            switch (m_wait)
            {
                case Coroutine other: return other.m_done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case WaitForSeconds _: return Time.frameCount > m_waitFrame && Time.time >= m_waitUntil - 1e-5f;
                default: return Time.frameCount > m_waitFrame;
            }
        }

        void Advance()
        {
            m_wait = null;
            while (m_stack.Count > 0)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, m_owner); End(); return; }
                if (m_done) return;
                if (!more) { m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { m_stack.Push(nested); continue; }
                m_wait = y;
                m_waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) m_waitUntil = Time.time + w.m_seconds;
                return;
            }
            End();
        }
    }
}
