// Stand-in for Unity's engine: the player loop of the headless player (the stand-in's own host API, not Unity's).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Runs frames of 1/30 s: LoadScene's loads, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, destroys, background scene loads, Input.NextFrame.</summary>
    public static class EngineLoop
    {
        /// <summary>The magic methods of a component type, found once by reflection.</summary>
        internal sealed class Magic
        {
            public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        }

        static readonly Dictionary<Type, Magic> s_magic = new Dictionary<Type, Magic>();
        static List<GameObject> s_objects = new List<GameObject>();
        static List<Component> s_components = new List<Component>();
        static int s_deadCount;
        static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        static float s_fixedAccumulator;
        /// <summary>While not empty (a scene's builder or an Instantiate runs), Awake and OnEnable wait; the last list collects the new components.</summary>
        static readonly List<List<Component>> s_deferred = new List<List<Component>>();

        /// <summary>How many times faster than real time the frames may run (the environment variable GAME_SPEED, default 1): like a device, the player does not outrun the clock, so network replies and time-outs keep their real proportions.</summary>
        public static float Speed = float.TryParse(Environment.GetEnvironmentVariable("GAME_SPEED"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float speed) && speed > 0f ? speed : 1f;
        static readonly System.Diagnostics.Stopwatch s_clock = System.Diagnostics.Stopwatch.StartNew();
        static double s_gameSeconds;

        /// <summary>Runs one frame of 1/30 s, waiting first until the clock has caught up with the frames run.</summary>
        public static void Step()
        {
            s_gameSeconds += Time.FrameLength / Speed;
            double ahead = s_gameSeconds - s_clock.Elapsed.TotalSeconds;
            if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            else if (ahead < -0.5) s_gameSeconds = s_clock.Elapsed.TotalSeconds;
            Time.BeginFrame();
            SceneManager.ProcessLoads(false);
            ProcessDestroys();
            RunStarts();
            s_fixedAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && s_fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Time.s_inFixedUpdate = true;
                CallAll(m => m.FixedUpdate);
                Time.s_inFixedUpdate = false;
            }
            CallAll(m => m.Update);
            Invocation.Run();
            Coroutine.Run(false);
            CallAll(m => m.LateUpdate);
            Coroutine.Run(true);
            ProcessDestroys();
            SceneManager.ProcessLoads(true);
            ProcessDestroys();
            Input.NextFrame();
        }

        /// <summary>Runs frames for this many seconds (of unscaled time).</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.FrameLength - 1e-3);
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Destroys everything, unloads the scenes (the registrations stay), forgets PlayerPrefs' cache and resets Time.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray()) if (!go.m_destroyed && go.transform.m_parent == null) DestroyNow(go);
            s_objects.Clear(); s_components.Clear(); s_deadCount = 0;
            s_pendingDestroy.Clear(); s_deferred.Clear(); s_fixedAccumulator = 0f;
            Coroutine.Clear(); Invocation.Clear();
            SceneManager.Clear();
            Resources.Clear();
            PlayerPrefs.ClearCache();
            Time.Reset();
        }

        internal static Magic MagicOf(Type type)
        {
            if (s_magic.TryGetValue(type, out Magic m)) return m;
            m = new Magic();
            foreach (FieldInfo f in typeof(Magic).GetFields()) f.SetValue(m, FindMethod(type, f.Name, null, true));
            s_magic[type] = m;
            return m;
        }

        /// <summary>The instance method of this name on the type or its bases (a parameterless one, or one of one parameter when a value is given).</summary>
        internal static MethodInfo FindMethod(Type type, string name, object value, bool parameterless = false)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == 0 && (best == null || value == null)) best = mi;
                    else if (n == 1 && !parameterless && (best == null || value != null)) best = mi;
                }
                if (best != null) return best;
            }
            return null;
        }

        /// <summary>Calls a method of a script, logging what it throws; a returned IEnumerator runs as a coroutine.</summary>
        internal static void Call(Component c, MethodInfo m, object[] args = null)
        {
            if (m == null) return;
            try
            {
                object r = m.Invoke(c, args);
                if (r is IEnumerator e && c is MonoBehaviour mb && !mb.m_destroyed) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, c); }
            catch (Exception e) { Debug.LogException(e, c); }
        }

        /// <summary>SendMessage on one game object: calls the method on every script that has it.</summary>
        internal static bool Send(GameObject go, string methodName, object value)
        {
            bool any = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_destroyed) continue;
                MethodInfo m = FindMethod(c.GetType(), methodName, value);
                if (m == null) continue;
                any = true;
                Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return any;
        }

        internal static SceneData SceneForNewObject() { return SceneManager.BuildingScene ?? SceneManager.ActiveSceneData; }

        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static void Register(Component c)
        {
            s_components.Add(c);
            if (s_deferred.Count > 0) s_deferred[s_deferred.Count - 1].Add(c);
        }

        /// <summary>Holds back Awake/OnEnable of the components created from now on; returns the list that collects them.</summary>
        internal static List<Component> BeginDeferred() { List<Component> l = new List<Component>(); s_deferred.Add(l); return l; }
        /// <summary>Runs Awake/OnEnable of the collected components in creation order (or hands them to an outer deferral).</summary>
        internal static void EndDeferred(List<Component> list)
        {
            s_deferred.Remove(list);
            if (s_deferred.Count > 0) { s_deferred[s_deferred.Count - 1].AddRange(list); return; }
            foreach (Component c in list) if (!c.m_destroyed && !(c is Transform) && c.m_gameObject != null) Sync(c, c.m_gameObject.activeInHierarchy);
        }

        /// <summary>The live game objects in creation order (assets and destroyed ones left out).</summary>
        internal static List<GameObject> LiveObjects() { return s_objects.FindAll(g => !g.m_destroyed && !g.m_asset); }

        /// <summary>The loaded objects of the type (active ones unless includeInactive; assets only with includeInactive).</summary>
        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            List<Object> list = new List<Object>();
            if (typeof(GameObject).IsAssignableFrom(type) || type == typeof(Object))
                foreach (GameObject go in s_objects) if (!go.m_destroyed && (includeInactive || go.activeInHierarchy)) list.Add(go);
            if (type != typeof(GameObject))
                foreach (Component c in s_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c) && (includeInactive || c.m_gameObject.activeInHierarchy)) list.Add(c);
            if (includeInactive) list.AddRange(Resources.LoadedAssets(type));
            return list;
        }

        /// <summary>Brings the scripts of this object's hierarchy in step with their active and enabled flags (Awake, OnEnable, OnDisable).</summary>
        internal static void Refresh(GameObject root)
        {
            if (s_deferred.Count > 0 || root.m_destroyed) return;
            foreach (GameObject go in root.transform.Descendants(true))
                foreach (Component c in go.m_components.ToArray())
                    if (!c.m_destroyed && !(c is Transform)) Sync(c, go.activeInHierarchy);
        }

        /// <summary>Brings one script in step with its flags (after AddComponent or a change of enabled).</summary>
        internal static void Refresh(Component c)
        {
            if (s_deferred.Count == 0 && !c.m_destroyed && c.m_gameObject != null) Sync(c, c.m_gameObject.activeInHierarchy);
        }

        static void Sync(Component c, bool active)
        {
            Magic m = MagicOf(c.GetType());
            if (active && !c.m_awoken)
            {
                c.m_awoken = true;
                Call(c, m.Awake);
                if (c.m_destroyed) return;
                active = c.m_gameObject.activeInHierarchy;
            }
            bool enable = active && (!(c is Behaviour b) || b.m_enabled);
            if (enable && !c.m_enabledState) { c.m_enabledState = true; Call(c, m.OnEnable); }
            else if (!enable && c.m_enabledState) { c.m_enabledState = false; Call(c, m.OnDisable); }
            if (!active && c is MonoBehaviour mb) Coroutine.Stop(mb, co => true);
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (Component c in s_components.ToArray())
                {
                    if (c.m_destroyed || c.m_started || !c.m_enabledState) continue;
                    c.m_started = true; any = true;
                    Call(c, MagicOf(c.GetType()).Start);
                }
                if (!any) break;
            }
        }

        static void CallAll(Func<Magic, MethodInfo> pick)
        {
            foreach (Component c in s_components.ToArray())
            {
                if (c.m_destroyed || !c.m_started || !c.m_enabledState) continue;
                MethodInfo m = pick(MagicOf(c.GetType()));
                if (m != null) Call(c, m);
            }
        }

        /// <summary>Host hook: calls OnApplicationQuit on every live script (the player is quitting).</summary>
        public static void Quit() { foreach (Component c in s_components.ToArray()) if (!c.m_destroyed && c.m_awoken) Call(c, MagicOf(c.GetType()).OnApplicationQuit); }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void ProcessDestroys()
        {
            if (s_pendingDestroy.Count == 0) return;
            List<KeyValuePair<Object, float>> due = s_pendingDestroy.FindAll(p => p.Value <= Time.time + 1e-5f);
            s_pendingDestroy.RemoveAll(p => p.Value <= Time.time + 1e-5f);
            foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
        }

        /// <summary>Destroys now: OnDisable then OnDestroy of the scripts, the object detached and marked destroyed.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = new List<GameObject>(go.transform.Descendants(true));
                foreach (GameObject g in all) foreach (Component c in g.m_components.ToArray()) Disable(c);
                foreach (GameObject g in all) foreach (Component c in g.m_components.ToArray()) Kill(c);
                if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
                foreach (GameObject g in all) g.m_destroyed = true;
                s_deadCount += all.Count;
            }
            else if (obj is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
            else if (obj is Component c)
            {
                Disable(c);
                Kill(c);
                c.m_gameObject?.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
            if (s_deadCount > 256) Compact();
        }

        static void Disable(Component c)
        {
            if (c.m_destroyed) return;
            if (c is MonoBehaviour mb) { Coroutine.Stop(mb, co => true); Invocation.Cancel(mb, null); }
            if (c.m_enabledState) { c.m_enabledState = false; Call(c, MagicOf(c.GetType()).OnDisable); }
        }

        static void Kill(Component c)
        {
            if (c.m_destroyed) return;
            if (c is MonoBehaviour mb) Coroutine.Stop(mb, co => true);
            if (c.m_awoken) Call(c, MagicOf(c.GetType()).OnDestroy);
            c.m_destroyed = true;
            s_deadCount++;
        }

        static void Compact()
        {
            s_objects = s_objects.FindAll(g => !g.m_destroyed);
            s_components = s_components.FindAll(c => !c.m_destroyed);
            s_deadCount = 0;
        }
    }
}
