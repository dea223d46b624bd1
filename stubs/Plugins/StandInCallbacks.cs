// Stand-in helper for the plugins: runs their callbacks one frame later, as the real services answer asynchronously.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Queues plugin callbacks and runs them from a hidden MonoBehaviour's Update of a later frame.</summary>
internal class StandInCallbacks : MonoBehaviour
{
    private static readonly List<KeyValuePair<int, Action>> m_queue = new List<KeyValuePair<int, Action>>();
    private static StandInCallbacks m_runner;

    /// <summary>Runs the action in the next frame; an exception it throws is logged.</summary>
    public static void Later(Action action)
    {
        if (m_runner == null)
        {
            // No runner yet, or the engine was reset and destroyed it: what was queued before belongs to the old world.
            m_queue.Clear();
            GameObject go = new GameObject("[PluginCallbacks]");
            DontDestroyOnLoad(go);
            m_runner = go.AddComponent<StandInCallbacks>();
        }
        m_queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
    }

    /// <summary>Runs, in order, the actions queued in earlier frames.</summary>
    private void Update()
    {
        List<KeyValuePair<int, Action>> due = m_queue.FindAll(e => e.Key < Time.frameCount);
        m_queue.RemoveAll(e => e.Key < Time.frameCount);
        foreach (KeyValuePair<int, Action> e in due)
        {
            try { e.Value(); }
            catch (Exception ex) { Debug.LogError(ex); }
        }
    }
}
