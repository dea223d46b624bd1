/*
 * Drives the tutorial overlay. Flags set by other code decide each frame which highlight, hand,
 * arrow, swipe, ping and star widgets and which blocking colliders are active. The highlight,
 * hand, ping and arrow items then glide toward their follow targets. A ping replays the tweens on
 * the hand and ping items; it can come from the hand's HighlightPing callback, from an automatic
 * countdown, or from the context menu. A separate timer tutorial counts down from
 * SetupTimerTutorial; when it ends, it shows the hand and pings and enables the exit collider.
 */
using UnityEngine;
using System;

public class ScreenTutorialHighlight : ScreenBase
{
    public TutorialHighlightItem m_highlight;
    public TutorialHighlightItem m_hand;
    public TutorialHighlightItem m_ping;
    public TutorialHighlightItem m_arrow;
    public TutorialHighlightItem m_stars;

    public UIWidget m_swipeArrows;

    [Header("ScreenTutorialHighlight")]
    public float m_speed = 4f;
    /// <summary>
    /// Negative means no timer tutorial is running; Update counts it down from the value given to
    /// SetupTimerTutorial.
    /// </summary>
    public float m_timerTutorial = -1;
    /// <summary>
    /// Seconds until the next automatic ping while the hand shows without swipe arrows; a negative
    /// value stops the countdown.
    /// </summary>
    float m_pingTimer = -1;
    
    public BoxCollider m_collider01;
    public BoxCollider m_collider02;
	public BoxCollider m_collider02_1;
    public BoxCollider m_collider03;
    public BoxCollider m_collider04_1;
    public BoxCollider m_collider04_2;
    public BoxCollider m_collider04_3;

    public Animation m_handAnimation;

    public bool m_playPing = false;
    public bool m_showHighlight = false;
    public bool m_showHand = false;
    public bool m_showArrow = false;
    public bool m_showSwipeArrow = false;
    public bool m_showPings = false;
    public bool m_showStars = false;
    public bool m_showExitTimerTutorial = false;

    /// <summary>
    /// Pairs a widget transform with the transform it should follow, plus a target scale, a target
    /// color and the rate at which it approaches them.
    /// </summary>
    [Serializable]
    public class TutorialHighlightItem
    {
        public UIWidget widgetSelf
        {
            get { return self == null ? null : self.GetComponent<UIWidget>(); }
            // Setting a widget stores only its transform; the getters look the UIWidget up again
            // on every access.
            set { self = value.transform == null ? null : value.transform; }
        }
        public UIWidget widgetFollow
        {
            get { return follow == null ? null : follow.GetComponent<UIWidget>(); }
            set { follow = value.transform == null ? null : value.transform; }
        }
        public Transform self;
        public Transform follow;
                
        public Vector3 scale = Vector3.one;
        public Color color = new Color(0f, 0f, 0f, 0.5f);

        /// <summary>
        /// Offset added to the follow position when the target has no UIWidget.
        /// </summary>
        public Vector3 m_radius;
        public float speed = 3f;
        public bool centerIfNull = true;
        

        /// <summary>
        /// Restarts every tween under self, including those on inactive children, from its
        /// beginning.
        /// </summary>
        public void PlayTweens() {
            UITweener[] tweens = self.GetComponentsInChildren<UITweener>(true);
            foreach (UITweener tween in tweens) {
                tween.enabled = true;
                tween.ResetToBeginning ();
                tween.PlayForward ();
            }
        }

        public void CenterOnTarget()
        {
            // The outer test passes with centerIfNull alone, but the inner test still requires
            // follow, so an item with no target stays where it is.
            if (follow != null || centerIfNull) {
                if (follow != null) {
                    Vector3 destPoint;
                    // A widget target uses its world center; a plain transform uses its position
                    // plus m_radius.
                    if (widgetFollow != null) {
                        destPoint = widgetFollow.worldCenter;
                    } else if (follow != null) {
                        destPoint = follow.position + m_radius;
                    } else {
                        destPoint = -self.position;
                    }

                    if (self != null) {
                        // Each frame covers speed × deltaTime of the remaining gap, which gives an
                        // easing approach. With speed 3 at 60 fps, 3/60 = 5% of the distance is
                        // closed per frame.
                        self.transform.position += (destPoint - self.position) * speed * Time.deltaTime;
                      self.transform.localScale += (scale - self.localScale) * speed * Time.deltaTime;
                      if (widgetSelf != null) {
                          widgetSelf.color = Color.Lerp(widgetSelf.color, color, speed * Time.deltaTime);
                          widgetSelf.SetDirty();
                      }
                    }
                }
            }
        }

    }
    
