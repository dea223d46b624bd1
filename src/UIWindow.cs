using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIWindow : MonoBehaviour
{
    /// <summary>
    /// Every live window registers here in Start and leaves in OnDestroy, so a modal window can
    /// strip input from all the others when it opens.
    /// </summary>
    private static List<UIWindow> m_allWindows = new List<UIWindow>();

    public OnScreen m_onScreen;
    public FadeIn m_fadeIn;
    public FadeOut m_fadeOut;
    public UIWidget m_modalBlockerWidget;
    [Range(-1f, 1f)]
    public float m_testTransitionFX;    //  allows the user to test out the animation curves and other effect settings in the INSPECTOR. Here, -1 is used to control fadeIn, and 1 for fadeOut.

    private UIPanel m_uiPanel;
    private float m_transitionFX;

    /// <summary>
    /// A counter rather than a flag, so nested disables from several modal windows stack. Input
    /// counts as on only while it is above zero.
    /// </summary>
    private int m_inputEnabled;
    private bool m_openAsModal;
    private bool m_onTop;
    private bool m_showAgain;
    /// <summary>
    /// Holds the show counter as of the last UpdateState, so the 0 to positive and positive to 0
    /// crossings are caught once per change, not on every call.
    /// </summary>
    private int m_prevShowCounter;
    /// <summary>
    /// Show and hide calls are counted, so two ShowWindow calls need two HideWindow calls before
    /// the window fades out.
    /// </summary>
    public int m_currShowCounter;

    private WindowState m_windowState;
    /// <summary>
    /// The windows this modal window turned input off on. The same windows get input back when it
    /// closes or reopens.
    /// </summary>
    private List<UIWindow> m_deactivatedWindows;
    private float m_lastTransitionFX;

    public UIWindow()
    {
        m_windowState = WindowState.OffScreen;
        m_deactivatedWindows = new List<UIWindow>();
        // A value no transition produces, so the first ApplyTransition call is never skipped as a
        // repeat.
        m_lastTransitionFX = -9999f;
    }

    public bool IsVisible()
    {
        return m_currShowCounter > 0;
    }

    /// <summary>
    /// Only bumps the counter and returns false if there is no UIPanel. The fade itself starts on
    /// the next UpdateState, when the counter is seen to cross from 0 to positive.
    /// </summary>
    public bool ShowWindow(bool isModal = false, bool isOnTop = false)
    {
        if (!gameObject.activeSelf)                           //  if this window has been disabled, enable it
            NGUITools.SetActive(gameObject, true);

        if (!m_uiPanel)                                       //  early out if there's no UIPanel component
            return false;

        m_openAsModal = isModal;
        // A modal window is always treated as on top.
        m_onTop = isOnTop || isModal;
        ++m_currShowCounter;

        if (m_currShowCounter > 0)
        {
            NGUITools.SetActive(gameObject, true);          //  force the UIWindow object into active state
            if (m_prevShowCounter <= 0)
                m_uiPanel.gameObject.SetActive(false);      //  create a read/write border around UIPanel activity
        }

        return true;
    }

    /// <summary>
    /// Only lowers the counter, so the fade-out begins once it reaches zero. With showAgain set,
    /// the window shows itself again when it reaches OffScreen.
    /// </summary>
    public bool HideWindow(bool showAgain = false)
    {
        if (!m_uiPanel)                                       //  early out if there's no UIPanel component
            return false;

        m_showAgain = showAgain;
        if (m_currShowCounter > 0)
            --m_currShowCounter;

        return true;
    }

    //  Simply enables/disables input on the UIWindow.
    private void SetInputEnabled(bool enabled, GameObject caller)
    {
        if (enabled)
            ++m_inputEnabled;
        else
            --m_inputEnabled;
    }

    protected virtual void Start()
    {
        m_allWindows.Add(this);
    }

    protected virtual void Awake()
    {
        if (isActiveAndEnabled)
        {
            // Inactive children are searched as well, because the panel object is kept inactive
            // whenever the window is fully off or fully on screen.
            m_uiPanel = gameObject.GetComponentInChildren<UIPanel>(true);
            if (m_uiPanel == null)  return;
            EnterState(WindowState.OffScreen);
            m_uiPanel.gameObject.SetActive(false);          //  create a read/write border around UIPanel activity
        }
    }

    //  LIFECYCLE (editor/runtime Update)

    //  This function is responsible for updating timers when transitioning between state (e.g. FadeIn, OnScreen) and updating transition effects (m_transitionFX) when appropriate.
    private void UpdateState()
    {
        //  UPDATE LAYER ID on/off
        bool onFrontLayer = (
            m_onTop &&
            (
                m_windowState != WindowState.OnScreen ||
                (m_windowState == WindowState.OnScreen && (!m_openAsModal || (m_openAsModal && m_inputEnabled > 0)))
            )
        );
        // Layer 5 is Unity's built-in UI layer. The window is kept on 17 while it is on top and
        // fading, or on screen without a modal input block, and returned to 5 otherwise.
        if (gameObject.layer == g_Globals.m_layerUI && onFrontLayer)
            g_Misc.SetLayer(transform, g_Globals.m_layerUIFront);
        else if (gameObject.layer == g_Globals.m_layerUIFront && !onFrontLayer)
            g_Misc.SetLayer(transform, g_Globals.m_layerUI);

        //
        //  SHOW/HIDE WINDOW STATE DETECTION
        //
        if (m_currShowCounter != m_prevShowCounter)
        {
            //  LIFECYCLE : ShowWindow() just called and window is modal (we will need to update which windows capture input)
            if (m_prevShowCounter <= 0 && m_currShowCounter > 0)
            {
                // Repeated shows during a fade-in or while on screen do not restart the animation.
                if (m_windowState != WindowState.OnScreen && m_windowState != WindowState.FadeIn)   //  detect first tick and enter FadeIn from anything but OnScreen or FadeIn states
                    EnterState(WindowState.FadeIn);

                if (m_openAsModal) // then update all windows accordingly: disable inputEnabled, record what we disabled, and enable windows we previously disabled.
                {
                    // A second modal open first gives back input taken earlier, so nothing is
                    // disabled twice.
                    foreach (UIWindow window in m_deactivatedWindows)
                        window.SetInputEnabled(true, gameObject);

                    m_deactivatedWindows.Clear();

                    foreach (UIWindow window in m_allWindows)       //  go through all windows except this one
                    {
                        // Only windows that have input are disabled and recorded. Undoing them
                        // later cannot push any other counter below zero.
                        if (window != this && window.m_inputEnabled > 0)
                        {
                            window.SetInputEnabled(false, gameObject);
                            m_deactivatedWindows.Add(window);
                        }
                    }

                    UpdateBlur(m_lastTransitionFX);
                }
            }

            //  LIFECYCLE : HideWindow just called and window is modal (we will need to update which windows capture input)
            if (m_prevShowCounter > 0 && m_currShowCounter <= 0)
            {
                // A hide that arrives mid fade-in reverses from the current transition value, with
                // no jump.
                if (m_windowState != WindowState.OffScreen && m_windowState != WindowState.FadeOut)       //  detect first tick and enter FadeOut from anything but OffScreen or FadeOut states
                    EnterState(WindowState.FadeOut);        //  this will reset the input state off for this window as well

                if (m_deactivatedWindows.Count > 0)
                {
                    foreach (var window in m_deactivatedWindows)
                        window.SetInputEnabled(true, gameObject);

                    m_deactivatedWindows.Clear();

                    UpdateBlur(m_lastTransitionFX);
                }
            }

            // Both crossings are handled above before this update, so each one fires only once.
            m_prevShowCounter = m_currShowCounter;
        }

        //
        //  WINDOW STATE MACHINE
        //
        float deltaTime = Time.deltaTime;

        switch (m_windowState)
        {
            case WindowState.OffScreen:
                m_transitionFX = -1f;
                // The object is switched off only when no show is pending. A ShowWindow in the
                // same frame keeps it active.
                if (m_currShowCounter == 0 && isActiveAndEnabled)
                    NGUITools.SetActive(gameObject, false);     //  force the UIWindow object into disabled state

                break;

            case WindowState.FadeIn:
                ApplyTransition(m_transitionFX);
                // Goes from -1 to 0 over m_time seconds. The 0.01 floor avoids a divide by zero.
                // With m_time 0.15 at 60 fps, each frame adds about 0.11.
                m_transitionFX += deltaTime / Mathf.Max(0.01f, m_fadeIn.m_time);

                if (m_transitionFX >= 0f)
                {
                    m_transitionFX = 0f;
                    ApplyTransition(0f);
                    EnterState(WindowState.OnScreen);
                }
                break;

            case WindowState.OnScreen:
                m_transitionFX = 0f;
                break;

            case WindowState.FadeOut:
                ApplyTransition(m_transitionFX);
                // Goes from 0 to 1 over m_time seconds. With the default 0.25 at 60 fps, it takes
                // about 15 frames.
                m_transitionFX += deltaTime / Mathf.Max(0.01f, m_fadeOut.m_time);

                if (m_transitionFX >= 1f)
                {
                    m_transitionFX = 1f;
                    ApplyTransition(1f);
                    EnterState(WindowState.OffScreen);
                }
                break;
        }

        UpdateBlur(m_lastTransitionFX);     //  this is here solely to blur the (OffScreen => FadeIn) at the same time.  If we remove the FadeIn transition, we can remove this line.
    }

    private void EnterState(WindowState newState)
    {
        // The old state is left first, so the input counter gained on entering OnScreen is always
        // given back before any other state is entered.
        LeaveState();                       //  first 'leave the old state'
        m_windowState = newState;

        switch (m_windowState)
        {
            case WindowState.OffScreen:
                NGUITools.SetActive(gameObject, false);     //  force the UIWindow object into disabled state

                if (m_showAgain)            //  somebody had called HideWindow with 'showAgain' enabled.
                {
                    m_showAgain = false;
                    // This runs after the counter has already reached zero, so the counter goes
                    // back to 1 and the next UpdateState starts a new fade-in.
                    ShowWindow();           //  try to show the window again
                }
                break;

            case WindowState.FadeIn:
                m_transitionFX = -1f;
                ApplyTransition(-1f);
                break;

            case WindowState.OnScreen:
                // Input is on only while fully on screen, and LeaveState takes it away again.
                SetInputEnabled(true, gameObject);
                ApplyTransition(0f);
                break;

            case WindowState.FadeOut:
                m_transitionFX = 0f;
                break;
        }
    }

    private void LeaveState()
    {
        switch (m_windowState)
        {
            case WindowState.OffScreen:
                // Reactivated so Update keeps running through the fade that follows.
                NGUITools.SetActive(gameObject, true);
                break;

            case WindowState.FadeIn:
                // We don't need to reset transitionFX at this point as fadeIn transition will always end at either OnScreen or OffScreen.
                break;

            case WindowState.OnScreen:
                SetInputEnabled(false, gameObject);
                break;

            case WindowState.FadeOut:
                // We don't need to reset transitionFX at this point as fadeOut transition will always end at either OnScreen or OffScreen.
                break;
        }
    }

    //  RUNTIME CLEANUP

    protected virtual void OnDestroy()
    {
        m_allWindows.Remove(this);

        foreach (var window in m_deactivatedWindows)
            window.SetInputEnabled(true, gameObject);

        m_deactivatedWindows.Clear();
    }

    private void UpdateBlur(float t)
    {
        if (m_openAsModal && m_windowState != WindowState.OffScreen)
            UIBlurFX.blitFX = Mathf.Max(UIBlurFX.blitFX, t <= 0f ? 1f + Mathf.Max(-1f, t) : 1f - Mathf.Min(1f, t));
    }

    #region UI transition

    protected virtual void ApplyTransition(float t)
    {
        if (m_onScreen == null || m_uiPanel == null) { return; }
        // The same value twice does no work. This also stops the repeated calls in FadeIn and
        // OnScreen from redoing the transform.
        if (m_lastTransitionFX == t) { return; }                //  don't reset values if we've got the same input as the last frame
        m_lastTransitionFX = t;

        if (t <= 0f)                                            //  fadeIn : -1.0 at start, 0.0 at end
        {
            // Maps -1..0 to 0..1, so -0.25 becomes 0.75.
            t = 1f + Mathf.Max(-1f, t);                                                     //  normalize t to 0..1 float range
            transform.localPosition = Vector3.LerpUnclamped(                                //  interpolate position
                m_fadeIn.m_position,
                m_onScreen.m_position,
                m_fadeIn.m_positionCurve.Evaluate(t));
            transform.localRotation = Quaternion.LerpUnclamped(                             //  interpolate rotation
                Quaternion.Euler(m_fadeIn.m_rotation),
                Quaternion.Euler(m_onScreen.m_rotation),
                m_fadeIn.m_rotationCurve.Evaluate(t));
            transform.localScale = Vector3.LerpUnclamped(                                   //  interpolate scale
                m_fadeIn.m_scale,
                m_onScreen.m_scale,
                m_fadeIn.m_scaleCurve.Evaluate(t));
            m_uiPanel.alpha = Mathf.Lerp(                                                   //  interpolate alpha
                m_fadeIn.m_alpha,
                m_onScreen.m_alpha,
                m_fadeIn.m_alphaCurve.Evaluate(t));
        }
        else                                                    //  fadeOut : 0.0 at start, 1.0 at end
        {
            t = Mathf.Min(1f, t);                                                   //  normalize t to 0..1 float range
            transform.localPosition = Vector3.LerpUnclamped(                        //  interpolate position
                m_onScreen.m_position,
                m_fadeOut.m_position,
                m_fadeOut.m_positionCurve.Evaluate(t));
            transform.localRotation = Quaternion.LerpUnclamped(                     //  interpolate rotation
                Quaternion.Euler(m_onScreen.m_rotation),
                Quaternion.Euler(m_fadeOut.m_rotation),
                m_fadeOut.m_rotationCurve.Evaluate(t));
            transform.localScale = Vector3.LerpUnclamped(                           //  interpolate scale
                m_onScreen.m_scale,
                m_fadeOut.m_scale,
                m_fadeOut.m_scaleCurve.Evaluate(t));
            m_uiPanel.alpha = Mathf.Lerp(                                           //  interpolate alpha
                m_onScreen.m_alpha,
                m_fadeOut.m_alpha,
                m_fadeOut.m_alphaCurve.Evaluate(t));
        }

        // The panel is active only strictly between the ends. At exactly -1 or 1 it is off, and a
        // window resting at 0 has it on.
        m_uiPanel.gameObject.SetActive(m_lastTransitionFX > -1f && m_lastTransitionFX < 1f);     //  create a read/write border around UIPanel activity
    }
    #endregion UI transition

    protected virtual void Update()
    {
        UpdateState();
    }

    public static bool WidgetInsidePanel(UIWidget w, UIPanel p)
    {
        return p.IsVisible(w.worldCorners[0], w.worldCorners[1], w.worldCorners[2], w.worldCorners[3]);
    }

    [Serializable]
    public class OnScreen
    {
        public Vector3 m_position = Vector3.zero;
        public Vector3 m_rotation = Vector3.zero;
        public Vector3 m_scale = Vector3.one;

        [Range(-1f, 1f)]
        public float m_alpha = 1f;
    }

    [Serializable]
    public class FadeIn
    {
        [Range(0f, 1f)]
        public float m_alpha;
        public float m_time = 0.15f;
        public Vector3 m_position = Vector3.zero;
        public AnimationCurve m_positionCurve = new AnimationCurve(new[] {
            new Keyframe(0f, 0f),
            new Keyframe(1f, 1f)
        });
        public Vector3 m_rotation = Vector3.zero;
        public AnimationCurve m_rotationCurve = new AnimationCurve(new[] {
            new Keyframe(0f, 0f),
            new Keyframe(1f, 1f)
        });
        public Vector3 m_scale = Vector3.one * 0.85f;
        public AnimationCurve m_scaleCurve = new AnimationCurve(new[] {
            new Keyframe(0f, 0f),
            new Keyframe(1f, 1f)
        });
        public AnimationCurve m_alphaCurve = new AnimationCurve(new[] {
            new Keyframe(0f, 0f),
            new Keyframe(1f, 1f)
        });
    }

    [Serializable]
    public class FadeOut
    {
        [Range(0f, 1f)]
        public float m_alpha;
        public float m_time = 0.25f;
        public Vector3 m_position = Vector3.zero;
        public AnimationCurve m_positionCurve = new AnimationCurve(new[] {
            new Keyframe(0f, 0f),
            new Keyframe(1f, 1f)
        });
        public Vector3 m_rotation = Vector3.zero;
        public AnimationCurve m_rotationCurve = new AnimationCurve(new[] {
            new Keyframe(0f, 0f),
            new Keyframe(1f, 1f)
        });
        public Vector3 m_scale = Vector3.one * 0.85f;
        public AnimationCurve m_scaleCurve = new AnimationCurve(new[] {
            new Keyframe(0f, 0f),
            new Keyframe(1f, 1f)
        });
        public AnimationCurve m_alphaCurve = new AnimationCurve(new[] {
            new Keyframe(0f, 0f),
            new Keyframe(1f, 1f)
        });
    }

    private enum WindowState
    {
        /// <summary>
        /// Never entered by the shown code. The constructor starts the window in OffScreen.
        /// </summary>
        Null,
        OffScreen,
        FadeIn,
        OnScreen,
        FadeOut
    }
}
