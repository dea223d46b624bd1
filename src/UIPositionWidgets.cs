/*
 * Stores one anchor preset per named position and animates a widget's four NGUI anchors between
 * them. Setting m_position captures the current anchors as the start and Update eases toward the
 * chosen preset over m_time seconds, shaped by m_curve; m_positionImmediate jumps instead.
 * PopulateAnchors resizes m_anchors to m_positionList, keeping existing entries. m_previous equals
 * the position when at rest.
 */
using UnityEngine;

public class UIPositionWidgets : MonoBehaviour {

	[System.Serializable]
	public class BoxPositionAnchor {

		[System.Serializable]
		public class BoxPositionAnchorValues {

			public float abs;
			public float rel = 0.5f;

			/// <summary>
			/// Rounds for NGUI's integer absolute offsets, e.g. 2.6 becomes 3.
			/// </summary>
			public int iabs {
				get { return Mathf.RoundToInt(abs); }
				set { abs = value;}
			}
		}

		public BoxPositionAnchorValues left 	= new BoxPositionAnchorValues () { abs = 0f, rel = 0.5f };
		public BoxPositionAnchorValues right 	= new BoxPositionAnchorValues () { abs = 0f, rel = 0.5f };
		public BoxPositionAnchorValues bottom 	= new BoxPositionAnchorValues () { abs = 0f, rel = 0.5f };
		public BoxPositionAnchorValues top 		= new BoxPositionAnchorValues () { abs = 0f, rel = 0.5f };

		public BoxPositionAnchor() {
			// Repeats the field defaults: absolute 0, relative 0.5 on every side.
			left 	= new BoxPositionAnchorValues () { abs = 0f, rel = 0.5f };
			right 	= new BoxPositionAnchorValues () { abs = 0f, rel = 0.5f };
			bottom 	= new BoxPositionAnchorValues () { abs = 0f, rel = 0.5f };
			top 	= new BoxPositionAnchorValues () { abs = 0f, rel = 0.5f };
		}

		public BoxPositionAnchor(BoxPositionAnchor b) {
			// Builds new value objects, so editing the copy never changes b.
			left 	= new BoxPositionAnchorValues () { abs = b.left.abs, rel = b.left.rel };
			right 	= new BoxPositionAnchorValues () { abs = b.right.abs, rel = b.right.rel };
			bottom 	= new BoxPositionAnchorValues () { abs = b.bottom.abs, rel = b.bottom.rel };
			top 	= new BoxPositionAnchorValues () { abs = b.top.abs, rel = b.top.rel };
		}

		public BoxPositionAnchor(BoxPositionAnchorValues left, BoxPositionAnchorValues right, BoxPositionAnchorValues bottom, BoxPositionAnchorValues top) {
			// Stores the passed objects themselves, so they stay shared with the caller.
			this.left 		= left;
			this.right 		= right;
			this.bottom 	= bottom;
			this.top 		= top;
		}

		public BoxPositionAnchor(float aleft, float bleft, float aright, float bright, float abottom, float bbottom, float atop, float btop) {
			left 	= new BoxPositionAnchorValues () { abs = aleft, rel = bleft };
			right 	= new BoxPositionAnchorValues () { abs = aright, rel = bright };
			bottom 	= new BoxPositionAnchorValues () { abs = abottom, rel = bbottom };
			top 	= new BoxPositionAnchorValues () { abs = atop, rel = btop };
		}

		/// <summary>
		/// Unclamped so curve values outside 0..1 overshoot: left.abs from 0 to 100 at 1.2 gives
		/// 120.
		/// </summary>
		public static BoxPositionAnchor Lerp(BoxPositionAnchor a, BoxPositionAnchor b, float value) {
			return new BoxPositionAnchor (
					Mathf.LerpUnclamped(a.left.abs, 	b.left.abs, 	value), 
					Mathf.LerpUnclamped(a.left.rel, 	b.left.rel, 	value), 
					Mathf.LerpUnclamped(a.right.abs, 	b.right.abs, 	value), 
					Mathf.LerpUnclamped(a.right.rel, 	b.right.rel, 	value),
					Mathf.LerpUnclamped(a.bottom.abs, 	b.bottom.abs, 	value), 
					Mathf.LerpUnclamped(a.bottom.rel, 	b.bottom.rel, 	value),
					Mathf.LerpUnclamped(a.top.abs, 		b.top.abs, 		value),
					Mathf.LerpUnclamped(a.top.rel, 		b.top.rel, 		value));
		}
	}

	public UIWidget 	m_widget;
	[SerializeField]
	public string[] 	m_positionList;
	public int 			m_positionCount;

	private int			m_previous;
	[SerializeField]
	private int 		_position;
	public int 			m_position {
		get { return _position; }
		set {
			if (_position != value) {
				_position = value;
				SetAnimation();
			}
		}
	}
	public int m_positionImmediate {
		get { return _position; }
		set { SetPositionImmediate(value); }
	}


	public BoxPositionAnchor[] m_anchors;

	private float 		m_state;
	public float 		m_time 				= 1f;

	public AnimationCurve 				m_curve 			= new AnimationCurve (new Keyframe (0f, 0f), new Keyframe (1f, 1f) );
	private BoxPositionAnchor m_lastPosition 	= new BoxPositionAnchor ();

