/*
 * Moves and fades an NGUI widget between preset anchor sets, one per BoxPosition value, stored in
 * m_anchors and indexed by the enum's int value. Setting m_position snapshots the widget's current
 * anchors and starts a move that Update advances each frame, blending from the snapshot to the
 * target preset along m_curve over m_time seconds. m_previous holds the last position reached and
 * m_state the progress. OnEnable and Start resize m_anchors to the enum size and snap straight to
 * the current preset.
 */
using UnityEngine;
using System;

public class UITutorialBoxPosition : MonoBehaviour
{
    public UIWidget m_widget;

    /// <summary>
    /// The position the widget last finished moving to; AnimateWidget keeps running while it
    /// differs from m_position.
    /// </summary>
    BoxPosition m_previous;
    [SerializeField]
    BoxPosition _position;
    public BoxPosition m_position
    {
        get { return _position; }
        set
        {
            if (_position != value)
            {
                _position = value;
                SetAnimation();
            }
        }
    }

    public BoxPositionAnchor[] m_anchors;

    [Serializable]
    public class BoxPositionAnchor
    {
        [Serializable]
        public class BoxPositionAnchorValues
        {
            public float abs = 0f;
            public float rel = 0.5f;
            /// <summary>
            /// Absolute offsets are stored as floats so that interpolation keeps fractions; iabs
            /// rounds them when writing to the widget, e.g. 33.4 becomes 33.
            /// </summary>
            public int iabs
            {
                get
                {
                    return Mathf.RoundToInt(abs);
                }
                set
                {
                    abs = value;
                }
            }

        }

        public BoxPositionAnchorValues left = new BoxPositionAnchorValues() { abs = 0f, rel = 0.5f };
        public BoxPositionAnchorValues right = new BoxPositionAnchorValues() { abs = 0f, rel = 0.5f };
        public BoxPositionAnchorValues bottom = new BoxPositionAnchorValues() { abs = 0f, rel = 0.5f };
        public BoxPositionAnchorValues top = new BoxPositionAnchorValues() { abs = 0f, rel = 0.5f };

        public BoxPositionAnchor()
        {
            left = new BoxPositionAnchorValues() { abs = 0f, rel = 0.5f };
            right = new BoxPositionAnchorValues() { abs = 0f, rel = 0.5f };
            bottom = new BoxPositionAnchorValues() { abs = 0f, rel = 0.5f };
            top = new BoxPositionAnchorValues() { abs = 0f, rel = 0.5f };
        }

        public BoxPositionAnchor(BoxPositionAnchor b)
        {
            left = new BoxPositionAnchorValues() { abs = b.left.abs, rel = b.left.rel };
            right = new BoxPositionAnchorValues() { abs = b.right.abs, rel = b.right.rel };
            bottom = new BoxPositionAnchorValues() { abs = b.bottom.abs, rel = b.bottom.rel };
            top = new BoxPositionAnchorValues() { abs = b.top.abs, rel = b.top.rel };
        }

        public BoxPositionAnchor(BoxPositionAnchorValues left, BoxPositionAnchorValues right, BoxPositionAnchorValues bottom, BoxPositionAnchorValues top)
        {
            this.left = left;
            this.right = right;
            this.bottom = bottom;
            this.top = top;
        }

        public BoxPositionAnchor(float aleft, float bleft, float aright, float bright, float abottom, float bbottom, float atop, float btop)
        {
            left = new BoxPositionAnchorValues() { abs = aleft, rel = bleft };
            right = new BoxPositionAnchorValues() { abs = aright, rel = bright };
            bottom = new BoxPositionAnchorValues() { abs = abottom, rel = bbottom };
            top = new BoxPositionAnchorValues() { abs = atop, rel = btop };
        }

        /// <summary>
        /// Uses LerpUnclamped so a curve value outside 0..1 can overshoot past either end; e.g.
        /// left.abs going from 0 to 100 at a value of 1.2 gives 120.
        /// </summary>
        public static BoxPositionAnchor Lerp(BoxPositionAnchor a, BoxPositionAnchor b, float value)
        {
            return new BoxPositionAnchor(
                Mathf.LerpUnclamped(a.left.abs, b.left.abs, value),
                Mathf.LerpUnclamped(a.left.rel, b.left.rel, value),
                Mathf.LerpUnclamped(a.right.abs, b.right.abs, value),
                Mathf.LerpUnclamped(a.right.rel, b.right.rel, value),
                Mathf.LerpUnclamped(a.bottom.abs, b.bottom.abs, value),
                Mathf.LerpUnclamped(a.bottom.rel, b.bottom.rel, value),
                Mathf.LerpUnclamped(a.top.abs, b.top.abs, value),
                Mathf.LerpUnclamped(a.top.rel, b.top.rel, value)
            );
        }
    }

    float m_state;
    public float m_time = 1f;

    public AnimationCurve m_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    BoxPositionAnchor m_lastPosition = new BoxPositionAnchor();

    public bool IsMoving()
    {
        // m_state is reset to 0 both when a move starts and once it ends, so IsMoving is false
        // before the first step and after arrival.
        return !(m_state == 0f);
    }

    public void PopulateAnchors()
    {
        // Relies on BoxPosition values running from 0 to count-1, since positions index the array
        // by their int value.
        int totalPos = Enum.GetValues(typeof(BoxPosition)).Length;
        int currentLength = m_anchors.Length;

        BoxPositionAnchor[] clone = (BoxPositionAnchor[])m_anchors.Clone();

        m_anchors = new BoxPositionAnchor[totalPos];

        // Existing presets are kept by index and missing ones get the default. For example, 3
        // presets and 5 enum values adds defaults at indexes 3 and 4, while presets beyond the
        // enum count are dropped.
        for (int i = 0; i < totalPos; i++)
        {
            if (i < clone.Length)
            {
                m_anchors[i] = clone[i];
            }
            else
            {
                m_anchors[i] = new BoxPositionAnchor();
            }
        }
    }