    void Start()
    {
        // Start needs the hand object to carry a HighlightPing component; that component's
        // callback retargets the ping item.
        m_hand.self.GetComponent<HighlightPing>().onPlayPing = PlayPing;
    }

    [ContextMenu("Ping!")]
    public void Ping() {
        // Sets a three-second delay before the next automatic ping and asks Update to play the
        // tweens.
        m_pingTimer = 3;
        m_playPing = true;
    }

    void Update()
    {
        // Each tutorial menu step enables only its own colliders, and only while the highlight is
        // shown.
        NGUITools.SetActive(m_collider01.gameObject, m_showHighlight && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.Cards);
        NGUITools.SetActive(m_collider02.gameObject, m_showHighlight && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.Packs);
		NGUITools.SetActive(m_collider02_1.gameObject, m_showHighlight && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.Packs);
        NGUITools.SetActive(m_collider04_1.gameObject, m_showHighlight && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.PVP);
        NGUITools.SetActive(m_collider04_2.gameObject, m_showHighlight && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.PVP);
        NGUITools.SetActive(m_collider04_3.gameObject, m_showHighlight && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.PVP);

        // The exit collider needs the Timer step and also the flag that is set when the timer
        // tutorial ends.
        NGUITools.SetActive(m_collider03.gameObject, m_showHighlight && m_showExitTimerTutorial && ManagerTutorial.instance.GetCurInGameStep() == TutorialInGameStep.Timer);

        NGUITools.SetActive(m_highlight.widgetSelf.gameObject, m_showHighlight);
        NGUITools.SetActive(m_hand.widgetSelf.gameObject, m_showHand);
        NGUITools.SetActive(m_arrow.widgetSelf.gameObject, m_showArrow);
        NGUITools.SetActive(m_swipeArrows.gameObject, m_showSwipeArrow);
        NGUITools.SetActive(m_ping.widgetSelf.gameObject, m_showPings);
        NGUITools.SetActive(m_stars.widgetSelf.gameObject, m_showStars);

        // Stars are toggled above but not moved here.
        m_highlight.CenterOnTarget();
		m_hand.CenterOnTarget();
		m_ping.CenterOnTarget();
		m_arrow.CenterOnTarget();

        // When this countdown falls below zero, Ping resets it to 3. Pings therefore repeat every
        // three seconds while the hand shows without swipe arrows.
        if (m_showHand && !m_showSwipeArrow && m_pingTimer >= 0) {
            m_pingTimer -= Time.deltaTime;
            if (m_pingTimer < 0) {
                Ping();
            }
        }
        
        // Cleared after playing, so each request restarts the tweens once.
        if (m_playPing) {
            m_hand.PlayTweens();
            m_ping.PlayTweens();
            m_playPing = false;
        }

        // After crossing zero the timer stays negative, so this block runs only once per
        // SetupTimerTutorial. The hand then switches to its idle animation.
        if (m_timerTutorial >= 0) {
            m_timerTutorial -= Time.deltaTime;
            if (m_timerTutorial < 0) {
                m_showExitTimerTutorial = true;
                m_showHand = true;
                m_showPings = true;
                Ping();
                m_handAnimation.Stop();
                m_handAnimation.Play("HandHighlight_idle");

            }
        }
    }

    public void SetupTimerTutorial(float time) {
        // The idle clip is made the default before the countdown starts.
        m_handAnimation.clip = m_handAnimation.GetClip("HandHighlight_idle");
        m_showExitTimerTutorial = false;
        m_timerTutorial = time;
    }

    public void ExitTimerTutorial() {
        m_showExitTimerTutorial = false;
        // Leaving the timer tutorial moves the in-game tutorial to its MagicPower step.
        ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.MagicPower);
    }

    public void TweenerNotification()
    {
        Console.Log("ScreenTutorialHighlight '" + name + "'.TweenerNotification() called by" + UITweener.current.name);
    }
    

    public void PlayPing(Transform target) {
        // Points the ping item at the given target; its tweens play on the next Update.
        m_ping.follow = target;
        m_showPings = true;
        m_playPing = true;
    }

}
