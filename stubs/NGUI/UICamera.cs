// Stand-in for the NGUI toolkit: UICamera, the event dispatcher of a UI camera (driven by HeadlessConsole).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a camera that draws UI. Holds the state of the current touch; the headless console sends the
/// press, drag and click messages through it.
/// </summary>
public class UICamera : MonoBehaviour
{
    /// <summary>A finger or the mouse.</summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject pressed;
        public GameObject current;
        public bool dragStarted;
    }

    static readonly List<UICamera> s_list = new List<UICamera>();

    /// <summary>The touch being processed.</summary>
    public static MouseOrTouch currentTouch;

    /// <summary>Id of the touch being processed (-1 the left mouse button, 0+ fingers).</summary>
    public static int currentTouchID = -1;

    /// <summary>The object under the finger or mouse.</summary>
    public static GameObject hoveredObject;

    /// <summary>The camera of the first UI camera, or the main camera.</summary>
    public static Camera mainCamera
    {
        get
        {
            foreach (UICamera c in s_list) if (c != null && c.isActiveAndEnabled && NGUITools.Get<Camera>(c.gameObject) != null) return NGUITools.Get<Camera>(c.gameObject);
            return Camera.main;
        }
    }

    /// <summary>The camera that handles the events: the game has one UI camera, so the main one.</summary>
    public static Camera currentCamera { get { return mainCamera; } }

    void OnEnable() { s_list.Add(this); }

    void OnDisable() { s_list.Remove(this); }
}