	public void PopulateAnchors() {
		if (m_positionList == null) {
			// A null or empty list becomes a single "None" entry, so at least one anchor always
			// exists.
			m_positionList = new string[] { "None" };
		}
		if (m_positionList.Length < 1) {
			m_positionList = new string[] { "None" };
		}
		int positions = m_positionList.Length;
		// Existing preset objects are reused: 3 anchors with a 5-entry list keep those 3 and
		// append 2 defaults, while shrinking drops the tail.
		BoxPositionAnchor[] oldAnchors 	= m_anchors == null ? new BoxPositionAnchor[0] : (BoxPositionAnchor[])m_anchors.Clone();
		m_anchors 						= new BoxPositionAnchor[positions];
		for (int i = 0; i < positions; i++) {
			if (i < oldAnchors.Length) {
				m_anchors[i] = oldAnchors[i];
			} else {
				m_anchors[i] = new BoxPositionAnchor();
			}
		}
		m_positionCount = positions;
	}

	public void GetAnchors(int p) {
		if (m_widget == null) {
			Console.LogError("UITutorialBoxPosition '" + this.name + "': widget not set.");
			return;
		}
		if (p >= m_anchors.Length) {
			Console.LogError("UITutorialBoxPosition '" + this.name + "': invalid position index.");
			return;
		}
		GetAnchors(m_anchors[p]);
	}

	/// <summary>
	/// Captures the widget's current anchors into an existing preset.
	/// </summary>
	public void GetAnchors(BoxPositionAnchor b) {
		b.left.rel 		= m_widget.leftAnchor.relative;
		b.right.rel 	= m_widget.rightAnchor.relative;
		b.bottom.rel 	= m_widget.bottomAnchor.relative;
		b.top.rel 		= m_widget.topAnchor.relative;

		b.left.iabs 	= m_widget.leftAnchor.absolute;
		b.right.iabs 	= m_widget.rightAnchor.absolute;
		b.bottom.iabs 	= m_widget.bottomAnchor.absolute;
		b.top.iabs 		= m_widget.topAnchor.absolute;
	}

	/// <summary>
	/// A fresh snapshot, used as the animation's start point.
	/// </summary>
	public BoxPositionAnchor GetAnchors() {
		return new BoxPositionAnchor(
			(float)m_widget.leftAnchor.absolute, m_widget.leftAnchor.relative,
			(float)m_widget.rightAnchor.absolute, m_widget.rightAnchor.relative,
			(float)m_widget.bottomAnchor.absolute, m_widget.bottomAnchor.relative,
			(float)m_widget.topAnchor.absolute, m_widget.topAnchor.relative
			);
	}

	public void SetPositionImmediate(int newpos) {
		_position = newpos;
		// Matching m_previous marks the widget at rest, so AnimateWidget does nothing afterward.
		m_previous = newpos;
		m_state = 0f;
		SetWidgetPosition();
	}

	public void SetWidgetPositionEditor() {
		// Applies the preset only when the position changed since it was last applied.
		if (m_previous != m_position) {
			m_previous = m_position;
			m_state = 0f;
			SetWidgetPosition();
		}
	}

	public void SetWidgetPosition() {
		// m_position must be a valid index into m_anchors.
		SetWidgetPosition(m_anchors[m_position]);
	}
	public void SetWidgetPosition(BoxPositionAnchor b) {
		m_widget.leftAnchor.relative 	= b.left.rel;
		m_widget.rightAnchor.relative 	= b.right.rel;
		m_widget.bottomAnchor.relative 	= b.bottom.rel;
		m_widget.topAnchor.relative 	= b.top.rel;
		m_widget.leftAnchor.absolute 	= b.left.iabs;
		m_widget.rightAnchor.absolute 	= b.right.iabs;
		m_widget.bottomAnchor.absolute 	= b.bottom.iabs;
		m_widget.topAnchor.absolute 	= b.top.iabs; 
		// UpdateAnchors applies the new anchor values now rather than on NGUI's next pass.
		m_widget.UpdateAnchors();
		m_widget.SetDirty();
	}


	private void SetAnimation() {
		if (m_previous == _position) {
			// Returning to the start index mid-flight still needs an animation back to it.
			m_previous = -1;
		}
		if (m_previous != _position) {
			// Starts from wherever the widget currently is, even mid-animation, and restarts the
			// timer.
			m_lastPosition = GetAnchors();
			m_state = 0f;
		}
	}

	private void AnimateWidget() {
		if (m_previous != m_position) {
			// With m_time 0.5 at 60 fps the state grows about 0.033 per frame, arriving in about
			// 30 frames.
			m_state += Time.deltaTime / m_time;
			if (m_state >= 1f || Mathf.Approximately (m_state, 1f)) {
				m_state = 1f;
				m_previous = m_position;
			}
			// The state spans the curve's first-to-last key times, and the curve value blends from
			// m_lastPosition to the target preset.
			var s 	= Mathf.Lerp(m_curve.keys[0].time,  m_curve.keys[m_curve.keys.Length-1].time,  m_state);
			var v 	= m_curve.Evaluate(s);
			SetWidgetPosition(BoxPositionAnchor.Lerp(m_lastPosition, m_anchors[m_position], v));
		}
		if (m_previous == m_position) {
			// Resetting on arrival makes the next animation start from 0.
			m_state = 0f;
		}
	}

	[ContextMenu("Start();")]
	private void Start() {
		if (m_lastPosition == null) {
			m_lastPosition = new BoxPositionAnchor();
		}
		PopulateAnchors();
		SetWidgetPosition();
	}

	private void OnEnable() {
		PopulateAnchors();
		SetWidgetPosition();
	}

	private void Update() {
		AnimateWidget();
	}
}