    public void GetAnchors(BoxPosition p)
    {
        if (m_widget == null)
        {
            Console.LogError("UITutorialBoxPosition '" + this.name + "': widget not set.");
        }
        else if ((int)p >= m_anchors.Length)
        {
            Console.LogError("UITutorialBoxPosition '" + this.name + "': invalid position index.");
        }
        else
        {
            GetAnchors(m_anchors[(int)p]);
        }
    }

    public void GetAnchors(BoxPositionAnchor b)
    {
        b.left.rel  = m_widget.leftAnchor.relative;
        b.right.rel = m_widget.rightAnchor.relative;
        b.bottom.rel= m_widget.bottomAnchor.relative;
        b.top.rel   = m_widget.topAnchor.relative;

        b.left.iabs  = m_widget.leftAnchor.absolute;
        b.right.iabs = m_widget.rightAnchor.absolute;
        b.bottom.iabs= m_widget.bottomAnchor.absolute;
        b.top.iabs   = m_widget.topAnchor.absolute;
    }
    
    public BoxPositionAnchor GetAnchors()
    {
        return new BoxPositionAnchor(
            m_widget.leftAnchor.absolute,
            m_widget.leftAnchor.relative,
            m_widget.rightAnchor.absolute,
            m_widget.rightAnchor.relative,
            m_widget.bottomAnchor.absolute,
            m_widget.bottomAnchor.relative,
            m_widget.topAnchor.absolute,
            m_widget.topAnchor.relative
        );
    }

    /// <summary>
    /// Jumps straight to the preset with no animation when the position has changed, and marks it
    /// as reached.
    /// </summary>
    public void SetWidgetPositionEditor()
    {
        if(m_previous != m_position)
        {
            m_previous = m_position;
            m_state = 0.0f;
            SetWidgetPosition();
        }
    }

    public void SetWidgetPosition()
    {
        SetWidgetPosition(m_anchors[(int)m_position]);
    }

    public void SetWidgetPosition(BoxPositionAnchor b)
    {
        m_widget.leftAnchor.relative = b.left.rel;
        m_widget.rightAnchor.relative= b.right.rel;
        m_widget.bottomAnchor.relative=b.bottom.rel;
        m_widget.topAnchor.relative  = b.top.rel;

        m_widget.leftAnchor.absolute = b.left.iabs;
        m_widget.rightAnchor.absolute= b.right.iabs;
        m_widget.bottomAnchor.absolute=b.bottom.iabs;
        m_widget.topAnchor.absolute  = b.top.iabs;

        m_widget.UpdateAnchors();
        m_widget.SetDirty();
    }

    void SetAnimation()
    {
        if (m_previous != _position || IsMoving())
        {
            // A move back to the position last reached would otherwise fail the m_previous check
            // in AnimateWidget, so m_previous is set to an out-of-range marker to force the move.
            if (m_previous == _position)
            {
                m_previous = (BoxPosition)(-1);
            }
            // The snapshot holds the widget's current anchors, which may be mid-move, so a new
            // target starts from wherever the box is.
            m_lastPosition = GetAnchors();
            m_state = 0.0f;

            AnimateWidget();
        }
    }

    void AnimateWidget()
    {
        if(m_previous != m_position)
        {
            // Progress is time-based: with m_time at 1 and frames of 0.02 s, the move takes 50
            // frames. Mathf.Approximately catches values just short of 1.
            m_state += Time.deltaTime / m_time;
            if(m_state >= 1.0f || Mathf.Approximately(m_state, 1.0f))
            {
                m_state = 1.0f;
                m_previous = m_position;
            }

            // Maps progress onto the curve's own time span, from its first key to its last, so a
            // curve that does not span 0..1 is still fully traversed.
            float value = Mathf.Lerp(m_curve.keys[0].time, m_curve.keys[m_curve.keys.Length - 1].time, m_state);
            float evaluate = m_curve.Evaluate(value);

            // A move to None fades out as progress rises; any other target fades in from 0, even
            // if the box was already visible.
            m_widget.alpha = (int)m_position == (int)BoxPosition.None ? (1f - m_state) : m_state;
            // The target passes through UIAppleFixer.AdjustTutorialBoxPos, so an animated move can
            // end on a different preset than the one SetWidgetPosition snaps to.
            SetWidgetPosition(BoxPositionAnchor.Lerp(m_lastPosition, m_anchors[(int)UIAppleFixer.AdjustTutorialBoxPos(m_position)], evaluate));
        }
        if (m_previous == m_position)
        {
            m_state = 0f;
        }
    }

    [ContextMenu("Start();")]
    void Start()
    {
        if(m_lastPosition == null)
        {
            m_lastPosition = new BoxPositionAnchor();
        }
        PopulateAnchors();
        SetWidgetPosition();
    }

    void OnEnable()
    {
        PopulateAnchors();
        SetWidgetPosition();
    }

    void OnDisable()
    {
        // With m_previous set to None, re-enabling with any other position makes Update animate
        // again after OnEnable's snap, fading in from the last snapshot toward the target.
        m_previous = BoxPosition.None;
    }

    void Update()
    {
        AnimateWidget();
    }
}
