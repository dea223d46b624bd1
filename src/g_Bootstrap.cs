/*
 * Applies one-time device and quality settings at startup: no screen sleep, 30 fps, single touch,
 * lowest quality level.
 */
using UnityEngine;
using System;

public static class g_Bootstrap
{
      private static bool m_initialized = false;
      public static void InitQualitySettings()
      {
            // The static flag makes every later call, such as from each ManagerScenes Awake, do
            // nothing.
            if (!m_initialized)
            {
                  m_initialized = true;
                  Screen.sleepTimeout = SleepTimeout.NeverSleep;
                  Application.targetFrameRate = 30;
                  Input.multiTouchEnabled = false;
                  QualitySettings.SetQualityLevel(0, true);
                  Console.Log("Quality = " + QualitySettings.GetQualityLevel());
            }
      }
}
