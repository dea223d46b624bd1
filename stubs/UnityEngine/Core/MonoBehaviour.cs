// Stand-in for Unity's engine (UnityEngine.MonoBehaviour): base class of scripts, with coroutines and Invoke.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base class of scripts: the player loop calls its Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Starts a coroutine: runs it to its first yield now, then the player loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine, null);
        }
        /// <summary>Starts the coroutine method of this name.</summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = EngineLoop.FindMethod(GetType(), methodName, value);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            Coroutine c = StartCoroutine(e);
            if (c != null) c.m_methodName = methodName;
            return c;
        }
        /// <summary>Stops the coroutine started with this enumerator.</summary>
        public void StopCoroutine(IEnumerator routine) { Coroutine.Stop(this, c => c.m_root == routine); }
        /// <summary>Stops this coroutine.</summary>
        public void StopCoroutine(Coroutine routine) { Coroutine.Stop(this, c => c == routine); }
        /// <summary>Stops the coroutines started by method name.</summary>
        public void StopCoroutine(string methodName) { Coroutine.Stop(this, c => c.m_methodName == methodName); }
        /// <summary>Stops every coroutine of this behaviour.</summary>
        public void StopAllCoroutines() { Coroutine.Stop(this, c => true); }

        /// <summary>Calls the method after time seconds.</summary>
        public void Invoke(string methodName, float time) { Invocation.Add(this, methodName, time, -1f); }
        /// <summary>Calls the method after time seconds, then every repeatRate seconds.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invocation.Add(this, methodName, time, repeatRate); }
        /// <summary>Cancels every Invoke of this behaviour.</summary>
        public void CancelInvoke() { Invocation.Cancel(this, null); }
        /// <summary>Cancels the Invokes of this method.</summary>
        public void CancelInvoke(string methodName) { Invocation.Cancel(this, methodName); }
        /// <summary>Is any Invoke pending?</summary>
        public bool IsInvoking() { return Invocation.Pending(this, null); }
        /// <summary>Is an Invoke of this method pending?</summary>
        public bool IsInvoking(string methodName) { return Invocation.Pending(this, methodName); }

        /// <summary>Logs a message.</summary>
        public static void print(object message) { Debug.Log(message); }
    }
}
