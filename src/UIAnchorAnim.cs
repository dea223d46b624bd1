/*
 * Animates a widget between a source and a target layout: its four anchors, both absolute and
 * relative, when it is anchored, or otherwise the object's local transform. LateUpdate notices a
 * change of m_active and starts a run. Update then moves m_state toward 1 or 0 at 1/m_time per
 * second and applies it. While m_state rises m_curveOn shapes the blend, and while it falls
 * m_curveOff does. Start fills the source and target anchors from the widget's current anchors,
 * but only when m_widget was empty and one is found on this object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIAnchorAnim : MonoBehaviour {

	public bool m_active;
	bool m_oldActive;
	bool m_isAnimating;
	bool m_isIncreasing = true;
	public float m_time = 1f;
	[Range(0f, 1f)]
	public float m_state;
	float m_oldState;
	public UIWidget m_widget;
	public float m_sourceAbsoluteL;
	public float m_sourceAbsoluteR;
	public float m_sourceAbsoluteB;
	public float m_sourceAbsoluteT;
	public float m_sourceRelativeL;
	public float m_sourceRelativeR;
	public float m_sourceRelativeB;
	public float m_sourceRelativeT;
	public float m_targetAbsoluteL;
	public float m_targetAbsoluteR;
	public float m_targetAbsoluteB;
	public float m_targetAbsoluteT;
	public float m_targetRelativeL;
	public float m_targetRelativeR;
	public float m_targetRelativeB;
	public float m_targetRelativeT;
	public Vector3 m_sourcePosition = Vector3.zero;
	public Quaternion m_sourceRotation = Quaternion.Euler(Vector3.zero);
	public Vector3 m_sourceScale = Vector3.one;
	public Vector3 m_targetPosition = Vector3.zero;
	public Quaternion m_targetRotation = Quaternion.Euler(Vector3.zero);
	public Vector3 m_targetScale = Vector3.one;
	public AnimationCurve m_curveOn = new AnimationCurve(new Keyframe(0,0), new Keyframe(1,1));
	public AnimationCurve m_curveOff = new AnimationCurve(new Keyframe(0,1), new Keyframe(1,0));

	[ContextMenu("Start()")]
	void Start() {
		if (m_widget == null) {
			m_widget = GetComponent<UIWidget>();
			if (m_widget != null) {
				m_sourceAbsoluteL = m_widget.leftAnchor.absolute;
				m_sourceAbsoluteR = m_widget.rightAnchor.absolute;
				m_sourceAbsoluteB = m_widget.bottomAnchor.absolute;
				m_sourceAbsoluteT = m_widget.topAnchor.absolute;
				m_sourceRelativeL = m_widget.leftAnchor.relative;
				m_sourceRelativeR = m_widget.rightAnchor.relative;
				m_sourceRelativeB = m_widget.bottomAnchor.relative;
				m_sourceRelativeT = m_widget.topAnchor.relative;
				m_targetAbsoluteL = m_widget.leftAnchor.absolute;
				m_targetAbsoluteR = m_widget.rightAnchor.absolute;
				m_targetAbsoluteB = m_widget.bottomAnchor.absolute;
				m_targetAbsoluteT = m_widget.topAnchor.absolute;
				m_targetRelativeL = m_widget.leftAnchor.relative;
				m_targetRelativeR = m_widget.rightAnchor.relative;
				m_targetRelativeB = m_widget.bottomAnchor.relative;
				m_targetRelativeT = m_widget.topAnchor.relative;
			}
		}
		m_isIncreasing = !m_active;
	}

	/// <summary>
	/// Order matters: Animate compares the new m_state with last frame's m_oldState to set the
	/// direction, Interpolate applies it, and only then is m_oldState stored for the next
	/// comparison.
	/// </summary>
	void Update() {
		Animate();
		Interpolate();
		m_oldState = m_state;
	}

	/// <summary>
	/// Because this runs after Update, a toggle made this frame starts moving on the next frame's
	/// Update.
	/// </summary>
	void LateUpdate() {
		CheckActive();
	}

	/// <summary>
	/// Toggling back mid-run keeps m_isAnimating true and Animate simply reverses, continuing from
	/// wherever m_state stands.
	/// </summary>
	public void CheckActive() {
		if (m_active != m_oldActive) {
			m_oldActive = m_active;
			m_isAnimating = true;
		}
	}

	public void Animate() {
		if (m_isAnimating) {
			if (m_active) {
				// Step is deltaTime/m_time: m_time 0.5 at 60 fps adds about 0.033 per frame and
				// reaches 1 in 30 frames, where it is clamped and the run stops.
				m_state += Time.deltaTime / m_time;
				if (m_state >= 1) {
					m_state = 1;
					m_isAnimating = false;
				}
			} else {
				m_state -= Time.deltaTime / m_time;
				if (m_state <= 0) {
					m_state = 0;
					m_isAnimating = false;
				}
			}
		}
		// Ties count as increasing, so a widget at rest is drawn with m_curveOn.
		m_isIncreasing = m_state >= m_oldState;
	}

	public void Interpolate() {
		if (m_widget != null) {
			if (m_widget.isAnchored) {
				InterpolateAnchors();
			} else {
				InterpolateTransform();
			}
		} else {
			InterpolateTransform();
		}
	}

	private void InterpolateAnchors() {
		AnimationCurve curve = m_isIncreasing ? m_curveOn : m_curveOff; 
		// Falling state is mirrored so m_curveOff runs forward from its first key; state 0.25
		// falling looks up m_curveOff at 0.75, which with the default mirror-image curves gives
		// the same value m_curveOn gives at 0.25.
		float state = m_isIncreasing ? m_state : 1-m_state;
		// Lerp maps the state onto the span from the curve's first key time to its last, so
		// curves need not cover 0..1. The curve must have at least one key. Absolute anchors are
		// whole pixels, hence RoundToInt. LerpUnclamped lets a curve overshoot past the target.
		m_widget.leftAnchor.absolute = Mathf.RoundToInt(Mathf.LerpUnclamped(m_sourceAbsoluteL, m_targetAbsoluteL,curve.Evaluate(Mathf.Lerp(curve.keys[0].time  ,curve.keys[curve.keys.Length-1].time ,state))));
		m_widget.rightAnchor.absolute = Mathf.RoundToInt(Mathf.LerpUnclamped(m_sourceAbsoluteR, m_targetAbsoluteR, curve.Evaluate(Mathf.Lerp(curve.keys[0].time  ,curve.keys[curve.keys.Length-1].time ,state))));
		m_widget.bottomAnchor.absolute = Mathf.RoundToInt(Mathf.LerpUnclamped(m_sourceAbsoluteB, m_targetAbsoluteB, curve.Evaluate(Mathf.Lerp(curve.keys[0].time  ,curve.keys[curve.keys.Length-1].time ,state))));
		m_widget.topAnchor.absolute = Mathf.RoundToInt(Mathf.LerpUnclamped(m_sourceAbsoluteT, m_targetAbsoluteT, curve.Evaluate(Mathf.Lerp(curve.keys[0].time  ,curve.keys[curve.keys.Length-1].time ,state))));
		m_widget.leftAnchor.relative = Mathf.LerpUnclamped(m_sourceRelativeL, m_targetRelativeL, curve.Evaluate(Mathf.Lerp(curve.keys[0].time  ,curve.keys[curve.keys.Length-1].time ,state)));
		m_widget.rightAnchor.relative = Mathf.LerpUnclamped(m_sourceRelativeR, m_targetRelativeR, curve.Evaluate(Mathf.Lerp(curve.keys[0].time  ,curve.keys[curve.keys.Length-1].time ,state)));
		m_widget.bottomAnchor.relative = Mathf.LerpUnclamped(m_sourceRelativeB, m_targetRelativeB, curve.Evaluate(Mathf.Lerp(curve.keys[0].time  ,curve.keys[curve.keys.Length-1].time ,state)));
		m_widget.topAnchor.relative = Mathf.LerpUnclamped(m_sourceRelativeT, m_targetRelativeT, curve.Evaluate(Mathf.Lerp(curve.keys[0].time  ,curve.keys[curve.keys.Length-1].time ,state)));
		// Called once after all eight anchor writes, so the widget is rebuilt with the complete
		// new layout.
		m_widget.UpdateAnchors();
		m_widget.SetDirty();
	}

	private void InterpolateTransform() {
		AnimationCurve curve = m_isIncreasing ? m_curveOn : m_curveOff; 
		float state = m_isIncreasing ? m_state : 1-m_state;
		// Same curve lookup as InterpolateAnchors. Start never captures the transform, so the
		// endpoints are the field values: origin, no rotation and unit scale unless set.
		transform.localPosition = Vector3.LerpUnclamped(m_sourcePosition, m_targetPosition, curve.Evaluate(Mathf.Lerp(curve.keys[0].time  ,curve.keys[curve.keys.Length-1].time ,state)));
		transform.localRotation = Quaternion.LerpUnclamped(m_sourceRotation, m_targetRotation, curve.Evaluate(Mathf.Lerp(curve.keys[0].time  ,curve.keys[curve.keys.Length-1].time ,state)));
		transform.localScale = Vector3.LerpUnclamped(m_sourceScale, m_targetScale, curve.Evaluate(Mathf.Lerp(curve.keys[0].time  ,curve.keys[curve.keys.Length-1].time ,state)));
	}

}
