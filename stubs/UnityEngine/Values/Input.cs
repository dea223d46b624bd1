// Stand-in for Unity's engine: UnityEngine.Input, fed by the headless console through the stand-in's own host hooks
// (SimulateMouse, SimulateKey) and advanced by the player loop (NextFrame). The device is a phone: one finger mirrors the mouse.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static Vector3 s_mousePosition;
        private static bool s_button;
        private static bool s_buttonUp;
        private static bool s_pendingRelease;
        private static Vector3 s_releasePosition;
        private static bool s_touching;
        private static Touch s_touch;
        private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();

        /// <summary>Whether more than one finger is tracked (the console has one finger either way).</summary>
        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>Pointer position in screen pixels.</summary>
        public static Vector3 mousePosition { get { return s_mousePosition; } }

        /// <summary>True in the frame the button was released.</summary>
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_buttonUp; }

        /// <summary>True in the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

        /// <summary>Number of fingers on the screen.</summary>
        public static int touchCount { get { return s_touching ? 1 : 0; } }

        /// <summary>The fingers on the screen this frame.</summary>
        public static Touch[] touches { get { return s_touching ? new Touch[] { s_touch } : new Touch[0]; } }

        /// <summary>Stand-in host hook (not Unity's): moves the pointer to position (screen pixels) with button 0 (and the
        /// finger that mirrors it) pressed or not. A press starts a touch (Began), a move while pressed is Moved, a release
        /// ends it (Ended); a release in the frame the press began is held over to the next frame.</summary>
        public static void SimulateMouse(Vector3 position, bool pressed)
        {
            if (pressed && !s_button)
            {
                s_button = true; s_pendingRelease = false;
                s_touch = new Touch { position = position, deltaPosition = Vector2.zero, phase = TouchPhase.Began };
                s_touching = true;
            }
            else if (pressed)
            {
                s_pendingRelease = false;
                s_touch.deltaPosition += (Vector2)position - s_touch.position;
                s_touch.position = position;
                if (s_touch.phase != TouchPhase.Began && s_touch.deltaPosition != Vector2.zero) s_touch.phase = TouchPhase.Moved;
            }
            else if (s_button)
            {
                if (s_touch.phase == TouchPhase.Began) { s_pendingRelease = true; s_releasePosition = position; return; }
                Release(position);
            }
            s_mousePosition = position;
        }

        private static void Release(Vector3 position)
        {
            s_button = false; s_buttonUp = true;
            s_touch.deltaPosition += (Vector2)position - s_touch.position;
            s_touch.position = position;
            s_touch.phase = TouchPhase.Ended;
            s_mousePosition = position;
        }

        /// <summary>Stand-in host hook (not Unity's): the key reads as pressed down during the next frame.</summary>
        public static void SimulateKey(KeyCode key) { s_keysDown.Add(key); }

        /// <summary>Stand-in host hook (not Unity's), called by the player loop at the end of each frame: clears the
        /// per-frame down/up flags, moves the finger to Stationary (or lifts it after Ended) and applies a held-over release.</summary>
        public static void NextFrame()
        {
            s_buttonUp = false;
            s_keysDown.Clear();
            if (s_touching)
            {
                if (s_touch.phase == TouchPhase.Ended || s_touch.phase == TouchPhase.Canceled) s_touching = false;
                else { s_touch.phase = TouchPhase.Stationary; s_touch.deltaPosition = Vector2.zero; }
            }
            if (s_pendingRelease) { s_pendingRelease = false; Release(s_releasePosition); }
        }
    }

    /// <summary>Stand-in for Unity's Touch: one finger's state in a frame.</summary>
    public struct Touch
    {
        /// <summary>Position in screen pixels.</summary>
        public Vector2 position { get; set; }
        /// <summary>Movement since the last frame.</summary>
        public Vector2 deltaPosition { get; set; }
        /// <summary>Phase of the touch this frame.</summary>
        public TouchPhase phase { get; set; }
    }

    /// <summary>Stand-in for Unity's TouchPhase.</summary>
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    /// <summary>Stand-in for Unity's KeyCode (Escape is the phone's back button).</summary>
    public enum KeyCode { None = 0, Escape = 27 }
}
